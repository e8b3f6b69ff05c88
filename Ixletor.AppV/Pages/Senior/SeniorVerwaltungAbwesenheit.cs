/*
 * Interactive page at Klient/Abwesenheit/{SeniorId} that renders the absence view for one client
 * directly, with no wrapping card div. The integer route value is passed through as SeniorId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung.Abwesenheit;

namespace Ixletor.AppV.Pages.Senior;

[Layout(typeof(PageLayout))]
[Route("Klient/Abwesenheit/{SeniorId:int}")]
[RenderModeInteractiveServer]
public class SeniorVerwaltungAbwesenheit : ComponentBase
{
    [Parameter]
    public int SeniorId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfrmSeniorVerwaltungAbwesenheitView>(0);
        builder.AddComponentParameter(1, "SeniorId", SeniorId);
        builder.CloseComponent();
    }
}
