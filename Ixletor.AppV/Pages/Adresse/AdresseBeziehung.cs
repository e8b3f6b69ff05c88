/*
 * Routable page that stacks two relation panels for one address inside an outer div, each in its
 * own card-main-view container. The integer AdresseId from the route goes to both child components
 * as PersonId, so both panels show the same record.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmAdresseVerwaltung;

namespace Ixletor.AppV.Pages.Adresse;

[Layout(typeof(PageLayout))]
[Route("Adresse/Beziehung/{AdresseId:int}")]
[RenderModeInteractiveServer]
public class AdresseBeziehung : ComponentBase
{
    [Parameter]
    public int AdresseId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each sequence number is a fixed position marker that the renderer uses when comparing
        // renders, so numbers must stay unique within this method and must not be computed at run
        // time.
        builder.OpenElement(0, "div");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "card-main-view");
        builder.OpenComponent<SfrmBPersonBezugPfleger>(3);
        builder.AddComponentParameter(4, "PersonId", AdresseId);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(5, "\n    ");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-main-view");
        builder.OpenComponent<SfrmBPersonBezugSenior>(8);
        builder.AddComponentParameter(9, "PersonId", AdresseId);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
