/*
 * A routed page that shows the report identified by the token in a full-screen embedded viewer
 * inside the dialog layout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Ixletor.AppV.Features.Shared;

namespace Ixletor.AppV.Components;

[Route("Drucken/pdfShow/Report/{token}")]
[Layout(typeof(DialogLayout))]
public class PdfView : ComponentBase
{
    [Parameter]
    public string token { get; set; } = string.Empty;
    [Inject]
    public NavigationManager navigationManager { get; set; }
    private string PdfSrc
    {
        get
        {
            // BaseUri ends with a slash, so token abc yields the base address followed by
            // reports/abc.
            return $"{navigationManager.BaseUri}reports/{token}";

        }
    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "w-screen h-screen");
        __builder.OpenElement(3, "embed");
        // The current time as a query value changes the address on every render, so the browser
        // fetches the report again instead of reusing a cached copy.
        __builder.AddAttribute(4, "src", string.Concat(PdfSrc, $"?v={DateTimeOffset.Now}"));
        __builder.AddAttribute(5, "width", "100%");
        __builder.AddAttribute(6, "height", "100%");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
