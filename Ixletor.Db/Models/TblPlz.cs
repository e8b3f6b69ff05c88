/*
 * Lookup row pairing a non-null Plz with its non-null Ort.
 */
namespace Ixletor.Db.Models;

public partial class TblPlz
{
    public string Plz { get; set; } = null!;
    public string Ort { get; set; } = null!;
}
