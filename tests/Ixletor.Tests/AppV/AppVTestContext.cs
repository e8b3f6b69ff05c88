extern alias appv;
using System.Globalization;
using System.Security.Claims;
using System.Text.Json;
using appv::Ixletor.AppV;
using appv::Ixletor.AppV.Services;
using Bunit;
using Ixletor.Db.Models;
using Ixletor.Db.RestApi;
using Ixletor.Db.Security;
using Ixletor.Db.Validators;
using Ixletor.Shared.Messages;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;

namespace Ixletor.Tests.AppV;

/// <summary>
/// A bUnit context with the services Ixletor.AppV's Program registers, signed in as a carer on the test
/// database, and a main app at the other end of the postMessage bridge: it records what the pages send,
/// answers selection requests with <see cref="SelectedSeniors"/> and closes dialogs with <see cref="DialogAnswer"/>.
/// </summary>
public sealed class AppVTestContext : BunitContext
{
    public const long AllPermissions = 0x00ff_ffff_ffff_c1ff;
    public static string Cs => Ixletor.Tests.App.AppTestContext.Cs;

    public List<object> Sent { get; } = [];
    public int[] SelectedSeniors { get; set; } = [];
    public DialogResult DialogAnswer { get; set; } = DialogResult.Ok;
    /// <summary>What the user does in a page dialog before it closes.</summary>
    public Action<ShowUrlDialogMsg>? OnUrlDialog { get; set; }

    public AppVTestContext(long pvalue = AllPermissions)
    {
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
        _ = Ixletor.Tests.App.AppTestContext.Cs;
        global::DbUp.Worker.Upgrade(Cs);
        var principal = new ClaimsPrincipal(new ClaimsIdentity(
            [ClaimsHelper.GetSubjectClaim(1, "localhost", "ixletor_test"), new Claim("pvalue", pvalue.ToString()), new Claim("name", "AppV Test")],
            "test", "name", null));
        var settings = new TdSettings();
        settings.ConnectionStrings.Add("ixletor_test", Cs);
        settings.Tenants.Add(new TenantConfig { Database = "ixletor_test" });

        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton(settings);
        appv::Microsoft.Extensions.DependencyInjection.IxletorApExtensions.AddIxletorApp(Services);
        Services.AddIxletorReporting();
        Services.AddHttpContextAccessor();
        Services.AddTransient<IAuthenticationContext, AuthenticationContext>();
        Services.AddTransient<FluentValidation.IValidator<TblSenior1>, tblSenior1Validator>();
        Services.AddTransient<FluentValidation.IValidator<TblSeniorAbwesenheit>, TblSeniorAbwesenheitValidator>();
        Services.AddTransient<FluentValidation.IValidator<TblSenior>, TblSeniorValidator>();
        Services.Configure<Deprecated>(_ => { });
        Services.AddAuthorizationCore();
        Services.AddSingleton<Microsoft.AspNetCore.Authorization.IAuthorizationService, Microsoft.AspNetCore.Authorization.DefaultAuthorizationService>();
        Services.AddCascadingAuthenticationState();
        Services.AddSingleton<AuthenticationStateProvider>(new FixedAuthentication(principal));

        var bridge = (MainAppMessageService)Services.GetRequiredService<IMainAppMessageService>();
        bridge.SendMessageToMainApp = message =>
        {
            Sent.Add(message);
            if (message is ReturnDataMsg request)
                Answer(bridge, nameof(ReturnDataMsg), new ReturnDataMsg(request.Id, request.Type,
                    JsonSerializer.Serialize(request.Type == nameof(GetSelectedSeniorsMsg) ? SelectedSeniors : [])));
            else if (message is ShowUrlDialogMsg url)
                _ = Later(() => { OnUrlDialog?.Invoke(url); Answer(bridge, nameof(DialogResultMsg), new DialogResultMsg(url.DialogId, DialogAnswer)); });
            else if (message is ShowTextDialogMsg text)
                _ = Later(() => Answer(bridge, nameof(DialogResultMsg), new DialogResultMsg(text.DialogId, DialogAnswer)));
            return Task.CompletedTask;
        };
    }

    /// <summary>What the main app posts back: {"type": ..., "data": ...} with camel-cased names.</summary>
    public static void Answer(MainAppMessageService bridge, string type, object data)
        => bridge.ReceivedMessage(JsonSerializer.Serialize(new { type, data }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }));

    // The dialog service registers a dialog only after its message is sent; the answer comes after that.
    private Task Later(Action action) => Task.Run(async () =>
    {
        await Task.Delay(100);
        await Renderer.Dispatcher.InvokeAsync(action);
    });

    public T Last<T>() => Sent.OfType<T>().Last();

    protected override void Dispose(bool disposing)
    {
        if (disposing) Thread.Sleep(300); // loads the screens start without awaiting end before the connection closes
        base.Dispose(disposing);
    }

    private sealed class FixedAuthentication(ClaimsPrincipal principal) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(principal));
    }
}
