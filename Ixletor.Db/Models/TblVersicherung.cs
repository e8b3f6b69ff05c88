/*
 * Lookup row with Versicherung, its Code and Adresse, all of them optional.
 */
namespace Ixletor.Db.Models;

public partial class TblVersicherung
{
    public string? Versicherung { get; set; }
    public string? Code { get; set; }
    public string? Adresse { get; set; }
}
