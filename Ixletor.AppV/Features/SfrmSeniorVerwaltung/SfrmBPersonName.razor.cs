/*
 * Blazor component that edits one related person's type, salutation, name, free fields, address
 * and notes through a form built in code. On initialisation it settles on a unit of work, loads
 * the list of person types once, and then loads the person. Every later parameter update calls the
 * same loader, which rebuilds the edit model and its EditContext when PersonId changes or whenever
 * an external entity is supplied. Until an EditContext exists, rendering shows only a hint; after
 * that the fields are wrapped in TdContextEditForm together with the shared unit of work. The
 * parent can call ValidateAll, and Dispose releases the unit of work only when this component
 * obtained it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Dapper;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;
using Ixletor.AppV.Services;
using Ixletor.Db.Services;
using Ixletor.Shared.Models;
using Ixletor.Db.Models;
using vNext.BlazorComponents.FluentValidation;

// ReSharper disable NullCoalescingConditionIsAlwaysNullWarning
namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class SfrmBPersonName : ComponentBase, IDisposable
{
    /// <summary>
    /// Supplies a unit of work only when the parent passes none in ExternalUoW.
    /// </summary>
    [Inject] private DataContext dataContext { get; set; }

    /// <summary>
    /// Set once during initialisation. Every query here runs through it, and it is passed on to the
    /// edit form.
    /// </summary>
    private UnitOfWork _uow;

    // External entity support: parent passes its already-loaded disp entity so
    // this component can edit it directly (shared UoW lifecycle).
    [Parameter] public int PersonId { get; set; }
    /// <summary>
    /// When set, it becomes the component's unit of work, and Dispose leaves it to the parent.
    /// </summary>
    [Parameter] public UnitOfWork ExternalUoW { get; set; }
    [Parameter] public TblBezugspersonen ExternalEntity { get; set; }

    /// <summary>
    /// Both providers are handed to each new edit model; they back the Land list and the Ort
    /// search.
    /// </summary>
    [Inject] private CountryProvider _countryProvider { get; set; }
    [Inject] private PlzLocationProvider _plzLocationProvider { get; set; }

    /// <summary>
    /// editContext and editModel are set together and cleared together in LoadData, so they are
    /// either both null or both set.
    /// </summary>
    private EditContext editContext;
    private PersonNameEditModel editModel;

    /// <summary>
    /// Pairs of type id and label, sorted by label. It must be filled before LoadData runs, because
    /// each new edit model copies it into an array.
    /// </summary>
    private List<System.Tuple<int, string>> optPersonType = null;

    /// <summary>
    /// Starts at 0, which also means no database person. A first LoadData call with PersonId 0 and
    /// no ExternalEntity therefore returns at once and leaves the hint showing.
    /// </summary>
    private int _loadedPersonId = 0;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // An existing _uow is kept. Otherwise the parent's unit of work is used, and failing that
        // a new one comes from the data context, which Dispose then releases.
        _uow ??= ExternalUoW ?? await dataContext.GetUow(); ;

        // The ??= keeps the type list from being queried again when the component is initialised
        // more than once.
        optPersonType ??= await _uow!.GetTdLock2(async c =>
        {
            var rows = await c.QueryAsync(sql: "SELECT tblBezugspersonTyp.BezugsTypID, tblBezugspersonTyp.Bezeichnung, tblBezugspersonTyp.Maske FROM tblBezugspersonTyp ORDER BY tblBezugspersonTyp.Bezeichnung");

            // Only the id and the label are kept for the Typ select.
            return rows.Select(x => new Tuple<int, string>(x.BezugsTypID, x.Bezeichnung)).ToList();
        });

        // Blazor awaits this method before calling OnParametersSetAsync, so the type list is ready
        // there. The check at the top of LoadData turns that second call into a no-op for an
        // unchanged database person.
        await LoadData();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await LoadData();
    }

    /// <summary>
    /// Loads the Person data (either from the database by PersonId or from an external entity) and initializes the
    /// edit model and context.
    /// </summary>
    private async Task LoadData()
    {
        // Example: with PersonId 5 loaded, a re-render with 5 returns here, while a change to 7
        // reloads. With an ExternalEntity present, the model is rebuilt on every parameter update.
        if (PersonId == _loadedPersonId && ExternalEntity == null) return;
        _loadedPersonId = PersonId;
        // Clearing both first means that an unknown PersonId ends with the hint rather than the
        // previous person's form.
        editModel = null;
        editContext = null;

        // A non-zero PersonId wins; ExternalEntity is used only when PersonId is 0.
        if (PersonId != 0)
        {
            // A missing person gives null, so the null check below catches it. The query runs
            // inside the unit of work's lock so it does not overlap other use of the shared context.
            var data = await _uow.GetTdLock(() => _uow.Context.TblBezugspersonens.Where(x => x.BpersonId == PersonId)
                ?.SingleOrDefaultAsync());

            if (data != null)
            {
                editModel = new PersonNameEditModel(data, _countryProvider, _plzLocationProvider, optPersonType.ToArray());
                editContext = new EditContext(editModel);
            }
        }
        else if (ExternalEntity != null)
        {
            editModel = new PersonNameEditModel(ExternalEntity, _countryProvider, _plzLocationProvider, optPersonType.ToArray());
            editContext = new EditContext(editModel);
        }

        // Forces a re-render once the asynchronous load has finished, and InvokeAsync dispatches
        // it through the renderer.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// With no person loaded there is nothing to check, so the result is true. Otherwise Validate
    /// runs every validator attached to the context, including the FluentValidationValidator added
    /// in the form content, and refreshes the validation messages.
    /// </summary>
    public bool ValidateAll() => editContext?.Validate() ?? true;


    /// <summary>
    /// Empty or whitespace input returns no suggestions without touching the model. Other input is
    /// delegated to the model's synchronous lookup and wrapped in a completed task to fit the
    /// typeahead's data-source signature.
    /// </summary>
    private Task<IEnumerable<string>> Search(string query)
    {
        if (string.IsNullOrWhiteSpace(query))
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        return Task.FromResult<IEnumerable<string>>(editModel.PLZLocationSerch(query));
    }

    /* ***********************************
     * Rendering
     * ***********************************/
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Reached both before the first load and when the requested person was not found.
        if (editContext == null)
        {
            builder.AddMarkupContent(0, "<p class=\"text-sm\" style=\"color:var(--muted)\">Bitte eine Person aus der Adress- oder Beziehungsliste wählen.</p>");
            return;
        }

        builder.OpenComponent<TdContextEditForm>(1);
        builder.AddComponentParameter(2, "EditContext", editContext);
        builder.AddComponentParameter(3, "UoW", _uow);
        // The template ignores the EditContext it is given and renders BuildFormContent, which
        // reads this component's own editModel and so works on the same object as editContext.
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // Placed inside the form so that it picks up the cascaded EditContext; model validation
        // comes from here.
        builder.OpenComponent<FluentValidationValidator>(0);
        builder.CloseComponent();

        // Stammdaten
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "td-fgroup");
        builder.AddMarkupContent(3, "<div class=\"td-fgroup__title\">Stammdaten</div>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid grid-cols-3 gap-3 mb-3");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(8, "<label class=\"td-form-label\">Typ</label>");
        builder.OpenComponent<InputSelect<int?>>(9);
        builder.AddComponentParameter(10, "class", "td-input");
        // Value, ValueChanged and ValueExpression together give two-way binding. ValueExpression
        // must name the same model property, because it identifies the field for validation.
        builder.AddComponentParameter(11, "Value", editModel.BezugsTyp);
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => editModel.BezugsTyp = value));
        builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<int?>>)(() => editModel.BezugsTyp));
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(optionBuilder =>
        {
            // Each option writes the type id as its value and the label as its text. The sequence
            // numbers repeat per iteration, as is usual for loops in a render tree.
            foreach (var option in editModel.BezugsTypen)
            {
                optionBuilder.OpenElement(15, "option");
                optionBuilder.AddAttribute(16, "value", option.Item1);
                optionBuilder.AddContent(17, option.Item2);
                optionBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(20, "<label class=\"td-form-label\">Anrede</label>");
        builder.OpenComponent<InputSelect<string>>(21);
        builder.AddComponentParameter(22, "class", "td-input w-full");
        builder.AddComponentParameter(23, "Value", editModel.Anrede);
        builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editModel.Anrede = value));
        builder.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => editModel.Anrede));
        builder.AddComponentParameter(26, "ChildContent", (RenderFragment)(optionBuilder =>
        {
            // The empty hidden option lets a null or empty Anrede show as blank without offering
            // blank as a choice in the list.
            optionBuilder.AddMarkupContent(27, "<option value hidden></option>");
            optionBuilder.AddMarkupContent(28, "<option value=\"Firma\">Firma</option>");
            optionBuilder.AddMarkupContent(29, "<option value=\"Frau\">Frau</option>");
            optionBuilder.AddMarkupContent(30, "<option value=\"Herr\">Herr</option>");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(33, "<label class=\"td-form-label\">Titel</label>");
        AddInputText(builder, 34, editModel.Titel, value => editModel.Titel = value, () => editModel.Titel);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "grid grid-cols-2 gap-3 mb-3");

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(39, "<label class=\"td-form-label td-form-label--required\">Nachname</label>");
        AddInputText(builder, 40, editModel.Nachname, value => editModel.Nachname = value, () => editModel.Nachname);
        // Nachname is the only field with its own message here. Its For expression has to match
        // the ValueExpression of its input for messages to appear.
        builder.OpenComponent<ValidationMessage<string>>(41);
        builder.AddComponentParameter(42, "For", (Expression<Func<string>>)(() => editModel.Nachname));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(45, "<label class=\"td-form-label td-form-label--required\">Vorname</label>");
        AddInputText(builder, 46, editModel.Vorname, value => editModel.Vorname = value, () => editModel.Vorname);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "grid grid-cols-2 gap-3");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(51, "<label class=\"td-form-label\">Feld 1</label>");
        AddInputText(builder, 52, editModel.Feld1, value => editModel.Feld1 = value, () => editModel.Feld1);
        builder.CloseElement();

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(55, "<label class=\"td-form-label\">Feld 2</label>");
        AddInputText(builder, 56, editModel.Feld2, value => editModel.Feld2 = value, () => editModel.Feld2);
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();

        // Anschrift
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "td-fgroup");
        builder.AddMarkupContent(59, "<div class=\"td-fgroup__title\">Anschrift</div>");

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "flex flex-col gap-1.5 mb-3");
        builder.AddMarkupContent(62, "<label class=\"td-form-label\">Anschrift</label>");
        AddInputText(builder, 63, editModel.Anschrift, value => editModel.Anschrift = value, () => editModel.Anschrift);
        builder.CloseElement();

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "grid grid-cols-2 gap-3");

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(68, "<label class=\"td-form-label\">Land</label>");
        // Countries come from the model, and SelectOnBlur is enabled here, unlike the Ort input.
        builder.OpenComponent<TypeaheadInputText<string>>(69);
        builder.AddComponentParameter(70, "DataSource", editModel.Countries);
        builder.AddComponentParameter(71, "SelectOnBlur", true);
        builder.AddComponentParameter(72, "FitDropdownWidth", true);
        builder.AddComponentParameter(73, "class", "td-input w-full");
        builder.AddComponentParameter(74, "Value", editModel.Staat);
        builder.AddComponentParameter(75, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editModel.Staat = value));
        builder.AddComponentParameter(76, "ValueExpression", (Expression<Func<string>>)(() => editModel.Staat));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(79, "<label class=\"td-form-label\">Ort</label>");
        builder.OpenComponent<TypeaheadInputText<string>>(80);
        builder.AddComponentParameter(81, "class", "td-input w-full");
        builder.AddComponentParameter(82, "DropdownHeight", 200d);
        builder.AddComponentParameter(83, "SelectOnBlur", false);
        // Suggestions for Ort come from Search, so blank text shows no list.
        builder.AddComponentParameter(84, "DataSource", new Func<string, Task<IEnumerable<string>>>(text => Search(text)));
        builder.AddComponentParameter(85, "FitDropdownWidth", true);
        builder.AddComponentParameter(86, "autocomplete", "false");
        builder.AddComponentParameter(87, "Value", editModel.Ort);
        builder.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editModel.Ort = value));
        builder.AddComponentParameter(89, "ValueExpression", (Expression<Func<string>>)(() => editModel.Ort));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();

        // Notizen
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "td-fgroup");
        builder.AddMarkupContent(92, "<div class=\"td-fgroup__title\">Notizen</div>");
        builder.OpenComponent<InputTextArea>(93);
        builder.AddComponentParameter(94, "class", "td-textarea w-full resize-none");
        builder.AddComponentParameter(95, "rows", "3");
        builder.AddComponentParameter(96, "Value", editModel.Notizen);
        builder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editModel.Notizen = value));
        builder.AddComponentParameter(98, "ValueExpression", (Expression<Func<string>>)(() => editModel.Notizen));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void AddInputText(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        // The region gives the inner frames their own sequence space, so every call can use 0 to 4
        // for them. Example: Titel is passed 34 and Nachname 40, and both place their InputText at
        // inner sequence 0 without clashing.
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputText>(0);
        builder.AddComponentParameter(1, "class", "td-input w-full");
        builder.AddComponentParameter(2, "Value", value);
        // The callback is bound to this component, so Blazor re-renders it after the setter has
        // written into the edit model.
        builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(4, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /* ***********************************
     * Cleanup
     * ***********************************/
    // Only dispose if we created it ourselves (not externally provided)
    public void Dispose()
    {
        if (ExternalUoW == null)
        {
            // The null-conditional call covers the case where initialisation never assigned a unit
            // of work.
            _uow?.Dispose();
        }
    }

}
