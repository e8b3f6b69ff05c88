/*
 * Turns a login token string into claims and a use case. ParseToken splits the string into a GUID
 * and a tenant taken from the settings. The protected Get then checks the GUID with a stored
 * procedure on that tenant's database and adds a pvalue claim for the returned user id. Each
 * failure path logs and returns empty claims with TdUseCases.None instead of throwing.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using System.Security.Claims;
using Ixletor.Db.RestApi;

namespace Ixletor.AppV;

public class Td45TokenHandler : ITokenHandler
{
    private TdSettings _settings;
    private ILogger<Td45TokenHandler> _logger;

    public Td45TokenHandler(TdSettings settings, ILogger<Td45TokenHandler> logger)
    {
        _settings = settings;
        _logger = logger;
    }

    public async Task<(Claim[] Claims, TdUseCases UseCases)> Get(string tokenWithTenant)
    {
        (Guid token, TenantConfig? tenant) = ParseToken(tokenWithTenant);

        // ParseToken returns Guid.Empty when none of its formats match.
        if (token == Guid.Empty)
        {
            _logger.LogWarning("no token");
            return ([], TdUseCases.None);
        }

        // ParseToken replaces a missing tenant with a new TenantConfig, so on this path the
        // null-tenant check in the overload is never reached.
        return await Get(token, tenant);
    }

    protected (Guid guid, TenantConfig tenant) ParseToken(string tokenWithTenant)
    {
        TenantConfig? tenant = null;
        Guid result = Guid.Empty;

        _logger.LogDebug("Parsetoken");
        // Formats are tried in order: GUID with oid suffix, GUID with database suffix, then a bare
        // GUID; the first parser that succeeds decides the tenant.
        if (GuidWithOidParser.Parse(tokenWithTenant, out var guid, out var oid))
        {
            _logger.LogDebug("GuidWithOidParser");
            tenant = _settings.Tenants.Where(x => x.Facility.Oid == oid).FirstOrDefault();
            result = guid;
        }
        else if (GuidWithDatabaseParser.Parse(tokenWithTenant, out var g, out var dbstr))
        {
            tenant = _settings.Tenants.Where(x => String.Equals(x.Database, dbstr, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            // Falls back to the first tenant when no database name matches or only one tenant is
            // configured, e.g. T~Other with tenants A and B resolves to A.
            if (tenant == null || _settings.Tenants.Count == 1)
            {
                tenant = _settings.Tenants.First();
                dbstr = tenant.Database;
            }

            _logger.LogDebug("GuidWithDatabaseParser {db}, {tenant}", dbstr, tenant?.Facility?.Name);
            result = g;
        }
        else if (Guid.TryParse(tokenWithTenant, out var g1))
        {
            _logger.LogDebug("Guid");
            result = g1;
            // A bare GUID names no tenant, so one is chosen only when exactly one is configured.
            if (_settings.Tenants.Count == 1)
            {
                tenant = _settings.Tenants.First();
            }
        }

        if (result == Guid.Empty)
        {
            _logger.LogWarning("Failed to parse token");
        }

        return (result, tenant ?? new());
    }

    protected virtual async Task<(Claim[], TdUseCases UseCases)> Get(Guid token, TenantConfig? tenant)
    {
        if (tenant == null)
        {
            _logger.LogWarning("no tenant");
            return ([], TdUseCases.None);
        }

        _logger.LogDebug("Check if Token valid");
        try
        {
            // The connection string is looked up by the tenant's database name.
            var cs = _settings.GetConnectionString(tenant.Database);
            if (String.IsNullOrEmpty(cs))
            {
                _logger.LogWarning("Failed to get connectionstring '{database}'", tenant.Database);
                return ([], TdUseCases.None);
            }

            // The connection stays open for the token check and for the claim query in
            // GetPflegerClaims.
            using (SqlConnection c = new SqlConnection(cs!))
            {
                await c.OpenAsync();
                using (SqlCommand cmd = new SqlCommand("dbo.proctblPflegerTokenCheck", c))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Token", SqlDbType.UniqueIdentifier) { Value = token, Direction = ParameterDirection.Input });
                    cmd.Parameters.Add(new SqlParameter("@PflegerId", SqlDbType.Int) { Direction = ParameterDirection.Output });
                    cmd.Parameters.Add(new SqlParameter("@SeniorId", SqlDbType.Int) { Direction = ParameterDirection.Output });
                    cmd.Parameters.Add(new SqlParameter("@HostId", SqlDbType.Int) { Direction = ParameterDirection.Output });
                    cmd.Parameters.Add(new SqlParameter("@UseCase", SqlDbType.Int) { Direction = ParameterDirection.Output });

                    _ = await cmd.ExecuteNonQueryAsync();

                    // An output parameter that the procedure leaves null comes back as DBNull, so
                    // the type check rejects the token before the casts below.
                    if (cmd.Parameters["@PflegerId"].Value.GetType() != typeof(int))
                    {
                        _logger.LogError("no value for @PflegerId ");
                        return ([], TdUseCases.None);
                    }
                    if (cmd.Parameters["@UseCase"].Value.GetType() != typeof(int))
                    {
                        _logger.LogError("no value for @UseCase ");
                        return ([], TdUseCases.None);
                    }

                    int pfleger_id = (int)cmd.Parameters["@PflegerId"].Value;
                    int use_case = (int)cmd.Parameters["@UseCase"].Value;
                    // The server name is read from the connection string for the subject claim.
                    var sb = new SqlConnectionStringBuilder(cs);
                    var claims = new List<Claim>() { ClaimsHelper.GetSubjectClaim(pfleger_id, sb.DataSource, tenant.Database),
                                                     new Claim("db", tenant.Database) };
                    claims.AddRange(await GetPflegerClaims(c, pfleger_id));

                    // Claims with an empty value are dropped; use_case is cast without range
                    // checks, so an unknown number reaches the middleware's default redirect.
                    return (claims.Where(x => !string.IsNullOrEmpty(x.Value)).ToArray(), (TdUseCases)use_case);
                }
            }
        }
        catch (Exception e)
        {
            // Connection, SQL and cast errors all end here as an empty result.
            _logger.LogError(e, "Check Token");
            return ([], TdUseCases.None);
        }

    }

    private async Task<Claim[]> GetPflegerClaims(SqlConnection c, int pflegerId)
    {
        // Reads one computed value for the given user id.
        const string sqlStr = $"""
            Select dbo.fnTdPValue(p.PflegerID) as PValue 
            from tblPfleger p 
            Where p.PflegerID = @pflegerid
            """;

        using (SqlCommand cmd = new SqlCommand(sqlStr, c))
        {
            cmd.Parameters.Add(new SqlParameter("@pflegerid", SqlDbType.Int) { Value = pflegerId });

            using (var reader = await cmd.ExecuteReaderAsync())
            {
                // No row for the id means no pvalue claim, but the login can still succeed with
                // the other claims.
                if (!reader.Read())
                {
                    _logger.LogWarning("Failed to read '{pflegerId}'", pflegerId);
                    return [];
                }
                // The value must be a boxed long; a null or another numeric type gives the claim
                // value 0.
                var resultClaims = new[]
                {
                        new Claim("pvalue", $"{(reader["PValue"] as long?)??0}"),
                    };
                reader.Close();
                return resultClaims;
            }
        }
    }
}
