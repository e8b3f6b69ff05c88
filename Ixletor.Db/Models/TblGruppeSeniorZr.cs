/*
 * Group with Bezeichnung and Gruppierung, reached from TblSeniorGruppeZr.GruppeSeniorZr.
 */
namespace Ixletor.Db.Models;

public partial class TblGruppeSeniorZr
{
    public string? Bezeichnung { get; set; }
    public string? Gruppierung { get; set; }
}
