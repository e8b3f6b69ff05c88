namespace Ixletor.Db.Models;

/// <summary>A link of a Klient or a Pfleger to a Bezugsperson (address or relationship).</summary>
public interface ITblXXXBezugspersonen
{
    int BezugId { get; set; }
    int BpersonId { get; set; }
    string? Beziehung { get; set; }
    string? Notiz { get; set; }
    TblBezugspersonen? Bperson { get; set; }
}
