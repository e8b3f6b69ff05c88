/*
 * Supplies the current user's ClaimsPrincipal to services, for example the DataContext delegate
 * that reads the 'sub' claim.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Http;
using Ixletor.Db.Security;

namespace Ixletor.App.Services;

public class AuthenticationContext : IAuthenticationContext
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly AuthenticationStateProvider _authenticationStateProvider;
    public AuthenticationContext(AuthenticationStateProvider authenticationStateProvider, IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
        _authenticationStateProvider = authenticationStateProvider;
    }

    public async Task<ClaimsPrincipal> GetPrincipal()
    {
        var result = _httpContextAccessor.HttpContext?.User;
        // The principal comes from the HTTP request when one is available. The authentication
        // state provider is used when HttpContext or its User is null.
        result ??= (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
        return result;
    }
}
