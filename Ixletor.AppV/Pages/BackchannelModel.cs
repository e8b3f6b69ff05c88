/*
 * Takes a form POST carrying a logout_token field and validates it as a JWT against the OpenID
 * Connect provider's published configuration. If the token passes, its sub claim goes to
 * LogoutNotificationService. A request is dropped without notifying anyone if the field is
 * missing, the token fails validation, or the token has no sub claim.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.AppV.Services;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace Ixletor.AppV.Pages;

// Called by the identity provider (OIDC back-channel logout) to notify
// the logout of a user whose SSO session ended.
[IgnoreAntiforgeryToken]
[AllowAnonymous]
public class BackchannelModel : PageModel
{
    private readonly LogoutNotificationService _logoutNotificationService;

    public BackchannelModel(LogoutNotificationService logoutNotificationService)
    {
        _logoutNotificationService = logoutNotificationService;
    }

    public async Task OnPostAsync()
    {
        if (HttpContext.Request.Form.TryGetValue("logout_token", out var token))
        {
            var lToken = await ValidateLogoutTokenAsync(token.ToString());
            if (lToken == null)
            {
                return;
            }
            // notify user logout
            var vUserId = lToken.Claims.Where(x => x.Type == "sub").Select(x => x.Value).FirstOrDefault();
            // A token that validates but has no sub claim is accepted yet triggers no
            // notification.
            if (!string.IsNullOrEmpty(vUserId))
            {
                _logoutNotificationService.Notify(vUserId);
            }
        }
    }

    private async Task<JwtSecurityToken?> ValidateLogoutTokenAsync(string token)
    {
        // The options are looked up by the name "OpenIdConnect", so this name must match the one
        // the OIDC handler was registered under.
        var lOptions = HttpContext.RequestServices
            .GetRequiredService<IOptionsMonitor<OpenIdConnectOptions>>()
            .Get("OpenIdConnect");
        // The configuration manager caches the discovery document and signing keys between calls.
        // RequestAborted cancels a fetch if the caller goes away.
        var lConfiguration = await lOptions.ConfigurationManager!.GetConfigurationAsync(HttpContext.RequestAborted);
        // Validation checks the issuer, the audience (this client's id) and the signature. Because
        // RequireExpirationTime is off, a token without exp still passes, but a token that has exp
        // is still checked for lifetime.
        var lParameters = new TokenValidationParameters
        {
            ValidIssuer = lConfiguration.Issuer,
            ValidAudience = lOptions.ClientId,
            IssuerSigningKeys = lConfiguration.SigningKeys,
            RequireExpirationTime = false
        };
        try
        {
            // ValidateToken throws when any check fails. The as-cast gives null if the validated
            // token isn't a JwtSecurityToken.
            new JwtSecurityTokenHandler().ValidateToken(token, lParameters, out var lValidatedToken);
            return lValidatedToken as JwtSecurityToken;
        }
        catch (Exception ex) when (ex is SecurityTokenException or ArgumentException)
        {
            // Only security-token and argument errors become null, which OnPostAsync treats as
            // "ignore". Any other exception propagates.
            return null;
        }
    }
}
