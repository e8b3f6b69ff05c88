using Ixletor.App.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Ixletor.Server.Controllers;

/// <summary>
/// Login (sign-in at the identity server, the chosen database passed as acr value "db") and
/// Logout (tells the open circuits of the user, drops the cookie and signs out at the identity server).
/// </summary>
[IgnoreAntiforgeryToken]
public class AccountController(LogoutNotificationService logoutNotificationService) : Controller
{
    [AllowAnonymous]
    [HttpGet("Login")]
    public IActionResult Login(string? db, string? token)
    {
        var properties = new AuthenticationProperties { RedirectUri = Url.Content("~/") };
        if (!string.IsNullOrEmpty(db))
            properties.Items["db"] = db;
        if (!string.IsNullOrEmpty(token))
            properties.Items["token"] = token;
        return Challenge(properties, OpenIdConnectDefaults.AuthenticationScheme);
    }

    [AllowAnonymous]
    [HttpGet("Logout")]
    [HttpPost("Logout")]
    public async Task<IActionResult> Logout()
    {
        var result = await HttpContext.AuthenticateAsync(CookieAuthenticationDefaults.AuthenticationScheme);
        if (result is not { Succeeded: true })
            return Redirect("~/");
        var sub = result.Principal.FindFirst("sub")?.Value;
        if (!string.IsNullOrEmpty(sub))
            logoutNotificationService.Notify(sub);
        await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
        return SignOut(new AuthenticationProperties { RedirectUri = Url.Content("~/") }, OpenIdConnectDefaults.AuthenticationScheme);
    }
}
