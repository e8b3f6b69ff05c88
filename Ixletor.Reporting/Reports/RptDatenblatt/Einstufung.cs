/*
 * Data holders for a rating record: Einstufung has a fixed date range, rating codes and a list of
 * DetailEinstufung point entries, and each of those points to a DetailEinstufungBez holding the
 * point's ID, sort number and text.
 */
namespace Ixletor.Reporting.Reports.RptDatenblatt;

public class Einstufung
{
    public Int32 PflegeStufeSystemID { get; set; }
    public Int32 PflegeStufeID { get; set; }
    public DateTime vonDatum { get; set; }
    public DateTime bisDatum { get; set; }
    public String PS { get; set; } = String.Empty;
    public String PSBez { get; set; } = String.Empty;
    public String PflegeStufeSystem { get; set; } = String.Empty;
    /// <summary>
    /// Nullable but starts at 0, so null only appears if assigned explicitly.
    /// </summary>
    public Int32? DetailPunkte { get; set; } = 0;
    public String PName { get; set; } = String.Empty;
    public String Bemerkung { get; set; } = String.Empty;
    public List<DetailEinstufung> EinstufungList { get; set; } = [];
}

public class DetailEinstufung
{
    public Int32 PflegeStufePunktID { get; set; }
    public Int32 Punkte { get; set; }
    public String Bemerkung { get; set; } = String.Empty;
    /// <summary>
    /// Declared non-null but starts as null, so it must be assigned before it is read.
    /// </summary>
    public DetailEinstufungBez PunktDetail { get; set; } = null!;
}

public class DetailEinstufungBez
{
    public Int32 PflegeStufePunktID { get; set; }
    public Int32 SortNr { get; set; }
    public String System { get; set; } = String.Empty;
    public String Bezeichnung { get; set; } = String.Empty;
    public String Bemerkung { get; set; } = String.Empty;
}
