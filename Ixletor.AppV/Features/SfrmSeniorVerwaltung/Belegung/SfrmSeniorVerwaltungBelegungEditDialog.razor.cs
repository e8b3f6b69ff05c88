/*
 * Shows and edits one room-stay record of a client in a dialog, either a new stay (id 0) or an
 * existing one. Initialization opens a unit of work, loads or creates the record, and builds a
 * validation model that also gets the client's status-1 stays. It then computes the permission and
 * date-based lock flags and loads the room list. Rendering is hand-written render-tree code that
 * binds inputs to the model and to the record. Every field change revalidates the whole form,
 * which re-enables or disables the save button. Saving commits the unit of work, and cancelling
 * resets modified tracked entities before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.Shared;
using Ixletor.App.Permissions;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Ixletor.Shared.Messages;
using vNext.BlazorComponents.FluentValidation;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Belegung;

[Route("Klient/edit/Belegung/{SeniorId:int}/{BelegungId:int}")]
[Layout(typeof(DialogLayout))]
[SfrmSeniorVerwaltungBelegungEditDialog.ServerRenderMode]
public class SfrmSeniorVerwaltungBelegungEditDialog : ComponentBase, IDisposable
{
    /// <summary>
    /// Client whose stay is edited; for a new stay it becomes the new row's client id.
    /// </summary>
    [Parameter] public int SeniorId { get; set; }
    /// <summary>
    /// Zero means a new stay is created on save; any other value loads that existing stay.
    /// </summary>
    [Parameter] public int BelegungId { get; set; }

    [Inject] private DataContext _dataContext { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = null!;

    /// <summary>
    /// Opened in OnInitializedAsync and disposed in Dispose; every query, the save and the cancel
    /// reset in this dialog go through it.
    /// </summary>
    private UnitOfWork _uow = null!;
    private EditContext? _editContext;
    /// <summary>
    /// Stays null if no stay matches BelegungId, and then nothing is rendered.
    /// </summary>
    private TblSeniorBelegung? _entry;
    private BelegungEditModel? _model;
    /// <summary>
    /// True when the user lacks the write permission or holds the deny permission; it feeds every
    /// other disabled flag below.
    /// </summary>
    private bool _fLocked;
    private bool _fromDateDisabled;
    private bool _toDateDisabled;
    private bool _aufnahmeAlsDisabled;
    private bool _auszugsgrundDisabled;
    /// <summary>
    /// Hides the save button and disables every input; set when locked or when the stay's Status is
    /// not 1.
    /// </summary>
    private bool _noEdits;

    /// <summary>
    /// Bound to the checkbox; unlike the other inputs it reads and writes the record directly
    /// rather than the model.
    /// </summary>
    private bool Abrechnung
    {
        get => _entry?.Abrechnung ?? false;
        set
        {
            // Only a real change raises a field notification, so re-rendering with the same value
            // does not trigger revalidation.
            if (_entry != null && _entry.Abrechnung != value)
            {
                _entry.Abrechnung = value;
                // The field is named on the edit context's model, so the notification reaches
                // OnFieldChanged and revalidates the form.
                _editContext?.NotifyFieldChanged(_editContext.Field(nameof(TblSeniorBelegung.Abrechnung)));
            }
        }
    }

    /// <summary>
    /// Empty until LoadRooms finishes, so the room typeahead offers no entries before that.
    /// </summary>
    private RoomOption[] _optionsZimmer = [];

    /// <summary>
    /// Fixed choices for the admission-type typeahead, which is not restricted to this list.
    /// </summary>
    static readonly string[] OptionsAufnahme = ["Dauerbewohner", "Urlaubsgast", "Übergangspflege",
        "Überleitungspflege", "Krisenintervention", "geriatr. Remobilisation", "betreutes Wohnen",
        "Seniorenzimmer", "Tagesbetreuung", "Nachtbetreuung", "Notübernachtung",
        "Krankenhaus", "Covid19 Entlastungspflege"];
    static readonly string[] OptionsEntlassung = ["Entlassung", "anderes Zimmer",
        "verstorben", "andere Aufnahmeart"];

    /// <summary>
    /// Order matters: the record must exist before the model and edit context are built, and the
    /// permission flag must be set before SetFieldsDisabled reads it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _uow = await _dataContext.GetUow();

        if (BelegungId == 0)
        {
            // New stays start today with an open-ended far-future end date, Status 1 and billing
            // switched on.
            _entry = new()
            {
                SeniorId = SeniorId,
                Zimmer = "",
                VonDatum = DateTime.Today,
                BisDatum = new DateTime(2077, 12, 31, 23, 59, 0),
                Status = 1,
                Abrechnung = true
            };
        }
        else
        {
            // Includes the related Pfleger so the last-change footer can show that person's name.
            _entry = await _uow.GetTdLock(() =>
                _uow.Context.TblSeniorBelegungs.Where(x => x.BelegungId == BelegungId).Include(x => x.Pfleger).FirstOrDefaultAsync());
        }

        if (_entry != null)
        {
            // Loaded without tracking, so these rows are read-only input to the model and are not
            // saved by Commit.
            var currentStays = await _uow.GetTdLock(() =>
                _uow.Context.TblSeniorBelegungs.AsNoTracking()
                    .Where(x => x.SeniorId == this.SeniorId && x.Status == 1)
                    .ToListAsync());
            _model = new BelegungEditModel(_entry, currentStays);
            _editContext = new EditContext(_model);
            _editContext.OnFieldChanged += OnFieldChanged;
            // Validation state changes only trigger a re-render here; OnFieldChanged handles
            // revalidation.
            _editContext.OnValidationStateChanged += (_, _) => InvokeAsync(StateHasChanged);
        }

        var hasNoWriteAccess = !await _authenticationStateProvider.HasPermission("td231KlientÄndern");
        // Either condition locks the dialog: missing write access, or the explicit deny permission
        // for stays.
        _fLocked = hasNoWriteAccess || await _authenticationStateProvider.HasPermission("td231KlientÄndernDenyBelegung");

        SetFieldsDisabled();

        await LoadRooms();
    }

    /// <summary>
    /// Validates the whole model, not only the changed field, so cross-field messages and the save
    /// button's disabled state stay current.
    /// </summary>
    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        _editContext!.Validate();
        // InvokeAsync routes the re-render through the component's dispatcher, whatever thread
        // raised the event.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// A null date is never in the past. Comparing against today at midnight means today counts as
    /// not past, while yesterday at 23:00 does count.
    /// </summary>
    private bool DateIsInPast(DateTime? date)
    {
        return date.HasValue && date.Value < DateTime.Today;
    }
    private void SetFieldsDisabled()
    {
        if (_entry == null)
            return;
        // A start date before today freezes the start date, and the room input uses the same flag.
        _fromDateDisabled = DateIsInPast(_entry.VonDatum) || _fLocked;

        // For a stay that has already ended, the end date is always frozen, and the admission type
        // and discharge reason stay editable only while still empty. For example, an ended stay
        // with a discharge reason already filled in keeps that reason read-only even for a user
        // with write access.
        if (DateIsInPast(_entry.BisDatum))
        {
            _toDateDisabled = true;
            _auszugsgrundDisabled = _fLocked || !string.IsNullOrEmpty(_entry.GrundEntlassung);
            _aufnahmeAlsDisabled = _fLocked || !string.IsNullOrEmpty(_entry.AufnahmeArt);
        }
        else
        {
            _toDateDisabled = _fLocked;
            _auszugsgrundDisabled = _fLocked;
            _aufnahmeAlsDisabled = _fLocked;
        }
        
        _noEdits = _fLocked || (_entry != null && _entry.Status != 1);
    }
    /// <summary>
    /// Fills the room list through GetTdLock2 using the act query below.
    /// </summary>
    private async Task LoadRooms()
    {
        _optionsZimmer = await _uow.GetTdLock2(act);
    }
    /// <summary>
    /// One room row for the typeahead; Imag holds the label for imaginary rooms and is null
    /// otherwise.
    /// </summary>
    public class RoomOption
    {
        public string? Number { get; set; }
        public string? Senior { get; set; }
        public string? Imag { get; set; }
    }
    /// <summary>
    /// Lists every room with a non-empty name, one row per room, ordered by room name. The left
    /// joins keep rooms that have no current occupant. A single-occupancy room shows the occupant's
    /// name through MAX. A multi-occupancy room instead shows a count label; with two current
    /// occupants, COUNT gives 2 in the label.
    /// </summary>
    static async Task<RoomOption[]> act(System.Data.Common.DbConnection c)
    {
        var zimmerResult = await c.QueryAsync(
            """
            SELECT z.Zimmer, CASE WHEN z.mehrfachbelegung = 0 THEN MAX(COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '')) ELSE 'mehrfachb.(' + CONVERT(varchar(5), COUNT(s.SeniorID)) + ')' END AS Senior,
            CASE WHEN z.imaginaer <> 0 THEN 'imaginär' END AS i FROM tblZimmer z LEFT OUTER JOIN qryAktuelleBelegung ab ON
            z.Zimmer = ab.Zimmer LEFT OUTER JOIN tblSenior s ON ab.SeniorID = s.SeniorID Where (z.Zimmer != '') GROUP BY z.Zimmer,
            z.mehrfachbelegung, z.imaginaer ORDER BY z.Zimmer
            """
        );
        // Maps the dynamic Dapper rows by column alias (Zimmer, Senior, i) into typed options.
        return zimmerResult.Select(x => new RoomOption {
            Number = x.Zimmer, Senior = x.Senior, Imag = x.i
        }).ToArray();
    }
    private async Task NextAufNr()
    {
        var strSQL = $"""
            SELECT TOP 1 (SubString(sb.AufnahmeNr,3,5)) AS HauptNummer,
            (Right(sb.AufnahmeNr,3)) AS SubNummer, sb.AufnahmeNr,
            Left(sb.AufnahmeNr,2) AS Jahr, sb.SeniorID,max(sb.bisDatum) as bisDatum
            FROM tblSeniorBelegung sb WHERE (Len(sb.AufnahmeNr) > 0) AND sb.SeniorID =
            {SeniorId} AND (sb.Status & 1) = 1 GROUP BY sb.AufnahmeNr,sb.SeniorID order by sb.AufnahmeNr desc 
            """;

        var d = await _uow.GetTdLock2(c => LoadAufNrEntries(c, strSQL));
        if (d != null && d.Count > 0)
        {
            if ((d[0].bisDatum - this._entry!.VonDatum).Value.TotalDays > 1 ||
                (d[0].bisDatum - this._entry.VonDatum).Value.TotalDays < 0)
            {
                this._entry.AufnahmeNr = d[0].Jahr + d[0].Haputnummer + (int.Parse(d[0].SubNummer!) + 1).ToString("000");
            }
            else
            {
                this._entry.AufnahmeNr = d[0].AufnahmeNr;
            }
            this._editContext?.NotifyFieldChanged(this._editContext.Field(nameof(BelegungEditModel.AufnahmeNr)));
        }
        else
        {
            strSQL = $"""
                SELECT TOP 1 (SubString(sb.AufnahmeNr,3,5)) AS HauptNummer,
                (Right(sb.AufnahmeNr,3)) AS SubNummer, sb.AufnahmeNr,
                Left(sb.AufnahmeNr,2) AS Jahr, sb.SeniorID
                FROM tblSeniorBelegung sb WHERE (Len(sb.AufnahmeNr) > 0) AND
                Left(sb.AufnahmeNr,2) ='{DateTime.Today:yy}' and (sb.Status & 1)=1 GROUP BY sb.AufnahmeNr, sb.SeniorID
                order by sb.AufnahmeNr desc 
                """;
            d = await _uow.GetTdLock2(c => LoadAufNrEntries(c, strSQL));
            if (d != null && d.Count > 0)
            {
                this._entry!.AufnahmeNr = d[0].Jahr + (int.Parse(d[0].Haputnummer!) + 1).ToString("00000") + "000";
                this._editContext?.NotifyFieldChanged(this._editContext.Field(nameof(BelegungEditModel.AufnahmeNr)));
            }
            else
            {
                strSQL = """
                    SELECT TOP 1 (SubString(sb.AufnahmeNr,3,5)) AS HauptNummer,
                    (Right(sb.AufnahmeNr,3)) AS SubNummer, sb.AufnahmeNr,
                    Left(sb.AufnahmeNr,2) AS Jahr, sb.SeniorID
                    FROM tblSeniorBelegung sb WHERE (Len(sb.AufnahmeNr) > 0) AND
                    Left(sb.AufnahmeNr,1) like '[0]' and (sb.Status & 1)=1 GROUP BY sb.AufnahmeNr, sb.SeniorID
                    order by sb.AufnahmeNr desc 
                    """;
                d = await _uow.GetTdLock2(c => LoadAufNrEntries(c, strSQL));
                if (d != null && d.Count > 0)
                {
                    await _dialogService.Show($"Für dieses Jahr ist keine vorausgehende Nummer vorhanden. " +
                        "Geben Sie den Wert selber ein. Die letzte Aufnahmenummer war: " +
                        $"{d[0].Jahr} {d[0].Haputnummer} xxx",
                        DialogResult.OK);
                }
                else
                {
                    await _dialogService.Show($"Für dieses Jahr ist keine vorausgehende Nummer vorhanden. " +
                        "Geben Sie den Wert selber ein.", DialogResult.OK);
                }
            }
        }
        StateHasChanged();
    }
    private static async Task<List<AufNrEntry>> LoadAufNrEntries(System.Data.Common.DbConnection c, string sql)
    {
        var rows = await c.QueryAsync(sql);
        return rows.Select(x => new AufNrEntry{
            Haputnummer = x.HauptNummer, 
            SubNummer = x.SubNummer, 
            AufnahmeNr = x.AufnahmeNr, 
            Jahr = x.Jahr,
            SeniorId = x.SeniorID,
            bisDatum = x.bisDatum
        }).ToList();
    }
    private class AufNrEntry
    {
        public string? Haputnummer { get; set; }
        public string? SubNummer { get; set; }
        public string? AufnahmeNr { get; set; }
        public string? Jahr { get; set; }
        public int SeniorId { get; set; }
        public DateTime? bisDatum { get; set; }
    }


    private async Task Speichern()
    {
        // Stops without saving or closing when the model has any validation error; the validator
        // then shows the messages.
        if (_editContext?.Validate() != true)
            return;

        if (BelegungId == 0)
        {
            // A new stay is written through CreateSeniorBelegung with room and dates, then the
            // remaining fields are copied onto the returned row. The in-memory default record
            // itself is not added to the context here.
            var b = await _uow.CreateSeniorBelegung(SeniorId, _entry!.Zimmer!, _entry.VonDatum, _entry.BisDatum);
            b.Abrechnung = _entry.Abrechnung;
            b.AufnahmeArt = _entry.AufnahmeArt;
            b.GrundEntlassung = _entry.GrundEntlassung;
        }

        // Persists whatever the unit of work tracks, including edits to an existing loaded stay,
        // before the dialog closes with OK.
        await _uow.Commit();
        await _dialogService.CloseSelf(DialogResult.OK);
    }

    private async Task Abbrechen()
    {
        // Revert EF tracked changes made during the editing session.
        if (BelegungId != 0)
        {
            // Only Modified entries are reset to their original values and marked Unchanged;
            // entries in any other state are left as they are.
            foreach (var entry in _uow.Context.ChangeTracker.Entries())
            {
                if (entry.State == Microsoft.EntityFrameworkCore.EntityState.Modified)
                {
                    entry.CurrentValues.SetValues(entry.OriginalValues);
                    entry.State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                }
            }
        }
        // The close button in read-only mode also goes through this method, so it closes with No
        // as well.
        await _dialogService.CloseSelf(DialogResult.No);
    }

    public void Dispose()
    {
        // Detaches the field handler so the edit context no longer calls back into a disposed
        // component.
        if (_editContext != null)
            _editContext.OnFieldChanged -= OnFieldChanged;
        // The null-conditional covers disposal before initialization has assigned the unit of
        // work.
        _uow?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders nothing while loading, and also permanently if the requested stay was not found.
        if (_editContext == null || _entry == null || _model == null)
            return;

        // Sequence numbers must stay constant and unique within each fragment because the renderer
        // diffs by them; the footer uses 4-22 and the form starts at 24, so 23 sits between them.
        builder.OpenComponent<TdDialogPanel>(0);
        builder.AddComponentParameter(1, "Title", "Belegung bearbeiten");
        builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create(this, Abbrechen));
        // The footer is its own fragment, so its buttons are rebuilt on every render with the
        // current validation state.
        builder.AddAttribute(3, "FooterContent", (RenderFragment)RenderFooter);
        builder.AddAttribute(23, "ChildContent", (RenderFragment)RenderForm);
        builder.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TdContextEditForm>(24);
        builder.AddComponentParameter(25, "EditContext", _editContext);
        // The form component receives the same unit of work that holds the tracked record.
        builder.AddComponentParameter(26, "UoW", _uow);
        // The EditContext argument passed to the child content is ignored; the fields use the
        // component's own _editContext and _model.
        builder.AddAttribute(27, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
        builder.CloseComponent();
    }

    private void RenderFormContent(RenderTreeBuilder builder)
    {
        // Hooks FluentValidation into the cascaded edit context, so Validate calls in this class
        // run the model's validator.
        builder.OpenComponent<FluentValidationValidator>(28);
        builder.CloseComponent();
        builder.OpenComponent<DeactivateOnInvalidForm>(30);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)RenderFields);
        builder.CloseComponent();
    }

    private void RenderFields(RenderTreeBuilder builder)
    {
        var model = _model!;
        var entry = _entry!;

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "td-fgroup");
        builder.AddMarkupContent(34, "<div class=\"td-fgroup__title\">Aufenthalt</div>");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "flex flex-col gap-3");

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(39, "<label class=\"td-form-label\">Zimmer</label>");
        builder.OpenComponent<TypeaheadInputText<RoomOption>>(40);
        // Only names from the loaded room list are accepted, and the room is identified by its
        // Number.
        builder.AddComponentParameter(41, "RestrictToList", true);
        builder.AddComponentParameter(42, "Data", (IEnumerable<RoomOption>)_optionsZimmer);
        builder.AddComponentParameter(43, "LabelPropertySelector", new Func<RoomOption, string?>(x => x?.Number));
        builder.AddComponentParameter(44, "class", "td-input w-full font-mono font-bold");
        // The room locks together with the start date, so the room of a stay that already started
        // cannot be changed here.
        builder.AddComponentParameter(45, "disabled", _fromDateDisabled || _noEdits);
        builder.AddComponentParameter(46, "DropdownHeight", 200d);
        builder.AddComponentParameter(47, "FitDropdownWidth", true);
        builder.AddComponentParameter(48, "autocomplete", "false");
        builder.AddComponentParameter(49, "Value", model.Zimmer);
        builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.Zimmer = value; }));
        // ValueExpression tells the input which model field it edits, so validation messages and
        // CSS state attach to that field.
        builder.AddComponentParameter(51, "ValueExpression", (Expression<Func<string>>)(() => model.Zimmer));
        // Each dropdown row shows room number, current occupant or count label, and the
        // imaginary-room label.
        builder.AddAttribute(52, "ItemTemplate", (RenderFragment<RoomOption>)(item => itemBuilder =>
        {
            itemBuilder.OpenElement(53, "span");
            itemBuilder.AddAttribute(54, "class", "w-12 font-mono font-bold");
            itemBuilder.AddAttribute(55, "style", "color:var(--accent)");
            itemBuilder.AddContent(56, item.Number);
            itemBuilder.CloseElement();
            itemBuilder.OpenElement(58, "span");
            itemBuilder.AddAttribute(59, "class", "flex-1");
            itemBuilder.AddContent(60, item.Senior);
            itemBuilder.CloseElement();
            itemBuilder.OpenElement(62, "span");
            itemBuilder.AddAttribute(63, "class", "text-xs opacity-60");
            itemBuilder.AddContent(64, item.Imag);
            itemBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "td-date-range");
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(70, "<label class=\"td-form-label\">Von</label>");
        builder.OpenComponent<InputDate<DateTime>>(71);
        builder.AddComponentParameter(72, "class", "td-input w-full");
        builder.AddComponentParameter(73, "disabled", _fromDateDisabled || _noEdits);
        builder.AddComponentParameter(74, "Value", model.VonDatum);
        builder.AddComponentParameter(75, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { model.VonDatum = value; }));
        builder.AddComponentParameter(76, "ValueExpression", (Expression<Func<DateTime>>)(() => model.VonDatum));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(78, "<span class=\"td-date-range__sep\" aria-hidden=\"true\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><path d=\"M5 12h14M13 6l6 6-6 6\"></path></svg></span>");
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(81, "<label class=\"td-form-label\">Bis</label>");
        builder.OpenComponent<InputDate<DateTime>>(82);
        builder.AddComponentParameter(83, "class", "td-input w-full");
        // The end date has its own flag because an ongoing stay may still get an end date after
        // its start is frozen.
        builder.AddComponentParameter(84, "disabled", _toDateDisabled || _noEdits);
        builder.AddComponentParameter(85, "Value", model.BisDatum);
        builder.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { model.BisDatum = value; }));
        builder.AddComponentParameter(87, "ValueExpression", (Expression<Func<DateTime>>)(() => model.BisDatum));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "td-fgroup");
        builder.AddMarkupContent(91, "<div class=\"td-fgroup__title\">Aufnahme &amp; Auszug</div>");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "grid grid-cols-2 gap-3");

        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(96, "<label class=\"td-form-label\">Aufnahme als</label>");
        builder.OpenComponent<TypeaheadInputText<string>>(97);
        // Suggestions only; free text is allowed because RestrictToList is not set for this input.
        builder.AddComponentParameter(98, "Data", (IEnumerable<string>)OptionsAufnahme);
        builder.AddComponentParameter(99, "LabelPropertySelector", new Func<string, string>(x => x));
        builder.AddComponentParameter(100, "class", "td-input w-full");
        builder.AddComponentParameter(101, "disabled", _aufnahmeAlsDisabled || _noEdits);
        builder.AddComponentParameter(102, "FitDropdownWidth", true);
        builder.AddComponentParameter(103, "Value", model.AufnahmeArt);
        builder.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.AufnahmeArt = value; }));
        builder.AddComponentParameter(105, "ValueExpression", (Expression<Func<string>>)(() => model.AufnahmeArt));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "flex flex-col gap-1.5");
        builder.AddMarkupContent(109, "<label class=\"td-form-label\">Auszugsgrund</label>");
        builder.OpenComponent<TypeaheadInputText<string>>(110);
        builder.AddComponentParameter(111, "Data", (IEnumerable<string>)OptionsEntlassung);
        builder.AddComponentParameter(112, "LabelPropertySelector", new Func<string, string>(x => x));
        builder.AddComponentParameter(113, "class", "td-input w-full");
        builder.AddComponentParameter(114, "disabled", _auszugsgrundDisabled || _noEdits);
        builder.AddComponentParameter(115, "FitDropdownWidth", true);
        builder.AddComponentParameter(116, "Value", model.GrundEntlassung);
        builder.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.GrundEntlassung = value; }));
        builder.AddComponentParameter(118, "ValueExpression", (Expression<Func<string>>)(() => model.GrundEntlassung));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "td-fgroup");
        builder.AddAttribute(122, "style", "margin-bottom:0;");
        builder.AddMarkupContent(123, "<div class=\"td-fgroup__title\">Abrechnung</div>");
        builder.OpenElement(124, "label");
        builder.AddAttribute(125, "class", "flex items-center gap-2.5 cursor-pointer");
        builder.OpenComponent<InputCheckbox>(126);
        builder.AddComponentParameter(127, "class", "checkbox checkbox-sm checkbox-primary");
        // Billing is only disabled by the general read-only state, never by the date rules.
        builder.AddComponentParameter(128, "disabled", _noEdits);
        builder.AddComponentParameter(129, "Value", Abrechnung);
        builder.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { Abrechnung = value; }));
        builder.AddComponentParameter(131, "ValueExpression", (Expression<Func<bool>>)(() => Abrechnung));
        builder.CloseComponent();
        builder.AddMarkupContent(133, "<span class=\"text-sm\" style=\"color:var(--value);\">Eintrag verrechnen</span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<ValidationSummary>(135);
        builder.CloseComponent();

        // The last-change block appears when either a carer or a change timestamp exists; a
        // missing carer leaves the name empty.
        if (entry.Pfleger != null || entry.LetzteÄnderung.HasValue)
        {
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "text-xs mt-4");
            builder.AddAttribute(138, "style", "color:var(--muted);");
            builder.OpenElement(139, "div");
            builder.AddMarkupContent(140, "Letzte Änderung: ");
            builder.AddContent(141, entry.Pfleger == null ? "" : entry.Pfleger.Nachname + " " + entry.Pfleger.Vorname);
            builder.CloseElement();
            if (entry.LetzteÄnderung.HasValue)
            {
                builder.OpenElement(142, "div");
                builder.AddContent(143, entry.LetzteÄnderung.Value.ToString("dd.MM.yyyy HH:mm"));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        // Editable mode shows cancel and save; read-only mode falls through to a single close
        // button.
        if (!_noEdits)
        {
            builder.AddMarkupContent(4, "<span style=\"flex:1;\"></span>");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "class", "td-btn td-btn--ghost");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Abbrechen));
            builder.AddContent(9, "Abbrechen");
            builder.CloseElement();
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "class", "td-btn");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Speichern));
            // Evaluated at render time from the current messages, so the button follows each
            // revalidation done by OnFieldChanged.
            builder.AddAttribute(15, "disabled", _editContext?.GetValidationMessages().Any() ?? false);
            builder.AddContent(16, "Speichern");
            builder.CloseElement();
            return;
        }

        builder.AddMarkupContent(17, "<span style=\"flex:1;\"></span>");
        builder.OpenElement(18, "button");
        builder.AddAttribute(19, "type", "button");
        builder.AddAttribute(20, "class", "td-btn td-btn--ghost");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Abbrechen));
        builder.AddMarkupContent(22, "Schließen");
        builder.CloseElement();
    }

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Turns off prerendering, so the component is initialized only in the interactive server
        /// session. Without this, a prerender pass would also open its own unit of work and run the
        /// database queries.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(prerender: false);
    }
}
