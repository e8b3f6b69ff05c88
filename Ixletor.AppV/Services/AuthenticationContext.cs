/*
 * Resolves the current user from the HTTP context when one exists, otherwise from the Blazor
 * authentication state provider.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Http;

using System.Security.Claims;

namespace Ixletor.AppV.Services;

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
        var p = _httpContextAccessor.HttpContext?.User;
        
        // The provider is only asked when there is no HttpContext or its User is null.
        p ??= (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
        return p;
    }
}
