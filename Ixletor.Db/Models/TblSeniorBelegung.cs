/*
 * A stay of a TblSenior row from VonDatum to BisDatum, with Zimmer, admission data and the
 * Abrechnung flag. Status bit 1 marks it present, so a deleted stay keeps its row.
 */
namespace Ixletor.Db.Models;

public partial class TblSeniorBelegung
{
    public int BelegungId { get; set; }
    public int SeniorId { get; set; }
    /// <summary>
    /// Nullable; Pfleger is null when no PflegerId is set.
    /// </summary>
    public int? PflegerId { get; set; }
    /// <summary>Bit 1 = vorhanden (Defines.TblSeniorBelegungStatus).</summary>
    public int Status { get; set; }
    public string? Zimmer { get; set; }
    public string? AufnahmeNr { get; set; }
    public DateTime VonDatum { get; set; }
    public DateTime BisDatum { get; set; }
    public bool Abrechnung { get; set; }
    public string? AufnahmeArt { get; set; }
    public string? GrundEntlassung { get; set; }
    public DateTime? LetzteÄnderung { get; set; }

    public virtual TblSenior? Senior { get; set; }
    public virtual TblPfleger? Pfleger { get; set; }
    public virtual TblZimmer? ZimmerNavigation { get; set; }
}
