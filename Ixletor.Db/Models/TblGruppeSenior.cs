/*
 * A named group; TblSeniorGruppes links TblSenior rows to it.
 */
namespace Ixletor.Db.Models;

public partial class TblGruppeSenior
{
    public int GruppeSeniorId { get; set; }
    public string? Bezeichnung { get; set; }
    public virtual ICollection<TblSeniorGruppe> TblSeniorGruppes { get; set; } = new List<TblSeniorGruppe>();
}
