/*
 * Page at the application root that requires an authenticated user and renders in interactive
 * server mode. Inside a CascadingAuthenticationState it checks the policy "td200Verwaltung". Users
 * who meet the policy see SeniorUebersichtComponent. Everyone else gets a no-access message with
 * buttons to log out or change the password, and both buttons leave the Blazor app through full
 * page loads.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;

namespace Ixletor.AppV.Features.Home;

/// <summary>
/// [Authorize] keeps unauthenticated users off the page altogether, while the AuthorizeView below
/// chooses between the two views for users who are already signed in.
/// </summary>
[Authorize]
[Route("/")]
[Index.InteractiveServerRenderModeAttribute]
public class Index : ComponentBase
{
    [Inject] private NavigationManager navigationManager { get; set; } = null!;

    /// <summary>
    /// forceLoad true sends the browser to the server's "Logout" endpoint, resolved against the
    /// base URI, instead of to a Blazor route.
    /// </summary>
    private void Logout()
    {
        this.navigationManager.NavigateTo("Logout", true);
    }

    /// <summary>
    /// An absolute path, so unlike Logout it does not depend on the base URI; it is also a full
    /// page load.
    /// </summary>
    private void ChangePassword()
    {
        this.navigationManager.NavigateTo("/idsrv2/ChangePassword", true);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // CascadingAuthenticationState supplies the authentication state that AuthorizeView needs
        // to evaluate its policy.
        __builder.OpenComponent<CascadingAuthenticationState>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenComponent<AuthorizeView>(2);
            childBuilder.AddComponentParameter(3, "Policy", "td200Verwaltung");
            childBuilder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(context => contentBuilder =>
            {
                contentBuilder.OpenComponent<global::Ixletor.App.Features.SeniorUebersicht.SeniorUebersichtComponent>(5);
                contentBuilder.CloseComponent();
            }));
            childBuilder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => contentBuilder =>
            {
                contentBuilder.OpenElement(7, "div");
                contentBuilder.AddAttribute(8, "class", "grid grid-cols-1 space-y-3 bg-base-100/50 border-2 border-base-300 rounded-lg w-full shadow-sm max-w-5xl mx-auto lg:px-8 px-2 py-2 place-self-center");
                contentBuilder.OpenElement(9, "div");
                contentBuilder.AddAttribute(10, "class", "mx-auto w-full max-w-md");
                contentBuilder.AddMarkupContent(11, "<h2 class=\"mt-6 text-center text-3xl text-gray-900\">\n                        Kein Zugriff auf das Verwaltungsmodul!\n                    </h2>\n                    ");
                contentBuilder.OpenElement(12, "div");
                contentBuilder.AddAttribute(13, "class", "pt-2 grid grid-cols-1 gap-1");
                contentBuilder.OpenElement(14, "button");
                contentBuilder.AddAttribute(15, "class", "td-btn td-btn--ghost");
                contentBuilder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.Logout));
                contentBuilder.AddContent(17, "Abmelden");
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(18, "\n                        ");
                contentBuilder.OpenElement(19, "button");
                contentBuilder.AddAttribute(20, "class", "td-btn td-btn--ghost");
                contentBuilder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.ChangePassword));
                contentBuilder.AddMarkupContent(22, "Passwort Ändern");
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
            }));
            childBuilder.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Gives the class RenderMode.InteractiveServer through an attribute, the same mode that
    /// [RenderModeInteractiveServer] selects.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
