/*
 * Parses the configured SQL connection strings once. It can return them with a fixed login user,
 * or copy stored credentials onto a builder whose server and database match.
 */
using Microsoft.Data.SqlClient;

namespace Ixletor.AppV.Services;

public class ConnectionstringsProvider
{
    #region Public Properties

    private readonly SqlConnectionStringBuilder[] _connectionStrings;

    #endregion

    public ConnectionstringsProvider(string[] connectionstrings)
    {
        _connectionStrings = connectionstrings.Select(x => new SqlConnectionStringBuilder(x)).ToArray();
    }

    #region Public Methods

    public string[] ForLogin()
    {
        // Each copy keeps server and database but replaces the user, clears the password and turns
        // off integrated security. Output order follows input order.
        var result =  _connectionStrings.Select(x => new SqlConnectionStringBuilder(x.ConnectionString) { UserID = "TransdokStart", Password = "", IntegratedSecurity = false }.ConnectionString).ToArray();
        return result;
    }
    public void SetCredentials(SqlConnectionStringBuilder builder)
    {
        // Matching is exact and case-sensitive on data source and catalog; the first match wins.
        // With no match the builder is left unchanged.
        var cs = _connectionStrings.Where(x => string.Equals(x.DataSource, builder.DataSource)).Where(x => string.Equals(x.InitialCatalog, builder.InitialCatalog)).FirstOrDefault();
        if (cs != null)
        {
            builder.IntegratedSecurity = cs.IntegratedSecurity;
            builder.UserID = cs.UserID;
            builder.Password = cs.Password;
        }
    }
        
    #endregion
}
