/*
 * Holds connection strings by name, tenant configs and realms. Connection strings resolve by
 * database name, falling back to the td45 entry. A user's first "db" claim selects the tenant
 * whose facility or Gnv is returned, with a new empty object when none matches.
 */
using Microsoft.Data.SqlClient;
using System.Security.Claims;

namespace Ixletor.AppV;

public class TdSettings
{
    #region Const

    public const string CsNametd45 = "td45";

    #endregion
        
    #region Public Properties

    public string IdSrv { get; set; } = string.Empty;
    public string ElgaClientSecret { get; set; } = string.Empty;

    public Dictionary<string, string> ConnectionStrings { get; } = new();

    public Realm Application { get; init; } = new();

    public List<TenantConfig> Tenants { get; } = new();

    public List<Realm> Gdas { get; } = new();

    #endregion

    #region Public Methods

    /// <summary>
    /// An empty name returns an empty string. Example: "abc" without its own entry uses td45's
    /// string, and if that has no Initial Catalog, "abc" is filled in. With neither entry, the
    /// result holds only the catalog.
    /// </summary>
    public string GetConnectionString(string database)
    {
        if (string.IsNullOrEmpty(database))
            return string.Empty;

        var cs = ConnectionStrings.TryGetValue(database, out string? s) ? s :
            ConnectionStrings.TryGetValue(CsNametd45, out string? s1) ? s1 : string.Empty;

        var b = new SqlConnectionStringBuilder(cs);
        if (string.IsNullOrEmpty(b.InitialCatalog))
            b.InitialCatalog = database;
        return b.ConnectionString;
    }

    public Realm GetGda(ClaimsPrincipal user)
    {
        // A missing db claim gives null, and Equals against null is false, so no tenant matches
        // and an empty Realm is returned.
        var db = user.Claims.Where(x => x.Type == "db").Select(x => x.Value).FirstOrDefault();
        return Tenants.Where(x => x.Database.Equals(db, StringComparison.OrdinalIgnoreCase)).Select(x => x.Facility).FirstOrDefault() ?? new Realm();
    }
        
    public Gnv GetGnv(ClaimsPrincipal user)
    {
        var db = user.Claims.Where(x => x.Type == "db").Select(x => x.Value).FirstOrDefault();
        return Tenants.Where(x => x.Database.Equals(db, StringComparison.OrdinalIgnoreCase)).Select(x => x.Gnv).FirstOrDefault() ?? new Gnv();
    }

    #endregion
}

public class Gnv
{
    public string BasePath { get; set; } = string.Empty;
}

public class Realm
{
    public string Name { get; set; } = string.Empty;
    public string Oid { get; set; } = string.Empty;
    public string Gnv { get; set; } = string.Empty;
    public string Street { get; set; } =  string.Empty;
    
    public string City { get; set; } = string.Empty;
}

public class TenantConfig
{
    /// <summary>
    /// Get-only, so configuration binding fills this existing instance rather than replacing it.
    /// </summary>
    public Realm Facility { get; } = new();

    public string Database { get; set; } = string.Empty;

    public Gnv Gnv { get; set; } = new();
}
