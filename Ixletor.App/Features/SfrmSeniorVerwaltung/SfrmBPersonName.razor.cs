/*
 * Shows an edit form for the name and address data of one person record, chosen by the PersonId in
 * the shared state container. On initialisation the component opens a unit of work, loads the
 * person-type options once with a raw SQL query, and then loads the person. Each change of
 * PersonId in the state container loads the person again, replacing the edit model and
 * EditContext. The render tree is built by hand: without a loaded person it shows a prompt,
 * otherwise a TdContextEditForm whose fields bind two-way to the edit model. The unit of work
 * lives as long as the component and is disposed with it.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using BlazorContextMenu;
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class SfrmBPersonName : StateFullComponentBase
{
    [Inject] DataContext dataContext { get; set; }
    [Inject] CountryProvider _countryProvider { get; set; } = default!;
    [Inject] PlzLocationProvider _plzLocationProvider { get; set; } = default!;

    /// <summary>
    /// Opened once in OnInitializedAsync and reused for the type query, every person load, and the
    /// edit form, which receives it as its UoW parameter.
    /// </summary>
    private UnitOfWork _uow;
    private EditContext editContext;
    /// <summary>
    /// Null whenever no person is loaded; BuildRenderTree checks editContext, which is always set
    /// and cleared together with this field.
    /// </summary>
    private PersonNameEditModel editModel;
    /// <summary>
    /// Pairs of BezugsTypID and Bezeichnung, sorted by Bezeichnung. Loaded once and handed to every
    /// new edit model as an array.
    /// </summary>
    private List<Tuple<int, string>> optPersonType;

    private int PersonId => stateContainer.PersonId;

    /// <summary>
    /// The ??= assignments skip work that is already done if this method runs again. LoadData must
    /// come last, because it reads both _uow and optPersonType.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _uow ??= await dataContext.GetUow();
        optPersonType ??= await _uow.GetTdLock2(async c =>
        {
            // The Maske column is selected but not mapped, so only the ID and the display text
            // reach the options.
            var sql =
                "SELECT tblBezugspersonTyp.BezugsTypID, tblBezugspersonTyp.Bezeichnung, tblBezugspersonTyp.Maske FROM tblBezugspersonTyp ORDER BY tblBezugspersonTyp.Bezeichnung";
            // QueryAsync without a type argument returns dynamic rows, so BezugsTypID must convert
            // to int when the Tuple is built, or the call fails at run time.
            return (await c.QueryAsync(sql)).Select(x => new Tuple<int, string>(x.BezugsTypID, x.Bezeichnung))
                .ToList();
        });
        await LoadData();
    }

    protected override void stateContainerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // nameof(PersonId) gives the string "PersonId", so only notifications with exactly that
        // property name reload the form. LoadData is started but not awaited, and the base handler
        // runs at once.
        if (e.PropertyName == nameof(PersonId))
            LoadData();
        base.stateContainerPropertyChanged(sender, e);
    }

    /// <summary>
    /// Produces one of two states. If PersonId is nonzero and a matching row exists, a new edit
    /// model and EditContext are built. Otherwise both stay null and the prompt is rendered. For
    /// example, PersonId 0 skips the query entirely.
    /// </summary>
    private async Task LoadData()
    {
        // Clearing both fields first makes sure a missing or zero PersonId never leaves the
        // previous person's form on screen.
        editModel = null;
        editContext = null;
        if (PersonId != 0)
        {
            // SingleOrDefaultAsync yields null when no row matches and throws when more than one
            // row has this BpersonId.
            var person =
                await _uow.GetTdLock(async () =>
                    await _uow.Context.TblBezugspersonens.Where(x => x.BpersonId == PersonId).SingleOrDefaultAsync());
            if (person != null)
            {
                editModel = new PersonNameEditModel(person, _countryProvider, _plzLocationProvider,
                    optPersonType.ToArray());
                editContext = new EditContext(editModel);
            }
        }

        // InvokeAsync moves StateHasChanged onto the renderer's dispatcher. This is needed because
        // LoadData is also reached from the state container's change event, outside the
        // component's own lifecycle.
        await InvokeAsync(() => { StateHasChanged(); });
    }

    protected override void OnDispose()
    {
        // The null-conditional covers disposal before OnInitializedAsync has assigned the unit of
        // work.
        _uow?.Dispose();
        base.OnDispose();
    }

    /// <summary>
    /// Data source for the Ort typeahead. A null, empty or whitespace query returns an empty list
    /// without touching the edit model. Any other text goes straight to the edit model's lookup,
    /// wrapped in an already completed task.
    /// </summary>
    private Task<IEnumerable<string>> Search(string query)
    {
        if (string.IsNullOrWhiteSpace(query)) return Task.FromResult(Array.Empty<string>().AsEnumerable());

        return Task.FromResult<IEnumerable<string>>(editModel.PLZLocationSerch(query));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class");
        if (editContext != null)
        {
            builder.OpenComponent<TdContextEditForm>(2);
            builder.AddAttribute(3, "EditContext", editContext);
            builder.AddAttribute(4, "UoW", _uow);
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(6,
                "<label>Bitte wählen sie eine Person aus der AdressListe oder der Beziehungsliste aus.</label>");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Lays out a two-column grid: label/input pairs on the left, the notes area on the right.
    /// Every input gets Value, ValueChanged and ValueExpression. InputBase needs ValueExpression to
    /// find the field for validation, and ValueChanged writes edits back into the edit model.
    /// </summary>
    private void BuildForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid grid-cols-2 gap-x-1");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid grid-fit-front gap-x-1 items-center");

        AddLabel(builder, 4, "Typ:");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "grid grid-cols-4");
        builder.OpenComponent<InputSelect<int?>>(7);
        builder.AddAttribute(8, "class", "col-span-3 tdinput");
        builder.AddAttribute(9, "Value", editModel.BezugsTyp);
        builder.AddAttribute(10, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => editModel.BezugsTyp = value));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<int?>>)(() => editModel.BezugsTyp));
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(options =>
        {
            // The option value is the numeric type ID, and InputSelect<int?> parses it back into
            // BezugsTyp.
            foreach (var type in editModel.BezugsTypen)
            {
                options.OpenElement(13, "option");
                options.AddAttribute(14, "value", type.Item1);
                options.AddContent(15, type.Item2);
                options.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        AddLabel(builder, 16, "Andrede:");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "grid grid-cols-2");
        builder.OpenComponent<InputSelect<string>>(19);
        builder.AddAttribute(20, "class", "w-full tdinput");
        builder.AddAttribute(21, "Value", editModel.Anrede);
        builder.AddAttribute(22, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => editModel.Anrede = value));
        builder.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => editModel.Anrede));
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(options =>
        {
            // The hidden empty option lets a record without an Anrede show a blank selection
            // without offering blank as a choice.
            options.AddMarkupContent(25,
                "<option value hidden></option><option value=\"Firma\">Firma</option><option value=\"Frau\">Frau</option><option value=\"Herr\">Herr</option>");
        }));
        builder.CloseComponent();
        // AddInputText uses sequence numbers 26 to 30, which is why the next row starts at 31.
        AddInputText(builder, 26, "w-full tdinput", editModel.Titel, value => editModel.Titel = value,
            () => editModel.Titel);
        builder.CloseElement();

        // Each AddTextRow opens its own region, so the numbers 31 to 34 and 60 only have to be
        // unique among the calls in this method.
        AddTextRow(builder, 31, "Nachname:", "w-full tdinput", editModel.Nachname,
            value => editModel.Nachname = value, () => editModel.Nachname);
        AddTextRow(builder, 32, "Vorname:", "w-full tdinput", editModel.Vorname,
            value => editModel.Vorname = value, () => editModel.Vorname);
        AddTextRow(builder, 33, "(Feld 1):", "w-full tdinput", editModel.Feld1,
            value => editModel.Feld1 = value, () => editModel.Feld1);
        AddTextRow(builder, 34, "Anschrift:", "tdinput w-full", editModel.Anschrift,
            value => editModel.Anschrift = value, () => editModel.Anschrift);

        AddLabel(builder, 35, "Land:");
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "grid grid-cols-1");
        builder.OpenComponent<TypeaheadInputText<string>>(38);
        // Land offers a fixed list from the edit model, while Ort below asks Search for
        // suggestions as the user types.
        builder.AddAttribute(39, "Items", editModel.Countries);
        builder.AddAttribute(40, "SelectOnBlur", true);
        builder.AddAttribute(41, "FitDropdownWidth", true);
        builder.AddAttribute(42, "class", "tdinput w-full");
        builder.AddAttribute(43, "Value", editModel.Staat);
        builder.AddAttribute(44, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => editModel.Staat = value));
        builder.AddAttribute(45, "ValueExpression", (Expression<Func<string>>)(() => editModel.Staat));
        builder.CloseComponent();
        builder.CloseElement();

        AddLabel(builder, 46, "Ort:");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "grid grid-cols-1");
        builder.OpenElement(49, "div");
        builder.OpenComponent<TypeaheadInputText<string>>(50);
        builder.AddAttribute(51, "class", "tdinput w-full");
        builder.AddAttribute(52, "DropdownHeight", 200d);
        builder.AddAttribute(53, "SelectOnBlur", false);
        builder.AddAttribute(54, "DataSource", new Func<string, Task<IEnumerable<string>>>(text => Search(text)));
        builder.AddAttribute(55, "FitDropdownWidth", true);
        builder.AddAttribute(56, "autocomplete", "false");
        builder.AddAttribute(57, "Value", editModel.Ort);
        builder.AddAttribute(58, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => editModel.Ort = value));
        builder.AddAttribute(59, "ValueExpression", (Expression<Func<string>>)(() => editModel.Ort));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        AddTextRow(builder, 60, "(Feld 2):", "w-full tdinput", editModel.Feld2,
            value => editModel.Feld2 = value, () => editModel.Feld2);
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "flex flex-col");
        builder.AddMarkupContent(63, "<label>Notizen:</label>");
        builder.OpenComponent<InputTextArea>(64);
        builder.AddAttribute(65, "class", "h-full tdinputarea resize-none");
        builder.AddAttribute(66, "Value", editModel.Notizen);
        builder.AddAttribute(67, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => editModel.Notizen = value));
        builder.AddAttribute(68, "ValueExpression", (Expression<Func<string>>)(() => editModel.Notizen));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The text is inserted as raw markup without HTML encoding, so it must be trusted literal
    /// text, as every caller here passes.
    /// </summary>
    private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.AddMarkupContent(sequence, $"<label class=\"text-right align-middle\">{text}</label>");
    }

    /// <summary>
    /// The region gives the row its own sequence space. Label 0, wrapper div 1 and 2, and the input
    /// 3 to 7 can then repeat in every row without clashing with the caller's numbers.
    /// </summary>
    private void AddTextRow(RenderTreeBuilder builder, int sequence, string label, string cssClass, string value,
        Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        AddLabel(builder, 0, label);
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "grid grid-cols-1");
        AddInputText(builder, 3, cssClass, value, setValue, valueExpression);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Uses five consecutive sequence numbers, from sequence to sequence + 4. Callers must leave
    /// that gap before their next frame. The callback is created with this component as receiver,
    /// so the change event is dispatched through it.
    /// </summary>
    private void AddInputText(RenderTreeBuilder builder, int sequence, string cssClass, string value,
        Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenComponent<InputText>(sequence);
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, "Value", value);
        builder.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddAttribute(sequence + 4, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }
}
