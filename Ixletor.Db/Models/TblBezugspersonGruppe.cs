/*
 * Links a Bezugsperson (BpersonId) to a TblGruppeBezugsperson by GruppeBpersonId.
 */
namespace Ixletor.Db.Models;

public partial class TblBezugspersonGruppe
{
    public int BpersonId { get; set; }
    public int GruppeBpersonId { get; set; }
    public virtual TblGruppeBezugsperson? GruppeBperson { get; set; }
}
