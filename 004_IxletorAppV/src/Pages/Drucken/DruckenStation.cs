using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmDrucken;

namespace Ixletor.AppV.Pages.Drucken;

[Layout(typeof(PageLayout))]
[Route("Drucken/Belegung")]
[RenderModeInteractiveServer]
public class DruckenStation : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-main-view");
        builder.OpenComponent<global::Ixletor.App.Components.DialogManager>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b => { b.OpenComponent<SfrmDruckenStation>(2); b.CloseComponent(); }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
