using System.Security.Claims;

namespace Ixletor.AppV;

public interface ITokenHandler
{
    /// <summary>
    /// Yields the claims and the allowed use cases for one token.
    /// </summary>
    Task<(Claim[] claims, TdUseCases tdUseCases)> Get(string tokenWithTenant);
}
