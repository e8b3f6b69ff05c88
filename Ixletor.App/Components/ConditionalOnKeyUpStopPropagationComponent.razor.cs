/*
 * Wraps its child content in a div and, when an event name is given, sets that event's
 * stopPropagation flag on the div to the StopPropagation parameter, so one piece of markup can
 * turn propagation on or off.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Ixletor.App.Components;

public class ConditionalOnKeyUpStopPropagationComponent : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public bool StopPropagation { get; set; }

    [Parameter]
    public string Event { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");

        // With no event name the div gets no flag, and events propagate as usual.
        if (!string.IsNullOrEmpty(Event))
            builder.AddEventStopPropagationAttribute(1, Event, StopPropagation);

        // render content only if provided
        if (ChildContent != null)
            builder.AddContent(2, ChildContent);

        builder.CloseElement();

        base.BuildRenderTree(builder);
    }
}
