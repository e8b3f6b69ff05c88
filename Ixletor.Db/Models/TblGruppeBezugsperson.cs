/*
 * A named group of Bezugspersonen; TblBezugspersonGruppes holds its member links.
 */
namespace Ixletor.Db.Models;

public partial class TblGruppeBezugsperson
{
    public int GruppeBpersonId { get; set; }
    public string? Bezeichnung { get; set; }
    public virtual ICollection<TblBezugspersonGruppe> TblBezugspersonGruppes { get; set; } = new List<TblBezugspersonGruppe>();
}
