/*
 * Checks the entry points of Ixletor.AppV against the test database and in-memory services: the
 * menu that WellKnownFrontendController returns for a pvalue claim, the redirect and cookie from
 * LoginMiddleware for a stored token, the authorization policies that AddIxletorApp registers, and
 * text dialogs relayed to the main app through AppVTestContext. Each test builds its users with
 * User, which gives them a fixed sub claim and an optional pvalue claim. Being in the
 * "ixletor_test" collection keeps these tests from running at the same time as the other database
 * tests.
 */
extern alias appv;
using System.Security.Claims;
using appv::Ixletor.AppV;
using appv::Ixletor.AppV.Controllers;
using appv::Ixletor.AppV.Services;
using Ixletor.Db.RestApi;
using Ixletor.Shared.Messages;
using Ixletor.Shared.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Ixletor.Tests.App.AppTestContext;

namespace Ixletor.Tests.AppV;

/// <summary>The rules of Ixletor.AppV's entry points: menu, token login, permission policies, dialogs through the main app.</summary>
[Collection("ixletor_test")]
public class AppVRuleTests
{
    /// <summary>
    /// Permission values passed as the pvalue claim; the combined value used in the policy test is
    /// these two ORed together.
    /// </summary>
    private const long KlientZugang = 0x83, AdresseZugang = 0x0B;

    /// <summary>
    /// Without a pvalue argument the principal carries only the sub claim, so it holds no
    /// permission bits at all.
    /// </summary>
    private static ClaimsPrincipal User(long? pvalue) => new(new ClaimsIdentity(
        pvalue is null ? [new Claim("sub", "1&localhost&ixletor_test")] : [new Claim("sub", "1&localhost&ixletor_test"), new Claim("pvalue", pvalue.ToString()!)], "test"));

    private static List<NavigationItem> Menu(long? pvalue)
    {
        // An empty configuration is enough, because the menu depends only on the user set in the
        // HttpContext.
        var controller = new WellKnownFrontendController(new ConfigurationBuilder().Build())
        {
            ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { User = User(pvalue) } }
        };
        return (List<NavigationItem>)((JsonResult)controller.Index().Result).Value!;
    }

    [Fact]
    public void Menu_follows_the_permission_bits()
    {
        var klient = Menu(KlientZugang);
        Assert.Contains(klient, x => x is { Title: "Name & Stammdaten", Url: "Klient/Name/{SeniorId:int}" });
        Assert.DoesNotContain(klient, x => x.Group == "Adresse");
        var adresse = Menu(AdresseZugang);
        Assert.All(adresse, x => Assert.Contains(x.Group, new[] { "Adresse", "Drucken" }));
        Assert.Contains(adresse, x => x.Title == "Adressen" && x.Features.Contains(Ixletor.Shared.Models.Constants.Features.SendSeniorSelected));
        // A user with no pvalue claim gets an empty menu, not an exception.
        Assert.Empty(Menu(null));
    }

    [Theory]
    [InlineData(201, "/Drucken/Belegung")]
    [InlineData(202, "/Datenmeldung/Senden")]
    [InlineData(0, "/?error")]
    [InlineData(-202, "/?error")] // expired yesterday
    public async Task Token_login_signs_in_and_goes_to_the_use_case(int useCase, string target)
    {
        var token = Guid.NewGuid();
        // Use case 0 inserts nothing, so its token is unknown to the handler. A negative value
        // stores its absolute use case with a GültigBis of yesterday, while positive values store
        // no expiry.
        if (useCase != 0)
            await Scalar<int>("INSERT INTO tblPflegerToken (Token, PflegerID, UseCase, GültigBis) VALUES (@token, 1, @useCase, @bis) RETURNING PflegerID",
                new { token, useCase = Math.Abs(useCase), bis = useCase < 0 ? DateTime.Today.AddDays(-1) : (DateTime?)null });
        var settings = new TdSettings();
        settings.ConnectionStrings.Add("ixletor_test", Cs);
        settings.Tenants.Add(new TenantConfig { Database = "ixletor_test" });
        var services = new ServiceCollection().AddLogging();
        // The middleware signs in under the TokenLogin cookie scheme, and the cookie assertion at
        // the end looks for that name, so the scheme must be registered.
        services.AddAuthentication().AddCookie("TokenLogin");
        var context = new DefaultHttpContext { RequestServices = services.BuildServiceProvider() };
        context.Request.Scheme = "http";
        context.Request.Host = new HostString("appv");
        context.Request.QueryString = new QueryString($"?token={token}&db=ixletor_test");

        // The next delegate does nothing, so the response holds only what the middleware wrote.
        await new LoginMiddleware(_ => Task.CompletedTask).InvokeAsync(context,
            new Td45TokenHandler(settings, NullLogger<Td45TokenHandler>.Instance), new AccountEventService(), NullLogger<LoginMiddleware>.Instance);

        Assert.Equal("http://appv" + target, context.Response.Headers.Location.ToString());
        // Only a valid, unexpired token writes a TokenLogin cookie; the unknown and expired cases
        // redirect to the error page without one.
        Assert.Equal(useCase > 0, context.Response.Headers.SetCookie.ToString().Contains("TokenLogin=CfDJ"));
    }

    [Theory]
    [InlineData(KlientZugang, "td230KlientZugang", true)]
    [InlineData(KlientZugang, "td210AdresseZugang", false)]
    [InlineData(KlientZugang | AdresseZugang, "td230KlientZugang,td210AdresseZugang", true)]
    public async Task Policies_are_permission_bits(long pvalue, string policy, bool allowed)
    {
        var services = new ServiceCollection().AddLogging().AddHttpContextAccessor();
        appv::Microsoft.Extensions.DependencyInjection.IxletorApExtensions.AddIxletorApp(services);
        services.AddAuthorization();
        var authorization = services.BuildServiceProvider().GetRequiredService<IAuthorizationService>();
        Assert.Equal(allowed, (await authorization.AuthorizeAsync(User(pvalue), null, policy)).Succeeded);
    }

    [Fact]
    public async Task Text_dialog_goes_to_the_main_app_and_returns_its_answer()
    {
        // The test context answers every text dialog with DialogAnswer, here Yes, about 100 ms
        // after the message is sent and on the renderer's dispatcher.
        using var ctx = new AppVTestContext { DialogAnswer = DialogResult.Yes };
        var dialogs = ctx.Services.GetRequiredService<IDialogService>();
        // Show runs on the renderer's dispatcher because the simulated answer is also delivered
        // there.
        var result = await ctx.Renderer.Dispatcher.InvokeAsync(() => dialogs.Show("Wirklich löschen?", DialogResult.YesNo));
        Assert.Equal(DialogResult.Yes, result);
        Assert.Equal("Wirklich löschen?", ctx.Last<ShowTextDialogMsg>().Text);
    }
}
