using System.Security.Claims;

namespace Ixletor.Db.Security;

/// <summary>
/// Gives the data layer the signed-in user of the current circuit or request; each web program
/// supplies its own implementation.
/// </summary>
public interface IAuthenticationContext
{
    Task<ClaimsPrincipal> GetPrincipal();
}
