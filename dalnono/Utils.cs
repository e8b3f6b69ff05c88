/*
 * Provides a yes/no string parser and LogWriter. The first Log overload prints a send result to
 * the console, then passes the report's key figures to the second overload. The second overload
 * writes one row to tblVodamepLog through Dapper, opening a new connection on each call.
 */
namespace dalnono;

using Dapper;
using Vodamep;
using Vodamep.ReportBase;

public static class CustomExtensions
{
    /// <summary>
    /// Case-insensitive prefix match: "Ja" and "yes" give true, while "nein" and "False" give
    /// false. Null, "true", "1" and any other text fall through to false.
    /// </summary>
    public static bool Char2Bool(this string value)
    {
        return value switch
        {
            // false
            { } s when s.StartsWith("n", StringComparison.OrdinalIgnoreCase) => false,
            { } s when s.StartsWith("fal", StringComparison.OrdinalIgnoreCase) => false,
            // true
            { } s when s.StartsWith("j", StringComparison.OrdinalIgnoreCase) => true,
            { } s when s.StartsWith("y", StringComparison.OrdinalIgnoreCase) => true,
            _ => false
        };
    }
}

public class LogWriter(string connectionstring)
{
    private readonly string _connectionstring = connectionstring;

    public void Log(IReport report, SendResult sendResult)
    {
        // Without both objects nothing is printed or logged, so the null-conditional checks below
        // never see null.
        if (report == null || sendResult == null)
            return;
        
        if (!string.IsNullOrEmpty(sendResult?.Message))
        {
            Console.WriteLine(sendResult.Message);
        }
        if (!string.IsNullOrEmpty(sendResult?.ErrorMessage))
        {
            Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            Console.WriteLine("FEHLER: " + sendResult.ErrorMessage);
        }

        // Any IsValid value other than true shows the failure banner, but a row is still logged.
        if (sendResult?.IsValid != true)
        {
            Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            Console.WriteLine("~~~     Senden NICHT möglich     ~~~");
            Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            Console.WriteLine("~~~ Die oben angezeigten Fehler ~~~~");
            Console.WriteLine("~~~ müssen zuerst behoben werden ~~~");
            Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
           
        }
        else
        {
            Console.WriteLine("##############################");
            Console.WriteLine("#### ERFOLGREICH GESENDET ####");
            Console.WriteLine("##############################");
        }

        // The stored row uses the institution Id, ToD's year and month, the number of Persons and
        // the report type's name.
        Log(report.Institution.Id, report.ToD.Year, report.ToD.Month,
            report.Persons.Count, sendResult.IsValid, report.ReportType.ToString());
    }
    
    public void Log(string mandant, int year, int month, int resultCount, bool isValid, string reportType)
    {
        // Disposing the connection at the end of the using block closes it; Dapper's Execute opens
        // a closed connection itself.
        using (var cnn = new System.Data.SqlClient.SqlConnection(_connectionstring))
        {
            var sql = """
                INSERT tblVodamepLog(Mandant, Jahr, Monat, ErgebnisAnzahl, IsValid, BerichtTyp)
                VALUES(@Mandant, @Year, @Month, @ResultCount, @IsValid, @ReportType);
                """;

            // The anonymous object's property names must match the @ parameters in the SQL text,
            // or Dapper cannot bind them.
            cnn.Execute(sql, new { Mandant = mandant, Year = year, Month = month, ResultCount = resultCount, IsValid = isValid, ReportType = reportType });
        }
    }
}
