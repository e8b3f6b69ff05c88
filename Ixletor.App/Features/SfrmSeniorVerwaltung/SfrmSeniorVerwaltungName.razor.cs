/*
 * Shows and edits the name data of the senior selected in the shared state container, building its
 * markup by hand in BuildRenderTree. On start it opens a unit of work, loads that senior into a
 * NameEditModel and wraps it in an EditContext. A change of SeniorId in the state container
 * reloads it. Rendering passes through two AuthorizeView policies: the first decides whether
 * anything shows, the second picks the editable form or a disabled read-only copy. The unit of
 * work is shared with the edit form and disposed with the component.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using vNext.BlazorComponents.FluentValidation;


namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class SfrmSeniorVerwaltungName : StateFullComponentBase
{
    private const string ReadOnlyCheckboxClass = "focus:ring-indigo-500 h-4 w-4 text-indigo-600 border-gray-300 rounded";

    /// <summary>
    /// Created once in OnInitializedAsync and reused by every reload and by the edit form, so it
    /// lives as long as the component.
    /// </summary>
    private UnitOfWork? _uow;
    [Inject]
    private DataContext dataContext { get; set; } = null!;
    /// <summary>
    /// Null until a senior is loaded and while a reload runs; RenderAccess renders nothing while it
    /// is null.
    /// </summary>
    private EditContext? editContext { get; set; }
    private NameEditModel? editModel { get; set; }

    private int SeniorId => stateContainer.SeniorId;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The ??= keeps an existing unit of work if initialization runs again, so a second one is
        // not opened and left undisposed.
        _uow ??= await dataContext.GetUow();
        await LoadData();
    }

    protected override void stateContainerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs s)
    {
        // The test compares against nameof of this component's own SeniorId property, so it
        // matches the container's event only because both names are the text "SeniorId".
        if (s.PropertyName == nameof(SeniorId))
        {
            // The returned task is not awaited, so the base handler below runs while the load is
            // still in progress.
            LoadData();
        }
        base.stateContainerPropertyChanged(sender, s);
    }

    private async Task LoadData()
    {
        // Clearing both fields first means any render during the query shows nothing rather than
        // the previous senior's values; with SeniorId 0 they stay null and the component renders
        // nothing.
        editModel = null;
        editContext = null;

        if (SeniorId != 0 )
        {
            // The query runs through the unit of work's GetTdLock wrapper on the shared context;
            // SingleAsync expects exactly one row for the id.
            var senior = await _uow.GetTdLock(() => _uow.Context.TblSeniors.Where(x => x.SeniorId == SeniorId).SingleAsync());

            if (senior != null)
            {
                editModel = new NameEditModel(senior);
                editContext = new EditContext(editModel);
            }
        }

        // StateHasChanged is sent through InvokeAsync because this method is also started from the
        // state container's change event, which may not run on the renderer's dispatcher.
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    protected override void OnDispose()
    {
        // The null-conditional covers disposal before OnInitializedAsync has created the unit of
        // work.
        _uow?.Dispose();
        base.OnDispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", "td230KlientZugang");
        // The child content ignores the authentication state and only delegates to RenderAccess;
        // users without this policy get no markup at all.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderAccess));
        builder.CloseComponent();
    }

    private void RenderAccess(RenderTreeBuilder builder)
    {
        if (editContext != null)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddComponentParameter(1, "Policy", "td231KlientÄndern");
            // Users who hold the second policy get the editable form; all others get the disabled
            // copy from RenderReadOnly.
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderEditForm));
            builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderReadOnly));
            builder.CloseComponent();
        }
    }

    private void RenderEditForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TdContextEditForm>(0);
        builder.AddComponentParameter(1, "EditContext", editContext);
        // The form receives the same unit of work that loaded the entity, so it works on the
        // tracked senior behind editModel.
        builder.AddComponentParameter(2, "UoW", _uow);
        builder.AddComponentParameter(3, "Equality", "IsEntityOfEditModel");
        builder.AddComponentParameter(4, "autocomplete", "off");
        builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(_ => RenderEditContent));
        builder.CloseComponent();
    }

    private void RenderEditContent(RenderTreeBuilder builder)
    {
        // Order matters: the validator is placed first so it attaches to the form's EditContext,
        // then the wrapped layout, then the summary that lists its messages.
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();
        builder.OpenComponent<DeactivateOnInvalidForm>(1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderEditLayout);
        builder.CloseComponent();
        builder.OpenComponent<ValidationSummary>(3);
        builder.CloseComponent();
    }

    private void RenderEditLayout(RenderTreeBuilder builder)
    {
        // The null-forgiving operator relies on RenderAccess rendering this branch only when
        // editContext, and so editModel, is set.
        var model = editModel!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "py-2 grid grid-cols-5");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col col-span-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid grid-fit-front gap-x-1 items-center");
        // NameGesperrt is passed as the disabled flag, so ticking "Name sperren" disables the
        // Nachname and Vorname inputs on the next render; Rufname and both numbers pass null and
        // are never disabled.
        AddTextInput(builder, "Nachname", "Nachname", model.NameGesperrt, model.Nachname, v => model.Nachname = v, () => model.Nachname);
        AddTextInput(builder, "Vorname", "Vorname", model.NameGesperrt, model.Vorname, v => model.Vorname = v, () => model.Vorname);
        AddTextInput(builder, "Rufname", "Rufname", null, model.Rufname, v => model.Rufname = v, () => model.Rufname);
        AddTextInput(builder, "KlientNR1", "Klienten-Nummer I", null, model.SeniorenNummer, v => model.SeniorenNummer = v, () => model.SeniorenNummer);
        AddTextInput(builder, "KlientNR2", "Klienten-Nummer II", null, model.SeniorenNummer1, v => model.SeniorenNummer1 = v, () => model.SeniorenNummer1);
        // Two empty divs add blank cells to the label/input grid after the five rows.
        builder.AddMarkupContent(6, "<div></div>\n<div></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-span-2 flex flex-col");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "flex flex-col ml-4 p-1.5");
        AddCheckbox(builder, "Name sperren", model.NameGesperrt, v => model.NameGesperrt = v, () => model.NameGesperrt);
        AddCheckbox(builder, "ausblenden", model.Ausgeblendet, v => model.Ausgeblendet = v, () => model.Ausgeblendet);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Writes a label cell and an InputText cell into the surrounding grid. Value, ValueChanged and
    /// ValueExpression together give InputText two-way binding plus a field identifier, which the
    /// validator and ValidationSummary use to tie messages to this input.
    /// </summary>
    private void AddTextInput(RenderTreeBuilder builder, string labelFor, string caption, bool? disabled, string? value, Action<string?> setValue, Expression<Func<string?>> valueExpression)
    {
        builder.AddMarkupContent(0, $"<label for=\"{labelFor}\" class=\"text-right align-middle\">{caption}:</label>\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "grid grid-cols-1");
        builder.OpenComponent<InputText>(3);
        builder.AddComponentParameter(4, "type", "text");
        // With null the disabled parameter is left out entirely instead of being sent as false.
        if (disabled.HasValue)
        {
            builder.AddComponentParameter(5, "disabled", disabled.Value);
        }
        builder.AddComponentParameter(6, "placeholder", caption);
        builder.AddComponentParameter(7, "class", "tdinput w-full");
        builder.AddComponentParameter(8, "id", caption);
        builder.AddComponentParameter(9, "Value", value);
        // Creating the callback with this as receiver makes this component re-render after the
        // setter writes to the model.
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
        builder.AddComponentParameter(11, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Same binding pattern as AddTextInput, for a bool property, with the caption written as text
    /// after the checkbox.
    /// </summary>
    private void AddCheckbox(RenderTreeBuilder builder, string caption, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<InputCheckbox>(1);
        builder.AddComponentParameter(2, "class", "tdchkbox-xs");
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
        builder.AddComponentParameter(5, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.AddContent(6, $" {caption} ");
        builder.CloseElement();
    }

    /// <summary>
    /// Mirrors the edit layout with plain disabled inputs bound to nothing, and adds a second group
    /// with three more flags that the edit layout does not show.
    /// </summary>
    private void RenderReadOnly(RenderTreeBuilder builder)
    {
        var model = editModel!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "py-2 grid grid-cols-5");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col col-span-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid grid-fit-front gap-x-1");
        AddReadOnlyText(builder, "Nachname", "Nachname", model.Nachname);
        AddReadOnlyText(builder, "Vorname", "Vorname", model.Vorname);
        AddReadOnlyText(builder, "Rufname", "Rufname", model.Rufname);
        AddReadOnlyText(builder, "KlientNR1", "Klienten-Nummer I", model.SeniorenNummer);
        AddReadOnlyText(builder, "KlientNR2", "Klienten-Nummer II", model.SeniorenNummer1);
        builder.AddMarkupContent(6, "<div></div>\n<div></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-span-2 flex flex-col");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "flex flex-col ml-4");
        AddReadOnlyCheckbox(builder, "Name sperren", model.NameGesperrt);
        AddReadOnlyCheckbox(builder, "ausblenden", model.Ausgeblendet);
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "flex flex-col m-4 border-2 border-gray-300");
        AddReadOnlyCheckbox(builder, "Familienhilfe", model.FamHilfe);
        AddReadOnlyCheckbox(builder, "Stationäre Aufnahme", model.StatAuf);
        AddReadOnlyCheckbox(builder, "Hauskrankenpflege", model.HKP);
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();
    }

    private static void AddReadOnlyText(RenderTreeBuilder builder, string labelFor, string caption, string? value)
    {
        builder.AddMarkupContent(0, $"<label for=\"{labelFor}\" class=\"text-right align-middle\">{caption}:</label>\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "grid grid-cols-1");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "text");
        // AddAttribute without a value writes disabled as a bare boolean attribute.
        builder.AddAttribute(5, "disabled");
        builder.AddAttribute(6, "placeholder", caption);
        builder.AddAttribute(7, "value", value);
        builder.AddAttribute(8, "class", "tdinput w-full");
        builder.AddAttribute(9, "id", caption);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// isChecked is typed object so the caller can pass bool or nullable bool model values
    /// unchanged.
    /// </summary>
    private static void AddReadOnlyCheckbox(RenderTreeBuilder builder, string caption, object? isChecked)
    {
        builder.OpenElement(0, "div");
        builder.OpenElement(1, "input");
        builder.AddAttribute(2, "type", "checkbox");
        builder.AddAttribute(3, "disabled");
        // For element attributes Blazor writes checked only when the value is true; false or null
        // leave it out, so the box shows unticked.
        builder.AddAttribute(4, "checked", isChecked);
        builder.AddAttribute(5, "class", ReadOnlyCheckboxClass);
        builder.CloseElement();
        builder.AddContent(6, $" {caption} ");
        builder.CloseElement();
    }
}
