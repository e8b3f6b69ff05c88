/*
 * Sets German culture, registers services and authentication, then builds the request pipeline. A
 * policy scheme sends each request to JWT bearer when its Authorization header starts with "Bearer
 * ". Otherwise it uses the TokenLogin cookie when that cookie is present, or the default cookie.
 * Both cookie schemes forward their challenges to OpenID Connect. Configured connection strings
 * and tenants go into a singleton TdSettings, and a hosted DbUp worker receives each tenant's
 * non-empty resolved connection string. ConfigureOpenIdOptions sends "db" and "token"
 * authentication properties as acr values and turns sign-in failures into redirects.
 */
using System.Globalization;
using Majorsoft.Blazor.Components.Common.JsInterop;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authentication.OAuth.Claims;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Serilog;
using Transdok.Utils.Web;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Validators;
using Ixletor.Reporting;
using Ixletor.Reporting.Controllers;
using Constants = Ixletor.AppV.Constants;

namespace Ixletor.AppV;

public class Program : ProgramBase
{
    public static void Main(string[] args)
    {
        // Set on the starting thread before the host is built, so startup code runs with de-DE
        // formatting.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
        new Program().Run(args);
    }

    #region Public Methods

    public override void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        // The base registrations come first; everything below adds to them.
        base.ConfigureServices(services, configuration);
        
        // With a key directory set, for example "/data", keys persist in "/data/keys/td45" under a
        // fixed application name. Cookies then stay readable across restarts and across instances
        // that share the directory.
        var keyDir = configuration.GetValue<string>("PersistKeysToFileSystem");
        if (!string.IsNullOrEmpty(keyDir))
        {
            var appDir = Path.Combine(keyDir, "td45");
            if (!Directory.Exists(appDir))
                Directory.CreateDirectory(appDir);
            
            var keys = Path.Combine(keyDir, "keys", "td45");
            if (!Directory.Exists(keys))
                Directory.CreateDirectory(keys);
            
            services.AddDataProtection().SetApplicationName("td45").PersistKeysToFileSystem(new DirectoryInfo(keys));
        }
        else
        {
            services.AddDistributedMemoryCache(); //prevent "no IDistributedCache implementation is registered." exception at the Login page
        }
        services.AddRazorPages();
        services.AddRazorComponents().AddInteractiveServerComponents();

        services.Configure<ForwardedHeadersOptions>(options =>
        {
            // Every forwarded header kind is taken from the proxy, and UseForwardedHeaders applies
            // them in the pipeline.
            options.ForwardedHeaders =  ForwardedHeaders.All;
        });
        // Keeps the token's own claim type names instead of mapping them to long framework names.
        System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler.DefaultMapInboundClaims = false;
        var idSrv = configuration.GetValue<string>("IdSrv:Endpoint");
        var transdokSecret = configuration.GetValue<string>("IdSrv:ClientSecrets:transdok_v");
        var virtualPath = configuration.GetValue<string>("Hosting:VirtualPath");
        // An empty virtual path falls back to root so the TokenLogin cookie path is never empty.
        if (string.IsNullOrEmpty(virtualPath)) virtualPath = "/";
        services.AddAuthentication(options =>
            {
                options.DefaultScheme = "SmartScheme";
                options.DefaultChallengeScheme = "SmartScheme";
            })
            .AddPolicyScheme("SmartScheme", "Cookie or Bearer", o =>
            {
                // The header is checked first, so "bearer abc" (case-insensitive) selects JWT even
                // when a TokenLogin cookie is present. With no bearer header, the cookie decides
                // between TokenLogin and the default Cookies scheme.
                o.ForwardDefaultSelector = ctx =>
                {
                    var token = ctx.Request.Headers.Authorization.FirstOrDefault();
                    if (!string.IsNullOrEmpty(token) && token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    {
                        return JwtBearerDefaults.AuthenticationScheme;
                    }
                    if (ctx.Request.Cookies.ContainsKey(".Ixletor.TokenLogin"))
                    {
                        return "TokenLogin";
                    }
                    return CookieAuthenticationDefaults.AuthenticationScheme;
                };
            }) 
            .AddCookie(CookieAuthenticationDefaults.AuthenticationScheme, options =>
            {
               // Unauthenticated requests on this cookie are challenged through OpenID Connect
               // instead of a login page.
               options.ForwardChallenge = Constants.AuthenticationScheme;
            })
            .AddCookie("TokenLogin", options =>
            {
                // This name must match the cookie name the selector checks to pick TokenLogin.
                options.Cookie.Name = ".Ixletor.TokenLogin";
                options.Cookie.Path = virtualPath;
                options.ForwardChallenge = Constants.AuthenticationScheme;
            })
            .AddOpenIdConnect(Constants.AuthenticationScheme, o =>
            {
                ConfigureOpenIdOptions(Constants.AuthenticationScheme, idSrv, "transdok_v", transdokSecret, "/signin-oidc", "/signout-callback-oidc", o);
            })
            .AddJwtBearer(options =>
            {
                // Issuer and signing keys come from this endpoint's discovery metadata.
                options.Authority = idSrv; // IdSrv
        
                options.TokenValidationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters
                {
                    // Only tokens issued for this app's client are accepted.
                    ValidAudience = "transdok_v",
                    NameClaimType = "name"
                };
            });
        services.AddScoped<TokenProvider>();
        // Each ConnectionStrings child is copied by key with null values stored as empty. A
        // missing Tenants section leaves the list empty.
        var tdSettings = new TdSettings();
        foreach (var cs in configuration.GetSection("ConnectionStrings").GetChildren())
        {
            tdSettings.ConnectionStrings.Add(cs.Key, cs.Value ?? string.Empty);   
        }
        var tenants = configuration.GetSection("Tenants").Get<TenantConfig[]>();
        if (tenants != null) tdSettings.Tenants.AddRange(tenants);
        services.AddSingleton(tdSettings);
        services.AddSingleton<AccountEventService>();
        services.AddSingleton<ITokenHandler, Td45TokenHandler>();
        IxletorApExtensions.AddIxletorApp(services);
        services.AddIxletorReporting();
        services.AddTransient<Controllers.ImageController>();
        services.AddJsInteropExtensions();
        services.AddLocalization();
        services.AddTransient<FluentValidation.IValidator<TblSenior1>, tblSenior1Validator>();
        services.AddTransient<FluentValidation.IValidator<TblSeniorAbwesenheit>, TblSeniorAbwesenheitValidator>();
        services.AddTransient<FluentValidation.IValidator<TblSenior>, TblSeniorValidator>();
        
        services.Configure<Deprecated>(configuration.GetSection("Deprecated")); 
        services.AddControllers().AddApplicationPart(typeof(ReportsController).Assembly);
        services.AddTransient<IAuthenticationContext, Services.AuthenticationContext>();

        services.AddSerilog();
        
        // Tenants whose database resolves to an empty string are dropped before the worker gets
        // the array.
        var tenants1 = tdSettings.Tenants.Select(x => tdSettings.GetConnectionString(x.Database)).Where(x => !string.IsNullOrEmpty(x)).ToArray();
        services.AddHostedService(sp => new DbUp.Worker(tenants1, sp.GetRequiredService<ILogger<DbUp.Worker>>()));
    }

