/*
 * Static page that shows the name form for one client inside a full-height container that hides
 * overflow. It shows a prompt to pick a client instead when SeniorId is 0.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name;

namespace Ixletor.AppV.Pages.Senior;

[Layout(typeof(StaticPageLayout))]
[Route("Klient/Name/{SeniorId:int}")]
public class SeniorVerwaltungName : ComponentBase
{
    [Parameter]
    public int SeniorId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "h-full overflow-hidden");
        // The int route constraint always supplies a value, so 0 comes only from a URL such as
        // Klient/Name/0, which shows the prompt.
        if (SeniorId != 0)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-main-view overflow-y-auto");
            // 100dvh follows the dynamic viewport height minus a small 0.625rem margin. With
            // overflow-y-auto, the card scrolls inside the outer overflow-hidden div while the
            // page itself stays still.
            builder.AddAttribute(4, "style", "max-height: calc(100dvh - 0.625rem)");
            builder.OpenComponent<SfrmSeniorVerwaltungName>(5);
            builder.AddComponentParameter(6, "SeniorId", SeniorId);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(7, "<div class=\"card-main-view text-center\"><label class=\"text-base\">Bitte wählen Sie einen Klienten aus der Liste aus!</label></div>");
        }
        builder.CloseElement();
    }
}
