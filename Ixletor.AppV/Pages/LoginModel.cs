/*
 * Login page. GET stores the optional db and token query values and sets the return address to the
 * app root. POST starts a challenge on Constants.AuthenticationScheme that carries these values
 * and the posted redirect address.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Ixletor.AppV.Pages;

public class LoginModel : PageModel
{
    public string? RedirectUri { get; set; }

    public string? Db { get; set; }
    public string? Token { get; set; }

    public Task OnGetAsync(string? db, string? token)
    {
        RedirectUri = Url.Content("~/");
        Db = db;
        Token = token;
        return Task.CompletedTask;
    }

    public async Task OnPostAsync(string? redirectUri, string? db, string? token)
    {
        RedirectUri = redirectUri;
        Db = db;
        Token = token;
        var lAuthenticationProperties = new AuthenticationProperties { RedirectUri = redirectUri };
        // db and token go into the properties' Items, where the authentication handler and its
        // events can read them. Null or empty values are left out.
        if (!string.IsNullOrEmpty(Db))
        {
            lAuthenticationProperties.Items.Add("db", db);
        }
        if (!string.IsNullOrEmpty(token))
        {
            lAuthenticationProperties.Items.Add("token", token);    
        }

        await HttpContext.ChallengeAsync(Constants.AuthenticationScheme, lAuthenticationProperties);
    }
}
