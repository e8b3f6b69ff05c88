/*
 * Interactive print page at Drucken/Senior. It has no route parameters and renders the client
 * print form inside a card-main-view div, so the form gets no input from the URL.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.SfrmDrucken;

namespace Ixletor.AppV.Pages.Drucken;

[Layout(typeof(PageLayout))]
[Route("Drucken/Senior")]
[RenderModeInteractiveServer]
public class DruckenSenior : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-main-view");
        builder.OpenComponent<SfrmDruckenSenior>(2);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
