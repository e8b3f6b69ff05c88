/*
 * Plain data holder pairing two empty-defaulted text fields with an optional date range.
 */
namespace Ixletor.Reporting.Reports.RptDatenblatt;

public class Abwesenheit
{
    public String Beschreibung { get; set; } = String.Empty;
    public String Bemerkung { get; set; } = String.Empty;
    public DateTime? vonDatum { get; set; }
    public DateTime? bisDatum { get; set; }
}
