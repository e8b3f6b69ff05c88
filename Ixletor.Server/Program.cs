/*
 * Sets up and starts the web host. Every thread uses the de-DE culture, and the host gets Blazor
 * server components, cookie sign-in through the OpenID Connect code flow, the app and reporting
 * services, validators, controllers and a hosted worker fed with the non-empty connection strings.
 * After the build, the middleware order matters: path base and forwarded headers before routing,
 * and authentication before authorization and antiforgery.
 */
using System.Globalization;
using Ixletor.App.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Security;
using Ixletor.Db.Validators;
using Ixletor.Reporting.Controllers;
using Majorsoft.Blazor.Components.Common.JsInterop;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OAuth.Claims;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.HttpOverrides;

namespace Ixletor.Server;

/// <summary>
/// Hosts the administration app (Ixletor.App) at "/": sign-in at the identity server (IdSrv:Endpoint),
/// the tenant databases of ConnectionStrings brought to the current schema at start.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        // Setting both the default-thread and the current culture makes this thread and threads
        // started later format dates and numbers as de-DE.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");

        var builder = WebApplication.CreateBuilder(args);
        // Serves the referenced projects' assets (_content/...) from the build output in every environment.
        builder.WebHost.UseStaticWebAssets();
        var services = builder.Services;
        var configuration = builder.Configuration;

        services.AddRazorComponents().AddInteractiveServerComponents();
        // UseForwardedHeaders below only applies proxy headers for scheme, host and client address
        // once they are enabled here.
        services.Configure<ForwardedHeadersOptions>(o => o.ForwardedHeaders = ForwardedHeaders.All);

        var idSrv = configuration.GetValue<string>("IdSrv:Endpoint");
        services.AddAuthentication(o =>
            {
                // Requests are read from the cookie, and a challenge goes to the identity server,
                // so an anonymous user hitting a protected page is redirected there.
                o.DefaultScheme = CookieAuthenticationDefaults.AuthenticationScheme;
                o.DefaultChallengeScheme = OpenIdConnectDefaults.AuthenticationScheme;
            })
            .AddCookie()
            .AddOpenIdConnect(o =>
            {
                o.Authority = idSrv;
                o.RequireHttpsMetadata = false;
                o.ClientId = "transdok_v";
                o.ClientSecret = configuration.GetValue<string>("IdSrv:ClientSecrets:transdok_v");
                o.SignInScheme = CookieAuthenticationDefaults.AuthenticationScheme;
                o.ResponseType = "code";
                o.UsePkce = true;
                o.ResponseMode = "query";
                o.SaveTokens = true;
                o.GetClaimsFromUserInfoEndpoint = true;
                // Claim names stay as issued, so "sub" and "name" keep their names; the
                // NameClaimType below and FindFirst("sub") in AccountController.Logout rely on
                // that.
                o.MapInboundClaims = false;
                o.TokenValidationParameters.NameClaimType = "name";
                // Copies the "pvalue" key of the userinfo JSON into a claim of the same name.
                o.ClaimActions.Add(new JsonKeyClaimAction("pvalue", "pvalue", "pvalue"));
                o.RemoteSignOutPath = "/signout-oidc";
                // Plain http on localhost: the correlation and nonce cookies must not demand https.
                o.CorrelationCookie.SameSite = o.NonceCookie.SameSite = SameSiteMode.Lax;
                o.CorrelationCookie.SecurePolicy = o.NonceCookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
                o.Events.OnRedirectToIdentityProvider = ctx =>
                {
                    var keys = new[] { "db", "token" };
                    // Only the "db" and "token" items that AccountController.Login puts in the
                    // properties are sent. For example, db "a" and token "t" give AcrValues "db:a
                    // token:t", and neither gives an empty string.
                    ctx.ProtocolMessage.AcrValues = string.Join(" ", ctx.Properties.Items.Where(x => keys.Contains(x.Key)).Select(x => x.Key + ":" + x.Value));
                    return Task.CompletedTask;
                };
            });
        services.AddAuthorization();
        services.AddCascadingAuthenticationState();
        services.AddHttpContextAccessor();

        services.AddIxletorApp();
        services.AddIxletorReporting();
        services.AddTransient<IAuthenticationContext, AuthenticationContext>();
        services.AddScoped<TokenProvider>();
        // Connection strings with an empty value are skipped.
        services.AddSingleton(new ConnectionstringsProvider(configuration.GetSection("ConnectionStrings").GetChildren()
            .Select(x => x.Value).Where(x => !string.IsNullOrEmpty(x)).ToArray()!));
        services.Configure<Deprecated>(configuration.GetSection("Deprecated"));
        services.AddJsInteropExtensions();
        services.AddTransient<FluentValidation.IValidator<TblSenior1>, tblSenior1Validator>();
        services.AddTransient<FluentValidation.IValidator<TblSeniorAbwesenheit>, TblSeniorAbwesenheitValidator>();
        services.AddTransient<FluentValidation.IValidator<TblSenior>, TblSeniorValidator>();
        services.AddControllers().AddApplicationPart(typeof(ReportsController).Assembly);

        // Uses the same filter as the provider above, so the worker and the provider see the same
        // tenants.
        var tenants = configuration.GetSection("ConnectionStrings").GetChildren().Select(x => x.Value)
            .Where(x => !string.IsNullOrEmpty(x)).ToArray();
        services.AddHostedService(sp => new DbUp.Worker(tenants!, sp.GetRequiredService<ILogger<DbUp.Worker>>()));

        var app = builder.Build();
        var virtualPath = configuration.GetValue<string>("Hosting:VirtualPath");
        // The path base is set before routing, so routes match once the prefix is removed.
        if (!string.IsNullOrEmpty(virtualPath))
            app.UsePathBase(virtualPath);
        app.UseForwardedHeaders();
        app.UseStaticFiles();
        app.UseRouting();
        app.UseRequestLocalization("de-DE");
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseAntiforgery();
        // Static assets are marked anonymous, so they load before sign-in.
        app.MapStaticAssets().Add(b => b.Metadata.Add(new AllowAnonymousAttribute()));
        app.MapRazorComponents<Pages.App>().AddInteractiveServerRenderMode()
            .AddAdditionalAssemblies(typeof(Ixletor.App.Routes).Assembly);
        app.MapControllers();
        app.Run();
    }
}
