/*
 * Interactive page that renders the group panel for one address in a card-main-view div, passing
 * AdresseId as PersonId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmAdresseVerwaltung;

namespace Ixletor.AppV.Pages.Adresse;

[Layout(typeof(PageLayout))]
[Route("Adresse/Gruppen/{AdresseId:int}")]
[RenderModeInteractiveServer]
public class AdresseGruppen : ComponentBase
{
    [Parameter]
    public int AdresseId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The wrapper lets the panel and its descendants receive the current authentication state
        // as a cascading parameter.
        builder.OpenComponent<CascadingAuthenticationState>(0);
        // The lambda reads AdresseId each time it runs instead of copying it once. Sequence
        // numbers inside it continue from 2 and must stay unique with the outer ones.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenElement(2, "div");
            childBuilder.AddAttribute(3, "class", "card-main-view");
            childBuilder.OpenComponent<SfrmPBpersonVerwaltungGruppe>(4);
            childBuilder.AddComponentParameter(5, "PersonId", AdresseId);
            childBuilder.CloseComponent();
            childBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }
}
