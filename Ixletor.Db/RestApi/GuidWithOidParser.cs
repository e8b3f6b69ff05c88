using System.Text.RegularExpressions;

namespace Ixletor.Db.RestApi;

/// <summary>
/// Reads a login token of the form "&lt;guid&gt;~&lt;facility OID&gt;", the OID being dotted numbers
/// (e.g. 1.2.40.0.34.99.4613).
/// </summary>
public static partial class GuidWithOidParser
{
    [GeneratedRegex(@"^[0-9]+(\.[0-9]+)+$")]
    private static partial Regex OidPattern();

    public static bool Parse(string tokenWithTenant, out Guid guid, out string oid)
    {
        guid = Guid.Empty;
        oid = string.Empty;
        var parts = (tokenWithTenant ?? string.Empty).Split('~', 2);
        if (parts.Length != 2 || !OidPattern().IsMatch(parts[1]) || !Guid.TryParse(parts[0], out guid))
            return false;
        oid = parts[1];
        return true;
    }
}
