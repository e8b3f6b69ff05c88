/*
 * Command-line options for the tool, filled in by PowerArgs from its attributes. They cover the
 * report type and period, the SQL Server connection, the settings JSON, an optional target URL
 * with its credentials, and a debug output directory. GetSqlServerCS turns the server, database
 * and credential options into a connection string.
 */
namespace dalnono;

using PowerArgs;
using Vodamep.ReportBase;


public class Args
{
    [ArgRequired]
    public ReportType Type { get; set; }
    
    /// <summary>
    /// PowerArgs rejects Month values outside 1 to 12; Year has no range attribute, so any integer
    /// is accepted.
    /// </summary>
    [ArgRange(1,12)]
    public int Month { get; set; }
        
    public int Year { get; set; }

    [DefaultValue(".")]
    [ArgDescription("SQL-Server")]
    public string Server { get; set; }
        
    [ArgRequired]
    [ArgDescription("SQL-Server Datenbank")]
    public string Database { get; set; }

    [ArgDescription("SQL-Server Benutzer")]
    public string User { get; set; }

    [ArgDescription("SQL-Server Kennwort")]
    public string Password { get; set; }

    /// <summary>
    /// Shortcuts such as SJ, AU, AP and DD give shorter command-line names for these options.
    /// </summary>
    [ArgShortcut("SJ")]
    [ArgRequired]
    [ArgDescription("Einstellungen im JSON-Format")]
    public string SettingsAsJson { get; set; }

    [ArgDescription("URL zum Senden: Wenn angegeben, wird geprüfte Meldung gesendet")]
    public string Address  { get; set; }

    [ArgShortcut("AU")]
    [ArgDescription("Benutzer zum Senden")]
    public string AddressUser { get; set; }
    
    [ArgShortcut("AP")]
    [ArgDescription("Kennwort zum Senden")]
    public string AddressPassword { get; set; }

    [ArgShortcut("DD")]
    [ArgDescription("Verzeichnis zur Ausgabe des Reports als Datei für Debug-Zwecke")]
    public string DebugDir { get; set; }

    /// <summary>
    /// An empty or null User selects Windows integrated authentication; otherwise User and Password
    /// are used as a SQL login. Both forms set TrustServerCertificate=True.
    /// </summary>
    public string GetSqlServerCS()
    {
        return string.IsNullOrEmpty(User) 
            ? $"Server={Server};Database={Database};Trusted_Connection=True;TrustServerCertificate=True" 
            : $"Server={Server};Database={Database};User Id={User};Password={Password};TrustServerCertificate=True";
    }
}
