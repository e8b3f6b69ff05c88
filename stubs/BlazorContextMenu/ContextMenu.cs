// Stand-in for the Blazor.ContextMenu library: only AddBlazorContextMenu (Ixletor.App, Ixletor.AppV) and the namespace they import.
using BlazorContextMenu;

namespace BlazorContextMenu
{
    /// <summary>Settings of the context menus; no menu component is used by the callers, so only defaults are kept.</summary>
    public class BlazorContextMenuSettings
    {
        public string DefaultCssClass { get; set; } = "blazor-context-menu";
        public bool AutoHide { get; set; } = true;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorContextMenuServiceCollectionExtensions
    {
        /// <summary>Registers the context-menu settings (optionally changed by <paramref name="configure"/>) as a singleton.</summary>
        public static IServiceCollection AddBlazorContextMenu(this IServiceCollection services, Action<BlazorContextMenuSettings>? configure = null)
        {
            var settings = new BlazorContextMenuSettings();
            configure?.Invoke(settings);
            services.AddSingleton(settings);
            return services;
        }
    }
}
