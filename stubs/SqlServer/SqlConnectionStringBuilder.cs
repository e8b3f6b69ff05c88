// Stand-in for Microsoft.Data.SqlClient.SqlConnectionStringBuilder: SQL Server keywords and their synonyms, the members the code calls.
using System.Data.Common;

namespace Microsoft.Data.SqlClient;

public sealed class SqlConnectionStringBuilder : DbConnectionStringBuilder
{
    static readonly Dictionary<string, string> Synonyms = new(StringComparer.OrdinalIgnoreCase)
    {
        ["server"] = "Data Source", ["address"] = "Data Source", ["addr"] = "Data Source", ["network address"] = "Data Source", ["data source"] = "Data Source",
        ["database"] = "Initial Catalog", ["initial catalog"] = "Initial Catalog",
        ["uid"] = "User ID", ["user"] = "User ID", ["user id"] = "User ID",
        ["pwd"] = "Password", ["password"] = "Password",
        ["trusted_connection"] = "Integrated Security", ["integrated security"] = "Integrated Security",
        ["timeout"] = "Connect Timeout", ["connection timeout"] = "Connect Timeout", ["connect timeout"] = "Connect Timeout",
        ["app"] = "Application Name", ["application name"] = "Application Name",
    };

    static string Canon(string keyword) => Synonyms.TryGetValue(keyword, out var c) ? c : keyword;

    public SqlConnectionStringBuilder() { }
    public SqlConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }

    /// <summary>
    /// A keyword missing from the synonym table is stored as written, whereas SqlClient's builder
    /// throws ArgumentException for a keyword it does not support.
    /// </summary>
    public override object this[string keyword] { get => base[Canon(keyword)]; set => base[Canon(keyword)] = value; }
    public override bool TryGetValue(string keyword, out object value) => base.TryGetValue(Canon(keyword), out value);
    public override bool ContainsKey(string keyword) => base.ContainsKey(Canon(keyword));
    public override bool Remove(string keyword) => base.Remove(Canon(keyword));

    string Get(string k) => TryGetValue(k, out var v) ? Convert.ToString(v) ?? "" : "";

    public string DataSource { get => Get("Data Source"); set => this["Data Source"] = value; }
    public string InitialCatalog { get => Get("Initial Catalog"); set => this["Initial Catalog"] = value; }
    public string UserID { get => Get("User ID"); set => this["User ID"] = value; }
    public string Password { get => Get("Password"); set => this["Password"] = value; }

    public bool IntegratedSecurity
    {
        get => Get("Integrated Security").ToLowerInvariant() is "true" or "yes" or "sspi";
        set => this["Integrated Security"] = value;
    }
}
