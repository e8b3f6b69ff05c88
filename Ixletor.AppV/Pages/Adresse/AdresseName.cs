/*
 * Shows the detail view for one address in a card-main-view div, passing the integer AdresseId
 * from the route as PersonId. Unlike the other address pages, it uses StaticPageLayout and has no
 * render-mode attribute.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;

namespace Ixletor.AppV.Pages.Adresse;

[Layout(typeof(StaticPageLayout))]
[Route("Adresse/Name/{AdresseId:int}")]
public class AdresseName : ComponentBase
{
    [Parameter]
    public int AdresseId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-main-view");
        builder.OpenComponent<BPersonDetailView>(2);
        builder.AddComponentParameter(3, "PersonId", AdresseId);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
