/*
 * Handles token login requests: it reads token and db from the query string and asks the injected
 * ITokenHandler for claims and a use case. On success it raises the login event, signs in under
 * the TokenLogin scheme and redirects to the page for that use case. Every other outcome signs out
 * of that scheme and redirects to the app root with an error marker.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Security.Claims;

namespace Ixletor.AppV;

public class LoginMiddleware
{
    public LoginMiddleware(RequestDelegate _)
    {
    }

    public async Task InvokeAsync(HttpContext httpContext, ITokenHandler td45TokenHandler, AccountEventService accountEventService, ILogger<LoginMiddleware> logger)
    {
        logger.LogDebug("Invoke LoginMiddleware");
        string? token = httpContext.Request.Query["token"].FirstOrDefault();
        string? database = httpContext.Request.Query["db"].FirstOrDefault();
        string base_path = $"{httpContext.Request.Scheme}://{httpContext.Request.Host}{httpContext.Request.PathBase.ToString().Replace("/logintoken", "", StringComparison.OrdinalIgnoreCase)}";

        if (!String.IsNullOrEmpty(token))
        {
            // The database name is appended after a tilde, so token T and db Main are passed on as
            // T~Main.
            string tokenWithTenant = String.IsNullOrEmpty(database) ? token : $"{token}~{database}";
            (Claim[] Claims, TdUseCases UseCases) = await td45TokenHandler.Get(tokenWithTenant);
            if (Claims != null && Claims.Length > 0)
            {
                var identity = new ClaimsIdentity(Claims, "auth");
                var principal = new System.Security.Claims.ClaimsPrincipal(identity);
                var s = new LoginEventArgs { UserId = ClaimsHelper.GetUserId(principal) };
                await accountEventService.RaiseEventAsync(s);
                await httpContext.SignInAsync("TokenLogin", principal);
                switch (UseCases)
                {
                    case TdUseCases.DruckenStat: httpContext.Response.Redirect($"{base_path}/Drucken/Belegung", permanent: false); break;
                    case TdUseCases.DatenmeldungSenden: httpContext.Response.Redirect($"{base_path}/Datenmeldung/Senden", permanent: false); break;
                    default: httpContext.Response.Redirect($"{base_path}/", permanent: false); break;
                }
                // Returning here skips the sign-out and error redirect below.
                return;
            }
        }

        logger.LogDebug("LoginMiddleware with loginerror");
        await httpContext.SignOutAsync("TokenLogin");
        httpContext.Response.Redirect($"{base_path}/?error", permanent: false);
    }
}
