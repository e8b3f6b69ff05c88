/*
 * Serves the root route to signed-in users. An AuthorizeView checks the "td200Verwaltung" policy
 * and shows SeniorUebersichtComponent when the policy passes. Otherwise it shows a no-access panel
 * with two buttons. Both buttons leave the Blazor app through NavigationManager with a forced full
 * page load: one logs out and one opens the password change page. The render tree is built by
 * hand, so every sequence number is a fixed literal.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Ixletor.App.Features.SeniorUebersicht;

namespace Ixletor.App.Features.Home;

[Authorize]
[Route("/")]
public class Index : ComponentBase
{
    [Inject]
    private NavigationManager navigationManager { get; set; } = null!;

    private void Logout()
    {
        // With forceLoad set to true the browser requests "Logout" from the server instead of
        // routing inside the client app.
        navigationManager.NavigateTo("Logout", true);
    }

    private void ChangePassword()
    {
        navigationManager.NavigateTo("/idsrv2/ChangePassword", true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, nameof(AuthorizeView.Policy), "td200Verwaltung");
        // The Authorized fragment ignores the AuthenticationState it receives and only places the
        // overview component.
        builder.AddAttribute(2, nameof(AuthorizeView.Authorized), (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
        {
            authorizedBuilder.OpenComponent<SeniorUebersichtComponent>(3);
            authorizedBuilder.CloseComponent();
        }));
        // BuildNoAccess already has the RenderFragment signature, so the method group itself is
        // returned as the fragment.
        builder.AddAttribute(4, nameof(AuthorizeView.NotAuthorized), (RenderFragment<AuthenticationState>)(context => BuildNoAccess));
        builder.CloseComponent();
    }

    private void BuildNoAccess(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid grid-cols-1 space-y-3 bg-base-100/50 border-2 border-base-300 rounded-lg w-full shadow-sm max-w-5xl mx-auto lg:px-8 px-2 py-2 place-self-center");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "mx-auto w-full max-w-md");
        builder.AddMarkupContent(4, "<h2 class=\"mt-6 text-center text-3xl text-gray-900\">\n                    Kein Zugriff auf das Verwaltungsmodul!\n                </h2>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "pt-2 grid grid-cols-1 gap-1");
        // Each button gets its own outer sequence number, and BuildButton reuses 0 to 3 inside a
        // region.
        BuildButton(builder, 7, Logout, "Abmelden");
        BuildButton(builder, 8, ChangePassword, "Passwort Ändern");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildButton(RenderTreeBuilder builder, int sequence, Action onClick, string text)
    {
        // The region scopes sequence numbers, so both buttons can use the same inner numbers and
        // still be diffed apart.
        builder.OpenRegion(sequence);
        builder.OpenComponent<FluentButton>(0);
        // Passing this as the receiver makes the component re-render after the click handler has
        // run.
        builder.AddComponentParameter(1, nameof(FluentButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(2, nameof(FluentButton.Appearance), (Appearance?)Appearance.Neutral);
        builder.AddComponentParameter(3, nameof(FluentButton.ChildContent), (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
