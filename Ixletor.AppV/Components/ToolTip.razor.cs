/*
 * Holds the parameters of a tooltip component: the wrapped content, the tooltip content and an
 * Enabled switch.
 */
using Microsoft.AspNetCore.Components;

namespace Ixletor.AppV.Components;

public partial class ToolTip : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public RenderFragment ToolTipContent { get; set; }
    [Parameter] public bool Enabled { get; set; }

}
