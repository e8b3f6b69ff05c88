using System.Globalization;
using System.Security.Claims;
using AngleSharp.Dom;
using Bunit;
using Dapper;
using Ixletor.App.Components;
using Ixletor.App.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.RestApi;
using Ixletor.Db.Security;
using Ixletor.Db.Validators;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ixletor.Tests.App;

/// <summary>
/// A bUnit context with the services Ixletor.Server registers for Ixletor.App, signed in as a carer
/// created here (all permissions) on the test database.
/// </summary>
public sealed class AppTestContext : BunitContext
{
    public static readonly string Cs = Environment.GetEnvironmentVariable("IXLETOR_TEST_DB")
        ?? "Server=localhost,5432;Database=ixletor_test;User ID=postgres;Password=ixletor";

    private static readonly Lazy<bool> Upgraded = new(() => { global::DbUp.Worker.Upgrade(Cs); return true; });

    // td* permissions without the deny bits (same value as the identity server stand-in's admin).
    private const long AllPermissions = 0x00ff_ffff_ffff_c1ff;

    public int PflegerId { get; }

    public AppTestContext()
    {
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
        _ = Upgraded.Value;
        var pfleger = new TblPfleger { Nachname = "Test", Vorname = "App", Status = 0 };
        using (var db = new TdContext { ConnectionString = Cs })
        {
            db.TblPflegers.Add(pfleger);
            db.SaveChanges();
            db.Database.ExecuteSqlRaw("UPDATE tblPfleger SET Benutzername = {0} WHERE PflegerID = {1}", "app" + pfleger.PflegerId, pfleger.PflegerId);
        }
        PflegerId = pfleger.PflegerId;
        var principal = new ClaimsPrincipal(new ClaimsIdentity(
        [
            ClaimsHelper.GetSubjectClaim(PflegerId, "localhost", "ixletor_test"),
            new Claim("pvalue", AllPermissions.ToString()), new Claim("sid", "s1"), new Claim("name", "App Test"),
        ], "test", "name", null));

        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ConnectionStrings:ixletor_test"] = Cs }).Build());
        Services.AddIxletorApp();
        Services.AddIxletorReporting();
        Services.AddHttpContextAccessor();
        Services.AddTransient<IAuthenticationContext, AuthenticationContext>();
        Services.AddScoped<TokenProvider>();
        Services.AddTransient<FluentValidation.IValidator<TblSenior1>, tblSenior1Validator>();
        Services.AddTransient<FluentValidation.IValidator<TblSeniorAbwesenheit>, TblSeniorAbwesenheitValidator>();
        Services.AddTransient<FluentValidation.IValidator<TblSenior>, TblSeniorValidator>();
        Services.Configure<Deprecated>(_ => { });
        Services.AddAuthorizationCore();
        // bUnit's placeholder authorization service gives way to the real one (PermissionPolicyProvider/Handler).
        Services.AddSingleton<Microsoft.AspNetCore.Authorization.IAuthorizationService, Microsoft.AspNetCore.Authorization.DefaultAuthorizationService>();
        Services.AddCascadingAuthenticationState();
        Services.AddSingleton<AuthenticationStateProvider>(new FixedAuthentication(principal));
    }

    public StateContainer State => Services.GetRequiredService<StateContainer>();

    /// <summary>Renders the component inside the DialogManager, as MainLayout does.</summary>
    public IRenderedComponent<DialogManager> RenderInApp<T>(Action<ComponentParameterCollectionBuilder<T>>? parameters = null) where T : IComponent
        => Render<DialogManager>(p => p.AddChildContent<T>(parameters ?? (_ => { })));

    /// <summary>Generous wait for conditions, so a loaded machine does not fail them.</summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Fires an event on the element found now. A screen that re-renders between the lookup and the
    /// dispatch (an async load or form setup finishing) retires the handler, and bUnit refuses it;
    /// the element is then looked up again in the newer markup.
    /// </summary>
    public static async Task Fire(Func<IElement> find, Func<IElement, Task> ev)
    {
        for (var i = 0; ; i++)
            try { await ev(find()); return; }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (i < 20) { }
    }

    public async Task Select(int seniorId)
        => await State.Apply(SetPropertyAction.Create<int>(x => x.SeniorId, seniorId));

    public async Task Commit()
    {
        using var uow = await Services.GetRequiredService<Ixletor.Db.Services.DataContext>().GetUow();
        Assert.True((await uow.Commit()).AsT0);
    }

    public static async Task<T?> Scalar<T>(string sql, object? param = null)
    {
        _ = Upgraded.Value;
        using var db = new TdContext { ConnectionString = Cs };
        return await db.Database.GetDbConnection().QueryFirstOrDefaultAsync<T>(sql, param);
    }

    /// <summary>A resident with its tblSenior1 row, written directly.</summary>
    public static async Task<int> NewSenior(string nachname)
    {
        using var db = new TdContext { ConnectionString = Cs };
        var s = new TblSenior { Nachname = nachname, Vorname = "Test", Status = 4, TblSenior1 = new TblSenior1() };
        db.TblSeniors.Add(s);
        await db.SaveChangesAsync();
        return s.SeniorId;
    }

    /// <summary>Loads the screens started and still queued on the shared connection finish before it is closed.</summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            using var uow = Services.GetRequiredService<Ixletor.Db.Services.DataContext>().GetUow().GetAwaiter().GetResult();
            uow.GetTdLock(() => true).GetAwaiter().GetResult();
        }
        base.Dispose(disposing);
    }

    private sealed class FixedAuthentication(ClaimsPrincipal principal) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(principal));
    }
}
