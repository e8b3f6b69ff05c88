/*
 * Lets a page choose interactive server rendering with an attribute.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Ixletor.AppV.Pages;

// Interactive server rendering without prerendering.
internal sealed class RenderModeInteractiveServerAttribute : RenderModeAttribute
{
    /// <summary>
    /// Builds a new mode object on each read.
    /// </summary>
    public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
}
