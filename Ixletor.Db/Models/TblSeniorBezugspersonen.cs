/*
 * Links a Senior to a Bezugsperson in the ITblXXXBezugspersonen shape.
 */
namespace Ixletor.Db.Models;

public partial class TblSeniorBezugspersonen : ITblXXXBezugspersonen
{
    public int BezugId { get; set; }
    /// <summary>
    /// SeniorId and Senior lie outside the interface, so code typed against it cannot see them.
    /// </summary>
    public int SeniorId { get; set; }
    public int BpersonId { get; set; }
    /// <summary>"Adresse" = postal address; any other value names a relationship.</summary>
    public string? Beziehung { get; set; }
    public string? Notiz { get; set; }
    public virtual TblBezugspersonen? Bperson { get; set; }
    public virtual TblSenior? Senior { get; set; }
}
