/*
 * Routable page that wraps the Datenmeldung feature component in a bordered, rounded white
 * container. A nested attribute runs it as interactive server rendering with prerendering turned
 * off.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;

namespace Ixletor.AppV.Pages.Datenmeldung;

[Route("Datenmeldung/Senden")]
[Layout(typeof(PageLayout))]
[InteractiveServerNoPrerender]
public class DatenmeldungSenden : ComponentBase {
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "h-full overflow-hidden rounded-lg border border-gray-300 bg-white shadow-xs");
        // The sequence numbers 0 to 2 are fixed per position so the renderer can diff frames
        // correctly.
        builder.OpenComponent<global::Ixletor.App.Features.Datenmeldung.Datenmeldung>(2);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private sealed class InteractiveServerNoPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false disables prerendering, so the page renders only once the interactive
        /// circuit is up.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
