/*
 * Interactive page at Klient/Einstufung/{SeniorId} that renders the care-level view for one client
 * directly, with no wrapping card div. The integer route value is passed through as SeniorId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung.Pflegestufe;

namespace Ixletor.AppV.Pages.Senior;

[Layout(typeof(PageLayout))]
[Route("Klient/Einstufung/{SeniorId:int}")]
[RenderModeInteractiveServer]
public class SeniorVerwaltungEinstufung : ComponentBase
{
    [Parameter]
    public int SeniorId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfrmSeniorVerwaltungPflegestufeView>(0);
        builder.AddComponentParameter(1, "SeniorId", SeniorId);
        builder.CloseComponent();
    }
}
