/*
 * Interactive page at Datenmeldung/Bearbeiten/{SeniorId} that renders the data-report editor for
 * one client inside a card container without padding. The integer route value goes straight to the
 * editor as SeniorId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Datenmeldung;
using Ixletor.AppV.Features.Shared;

namespace Ixletor.AppV.Pages.Datenmeldung;

[Layout(typeof(PageLayout))]
[Route("Datenmeldung/Bearbeiten/{SeniorId:int}")]
[RenderModeInteractiveServer]
public class DatenmeldungBearbeiten : ComponentBase
{
    [Parameter]
    public int SeniorId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-main-view-no-padding");
        builder.OpenComponent<DatenBearbeiten>(2);
        builder.AddComponentParameter(3, "SeniorId", SeniorId);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
