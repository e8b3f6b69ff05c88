/*
 * Type of a Bezugsperson, reached from TblBezugspersonen.BezugsTyp by BezugsTypId.
 */
namespace Ixletor.Db.Models;

public partial class TblBezugspersonTyp
{
    public int BezugsTypId { get; set; }
    public string? Bezeichnung { get; set; }
    public string? Maske { get; set; }
}
