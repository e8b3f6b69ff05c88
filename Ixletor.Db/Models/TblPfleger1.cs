/*
 * Key part of TblPfleger1; its other columns are in TblPfleger1.App.cs.
 */
namespace Ixletor.Db.Models;

public partial class TblPfleger1
{
    public int PflegerId { get; set; }
}
