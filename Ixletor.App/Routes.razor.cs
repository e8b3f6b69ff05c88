/*
 * Runs the root routing component's first initialization. It stores the XSRF token from the
 * initial state, subscribes to logout notifications and picks the starting FormatKey in
 * StateContainer. A UseCase query value from 1 to 5 decides first. Otherwise the first of three
 * permissions the user holds decides, and with none the key becomes empty. A logout notification
 * reloads to the Logout route only for the user whose 'sub' claim matches it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.Extensions.Logging;
using Ixletor.App.Permissions;
using Ixletor.App.Services;
using System.Web;

namespace Ixletor.App;

public partial class Routes
{
	[Parameter] public InitialApplicationState? InitialState { get; set; }

	[Inject] TokenProvider TokenProvider { get; set; } = null!;
	[Inject] StateContainer stateContainer { get; set; } = null!;
	[Inject] NavigationManager navigationManager { get; set; } = null!;
	[Inject] LogoutNotificationService logoutNotificationService { get; set; } = null!;
	[Inject] AuthenticationStateProvider authenticationStateProvider { get; set; } = null!;

	protected override async Task OnInitializedAsync()
	{
		if (InitialState != null)
		{
			TokenProvider.XsrfToken = InitialState.XsrfToken;
		}
		logoutNotificationService.OnLogout += LogoutNotificationService_OnLogout;
        var uri = new UriBuilder(navigationManager.Uri);
        // A missing UseCase parameter becomes an empty string, which skips the switch.
        var nvc = HttpUtility.ParseQueryString(uri.Query);
		var strUseCase = nvc["UseCase"] ?? string.Empty;
		if (!string.IsNullOrEmpty(strUseCase))
		{
			// Cases 2 and 3 share one FormatKey. Any other value is not handled here and falls
			// through to the permission checks.
			switch (strUseCase)
			{
				case "1":
					await stateContainer.Apply(Ixletor.App.Services.SetPropertyAction.Create((StateContainer x) => x.FormatKey, "FFKlientVerwaltung"));
					return;
				case "2":
				case "3":
					await stateContainer.Apply(Ixletor.App.Services.SetPropertyAction.Create((StateContainer x) => x.FormatKey, "FFBPersonVerwaltung"));
					return;
				case "4":
					await stateContainer.Apply(Ixletor.App.Services.SetPropertyAction.Create((StateContainer x) => x.FormatKey, "FFPflegerVerwaltung"));
					return;
				case "5":
					await stateContainer.Apply(Ixletor.App.Services.SetPropertyAction.Create((StateContainer x) => x.FormatKey, "FFBDatenmeldung"));
					return;
			}
		}
		// Order decides for users holding several permissions: td230KlientZugang wins over
		// td210AdresseZugang, which wins over td220MitarbeitZugang.
		var add = await authenticationStateProvider.HasPermission("td230KlientZugang");
		if (add) {
			await stateContainer.Apply(SetPropertyAction.Create((StateContainer x) =>x.FormatKey, "FFKlientVerwaltung"));
			return;
		}
		var bvhp = await authenticationStateProvider.HasPermission("td210AdresseZugang");
		if (bvhp) {
			await stateContainer.Apply(SetPropertyAction.Create((StateContainer x) =>x.FormatKey, "FFBPersonVerwaltung"));
			return;
		}
		var mta = await authenticationStateProvider.HasPermission("td220MitarbeitZugang");
		if (mta) {
			await stateContainer.Apply(SetPropertyAction.Create((StateContainer x) =>x.FormatKey, "FFPflegerVerwaltung"));
			return;
		}
		await stateContainer.Apply(SetPropertyAction.Create((StateContainer x) =>x.FormatKey, string.Empty));
	}

	private void LogoutNotificationService_OnLogout(object? sender, LogoutNotificationEventArgs e) {
		LogoutIfSub(e.Sub);
	}
	private async Task LogoutIfSub(string? sub) {
		var authState = await authenticationStateProvider.GetAuthenticationStateAsync();
        var principal = authState.User;
		// Only an authenticated user with a 'sub' claim equal to the notified value is redirected.
		// Every other user ignores the event.
		if (principal is not null && principal.Identity is not null && principal.Identity.IsAuthenticated) {
			var has = principal.Claims
			.Where(x => x.Type == "sub" && x.Value == sub)
			.Any();
			if (has) {
				await Task.Delay(100);
				navigationManager.NavigateTo(navigationManager.BaseUri + "Logout", true);
			}
		}
	}
}
