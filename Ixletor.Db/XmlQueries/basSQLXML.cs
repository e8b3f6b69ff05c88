using System.Text;

namespace Ixletor.Db.XmlQueries;

/// <summary>
/// Writes the SQL batch behind the XML Datenblatt (basEinschaetzung): each SELECT returns one
/// column of XML elements, which the caller joins under a ROOT element and transforms with the
/// stylesheet from tblBLOB. The batch is T-SQL, run through the SQL Server connection.
/// </summary>
public class basSQLXML
{
    /// <summary>
    /// Appends one SELECT for the clients' Stammdaten (&lt;Senior .../&gt;) and one for their
    /// tblSenior2 values valid on Senior2Datum, or today when it is not set (&lt;Senior2 .../&gt;).
    /// The caller runs the text as it is, so the ids and the date are written into it (numbers and
    /// a yyyyMMdd date only).
    /// </summary>
    public Task tdExportSQL(StringBuilder sb, VerlegungQuery q)
    {
        var ids = q.SeniorIds.Count == 0 ? "0" : string.Join(",", q.SeniorIds);
        var datum = q.Senior2Datum == null ? "GETDATE()" : $"'{q.Senior2Datum.ToDateTime().ToLocalTime():yyyyMMdd}'";
        sb.AppendLine(
            "SELECT '<Senior SeniorID=\"' + CONVERT(varchar(12), s.SeniorID) + '\"'"
            + Attr("Nachname", "s.Nachname") + Attr("Vorname", "s.Vorname") + Attr("Rufname", "s.Rufname")
            + Attr("SeniorenNummer", "s.SeniorenNummer") + Attr("Geschlecht", "s1.Geschlecht")
            + " + ' Geburtsdatum=\"' + COALESCE(CONVERT(varchar(10), s1.Geburtsdatum, 104), '') + '\"'"
            + Attr("GeburtsOrt", "s1.GeburtsOrt") + Attr("Staatsangehoerigkeit", "s1.Staatsangehörigkeit")
            + Attr("Versicherung1", "s1.Versicherung1") + Attr("VNummer1", "s1.VNummer1")
            + " + '/>' AS Senior");
        sb.AppendLine($"FROM tblSenior s LEFT JOIN tblSenior1 s1 ON s1.SeniorID = s.SeniorID WHERE s.SeniorID IN ({ids}) ORDER BY s.SeniorID;");
        sb.AppendLine(
            "SELECT '<Senior2 SeniorID=\"' + CONVERT(varchar(12), s2.SeniorID) + '\"'"
            + Attr("ctlName", "s2.ctlName") + Attr("WertText", "s2.WertText")
            + " + '/>' AS Senior2");
        sb.AppendLine($"FROM tblSenior2 s2 WHERE s2.SeniorID IN ({ids}) AND s2.vonDatum <= {datum} AND (s2.bisDatum IS NULL OR s2.bisDatum >= {datum}) ORDER BY s2.SeniorID, s2.ctlName;");
        return Task.CompletedTask;
    }

    /// <summary>" name=\"&lt;column, XML-escaped&gt;\"" as a T-SQL string expression.</summary>
    private static string Attr(string name, string column)
        => $" + ' {name}=\"' + REPLACE(REPLACE(REPLACE(REPLACE(COALESCE({column}, ''), '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '\"', '&quot;') + '\"'";
}
