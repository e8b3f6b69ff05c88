using System.Security.Claims;

namespace Ixletor.Db.RestApi;

/// <summary>
/// The subject claim of a signed-in carer is "PflegerID&amp;server&amp;database".
/// </summary>
public static class ClaimsHelper
{
    public const string SubjectClaimType = "sub";

    public static Claim GetSubjectClaim(int pflegerId, string dataSource, string database)
        => new(SubjectClaimType, $"{pflegerId}&{dataSource}&{database}");

    /// <summary>
    /// Splits the subject claim into carer id, server and database; the database part keeps any
    /// further '&amp;'. A missing or malformed subject gives Id 0 and empty parts.
    /// </summary>
    public static (int Id, string Server, string Database) SplitSubject(ClaimsPrincipal? principal)
    {
        var sub = principal?.FindFirst(SubjectClaimType)?.Value;
        if (string.IsNullOrEmpty(sub))
            return (0, string.Empty, string.Empty);
        var parts = sub.Split('&', 3);
        int.TryParse(parts[0], out var id);
        return (id, parts.Length > 1 ? parts[1] : string.Empty, parts.Length > 2 ? parts[2] : string.Empty);
    }

    public static int GetUserId(ClaimsPrincipal? principal) => SplitSubject(principal).Id;
}
