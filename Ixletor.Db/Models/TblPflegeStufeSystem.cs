/*
 * System that TblPflegeStufe and TblPflegeStufePunkt rows belong to, by PflegeStufeSystemId.
 */
namespace Ixletor.Db.Models;

public partial class TblPflegeStufeSystem
{
    public int PflegeStufeSystemId { get; set; }
    public string? Bezeichnung { get; set; }
    public bool BemerkungPunkt { get; set; }
    public bool? Verwaltung { get; set; }
}
