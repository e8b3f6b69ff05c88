/*
 * Data holder with optional received and returned dates and five text fields that default to empty
 * strings.
 */
namespace Ixletor.Reporting.Reports.RptDatenblatt;

public class Hilfsmittel
{
    public String Bezeichnung { get; set; } = String.Empty;
    public String Bezeichnung2 { get; set; } = String.Empty;
    public DateTime? erhalten { get; set; }
    public DateTime? retour { get; set; }
    public String Bemerkung { get; set; } = String.Empty;
    public String BName { get; set; } = String.Empty;
    public String PName { get; set; } = String.Empty;
}
