/*
 * One stage row of a TblPflegeStufeSystem, with Ps, Bezeichnung and BisPunkte;
 * TblSeniorPflegeStufe refers to it.
 */
namespace Ixletor.Db.Models;

public partial class TblPflegeStufe
{
    public int PflegeStufeId { get; set; }
    public int PflegeStufeSystemId { get; set; }
    public string? Ps { get; set; }
    public string? Bezeichnung { get; set; }
    public int BisPunkte { get; set; }
    public virtual TblPflegeStufeSystem? PflegeStufeSystem { get; set; }
}
