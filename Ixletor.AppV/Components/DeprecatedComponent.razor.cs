/*
 * Shows a warning banner with a refresh button while a configured shutdown time lies in the
 * future. OnInitialized reads ShutdownTime from the options monitor and keeps it current through
 * an OnChange subscription, which triggers a re-render. The JavaScript module is imported only
 * when the button is first clicked, and its task is cached. DisposeAsync releases both the change
 * subscription and the imported module.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Ixletor.AppV.Services;

namespace Ixletor.AppV.Components;

public class DeprecatedComponent : ComponentBase, IAsyncDisposable
{
    private IDisposable? _onChangeDisposable;
    private Task<IJSObjectReference>? _module;

    [Inject] private IOptionsMonitor<Deprecated> DeprecatedMonitor { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    private DateTime? ShutdownTime { get; set; }

    private Task<IJSObjectReference> Module
    {
        get
        {
            // ??= stores the import task on first access, so later clicks reuse the same module
            // instead of importing it again.
            return _module ??= JSRuntime
                              .InvokeAsync<IJSObjectReference>("import",
                                   "./_content/Ixletor.App/Components/DeprecatedComponent.razor.js")
                              .AsTask();
        }
    }

    protected override void OnInitialized()
    {
        ShutdownTime = DeprecatedMonitor.CurrentValue.ShutdownTime;
        // The returned IDisposable is kept so DisposeAsync can stop further callbacks. The
        // callback runs outside the render context, hence InvokeAsync(StateHasChanged).
        _onChangeDisposable = DeprecatedMonitor.OnChange((d, m) =>
        {
            ShutdownTime = d.ShutdownTime;
            InvokeAsync(StateHasChanged);
        });

        base.OnInitialized();
    }

    /// <summary>
    /// Awaits the cached module and calls its exported refresh function.
    /// EventCallback.Factory.Create binds it to the button's click.
    /// </summary>
    private async void Refresh()
    {
        var module = await Module;
        await module.InvokeVoidAsync("refresh");
    }

    public async ValueTask DisposeAsync()
    {
        _onChangeDisposable?.Dispose();
        // _module is only set once Module has been read, so a component whose button was never
        // clicked has no module to dispose.
        if(_module != null)
        {
            var module = await _module;
            await module.DisposeAsync();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The comparison on the nullable time is false when ShutdownTime is null, so no banner is
        // drawn. It uses local DateTime.Now and is checked only when the component renders.
        if(ShutdownTime > DateTime.Now)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-warning shadow-lg");
            builder.OpenElement(2, "div");
            builder.AddMarkupContent(3, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"stroke-current flex-shrink-0 h-6 w-6\" fill=\"none\" viewBox=\"0 0 24 24\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M12 9v2m0 4h.01m-6.938 4h13.856c1.54 0 2.502-1.667 1.732-3L13.732 4c-.77-1.333-2.694-1.333-3.464 0L3.34 16c-.77 1.333.192 3 1.732 3z\"></path></svg>\n            ");
            builder.AddMarkupContent(4, "<span>Achtung! Am Server wurde eine neue Version eigespielt.</span>\n            ");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "btn btn-sm");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
            builder.AddContent(8, "Jetzt Aktualisieren");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
