/*
 * Renders the module menu: four buttons, each inside an AuthorizeView with its own policy,
 * followed by a help link. When a user passes a button's policy, the button calls Goto. Goto
 * closes the surrounding dialog with an ok result through the cascaded DialogHandler, then writes
 * the button's format key into the shared state container. Any component that listens for
 * FormatKey changes, such as the navigation row, then reloads. When a user fails a policy, the
 * button shows the same label but is disabled.
 */
using Majorsoft.Blazor.Components.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Legacy;
using Ixletor.App.Services;
using Ixletor.Db.Models;

namespace Ixletor.App.Features.Menues;

public class VerwaltungMenuComponent : StateFullComponentBase
{
    [CascadingParameter]
    public IDialogCloseEventHandler DialogHandler { get; set; } = null!;

    [CascadingParameter]
    public IDialogManager dialogManager { get; set; } = null!;

    [Inject]
    private AuthenticationStateProvider authenticationStateProvider { get; set; } = null!;

    [Inject]
    public tdSQLBenutzer tdSQLBenutzer { get; set; } = null!;

    [Inject]
    public frmSeniorAuswahl frmSeniorAuswahl { get; set; } = null!;

    [Inject]
    public frmPflegerAuswahl frmPflegerAuswahl { get; set; } = null!;

    [Inject]
    public frmPersonAuswahl frmPersonAuswahl { get; set; } = null!;

    private void Goto(string key)
    {
        // The dialog is closed before FormatKey changes in the shared container.
        DialogHandler.Close(DialogResult.ok);
        stateContainer.Apply(SetPropertyAction.Create(x => x.FormatKey, key));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-row space-x-1 justify-center");
        BuildMenuButton(builder, 2, "td230KlientZugang", "Klient", "FFKlientVerwaltung");
        BuildMenuButton(builder, 3, "td210AdresseZugang", "Adresse", "FFBPersonVerwaltung");
        // The whole comma-separated string is passed unchanged as the Policy value.
        BuildMenuButton(builder, 4, "td230KlientZugang, td220MitarbeitZugang,td210AdresseZugang", "Drucken", "FFDrucken");
        BuildMenuButton(builder, 5, "td230KlientZugang", "Datenmeldung", "FFBDatenmeldung");
        builder.AddMarkupContent(6, "<a class=\"btn btn-primary\" href=\"https://hilfe.example/\" target=\"blank\">Hilfe</a>");
        builder.CloseElement();
    }

    private void BuildMenuButton(RenderTreeBuilder builder, int sequence, string policy, string label, string formatKey)
    {
        // Wrapping each button in a region lets the inner sequence numbers 0 to 11 repeat across
        // the four calls.
        builder.OpenRegion(sequence);
        builder.OpenComponent<AuthorizeView>(0);
        // The policy is evaluated separately for each button, so a user may see some buttons
        // enabled and others disabled.
        builder.AddComponentParameter(1, nameof(AuthorizeView.Policy), policy);
        builder.AddAttribute(2, nameof(AuthorizeView.Authorized), (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
        {
            authorizedBuilder.OpenElement(3, "button");
            authorizedBuilder.AddAttribute(4, "class", "btn btn-primary");
            // The lambda captures formatKey from this call, so each button switches to its own
            // module.
            authorizedBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Goto(formatKey)));
            authorizedBuilder.AddContent(6, label);
            authorizedBuilder.CloseElement();
        }));
        builder.AddAttribute(7, nameof(AuthorizeView.NotAuthorized), (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
        {
            notAuthorizedBuilder.OpenElement(8, "button");
            notAuthorizedBuilder.AddAttribute(9, "class", "btn btn-primary");
            // The unauthorized version has no click handler and is rendered disabled, so the label
            // shows but nothing can be triggered.
            notAuthorizedBuilder.AddAttribute(10, "disabled", true);
            notAuthorizedBuilder.AddContent(11, label);
            notAuthorizedBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
