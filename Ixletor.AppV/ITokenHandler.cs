/*
 * Resolves a token that carries a tenant into its claims and a TdUseCases value.
 */
using System.Security.Claims;

namespace Ixletor.AppV;

public interface ITokenHandler
{
    Task<(Claim[] Claims, TdUseCases UseCases)> Get(string tokenWithTenant);
}
