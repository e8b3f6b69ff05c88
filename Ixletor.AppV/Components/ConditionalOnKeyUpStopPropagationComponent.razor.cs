/*
 * Wraps child content in a div and, when an event name is given, sets stopPropagation for that
 * event on the div according to StopPropagation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Ixletor.AppV.Components;

public class ConditionalOnKeyUpStopPropagationComponent : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    [Parameter]
    public bool StopPropagation { get; set; }
    [Parameter]
    public string? Event { get; set; }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        
        // With a null or empty Event no attribute is emitted, so events bubble as usual.
        if (!string.IsNullOrEmpty(Event))
            builder.AddEventStopPropagationAttribute(1, Event, StopPropagation);
        if (ChildContent != null)
            builder.AddContent(2, ChildContent);
        builder.CloseElement();
        base.BuildRenderTree(builder);
    }
}
