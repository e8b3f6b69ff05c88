/*
 * One item of a TblPflegeStufeSystem with its MaxPunkte; TblSeniorPflegeStufeDetail stores Punkte
 * for it.
 */
namespace Ixletor.Db.Models;

public partial class TblPflegeStufePunkt
{
    public int PflegeStufePunktId { get; set; }
    public int PflegeStufeSystemId { get; set; }
    public string? Bezeichnung { get; set; }
    public short MaxPunkte { get; set; }
    public int? SortNr { get; set; }
    public string? Bemerkung { get; set; }
}
