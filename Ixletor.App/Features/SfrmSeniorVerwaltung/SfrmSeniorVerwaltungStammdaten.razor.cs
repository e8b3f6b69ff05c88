/*
 * Shows and edits the master data of the senior currently selected in the shared state container,
 * as a Blazor component whose render tree is built by hand. Initialization obtains a unit of work
 * and loads the senior row and the insurance list into a StammEditModel wrapped in a new
 * EditContext. A change of SeniorId in the state container reloads that data and re-renders. The
 * form binds each input to a property of the edit model and validates it through FluentValidation.
 * After later renders it validates the whole model and, once per loaded senior, calls a JavaScript
 * function on the note text area.
 */
using Ixletor.App.Features.Shared;
using Ixletor.App.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Ixletor.Db.Services;
using Microsoft.AspNetCore.Components.Forms;
using Ixletor.Db.Models;
using vNext.BlazorComponents.FluentValidation;
using System.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

/// <summary>
/// Renders nothing until LoadData has produced an EditContext, so every field-building path below
/// can assume Editmodel is set.
/// </summary>
public class SfrmSeniorVerwaltungStammdaten : StateFullComponentBase
{

    /// <summary>
    /// Unit of work shared by the data queries in LoadData and the edit form, which receives it as
    /// its UoW parameter; it is disposed in OnDispose.
    /// </summary>
    private UnitOfWork? _uow;


    [Inject] private DataContext? DataContext { get; set; }

    [Inject] private IJSRuntime? JSRuntime { get; set; }

    [Inject] private Services.CountryProvider? countryProvider { get; set; }

    [Inject] private Services.PlzLocationProvider? PlzLocationProvider { get; set; }

    /// <summary>
    /// Replaced with a new instance on every successful load, so validation state never carries
    /// over from one senior to the next.
    /// </summary>
    private EditContext? EditContext { get; set; }

    /// <summary>
    /// Set together with EditContext in LoadData; callers that run only from rendered inputs, such
    /// as Search, rely on it being non-null.
    /// </summary>
    private StammEditModel? Editmodel { get; set; }
    public String? VerNummer { get; set; } = String.Empty;
    public FluentSearch? input;
    public string[] Orte = Array.Empty<string>();

    /// <summary>
    /// Reads the provider's list on every access, so each country typeahead receives whatever the
    /// provider currently holds.
    /// </summary>
    private string[] Countries
    {
        get
        {
            return countryProvider.Countries;
        }
    }

    /// <summary>
    /// Forwards to the state container on every access, so LoadData always queries with the current
    /// selection.
    /// </summary>
    private int SeniorId
    {
        get
        {
            return stateContainer.SeniorId;
        }
    }
    protected override async Task OnInitializedAsync()
    {
        // The base initialization runs first because SeniorId and the change notifications below
        // come from the state container the base class manages.
        await base.OnInitializedAsync();
        // The ??= keeps an existing unit of work if initialization runs again; it must be in place
        // before LoadData, which queries through it.
        _uow ??= await DataContext.GetUow("C:\\appveyor\\ixletor\\src\\Ixletor.App\\Features\\SfrmSeniorVerwaltung\\SfrmSeniorVerwaltungStammdaten.razor.cs");

        // The first render can happen while this await is pending; BuildRenderTree then emits
        // nothing because EditContext is still null.
        await LoadData();
    }

