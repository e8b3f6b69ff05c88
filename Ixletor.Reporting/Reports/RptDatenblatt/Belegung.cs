/*
 * Data holder with an optional start and end date and four text fields that default to empty
 * strings.
 */
namespace Ixletor.Reporting.Reports.RptDatenblatt;

public class Belegung
{
    public DateTime? vonDatum { get; set; }
    public DateTime? bisDatum { get; set; }
    public String Zimmer { get; set; } = String.Empty;
    public String AufnahmeArt { get; set; } = String.Empty;
    public String GrundEntlassung { get; set; } = String.Empty;
    public String AufnahmeNr { get; set; } = String.Empty;
}
