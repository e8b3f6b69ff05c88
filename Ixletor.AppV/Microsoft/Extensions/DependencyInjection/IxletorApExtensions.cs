/*
 * Registers the app's services in the dependency-injection container through one extension call.
 * The central piece is a scoped DataContext whose delegates read the signed-in principal and map
 * it to a per-user connection string through TdSettings, redirecting to Login or Logout when that
 * fails. The country and postal-code providers depend on that DataContext and load their rows
 * through a unit of work that wraps each query in GetTdLock. The remaining registrations wire up
 * validation, permissions, dialogs, messaging, HTTP clients and UI component libraries.
 */
using BlazorContextMenu;
using FluentValidation;
using Majorsoft.Blazor.Components.Debounce;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading.Tasks;
using Ixletor;
using Ixletor.App.Legacy;
using Ixletor.AppV;
using Ixletor.AppV.Components;
using Ixletor.App.Permissions;
using Ixletor.AppV.Services;
using Ixletor.Db;
using Ixletor.Db.Services;
using Ixletor.Db.XmlQueries;
using Ixletor.Shared.Interfaces;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class IxletorApExtensions
    {
        public static void AddIxletorApp(this IServiceCollection services)
        {
            // The factory is a singleton, so one instance is shared by every scope, while each
            // DataContext built from it below is scoped.
            services.AddDbContextFactory<TdContext>(
                options => options.UseSqlServer("none"),
                ServiceLifetime.Singleton);

            services.AddScoped<DataContext>(sp =>
            {
                // Both services are resolved once per scope and captured by the two delegates
                // below, so every call within that scope reuses them.
                var authContext = sp.GetService<IAuthenticationContext>();
                var settings = sp.GetService<TdSettings>();


                return new DataContext(
                    sp,
                    sp.GetService<IDbContextFactory<TdContext>>(),
                    getDbAsync: async () =>
                    {
                        var user = await authContext.GetPrincipal();
                        var nav = sp.GetService<NavigationManager>();

                        if (user == null || !user.Identity.IsAuthenticated)
                        {
                            // The true flag forces a full page load rather than client-side
                            // routing, and the empty string is then handed back as the connection
                            // string.
                            nav.NavigateTo(nav.BaseUri + "Login", true);

                            return string.Empty;
                        }

                        // Takes the first claim of type sub; sub is null when there is no such
                        // claim.
                        var sub = user.Claims.Where(x => x.Type == "sub").Select(x => x.Value).FirstOrDefault();
                        // A limit of 3 keeps everything after the second '&' in the third part, so
                        // "x&y&z&w" gives "z&w"; a value with fewer than two '&' makes the index
                        // throw.
                        var mynumber = sub.Split("&", 3)[2];

                        var sql = settings.GetConnectionString(mynumber);

                        // When the number has no configured connection string, the user is sent to
                        // Logout, yet the null or empty value is still returned to the caller.
                        if (string.IsNullOrEmpty(sql))
                        {
                            var nav2 = sp.GetService<NavigationManager>();
                            if (nav2 is null)
                                throw new NotImplementedException();

                            nav2.NavigateTo(nav2.BaseUri + "Logout", true);
                        }

                        return sql;
                    },
                    getPrincipal: async () =>
                    {
                        var user = await authContext.GetPrincipal();
                        return user;
                    },
                    sp.GetService<ILogger<DataContext>>()
                );
            });
            services.AddScoped<tdCurBenutzer>();
            services.AddScoped<Ixletor.App.Services.StateContainer>();
            Microsoft.FluentUI.AspNetCore.Components.ServiceCollectionExtensions.AddFluentUIComponents(services);
            services.AddScoped<tdSQLBenutzer>();


            // validation with fluent validation
            // See: https://docs.fluentvalidation.net/en/latest/aspnet.html
            // How to use DI in Validators (TSQLUnique): https://docs.fluentvalidation.net/en/latest/dependency-injection.html
            services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly(), ServiceLifetime.Scoped);


            // mechanismen, services, tools fürs Arbeiten auf der DB
            services.AddTransient<basSQLXML>();
            services.AddScoped<ISettingService, SettingService>();
            services.AddTransient<tdBLOB>();
            // Providers
            services.AddScoped<CountryProvider>(sp =>
            {
                var dc = sp.GetRequiredService<DataContext>();
                // The lambda defers the query until the provider invokes it, and it then uses the
                // DataContext of the same scope.
                return new CountryProvider(() => GetLegacyCountries(dc));
            });
            services.AddScoped<PlzLocationProvider>(sp =>
            {
                var dc = sp.GetRequiredService<DataContext>();
                return new PlzLocationProvider(() => GetLegacyLocations(dc));
            });


            // ComponentFeatures
            services.AddTransient<VerwaltungAdresseDbSeniorStrategy>();
            services.AddTransient<VerwaltungAdresseDbPflegerStrategy>();


            // utilities
            services.AddSingleton<LogoutNotificationService>();
            services.AddMemoryCache(); // buchung auswertung

            services.AddScoped<NavItemProvider>();
            // permissions
            services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
            services.AddSingleton<IAuthorizationHandler, PermissionAuthorizationHandler>();

            // services
            services.AddScoped<IDialogService, DialogService>();
            services.AddScoped<IMainAppMessageService, MainAppMessageService>();

            services.AddHttpClient();

            // Our own
            services.AddScoped<ISelectionService, SelectionService>();

            // External Nuget
            services.AddBlazorContextMenu();
        }

        /// <summary>
        /// Item1 is Land and Item2 is Bezeichnung; rows are read into an array inside GetTdLock,
        /// and the unit of work is disposed when the method returns, so the returned sequence no
        /// longer touches the context.
        /// </summary>
        internal static async Task<IEnumerable<ValueTuple<string, string>>> GetLegacyCountries(DataContext ctx)
        {
            // gets the countries from DDV but with the logic of getting them from the "old" database
            using var uow = await ctx.GetUow();

            // Sorted by display name.
            var countries = (await uow.GetTdLock(() => uow.Context.TblLands.Select(x => new { x.Land, x.Bezeichnung }).OrderBy(x => x.Bezeichnung).ToArrayAsync()));

            return countries.Select(x => ValueTuple.Create(x.Land, x.Bezeichnung));
        }
        internal static async Task<IEnumerable<ValueTuple<string, string>>> GetLegacyLocations(DataContext ctx)
        {
            using var uow = await ctx.GetUow();
            // Same locking as for countries. Sorted by place name, giving (postal
            // code, place) pairs.
            var locations = (await uow.GetTdLock(() => uow.Context.TblPlzs.Select(x => new { x.Plz, x.Ort }).OrderBy(x => x.Ort).ToArrayAsync()));

            // Item1 is Plz and Item2 is Ort, the same tuple shape as GetLegacyCountries.
            return locations.Select(x => (x.Plz, x.Ort));
        }
    }

}
