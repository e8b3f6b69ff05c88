/*
 * Signs the current user out for both GET and POST. It authenticates the request, reports the
 * user's sub claim to LogoutNotificationService, clears the two local schemes, then hands off to
 * the OpenID Connect handler for a sign-out at the provider. A request that doesn't authenticate
 * is redirected to "/".
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.AppV.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Ixletor.AppV.Pages;

[IgnoreAntiforgeryToken]
[Authorize]
public class LogoutModel : PageModel
{
    private LogoutNotificationService _logoutNotificationService;

    public LogoutModel(LogoutNotificationService logoutNotificationService)
    {
        _logoutNotificationService = logoutNotificationService;
    }

    public async Task<IActionResult> OnGetAsync()
    {
        return await Logout();
    }

    public async Task<IActionResult> OnPostAsync()
    {
        return await Logout();
    }

    async Task<IActionResult> Logout()
    {
        // The ticket is read before the local sign-out because its Properties still hold the
        // stored id token needed for the provider sign-out.
        var result = await HttpContext.AuthenticateAsync();

        if (result is not { Succeeded: true })
        {
            return Redirect("/");
        }
        
        // notify user logout
        var vUserId = result.Principal.Claims.Where(x => x.Type == "sub").FirstOrDefault()?.Value;
        if (!string.IsNullOrEmpty(vUserId))
        {
            _logoutNotificationService.Notify(vUserId);
        }
            
        // delete local authentication cookie
        // Hint: SignOutAsync does not remove all other cookies when not signing out of
        // the authentication provider (at least for OIDC Authentication)
        await HttpContext.SignOutAsync("Cookies");  
        // Both local schemes are signed out, no matter which one authenticated this request.
        await HttpContext.SignOutAsync("TokenLogin");

        // initiate redirect to OIDC to sign out
        var authProperties = new AuthenticationProperties(new Dictionary<string, string?>
        {
            [".identity_token_hint"] = result.Properties.GetTokenValue("backchannel_id_token")
        })
        {
            // "." sends the user back relative to the current path after the provider has signed
            // them out.
            RedirectUri = "."
        };

        // The id token saved as backchannel_id_token goes to the provider as the identity token
        // hint. If none was saved, the hint is null.
        return SignOut(authProperties, "OpenIdConnect");
    }
}
