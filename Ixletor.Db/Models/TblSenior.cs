/*
 * Main row of a Klient, keyed by SeniorId, with its names and Status bits. More personal data is
 * in TblSenior1, and the stays, absences and care stages are reached through the collections.
 */
namespace Ixletor.Db.Models;

public partial class TblSenior
{
    public int SeniorId { get; set; }
    public string? Nachname { get; set; }
    public string? Vorname { get; set; }
    public string? Rufname { get; set; }
    /// <summary>Bit set: 1 NameGesperrt, 2 Ausgeblendet, 4 StatAuf, 8 FamHilfe, 16 HKP.</summary>
    public short? Status { get; set; }
    public string? SeniorenNummer { get; set; }
    public string? SeniorenNummer1 { get; set; }

    /// <summary>
    /// The TblSenior1 row with the same SeniorId; it is null unless it is loaded.
    /// </summary>
    public virtual TblSenior1? TblSenior1 { get; set; }
    public virtual ICollection<TblSeniorAbwesenheit> TblSeniorAbwesenheits { get; set; } = new List<TblSeniorAbwesenheit>();
    public virtual ICollection<TblSeniorBelegung> TblSeniorBelegungs { get; set; } = new List<TblSeniorBelegung>();
    public virtual ICollection<TblSeniorPflegeStufe> TblSeniorPflegeStuves { get; set; } = new List<TblSeniorPflegeStufe>();

    /// <summary>
    /// A missing part leaves no space after Trim: Nachname "A" with Vorname null gives "A".
    /// </summary>
    public string GetName() => $"{Nachname} {Vorname}".Trim();
}
