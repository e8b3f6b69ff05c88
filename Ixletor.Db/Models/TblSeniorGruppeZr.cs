/*
 * Period from VonDatum to BisDatum in which a SeniorId belongs to a TblGruppeSeniorZr.
 */
namespace Ixletor.Db.Models;

public partial class TblSeniorGruppeZr
{
    public int SeniorId { get; set; }
    public DateTime VonDatum { get; set; }
    public DateTime BisDatum { get; set; }
    public virtual TblGruppeSeniorZr? GruppeSeniorZr { get; set; }
}
