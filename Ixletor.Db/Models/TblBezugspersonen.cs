/*
 * Master row of a Bezugsperson, keyed by BpersonId. Pfleger and Klient links point to it through
 * ITblXXXBezugspersonen. BPersonDetailView loads it together with BezugsTyp and its contacts.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixletor.Db.Models;

public partial class TblBezugspersonen
{
    public int BpersonId { get; set; }
    public string? Anrede { get; set; }
    public string? Titel { get; set; }
    public string? Nachname { get; set; }
    public string? Vorname { get; set; }
    public string? Feld1 { get; set; }
    public string? Feld2 { get; set; }
    public string? Anschrift { get; set; }
    public string? Postleitzahl { get; set; }
    public string? Ort { get; set; }
    public string? Land { get; set; }
    public string? Notizen { get; set; }
    /// <summary>
    /// Nullable, so BezugsTyp may be null even when it is included.
    /// </summary>
    public int? BezugsTypId { get; set; }

    /// <summary>Display name, as the screens write it: Nachname and Vorname.</summary>
    [NotMapped]
    public string Name => $"{Nachname} {Vorname}".Trim();

    public virtual TblBezugspersonTyp? BezugsTyp { get; set; }
    /// <summary>
    /// Initialized empty, so a row loaded without Include has an empty list rather than null.
    /// </summary>
    public virtual ICollection<TblBezugspersonKontakt> TblBezugspersonKontakts { get; set; } = new List<TblBezugspersonKontakt>();
}
