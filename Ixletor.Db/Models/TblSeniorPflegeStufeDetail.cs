/*
 * Punkte given for one TblPflegeStufePunkt within one TblSeniorPflegeStufe entry, with an optional
 * Bemerkung.
 */
namespace Ixletor.Db.Models;

public partial class TblSeniorPflegeStufeDetail
{
    public int SeniorPflegeStufeId { get; set; }
    public int PflegeStufePunktId { get; set; }
    public short Punkte { get; set; }
    public string? Bemerkung { get; set; }
    public virtual TblPflegeStufePunkt? PflegeStufePunkt { get; set; }
}
