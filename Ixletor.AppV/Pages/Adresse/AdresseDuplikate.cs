/*
 * Interactive page that renders the duplicate panel for one address inside a card-main-view div.
 * The integer route value reaches the child as PersonId. A segment that isn't an integer doesn't
 * match this route at all.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmAdresseVerwaltung;

namespace Ixletor.AppV.Pages.Adresse;

[Layout(typeof(PageLayout))]
[Route("Adresse/Duplikate/{AdresseId:int}")]
[RenderModeInteractiveServer]
public class AdresseDuplikate : ComponentBase
{
    [Parameter]
    public int AdresseId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-main-view");
        builder.OpenComponent<SfrmBPersonDuplikat>(2);
        builder.AddComponentParameter(3, "PersonId", AdresseId);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
