/*
 * Embeds the PDF at PdfSrc in a frame sized to the viewport, and redraws each time PdfSrc is
 * assigned.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixletor.App.Components;

public partial class PdfView : ComponentBase
{
    public string PdfSrc
    {
        get => _pdfsrc;
        set
        {
            _pdfsrc = value;
            StateHasChanged();
        }
    }

    private string _pdfsrc = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "w-full");
        builder.AddAttribute(3, "style", "height: calc(100vh - 13rem); width: calc(100vw - 6rem);");
        builder.OpenElement(4, "embed");
        // The current time added as a query value makes each render's URL different, so the
        // browser fetches the document again instead of reusing a cached copy.
        builder.AddAttribute(5, "src", $"{PdfSrc}?v={DateTimeOffset.Now}");
        builder.AddAttribute(6, "width", "100%");
        builder.AddAttribute(7, "height", "100%");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
