/*
 * Link of one Pfleger to one Bezugsperson, usable through ITblXXXBezugspersonen; Beziehung
 * Vars.NoBezug marks a relationship.
 */
namespace Ixletor.Db.Models;

public partial class TblPflegerBezugspersonen : ITblXXXBezugspersonen
{
    public int BezugId { get; set; }
    public int PflegerId { get; set; }
    public int BpersonId { get; set; }
    public string? Beziehung { get; set; }
    public string? Notiz { get; set; }
    public virtual TblBezugspersonen? Bperson { get; set; }
    public virtual TblPfleger? Pfleger { get; set; }
}
