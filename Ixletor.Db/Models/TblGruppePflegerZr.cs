/*
 * A Pfleger group with its Bereich bits. TblPflegerGruppeZrs holds the memberships with their
 * periods.
 */
namespace Ixletor.Db.Models;

public partial class TblGruppePflegerZr
{
    public int GruppePflegerZrid { get; set; }
    public string? Bezeichnung { get; set; }
    /// <summary>Bit set; 8 = Tätigkeit.</summary>
    public int Bereich { get; set; }
    public bool Zr { get; set; }
    public virtual ICollection<TblPflegerGruppeZr> TblPflegerGruppeZrs { get; set; } = new List<TblPflegerGruppeZr>();
}
