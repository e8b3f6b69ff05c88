/*
 * Keeps a shutdown time taken from an options monitor and re-renders whenever that configuration
 * changes. A JavaScript module is imported only on the first Refresh call. The import task is
 * cached, so later calls reuse it. DisposeAsync detaches the change listener, and it disposes the
 * module only if it was ever imported.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public partial class DeprecatedComponent : ComponentBase, IAsyncDisposable
{
    [Inject] Microsoft.Extensions.Options.IOptionsMonitor<Ixletor.App.Services.Deprecated> DeprecatedMonitor { get; set; } = default!;
    [Inject] NavigationManager NavigationManager { get; set; } = default!;
    [Inject] IJSRuntime JSRuntime { get; set; } = default!;

    private DateTime? ShutdownTime { get; set; }
    private IDisposable? _onChangeDisposable;
    private Task<IJSObjectReference>? _module;
    private Task<IJSObjectReference> Module => _module ??= JSRuntime
        .InvokeAsync<IJSObjectReference>("import", "./_content/Ixletor.App/Components/DeprecatedComponent.razor.js")
        .AsTask();

    protected override void OnInitialized()
    {
        ShutdownTime = DeprecatedMonitor.CurrentValue.ShutdownTime;
        // The change callback can run outside the renderer's context, so the re-render is
        // dispatched through InvokeAsync.
        _onChangeDisposable = DeprecatedMonitor.OnChange((d, m) =>
        {
            ShutdownTime = d.ShutdownTime;
            InvokeAsync(StateHasChanged);
        });
        base.OnInitialized();
    }

    private async void Refresh()
    {
        var module = await Module;
        await module.InvokeVoidAsync("refresh");
    }

    public async ValueTask DisposeAsync()
    {
        _onChangeDisposable?.Dispose();
        // A null _module means Refresh never ran, so there is no module to release.
        if (_module != null)
        {
            var module = await _module;
            await module.DisposeAsync();
        }
    }
}