    /// <summary>
    /// Guards the inittextarea call so it runs once per loaded senior;
    /// stateContainerPropertyChanged clears it when the selection changes.
    /// </summary>
    private bool executed_JS = false;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // On the first render the form, and with it the text area with id Notiz, does not exist
        // yet, so JavaScript and validation wait for a later render that has an EditContext.
        if (!firstRender && EditContext != null)
        {

            if (!executed_JS)
            {
                executed_JS = true;
                // The argument "Notiz" must match the id given to the InputTextArea in
                // BuildRenderTree; renaming one without the other leaves the element unfound.
                await JSRuntime.InvokeAsync<object>("inittextarea", "Notiz");
            }

            // Runs validation of the whole model after every later render, so messages for the
            // loaded values are present without the user editing each field.
            EditContext.Validate();
        }
    }

    protected override void stateContainerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only a change of the selected senior triggers a reload; other state container properties
        // fall through to the base handler alone.
        if (e.PropertyName == "SeniorId")
        {
            // A new senior produces a new form, so the text area initialization has to run again
            // on the next render.
            this.executed_JS = false;
            // LoadData is started without being awaited because this handler is synchronous; it
            // re-renders through InvokeAsync once the queries finish.
            _ = LoadData();
        }

        // The base handler still runs for every property, including SeniorId, after the reload has
        // been started.
        base.stateContainerPropertyChanged(sender, e);
    }

    /// <summary>
    /// With SeniorId 0 no query runs and the previous Editmodel and EditContext stay in place, but
    /// a re-render is still requested.
    /// </summary>
    private async Task LoadData()
    {
        if (SeniorId != 0)
        {
            // SingleAsync throws if the senior row is missing or duplicated, so the null check below
            // never sees null from this query.
            var senior = await _uow.GetTdLock(() => _uow.Context.TblSenior1s.Where(x => x.SeniorId == SeniorId).SingleAsync());
            // AsNoTracking keeps the insurance rows out of the context's change tracking; they
            // only supply option values for the two insurance selects.
            var insurance = await _uow.GetTdLock(() => _uow.Context.TblVersicherungs.AsNoTracking().ToArrayAsync());
            if (senior != null)
            {
                // The model receives the tracked senior row, both providers and the insurance
                // array, which it exposes as Insurence for the select options.
                Editmodel = new StammEditModel(senior, countryProvider, PlzLocationProvider, insurance);
                // The EditContext wraps this new model, so the ValueExpression lambdas in
                // BuildRenderTree resolve their fields against it.
                EditContext = new EditContext(Editmodel);
            }

        }

        // InvokeAsync moves StateHasChanged onto the renderer's context, since LoadData may be
        // running from the state container event rather than a render cycle.
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }



    protected override void OnDispose()
    {
        // The null-conditional covers disposal before OnInitializedAsync has assigned a unit of
        // work.
        _uow?.Dispose();
        base.OnDispose();

    }

    /// <summary>
    /// Supplies the PLZ/place suggestions for the previous-address and birthplace typeaheads; for
    /// example "" or "   " returns an empty array at once without touching the model.
    /// </summary>
    Task<IEnumerable<string>> Search(string query)
    {
        if (string.IsNullOrWhiteSpace(query))
            return Task.FromResult<IEnumerable<string>>(Array.Empty<string>());

        // The result is computed synchronously and materialized with ToArray, then wrapped in a
        // completed task to fit the typeahead's asynchronous DataSource signature.
        return Task.FromResult<IEnumerable<string>>(
            Editmodel.PLZLocationSerch(query).ToArray());
    }

    /// <summary>
    /// Hand-written render tree; each sequence number is a fixed literal that Blazor uses to diff
    /// renders, so new nodes need unused numbers in order rather than a reshuffle of existing ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning early leaves the component empty until the first load completes; the
        // OnAfterRenderAsync guard depends on this.
        if (EditContext == null)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "max-w-6xl");
        builder.OpenComponent<TdContextEditForm>(2);
        builder.AddComponentParameter(3, "autocomplete", "off");
        builder.AddComponentParameter(4, "EditContext", EditContext);
        builder.AddComponentParameter(5, "UoW", _uow);
        // The EditContext argument passed to the child content is not used; all bindings go
        // through Editmodel directly.
        builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            // Adds FluentValidation to the form's EditContext, which is what EditContext.Validate
            // in OnAfterRenderAsync and the summary below report on.
            form.OpenComponent<FluentValidationValidator>(7);
            form.CloseComponent();
            form.AddMarkupContent(8, "\n            \n            ");
            form.OpenComponent<DeactivateOnInvalidForm>(9);
            form.AddAttribute(10, "ChildContent", (RenderFragment)(fields =>
            {
                // A hidden text input named "hidden" is placed ahead of all visible fields inside
                // the field grid.
                fields.AddMarkupContent(11, "<input autocomplete=\"false\" name=\"hidden\" type=\"text\" class=\"hidden\">\n                ");
                fields.OpenElement(12, "div");
                fields.AddAttribute(13, "class", "grid grid-fit-front items-center");

                // Geschlecht
                fields.AddMarkupContent(14, "<label class=\"text-right\">Geschlecht:</label>\n                    ");
                fields.OpenElement(15, "div");
                fields.AddAttribute(16, "class", "ml-1 grid grid-cols-4");
                fields.OpenComponent<InputSelect<string>>(17);
                fields.AddComponentParameter(18, "id", "gender");
                fields.AddComponentParameter(19, "class", "tdinput");
                // Value, ValueChanged and ValueExpression together are the expanded form of a
                // two-way binding; the expression identifies the model field for validation
                // messages.
                fields.AddComponentParameter(20, "Value", Editmodel.Geschlecht);
                fields.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Geschlecht = value));
                fields.AddComponentParameter(22, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Geschlecht));
                fields.AddComponentParameter(23, "ChildContent", (RenderFragment)(options =>
                {
                    // The empty hidden option shows a blank select when Geschlecht has no value
                    // yet, while only "m" and "w" appear in the list.
                    options.AddMarkupContent(24, "<option value hidden></option>\n                            ");
                    options.AddMarkupContent(25, "<option value=\"m\">männlich</option>\n                            ");
                    options.AddMarkupContent(26, "<option value=\"w\">weiblich</option>");
                }));
                fields.CloseComponent();
                fields.CloseElement();
                fields.AddMarkupContent(27, "\n                    ");

                // Staatsangehörigkeit
                fields.AddMarkupContent(28, "<label class=\"text-right\">Staatsangeh.:</label>\n                    ");
                fields.OpenElement(29, "div");
                fields.AddAttribute(30, "class", "ml-1 grid grid-cols-2");
                fields.OpenElement(31, "div");
                fields.OpenComponent<TypeaheadInputText<string>>(32);
                fields.AddComponentParameter(33, "class", "tdinput w-full");
                fields.AddComponentParameter(34, "DropdownHeight", 200d);
                fields.AddComponentParameter(35, "SelectOnBlur", false);
                fields.AddComponentParameter(36, "Data", (IEnumerable<string>)Countries);
                fields.AddComponentParameter(37, "FitDropdownWidth", true);
                // RestrictToList is set on each country typeahead, unlike the PLZ typeaheads,
                // which take suggestions from Search instead of a fixed list.
                fields.AddComponentParameter(38, "RestrictToList", true);
                fields.AddComponentParameter(39, "Value", Editmodel.Staatsangehörigkeit);
                fields.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Staatsangehörigkeit = value));
                fields.AddComponentParameter(41, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Staatsangehörigkeit));
                fields.CloseComponent();
                fields.CloseElement();
                fields.CloseElement();
                fields.AddMarkupContent(42, "\n                    ");

                // Geburtsdatum
                fields.AddMarkupContent(43, "<label class=\"text-right\">Geburtsdatum:</label>\n                    ");
                fields.OpenElement(44, "div");
                fields.AddAttribute(45, "class", "ml-1 grid grid-cols-2");
                fields.OpenComponent<InputDate<DateTime?>>(46);
                fields.AddComponentParameter(47, "class", "tdinput");
                fields.AddComponentParameter(48, "Value", Editmodel.Geburtsdatum);
                fields.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Editmodel.Geburtsdatum = value));
                fields.AddComponentParameter(50, "ValueExpression", (Expression<Func<DateTime?>>)(() => Editmodel.Geburtsdatum));
                fields.CloseComponent();
                // The age label is emitted only for positive Alter, so for zero or a negative
                // value no "Alter:" text appears at all.
                if (Editmodel.Alter > 0)
                {
                    fields.OpenElement(51, "label");
                    fields.AddAttribute(52, "class", "px-1 self-center");
                    fields.AddContent(53, "Alter: ");
                    fields.AddContent(54, Editmodel.Alter);
                    fields.CloseElement();
                }
                fields.CloseElement();
                fields.AddMarkupContent(55, "\n                    ");

                // Geburtsname
                fields.AddMarkupContent(56, "<label class=\"text-right\">Geburtsname:</label>\n                    ");
                fields.OpenElement(57, "div");
                fields.AddAttribute(58, "class", "ml-1 grid grid-cols-2");
                fields.OpenComponent<InputText>(59);
                fields.AddComponentParameter(60, "type", "text");
                fields.AddComponentParameter(61, "placeholder", "Geburtsname");
                fields.AddComponentParameter(62, "class", "tdinput w-full");
                fields.AddComponentParameter(63, "id", "Geburtsname");
                fields.AddComponentParameter(64, "Value", Editmodel.GeburtsName);
                fields.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.GeburtsName = value));
                fields.AddComponentParameter(66, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.GeburtsName));
                fields.CloseComponent();
                // The empty label fills the second column of the two-column grid next to the birth
                // name input.
                fields.AddMarkupContent(67, "\n                        <label></label>");
                fields.CloseElement();
                fields.AddMarkupContent(68, "\n                    ");

                // vorheriger Wohnort
                fields.AddMarkupContent(69, "<label class=\"text-right\">(vorh) Wohnort:</label>\n                    ");
                fields.OpenElement(70, "div");
                fields.AddAttribute(71, "class", "ml-1 grid grid-cols-2");
                fields.OpenElement(72, "div");
                fields.OpenComponent<TypeaheadInputText<string>>(73);
                fields.AddComponentParameter(74, "class", "tdinput w-full");
                fields.AddComponentParameter(75, "DropdownHeight", 200d);
                fields.AddComponentParameter(76, "SelectOnBlur", false);
                fields.AddComponentParameter(77, "Data", (IEnumerable<string>)Countries);
                fields.AddComponentParameter(78, "FitDropdownWidth", true);
                fields.AddComponentParameter(79, "RestrictToList", true);
                fields.AddComponentParameter(80, "placeholder", "vorher Land");
                fields.AddComponentParameter(81, "Value", Editmodel.VorherLand);
                fields.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.VorherLand = value));
                fields.AddComponentParameter(83, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.VorherLand));
                fields.CloseComponent();
                fields.CloseElement();
                fields.AddMarkupContent(84, "\n                        ");
                fields.AddMarkupContent(85, "<label class=\"text-xs px-2 py-1 self-end\">(vorherige) Anschrift:</label>");
                fields.CloseElement();
                // The empty div fills the label column of the outer grid, so the following address
                // row lines up under the input column.
                fields.AddMarkupContent(86, "\n                    <div></div>\n                    ");
                fields.OpenElement(87, "div");
                fields.AddAttribute(88, "class", "ml-1 grid grid-cols-2");
                fields.OpenComponent<TypeaheadInputText<string>>(89);
                fields.AddComponentParameter(90, "class", "tdinput w-full");
                fields.AddComponentParameter(91, "DropdownHeight", 200d);
                fields.AddComponentParameter(92, "SelectOnBlur", false);
                // Suggestions come from Search on each query text, so they depend on
                // Editmodel.PLZLocationSerch rather than a fixed list.
                fields.AddComponentParameter(93, "DataSource", new Func<string, Task<IEnumerable<string>>>(text => Search(text)));
                fields.AddComponentParameter(94, "FitDropdownWidth", true);
                fields.AddComponentParameter(95, "autocomplete", "false");
                fields.AddComponentParameter(96, "placeholder", "(vorher) PLZ Ort");
                fields.AddComponentParameter(97, "Value", Editmodel.vorPLZOrt);
                fields.AddComponentParameter(98, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.vorPLZOrt = value));
                fields.AddComponentParameter(99, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.vorPLZOrt));
                fields.CloseComponent();
                fields.AddMarkupContent(100, "\n\n                        ");
                fields.OpenComponent<InputText>(101);
                fields.AddComponentParameter(102, "type", "text");
                fields.AddComponentParameter(103, "list", "options");
                fields.AddComponentParameter(104, "placeholder", "vorh Anschrift");
                fields.AddComponentParameter(105, "class", "tdinput w-full");
                fields.AddComponentParameter(106, "id", "Vorh-Anschrift");
                fields.AddComponentParameter(107, "Value", Editmodel.VorherAnschrift);
                fields.AddComponentParameter(108, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.VorherAnschrift = value));
                fields.AddComponentParameter(109, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.VorherAnschrift));
                fields.CloseComponent();
                fields.CloseElement();
                fields.AddMarkupContent(110, "\n\n                    ");

                // Geburtsort
                fields.AddMarkupContent(111, "<label class=\"text-right\">Geburtsort:</label>\n                    ");
                fields.OpenElement(112, "div");
                fields.AddAttribute(113, "class", "ml-1 grid grid-cols-2");
                fields.OpenElement(114, "div");
                fields.OpenComponent<TypeaheadInputText<string>>(115);
                fields.AddComponentParameter(116, "class", "tdinput w-full");
                fields.AddComponentParameter(117, "DropdownHeight", 200d);
                fields.AddComponentParameter(118, "SelectOnBlur", false);
                fields.AddComponentParameter(119, "Data", (IEnumerable<string>)Countries);
                fields.AddComponentParameter(120, "FitDropdownWidth", true);
                fields.AddComponentParameter(121, "RestrictToList", true);
                fields.AddComponentParameter(122, "placeholder", "Geburtsland");
                fields.AddComponentParameter(123, "Value", Editmodel.GeburtsLand);
                fields.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.GeburtsLand = value));
                fields.AddComponentParameter(125, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.GeburtsLand));
                fields.CloseComponent();
                fields.CloseElement();
                fields.AddMarkupContent(126, "\n\n                        ");
                fields.OpenElement(127, "div");
                fields.OpenComponent<TypeaheadInputText<string>>(128);
                fields.AddComponentParameter(129, "class", "tdinput w-full");
                fields.AddComponentParameter(130, "DropdownHeight", 200d);
                fields.AddComponentParameter(131, "SelectOnBlur", false);
                // Shares the same Search source as the previous-address PLZ field; both stay empty
                // for blank input.
                fields.AddComponentParameter(132, "DataSource", new Func<string, Task<IEnumerable<string>>>(text => Search(text)));
                fields.AddComponentParameter(133, "FitDropdownWidth", true);
                fields.AddComponentParameter(134, "autocomplete", "false");
                fields.AddComponentParameter(135, "placeholder", "Geburtsort");
                fields.AddComponentParameter(136, "Value", Editmodel.GeburtsOrt);
                fields.AddComponentParameter(137, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.GeburtsOrt = value));
                fields.AddComponentParameter(138, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.GeburtsOrt));
                fields.CloseComponent();
                fields.CloseElement();
                fields.CloseElement();
                fields.AddMarkupContent(139, "\n                    ");

                // Versicherung 1
                fields.AddMarkupContent(140, "<label class=\"text-right\">Versicherung 1: </label>\n                    ");
                fields.OpenElement(141, "div");
                fields.AddAttribute(142, "class", "ml-1 grid grid-cols-6");
                fields.OpenComponent<InputSelect<string>>(143);
                fields.AddComponentParameter(144, "id", "ver1");
                fields.AddComponentParameter(145, "class", "tdinput");
                fields.AddComponentParameter(146, "Value", Editmodel.Versicherung1);
                fields.AddComponentParameter(147, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Versicherung1 = value));
                fields.AddComponentParameter(148, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Versicherung1));
                fields.AddComponentParameter(149, "ChildContent", (RenderFragment)(options =>
                {
                    // The empty-value option comes first, so a senior can have no first insurance
                    // selected.
                    options.AddMarkupContent(150, "<option value></option>");
                    // One option per loaded insurance row, with the Versicherung text used as both
                    // value and caption, so the model stores the name itself; sequence numbers 151
                    // to 153 repeat on each pass, as is usual inside loops.
                    foreach (TblVersicherung versicherung in Editmodel.Insurence)
                    {
                        options.OpenElement(151, "option");
                        options.AddAttribute(152, "value", versicherung.Versicherung);
                        options.AddContent(153, versicherung.Versicherung);
                        options.CloseElement();
                    }
                }));
                fields.CloseComponent();
                fields.AddMarkupContent(154, "\n                        ");
                fields.OpenElement(155, "div");
                fields.AddAttribute(156, "class", "col-span-2 flex gap-x-1");
                fields.AddMarkupContent(157, "<label class=\"text-sm w-12 flex-none text-right self-center\">VNr.:</label>\n                            ");
                // VerNrInput edits Vnummer1 with the same three-part binding as the built-in
                // inputs.
                fields.OpenComponent<VerNrInput>(158);
                fields.AddComponentParameter(159, "class", "tdinput w-full");
                fields.AddComponentParameter(160, "Value", Editmodel.Vnummer1);
                fields.AddComponentParameter(161, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Vnummer1 = value));
                fields.AddComponentParameter(162, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Vnummer1));
                fields.CloseComponent();
                fields.CloseElement();
                fields.CloseElement();
                fields.AddMarkupContent(163, "\n                    ");

                // Versicherung 2
                fields.AddMarkupContent(164, "<label class=\"text-right\">Versicherung 2: </label>\n                    ");
                fields.OpenElement(165, "div");
                fields.AddAttribute(166, "class", "ml-1 grid grid-cols-6");
                fields.OpenComponent<InputSelect<string>>(167);
                fields.AddComponentParameter(168, "id", "ver2");
                fields.AddComponentParameter(169, "class", "tdinput");
                fields.AddComponentParameter(170, "Value", Editmodel.Versicherung2);
                fields.AddComponentParameter(171, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Versicherung2 = value));
                fields.AddComponentParameter(172, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Versicherung2));
                fields.AddComponentParameter(173, "ChildContent", (RenderFragment)(options =>
                {
                    options.AddMarkupContent(174, "<option value></option>");
                    // Iterates the same Insurence list as the first select, so both selects always
                    // offer identical choices.
                    foreach (TblVersicherung versicherung in Editmodel.Insurence)
                    {
                        options.OpenElement(175, "option");
                        options.AddAttribute(176, "value", versicherung.Versicherung);
                        options.AddContent(177, versicherung.Versicherung);
                        options.CloseElement();
                    }
                }));
                fields.CloseComponent();
                fields.AddMarkupContent(178, "\n                        ");
                fields.OpenElement(179, "div");
                fields.AddAttribute(180, "class", "flex col-span-2 gap-x-1");
                fields.AddMarkupContent(181, "<label class=\"text-sm w-12 flex-none text-right self-center\">VNr. 2:</label>\n                            ");
                fields.OpenComponent<VerNrInput>(182);
                fields.AddComponentParameter(183, "class", "tdinput w-full");
                fields.AddComponentParameter(184, "Value", Editmodel.Vnummer2);
                fields.AddComponentParameter(185, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Vnummer2 = value));
                fields.AddComponentParameter(186, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Vnummer2));
                fields.CloseComponent();
                fields.CloseElement();
                fields.AddMarkupContent(187, "\n                        ");
                // The note on insurance 2 spans three columns of the six-column grid next to the
                // select and number fields.
                fields.OpenComponent<InputText>(188);
                fields.AddComponentParameter(189, "id", "bemerkungv2");
                fields.AddComponentParameter(190, "class", "tdinput col-span-3 w-full");
                fields.AddComponentParameter(191, "size", "1");
                fields.AddComponentParameter(192, "placeholder", "Bemerkung Versicherung 2");
                fields.AddComponentParameter(193, "Value", Editmodel.Versicherung2Bemerkung);
                fields.AddComponentParameter(194, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Versicherung2Bemerkung = value));
                fields.AddComponentParameter(195, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Versicherung2Bemerkung));
                fields.CloseComponent();
                fields.CloseElement();
                fields.AddMarkupContent(196, "\n                    ");

                // Notiz
                fields.AddMarkupContent(197, "<label class=\"text-right self-start\">Notiz:</label>\n                    ");
                fields.OpenElement(198, "div");
                fields.AddAttribute(199, "class", "ml-1 grid grid-cols-2");
                fields.OpenComponent<InputTextArea>(200);
                // This id is the one passed to inittextarea in OnAfterRenderAsync.
                fields.AddComponentParameter(201, "id", "Notiz");
                fields.AddComponentParameter(202, "class", "tdinputarea resize-none col-span-2 max-h-96 min-h-32");
                fields.AddComponentParameter(203, "style", "min-height: 10rem;");
                fields.AddComponentParameter(204, "size", "10");
                fields.AddComponentParameter(205, "Value", Editmodel.Notiz);
                fields.AddComponentParameter(206, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Editmodel.Notiz = value));
                fields.AddComponentParameter(207, "ValueExpression", (Expression<Func<string>>)(() => Editmodel.Notiz));
                fields.CloseComponent();
                fields.CloseElement();

                fields.CloseElement();
            }));
            form.CloseComponent();
            form.AddMarkupContent(208, "\n\n            ");
            // The summary sits outside DeactivateOnInvalidForm, so it lists all messages of the
            // form's EditContext after the fields.
            form.OpenComponent<ValidationSummary>(209);
            form.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
