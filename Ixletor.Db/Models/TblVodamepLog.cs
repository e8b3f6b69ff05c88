/*
 * Holds one Vodamep log row: tenant, year, month, a result count, an optional validity flag and a
 * report type.
 */
namespace Ixletor.Db.Models;

public partial class TblVodamepLog
{
    public string? Mandant { get; set; }
    public int Jahr { get; set; }
    public int Monat { get; set; }
    public int ErgebnisAnzahl { get; set; }
    public bool? IsValid { get; set; }
    public string? BerichtTyp { get; set; }
    /// <summary>Set by the database on insert.</summary>
    public DateTime Zeitpunkt { get; set; }
}
