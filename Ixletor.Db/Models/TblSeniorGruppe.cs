/*
 * Membership of a TblSenior row (SeniorId) in a TblGruppeSenior.
 */
namespace Ixletor.Db.Models;

public partial class TblSeniorGruppe
{
    public int SeniorId { get; set; }
    public int GruppeSeniorId { get; set; }
    public virtual TblGruppeSenior? GruppeSenior { get; set; }
}
