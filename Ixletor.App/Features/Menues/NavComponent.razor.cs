/*
 * Shows a row of navigation buttons for the current FormatKey. It keeps the selected ContentKey in
 * the shared state container in step with that row. The selection is stored per user in protected
 * browser local storage, under "saveState" plus the user's "sid" claim. Items maps keys to labels
 * and comes from NavItemProvider. Fill reloads Items and replaces a ContentKey that is no longer
 * among them. Before the first render, Fill takes the first item. After that it restores the
 * stored key, and OnAfterRenderAsync also restores it once after the first render. A FormatKey
 * change in the container reloads the items, while a ContentKey change only re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.Components.Web;
using System.Security.Claims;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Services;

namespace Ixletor.App.Features.Menues;

public class NavComponent : StateFullComponentBase
{
    [Inject]
    private NavItemProvider NavItemProvider { get; set; } = null!;

    [Inject]
    private ProtectedLocalStorage? localStorage { get; set; }

    [Inject]
    private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

    public Dictionary<string, string> Items { get; private set; } = new Dictionary<string, string>();

    protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A new FormatKey means a different menu, so the item list has to be fetched again.
        if (e.PropertyName == nameof(stateContainer.FormatKey))
        {
            ReloadItems();
        }

        if (e.PropertyName == nameof(stateContainer.ContentKey))
        {
            // Only the highlighted button changes, so re-rendering with the existing Items is
            // enough.
            StateHasChanged();
        }
    }

    private async Task ReloadItems()
    {
        // Fill may apply a new ContentKey itself, which raises this handler's ContentKey branch as
        // well.
        await Fill();
        StateHasChanged();
    }

    protected async Task Fill()
    {
        Items = await NavItemProvider.GetNavItems(stateContainer.FormatKey);
        // Example: with Items {"A","B"}, a ContentKey of "C" or an empty one leads to choosing a
        // replacement. A ContentKey of "B" is kept unchanged.
        if (Items.Count > 0 && (string.IsNullOrEmpty(stateContainer.ContentKey) || !Items.ContainsKey(stateContainer.ContentKey)))
        {
            if (FirstRenderDone)
                await LoadAndSetSaveStateFromBrowserStorage();
            else
                await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, Items.Keys.First()));
        }
        else if (Items.Count == 0)
        {
            // An empty menu clears ContentKey, so no selection from the previous menu remains.
            await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, string.Empty));
        }
    }

    private async Task ChangeMenu(KeyValuePair<string, string> item)
    {
        // The container is updated first because WriteSaveState reads FormatKey and ContentKey
        // from it.
        await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, item.Key));
        await WriteSaveState();
    }

    protected override async Task OnInitializedAsync()
    {
        await Fill();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Set to true only after the first-render restore, so later calls to Fill consult browser
    /// storage instead of taking the first item.
    /// </summary>
    bool FirstRenderDone { get; set; } = false;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // This overrides the first-item choice that Fill made in OnInitializedAsync, as long
            // as a usable key was saved.
            await LoadAndSetSaveStateFromBrowserStorage();
            FirstRenderDone = true;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Restores the ContentKey saved for the current FormatKey. If storage is unavailable, nothing
    /// is saved, or the saved key is not in Items, it falls back to the first item, or to an empty
    /// string if the menu is empty. If the user has no "sid" claim, it returns without changing
    /// ContentKey.
    /// </summary>
    private async Task LoadAndSetSaveStateFromBrowserStorage()
    {
        if (localStorage != null && AuthenticationStateProvider != null)
        {
            Claim? userSid = (await AuthenticationStateProvider!.GetAuthenticationStateAsync()).User.FindFirst("sid");
            if (userSid == null)
                return;

            ProtectedBrowserStorageResult<SaveState> oSaveState = await localStorage!.GetAsync<SaveState>("saveState" + userSid.Value);
            if (oSaveState.Success && oSaveState.Value is not null)
            {
                // Each of the five known format keys has its own slot in SaveState. A slot is used
                // only when its key still exists in the current Items.
                if (stateContainer.FormatKey == "FFKlientVerwaltung" && !string.IsNullOrEmpty(oSaveState.Value.ContentKeyKlient) && Items.ContainsKey(oSaveState.Value.ContentKeyKlient))
                {
                    await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, oSaveState.Value.ContentKeyKlient));
                    return;
                }
                if (stateContainer.FormatKey == "FFPflegerVerwaltung" && !string.IsNullOrEmpty(oSaveState.Value.ContentKeyPfleger) && Items.ContainsKey(oSaveState.Value.ContentKeyPfleger))
                {
                    await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, oSaveState.Value.ContentKeyPfleger));
                    return;
                }
                if (stateContainer.FormatKey == "FFBPersonVerwaltung" && !string.IsNullOrEmpty(oSaveState.Value.ContentKeyPerson) && Items.ContainsKey(oSaveState.Value.ContentKeyPerson))
                {
                    await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, oSaveState.Value.ContentKeyPerson));
                    return;
                }
                if (stateContainer.FormatKey == "FFBDatenmeldung" && !string.IsNullOrEmpty(oSaveState.Value.ContentKeyDatenmeldung) && Items.ContainsKey(oSaveState.Value.ContentKeyDatenmeldung))
                {
                    await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, oSaveState.Value.ContentKeyDatenmeldung));
                    return;
                }
                if (stateContainer.FormatKey == "FFDrucken" && !string.IsNullOrEmpty(oSaveState.Value.ContentKeyDrucken) && Items.ContainsKey(oSaveState.Value.ContentKeyDrucken))
                {
                    await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, oSaveState.Value.ContentKeyDrucken));
                    return;
                }
            }
        }
        // Example: when Items is empty, FirstOrDefault yields null and ContentKey becomes an empty
        // string.
        await stateContainer.Apply(SetPropertyAction.Create(x => x.ContentKey, Items.Keys.FirstOrDefault() ?? string.Empty));
    }

    /// <summary>
    /// Reads the stored record and modifies it, so the slots for other format keys stay as they
    /// were. Only FormatKey and the slot for the current format key are replaced. A format key
    /// outside the five cases updates only FormatKey.
    /// </summary>
    private async Task WriteSaveState()
    {
        if (localStorage != null && AuthenticationStateProvider != null)
        {
            Claim? userSid = (await AuthenticationStateProvider!.GetAuthenticationStateAsync()).User.FindFirst("sid");
            if (userSid == null)
                return;

            SaveState newSaveState = new SaveState();

            ProtectedBrowserStorageResult<SaveState> oSaveState = await localStorage!.GetAsync<SaveState>("saveState" + userSid.Value);
            if (oSaveState.Success)
            {
                // After a successful read, the stored record replaces the freshly created one.
                newSaveState = oSaveState.Value!;
            }

            newSaveState.FormatKey = stateContainer.FormatKey;
            switch (stateContainer.FormatKey)
            {
                case "FFKlientVerwaltung":
                    newSaveState.ContentKeyKlient = stateContainer.ContentKey;
                    break;
                case "FFPflegerVerwaltung":
                    newSaveState.ContentKeyPfleger = stateContainer.ContentKey;
                    break;
                case "FFBPersonVerwaltung":
                    newSaveState.ContentKeyPerson = stateContainer.ContentKey;
                    break;
                case "FFBDatenmeldung":
                    newSaveState.ContentKeyDatenmeldung = stateContainer.ContentKey;
                    break;
                case "FFDrucken":
                    newSaveState.ContentKeyDrucken = stateContainer.ContentKey;
                    break;
            }
            await localStorage!.SetAsync("saveState" + userSid.Value, newSaveState);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex");
        builder.OpenComponent<DeactivateOnInvalidForm>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(menuBuilder =>
        {
            foreach (KeyValuePair<string, string> item in Items)
            {
                // Every button in the loop uses sequence numbers 4 to 8, because they all come
                // from the same source position. Without keys, the diff matches the buttons by
                // their position.
                menuBuilder.OpenElement(4, "button");
                menuBuilder.AddAttribute(5, "type", "button");
                // The class is chosen by comparing against the container's ContentKey at render
                // time.
                menuBuilder.AddAttribute(6, "class", stateContainer.ContentKey == item.Key ? "nav-main-item-selected" : "nav-main-item");
                // A foreach variable is new on each pass, so each lambda passes its own item to
                // ChangeMenu.
                menuBuilder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeMenu(item)));
                menuBuilder.AddContent(8, item.Value);
                menuBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
