// Stand-in for SQL Server on PostgreSQL: the seam the data layer calls (connection strings, borrowed connections, T-SQL translation).
using System.Data.Common;
using Npgsql;

namespace Microsoft.Data.SqlClient;

public static class SqlServerStandIn
{
    /// <summary>
    /// SQL Server connection string (Server=host,port;Database=db;User ID=u;Password=p) to an Npgsql one.
    /// Integrated Security leaves user and password to PostgreSQL's environment (PGUSER, PGPASSWORD, .pgpass).
    /// </summary>
    public static string ToNpgsql(string sqlServerConnectionString)
    {
        var b = new SqlConnectionStringBuilder(sqlServerConnectionString);
        var n = new NpgsqlConnectionStringBuilder();
        string ds = b.DataSource.Trim();
        if (ds.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) ds = ds.Substring(4);
        string host = ds, port = null;
        int comma = ds.IndexOf(',');
        if (comma >= 0) { host = ds.Substring(0, comma).Trim(); port = ds.Substring(comma + 1).Trim(); }
        int slash = host.IndexOf('\\');
        if (slash >= 0) host = host.Substring(0, slash);
        if (host is "" or "." or "(local)" or "localhost") host = "localhost";
        n.Host = host;
        n.Port = port != null ? int.Parse(port) : 5432;
        if (b.InitialCatalog.Length > 0) n.Database = b.InitialCatalog;
        if (!b.IntegratedSecurity)
        {
            if (b.UserID.Length > 0) n.Username = b.UserID;
            if (b.Password.Length > 0) n.Password = b.Password;
        }
        if (b.TryGetValue("Connect Timeout", out var t)) n.Timeout = Convert.ToInt32(t);
        if (b.TryGetValue("Application Name", out var app)) n.ApplicationName = Convert.ToString(app);
        // SQL Server reads '31.12.2077' day first (German language setting) and GETDATE() is the server's local time.
        n.Options = "-c DateStyle=ISO,DMY";
        if (TimeZoneInfo.Local.HasIanaId && TimeZoneInfo.Local.Id != "Local") n.Timezone = TimeZoneInfo.Local.Id;
        return n.ConnectionString;
    }

    /// <summary>
    /// A connection over an Npgsql connection (EF's) whose commands translate T-SQL; it shares that connection
    /// and closes it only when it opened it itself.
    /// </summary>
    public static DbConnection Wrap(DbConnection npgsqlConnection)
    {
        if (npgsqlConnection is SqlConnection s) return s;
        var n = (NpgsqlConnection)npgsqlConnection;
        if (n.State == System.Data.ConnectionState.Open) BuiltIns.Ensure(n);
        return new SqlConnection(n);
    }

    /// <summary>T-SQL (no IF/DECLARE/EXEC of procedures) to PostgreSQL; @name parameters stay as Npgsql named placeholders.</summary>
    public static string Translate(string tsql) => TSql.Translate(tsql);
}
