/*
 * Parses the configured SQL Server connection strings once. ForLogin hands out copies that use a
 * fixed login user. SetCredentials copies the stored credentials into a builder that targets the
 * same server and database.
 */
using Microsoft.Data.SqlClient;

namespace Ixletor.App.Services;

public class ConnectionstringsProvider
{
    private readonly SqlConnectionStringBuilder[] _connectionStrings;

    public ConnectionstringsProvider(string[] connectionstrings)
    {
        _connectionStrings = connectionstrings
            .Select(x => new SqlConnectionStringBuilder(x))
            .ToArray();
    }

    public string[] ForLogin()
    {
        // Each copy is a new builder, so the stored builders keep their own credentials.
        var parsed = _connectionStrings
            .Select(x => new SqlConnectionStringBuilder(x.ConnectionString)
            {
                UserID = "TransdokStart",
                Password = "",
                IntegratedSecurity = false
            }.ConnectionString)
            .ToArray();

        return parsed;
    }

    public void SetCredentials(SqlConnectionStringBuilder builder)
    {
        // The match compares DataSource and InitialCatalog case-sensitively and takes the first
        // hit. With no hit, the builder keeps its own credentials.
        var found = _connectionStrings
            .Where(x => string.Equals(x.DataSource, builder.DataSource))
            .Where(x => string.Equals(x.InitialCatalog, builder.InitialCatalog))
            .FirstOrDefault();

        if (found != null)
        {
            builder.IntegratedSecurity = found.IntegratedSecurity;
            builder.UserID = found.UserID;
            builder.Password = found.Password;
        }
    }
}
