// Stand-in for the Majorsoft.Blazor.Components libraries: the Debounce, Core and Common.JsInterop namespaces that Ixletor.App and Ixletor.AppV import.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Majorsoft.Blazor.Components.Debounce
{
    /// <summary>Runs only the last of calls made within the delay (used by the typeahead for DataSource look-ups).</summary>
    public sealed class Debouncer(TimeSpan delay)
    {
        private int _version;

        /// <summary>Waits the delay; returns false when a newer call came in meanwhile.</summary>
        public async Task<bool> WaitAsync()
        {
            var mine = Interlocked.Increment(ref _version);
            await Task.Delay(delay);
            return mine == Volatile.Read(ref _version);
        }
    }
}

namespace Majorsoft.Blazor.Components.Core
{
    public static class TextMatch
    {
        /// <summary>Case-insensitive containment; an empty search text matches everything.</summary>
        public static bool Contains(string? text, string? search)
            => string.IsNullOrEmpty(search) || (text?.Contains(search, StringComparison.CurrentCultureIgnoreCase) ?? false);

        public static bool StartsWith(string? text, string? search)
            => string.IsNullOrEmpty(search) || (text?.StartsWith(search, StringComparison.CurrentCultureIgnoreCase) ?? false);
    }
}

namespace Majorsoft.Blazor.Components.Common.JsInterop
{
    public interface IFocusHandler
    {
        ValueTask FocusAsync(ElementReference element);
    }

    internal sealed class FocusHandler : IFocusHandler
    {
        public ValueTask FocusAsync(ElementReference element) => element.FocusAsync();
    }

    public static class JsInteropServiceCollectionExtensions
    {
        /// <summary>Registers the element helpers (focus); the stand-in's typeahead itself needs no script.</summary>
        public static IServiceCollection AddJsInteropExtensions(this IServiceCollection services)
        {
            services.TryAddScoped<IFocusHandler, FocusHandler>();
            return services;
        }
    }
}