    public override void ConfigureApplication(WebApplication app, IConfiguration configuration, IServiceProvider services)
    {
        base.ConfigureApplication(app, configuration, services);
        // Runs before the /logintoken branch so LoginMiddleware sees the forwarded scheme and
        // host.
        app.UseForwardedHeaders();
        // Requests under /logintoken are handled by this branch alone and never reach the
        // middleware registered after it.
        app.Map("/logintoken", b =>
        {
            b.UseMiddleware<LoginMiddleware>();
        });
        
        app.UseStaticFiles();
        app.UseRouting();
        app.UseRequestLocalization("de-DE");
        // Runs after routing so authorization can read endpoint metadata, and before antiforgery.
        app.UseAuthentication();
        app.UseAuthorization();
        app.UseAntiforgery();
        // Static assets are marked anonymous so they load before sign-in.
        app.MapStaticAssets().Add(endpointBuilder =>
        {
            endpointBuilder.Metadata.Add(new AllowAnonymousAttribute());
        });
        app.MapRazorComponents<AppV.Pages.App>().AddInteractiveServerRenderMode();
        app.MapRazorPages();
        app.MapControllers();
        
    }

    private static void ConfigureOpenIdOptions(string cAuthSchema, string idSrv, string clientId, string clientSecret, string callbackPath, string signedOutCallbackPath, OpenIdConnectOptions options)
    {
        options.Authority = idSrv;
        options.ClientId = clientId;
        options.ClientSecret = clientSecret;
        options.CallbackPath = new PathString(callbackPath);
        options.SignedOutCallbackPath = signedOutCallbackPath;
        // "Cookies" is the default cookie scheme, so an OpenID Connect login writes that cookie
        // rather than TokenLogin.
        options.SignInScheme = "Cookies";
        // Authorization code flow with PKCE; the code returns in the query string.
        options.ResponseType = "code";
        options.UsePkce = true;
        options.ResponseMode = "query";
        options.SaveTokens = true;
        options.GetClaimsFromUserInfoEndpoint = true;
        options.MapInboundClaims = false;
        options.TokenValidationParameters.NameClaimType = "name";
        // Copies the "pvalue" key from the user-info JSON into a claim of the same type.
        options.ClaimActions.Add(new JsonKeyClaimAction("pvalue", "pvalue", "pvalue"));
        options.RemoteSignOutPath = new PathString("/signout-oidc");
        options.Events.OnRedirectToIdentityProvider = ctx =>
        {
            // Example: Items {db: "x", token: "t", other: "y"} gives "db:x token:t". With neither
            // key present, an empty string is sent.
            var acrValueKeys = new[] { "db", "token" };
            var acrValues = string.Join(" ", ctx.Properties.Items.Where(x => acrValueKeys.Contains(x.Key)).Select(x => x.Key + ":" + x.Value));
            ctx.ProtocolMessage.AcrValues = acrValues;
            return Task.CompletedTask;
        };
        options.Events.OnRemoteFailure = (RemoteFailureContext context) =>
        {
            // Only an OpenID Connect protocol error whose "error" entry is "login_required" leads
            // to not-logged-in. Every other remote failure goes to the app root.
            if (context.Failure is OpenIdConnectProtocolException
                {
                    Data: { Count: > 0 }
                } openIdEx && openIdEx.Data.Contains("error") && (string)openIdEx.Data["error"] == "login_required")
            {
                context.Response.Redirect("not-logged-in");
                // HandleResponse stops the framework's own failure handling so the redirect is
                // what the client gets.
                context.HandleResponse();
                return Task.CompletedTask;
            }

            context.Response.Redirect(".");
            context.HandleResponse();
            return Task.CompletedTask;
        };
        options.Events.OnAccessDenied = context =>
        {
            context.Response.Redirect(".");
            context.HandleResponse();
            return Task.CompletedTask;
        };
        options.Events.OnAuthenticationFailed = context =>
        {
            context.Response.Redirect("not-logged-in");
            context.HandleResponse();
            return Task.CompletedTask;
        };
    }

    #endregion
    
}
