/*
 * Interactive page at Klient/Belegung/{SeniorId} that renders the occupancy view for one client
 * directly, with no wrapping card div. The integer route value is passed through as SeniorId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung.Belegung;

namespace Ixletor.AppV.Pages.Senior;

[Layout(typeof(PageLayout))]
[Route("Klient/Belegung/{SeniorId:int}")]
[RenderModeInteractiveServer]
public class SeniorVerwaltungBelegung : ComponentBase
{
    [Parameter]
    public int SeniorId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfrmSeniorVerwaltungBelegung>(0);
        builder.AddComponentParameter(1, "SeniorId", SeniorId);
        builder.CloseComponent();
    }
}
