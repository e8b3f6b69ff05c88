namespace Ixletor.Db.RestApi;

/// <summary>
/// Reads a login token of the form "&lt;guid&gt;~&lt;database&gt;" (LoginMiddleware joins token and
/// database with '~').
/// </summary>
public static class GuidWithDatabaseParser
{
    public static bool Parse(string tokenWithTenant, out Guid guid, out string database)
    {
        guid = Guid.Empty;
        database = string.Empty;
        var parts = (tokenWithTenant ?? string.Empty).Split('~', 2);
        if (parts.Length != 2 || string.IsNullOrWhiteSpace(parts[1]) || !Guid.TryParse(parts[0], out guid))
            return false;
        database = parts[1];
        return true;
    }
}
