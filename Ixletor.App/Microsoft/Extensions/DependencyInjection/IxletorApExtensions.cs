/*
 * Registers all application services through one AddIxletorApp call. The EF Core context factory
 * is a singleton. DataContext is built per scope with a delegate that gets the current principal,
 * takes the third '&'-separated part of its 'sub' claim and looks up the connection string of that
 * name, redirecting to Login or Logout when this fails. The country and postal-code providers are
 * scoped and load their lookup lists through DataContext only when asked. The remaining calls
 * register legacy forms, validators, address strategies, authorization handling and UI component
 * libraries.
 */
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Microsoft.Extensions.DependencyInjection;
using Ixletor.Db;
using Ixletor.Db.Services;
using Ixletor.App.Legacy;
using Ixletor.App.Permissions;
using Ixletor.App.Services;
using Ixletor.Db.XmlQueries;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.FluentUI.AspNetCore.Components;
using Ixletor;

namespace Microsoft.Extensions.DependencyInjection;

public static class IxletorApExtensions
{
    public static void AddIxletorApp(this IServiceCollection services)
    {
        // Singleton lifetime means this one factory, with these options, is shared by every scope.
        services.AddDbContextFactory<TdContext>(options => options.UseSqlServer("none"), ServiceLifetime.Singleton);
        services.AddScoped(sp =>
        {
            var authContext = sp.GetService<IAuthenticationContext>();
            var config = sp.GetService<Microsoft.Extensions.Configuration.IConfiguration>();
            return new DataContext(
                sp,
                sp.GetService<IDbContextFactory<TdContext>>(),
                async () =>
                {
                    var principal = await authContext.GetPrincipal();
                    var navigator = sp.GetService<NavigationManager>();
                    // A missing or unauthenticated principal forces a full reload to the Login
                    // route, and the delegate yields an empty string.
                    if (principal == null || !principal.Identity.IsAuthenticated)
                    {
                        navigator.NavigateTo(navigator.BaseUri + "Login", true);
                        return string.Empty;
                    }
                    var sub = principal.Claims.Where(x => x.Type == "sub").Select(x => x.Value).FirstOrDefault();
                    // With a limit of 3, any further '&' stays in the last part: a sub of
                    // "a&b&c&d" gives "c&d".
                    var mandant = sub.Split("&", 3)[2];
                    var cs = config.GetConnectionString(mandant);
                    // If no connection string is configured under that name, the user is sent to
                    // Logout with a forced reload, and the null or empty value is still returned.
                    if (string.IsNullOrEmpty(cs))
                    {
                        if (navigator == null) throw new InvalidOperationException("NavigationManager is not available.");
                        navigator.NavigateTo(navigator.BaseUri + "Logout", true);
                    }
                    return cs;
                },
                sp.GetService<IAuthenticationContext>(),
                sp.GetService<Microsoft.Extensions.Logging.ILogger<DataContext>>());
        });

        services.AddScoped<StateContainer>();

        services.AddScoped<tdCurBenutzer>();
        services.AddScoped<frmSeniorAuswahl>();
        services.AddScoped<frmPersonAuswahl>();
        services.AddScoped<frmPflegerAuswahl>();

        services.AddScoped<tdSQLBenutzer>();

        // Loads the Ixletor.App assembly by name and registers every FluentValidation validator
        // found in it with scoped lifetime.
        services.AddValidatorsFromAssembly(
            System.Reflection.Assembly.Load("Ixletor.App"),
            ServiceLifetime.Scoped);

        services.AddTransient<basSQLXML>();
        services.AddScoped<ISettingService, SettingService>();
        services.AddTransient<tdBLOB>();

        services.AddScoped<CountryProvider>(sp =>
        {
            var dc = sp.GetRequiredService<DataContext>();
            return new CountryProvider(async () =>
            {
                using var uow = await dc.GetUow();
                // ToArrayAsync loads the rows while the unit of work is still open. The tuple
                // projection below then runs in memory after uow is disposed.
                var items = await uow.GetTdLock(() => uow.Context.TblLands
                    .Select(x => new { x.Land, x.Bezeichnung })
                    .OrderBy(x => x.Bezeichnung)
                    .ToArrayAsync());
                return items.Select(x => (x.Land, x.Bezeichnung));
            });
        });

        services.AddScoped<PlzLocationProvider>(sp =>
        {
            var dc = sp.GetRequiredService<DataContext>();
            return new PlzLocationProvider(async () =>
            {
                using var uow = await dc.GetUow();
                // Same pattern as the country list: the rows are loaded inside the lock and sorted
                // by Ort, then turned into tuples in memory.
                var items = await uow.GetTdLock(() => uow.Context.TblPlzs
                    .Select(x => new { x.Plz, x.Ort })
                    .OrderBy(x => x.Ort)
                    .ToArrayAsync());
                return items.Select(x => (x.Plz, x.Ort));
            });
        });

        // Address-selection dialog strategies
        services.AddTransient<VerwaltungAdresseDbSeniorStrategy>();
        services.AddTransient<VerwaltungAdresseDbPflegerStrategy>();

        services.AddSingleton<LogoutNotificationService>();

        services.AddScoped<NavItemProvider>();

        // The policy provider and handler are singletons, so all users share them for the whole
        // app lifetime.
        services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
        services.AddSingleton<IAuthorizationHandler, PermissionAuthorizationHandler>();

        services.AddHttpClient();
        services.AddFluentUIComponents();
        services.AddBlazorContextMenu();
    }
}
