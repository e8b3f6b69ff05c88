using Microsoft.AspNetCore.Components.Rendering;

namespace Ixletor.App;

public static class RenderTreeBuilderExtensions
{
    /// <summary>Renders a component of the given type without parameters.</summary>
    public static void CreateComponent(this RenderTreeBuilder builder, Type componentType)
    {
        builder.OpenComponent(0, componentType);
        builder.CloseComponent();
    }
}
