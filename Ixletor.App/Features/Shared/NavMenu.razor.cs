/*
 * Renders the top bar of the application. It shows a label and name for the current record, the
 * NavComponent, status indicators, the signed-in user, a menu button, an optional selection
 * toggle, a help link and a logout form. Through the subscription in its base class, it recomputes
 * the label and name whenever certain StateContainer properties change. On first render it
 * restores FormatKey from protected local storage under "saveState" plus the user's "sid" claim.
 * After the menu dialog closes, it writes the current FormatKey back under the same key.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.App.Components;
using Ixletor.App.Features.Menues;
using Ixletor.App.Services;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.Shared;

public class NavMenu : StateFullComponentBase
{
    [Inject] private TokenProvider _tokenProvider { get; set; } = null!;

    [Inject] private DataContext dataContext { get; set; } = null!;

    [Inject] private ProtectedLocalStorage localStorage { get; set; } = null!;

    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;


    /// <summary>
    /// This must be supplied as a cascading value by an enclosing component; openMenu dereferences
    /// it without a null check.
    /// </summary>
    [CascadingParameter] public IDialogManager DialogManager { get; set; } = null!;

    private string DescLable { get; set; }
    private string Name { get; set; }

    /// <summary>
    /// Only the five listed properties trigger a recompute; every notification is still forwarded
    /// to the base handler.
    /// </summary>
    protected override void stateContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(StateContainer.FormatKey) ||
            e.PropertyName == nameof(StateContainer.ContentKey) ||
            e.PropertyName == nameof(StateContainer.SeniorName) ||
            e.PropertyName == nameof(StateContainer.PflegerName) ||
            e.PropertyName == nameof(StateContainer.PersonName)
           )
        {
            // For example, FormatKey "FFPflegerVerwaltung" gives label "Pfleger" and PflegerName
            // as the name. "FFBDatenmeldung" counts only when ContentKey is
            // "DatenmeldungBearbeiten"; any other combination clears both values.
            if (stateContainer.FormatKey == "FFKlientVerwaltung")
            {
                DescLable = "Klient";
                Name = stateContainer.SeniorName;
            }
            else if (stateContainer.FormatKey == "FFPflegerVerwaltung")
            {
                DescLable = "Pfleger";
                Name = stateContainer.PflegerName;
            }
            else if (stateContainer.FormatKey == "FFBPersonVerwaltung")
            {
                DescLable = "Person";
                Name = stateContainer.PersonName;
            }
            else if (stateContainer.FormatKey == "FFBDatenmeldung" && stateContainer.ContentKey == "DatenmeldungBearbeiten")
            {
                DescLable = "Datenmeldung";
                Name = stateContainer.SeniorName;
            }
            else
            {
               DescLable = String.Empty;
               Name = String.Empty;
            }

            // The notification may come from outside the renderer's dispatcher, so the re-render
            // is queued through InvokeAsync without being awaited.
            InvokeAsync(StateHasChanged);
        }
        base.stateContainerPropertyChanged(sender, e);
    }

    private bool TriedLaodingSaveState {get; set;}

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Protected browser storage needs JavaScript interop, which is only available once the
        // component has rendered, so the load runs on the first render and not during
        // initialization.
        if (firstRender)
        {
            await LoadAndSetSaveStateFromBrowserStorage();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task openMenu()
    {
        // If the data context's validator reports invalid data, the unit of work is reverted
        // before the menu opens, discarding those pending changes. A null data context skips this
        // step.
        if (dataContext?.Validator.IsInvalid == true)
            using (var uow = await dataContext.GetUow())
                await uow.Revert();
        // This awaits the dialog until it closes, so WriteSaveState sees FormatKey as it stands
        // afterwards.
        DialogResult result = await DialogManager.Show<VerwaltungMenuComponent>(DialogResult.close);
        await WriteSaveState();
    }

    private async Task LoadAndSetSaveStateFromBrowserStorage()
    {
        if (localStorage is not null && AuthenticationStateProvider is not null)
        {
            // The authentication state is read by blocking on Result. A user without a "sid" claim
            // is skipped, so nothing is loaded.
            var authStateTask =  AuthenticationStateProvider.GetAuthenticationStateAsync();
            var userSid = authStateTask.Result.User.FindFirst("sid");
            if (userSid == null)
                return;

            // The key is per user, for example sid "abc" gives "saveStateabc".
            ProtectedBrowserStorageResult<SaveState> storageResult = await localStorage.GetAsync<SaveState>("saveState"+ userSid.Value);
            // A failed read, such as a missing key, or a null stored value leaves the state
            // container unchanged.
            if (storageResult.Success && storageResult.Value is not null)
            {
                // Only FormatKey is restored, and it is applied through the state container's
                // action mechanism rather than by setting the property directly.
                await stateContainer.Apply(SetPropertyAction.Create((StateContainer x) => x.FormatKey, storageResult.Value.FormatKey));
            }
        }
    }

    private async Task WriteSaveState()
    {
        if(localStorage is not null && AuthenticationStateProvider is not null)
        {
            var authStateTask =  AuthenticationStateProvider.GetAuthenticationStateAsync();
            var userSid = authStateTask.Result.User.FindFirst("sid");
            if (userSid == null)
                return;

            // This default object is used when nothing could be read.
            SaveState newSaveState = new SaveState();

            // The stored object is read first and then modified, so the other SaveState fields are
            // written back unchanged.
            ProtectedBrowserStorageResult<SaveState> storageResult = await localStorage.GetAsync<SaveState>("saveState"+ userSid.Value);
            if(storageResult.Success)
                newSaveState = storageResult.Value;

            // Storage is written only when FormatKey actually differs from the stored value.
            if (newSaveState.FormatKey != stateContainer.FormatKey)
            {
                newSaveState.FormatKey = stateContainer.FormatKey;

                await localStorage.SetAsync("saveState" + userSid.Value, newSaveState);
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mx-auto flex max-w-[1920px] items-center justify-between bg-white p-3 px-8 border-gray-300 border-b border-x rounded-b-lg");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid grid-cols-1");
        builder.OpenElement(6, "label");
        builder.AddAttribute(7, "class", "text-sm/4 font-semibold text-gray-900");
        builder.AddContent(8, DescLable);
        builder.CloseElement();
        // When there is no name, a non-breaking space keeps the second line's height, so the bar
        // does not shift.
        if (string.IsNullOrWhiteSpace(Name))
        {
            builder.AddMarkupContent(9, "<label class=\"text-sm/4 text-gray-900\">&nbsp;</label>");
        }
        else
        {
            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "class", "text-sm/4 text-gray-900");
            builder.AddContent(12, Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<NavComponent>(14);
        builder.CloseComponent();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "flex justify-end mx-4");

        builder.OpenComponent<DeprecatedComponent>(18);
        builder.CloseComponent();

        builder.OpenComponent<IsDirtyIndicatorComponent>(20);
        builder.CloseComponent();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "tdheader-height flex items-center ");

        // With no policy given, the user block appears for any authenticated user.
        builder.OpenComponent<AuthorizeView>(24);
        builder.AddAttribute(25, "ChildContent", (RenderFragment<AuthenticationState>)(authcontext => userBuilder =>
        {
            userBuilder.OpenElement(26, "div");
            userBuilder.AddAttribute(27, "class", "grid grid-cols-1 mr-4");
            userBuilder.AddMarkupContent(28, "<label class=\"text-sm/4 font-semibold text-gray-900\">Nutzer</label>");
            userBuilder.OpenElement(29, "label");
            userBuilder.AddAttribute(30, "class", "text-sm/4 text-gray-900");
            // An identity without a name shows an empty string.
            userBuilder.AddContent(31, authcontext.User.Identity?.Name ?? "");
            userBuilder.CloseElement();
            userBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(33, "button");
        // Because the handler is an EventCallback bound to this component, the component
        // re-renders after openMenu completes.
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openMenu));
        builder.AddAttribute(35, "class", "tdbtn1");
        builder.AddMarkupContent(36, "Menü");
        builder.CloseElement();

        // The selection toggle appears only when the required selection mode is not the default
        // value. Each click flips IsSelectOpen through Apply.
        if (stateContainer.GetRequiredSelectionMode() != default)
        {
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                (MouseEventArgs _) => stateContainer.Apply(SetPropertyAction.Create((StateContainer s) => s.IsSelectOpen, !stateContainer.IsSelectOpen))));
            builder.AddAttribute(39, "class", "mx-1");
            builder.AddMarkupContent(40, "<svg viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke=\"currentColor\" class=\"size-6 hover:fill-primary hover:stroke-primary\"><path d=\"M12 3h9a2 2 0 0 1 2 2v12a2 2 0 0 1-2 2h-9\"></path>\n                        <path d=\"M3 17V5a2 2 0 0 1 2-2h7a1 1 0 0 1 1 1v14a1 1 0 0 1-1 1H5a2 2 0 0 1-2-2Z\" fill=\"none\"></path></svg>");
            builder.CloseElement();
        }

        builder.AddMarkupContent(41, "<a href=\"https://help.example/\" target=\"blank\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke=\"currentColor\" class=\"size-6 hover:stroke-primary\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M9.879 7.519c1.171-1.025 3.071-1.025 4.242 0 1.172 1.025 1.172 2.687 0 3.712-.203.179-.43.326-.67.442-.745.361-1.45.999-1.45 1.827v.75M21 12a9 9 0 1 1-18 0 9 9 0 0 1 18 0Zm-9 5.25h.008v.008H12v-.008Z\"></path></svg></a>");

        // The logout form posts to the relative "logout" path.
        builder.OpenElement(42, "form");
        builder.AddAttribute(43, "action", "logout");
        builder.AddAttribute(44, "method", "post");
        builder.AddMarkupContent(45, "<button type=\"submit\" class=\" mx-1 mt-[3px]\"><svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke=\"currentColor\" class=\"size-6 hover:stroke-primary\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M15.75 9V5.25A2.25 2.25 0 0 0 13.5 3h-6a2.25 2.25 0 0 0-2.25 2.25v13.5A2.25 2.25 0 0 0 7.5 21h6a2.25 2.25 0 0 0 2.25-2.25V15m3 0 3-3m0 0-3-3m3 3H9\"></path></svg></button>");
        builder.OpenElement(46, "input");
        // The hidden field carries the antiforgery token under the name that ASP.NET Core
        // antiforgery validation reads.
        builder.AddAttribute(47, "name", "__RequestVerificationToken");
        builder.AddAttribute(48, "type", "hidden");
        builder.AddAttribute(49, "value", _tokenProvider.XsrfToken);
        builder.CloseElement();
        builder.CloseElement();

        // These close, in order, the right-hand header block, the right-hand flex group and the
        // outer bar.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
