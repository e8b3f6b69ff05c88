/*
 * Serves as the base for components that react to the shared StateContainer. The base subscribes
 * the overridable handler to PropertyChanged during initialization and removes it on disposal.
 * _isInitialized, set after OnInitializedAsync, stops the handler from being attached a second
 * time.
 */
using Microsoft.AspNetCore.Components;
using System.ComponentModel;
using Ixletor.App.Services;

namespace Ixletor.App.Features.Shared;

public abstract class StateFullComponentBase : ComponentBase, IDisposable
{
    protected bool _isInitialized;

    [Inject] protected StateContainer stateContainer { get; set; }


    protected override void OnInitialized()
    {
        if (!_isInitialized)
        {
            stateContainer.PropertyChanged += stateContainerPropertyChanged;
        }

        base.OnInitialized();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _isInitialized = true;
    }

    protected virtual void stateContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    void IDisposable.Dispose()
    {
        OnDispose();
    }

    /// <summary>
    /// Overrides must call this base method, or the handler stays attached to the injected
    /// container.
    /// </summary>
    protected virtual void OnDispose()
    {
        stateContainer.PropertyChanged -= stateContainerPropertyChanged;
    }
}
