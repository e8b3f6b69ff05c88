/*
 * Lets a user view and edit the per-stay report data of one senior under a named reporting
 * configuration. When the parameters change, the component reads that configuration's stored
 * settings and loads the senior's stays from the occupancy tables, but only for the StatLp report
 * type. It then groups the stays and selects the one with the latest start. Selecting a stay loads
 * its admission and discharge rows into a DatenmeldungEditModel, and loads all of the senior's
 * care-allowance and financing change rows into ChangeEntries. Dialogs edit these values; the
 * changes go through the shared unit of work, which OnInitializedAsync must create before any
 * other method uses it.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using OneOf;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Ixletor.App.Legacy;
using Ixletor.AppV.Components;
using Ixletor.AppV.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;
using Vodamep.StatLp.Model;
using dalnono;

namespace Ixletor.AppV.Features.Datenmeldung;
public partial class DatenBearbeitenOfName : ComponentBase
{
    /// <summary>
    /// Senior whose stays are shown; 0 means no senior, and then no stays are loaded.
    /// </summary>
    [Parameter] public int SeniorId { get; set; }
    /// <summary>
    /// Name of the reporting configuration; it becomes part of the settings key
    /// VodamepSettings:{name}.
    /// </summary>
    [Parameter] public string VodamepName { get; set; } = string.Empty;

    [Inject] DataContext dataContext { get; set; } = default!;
    [Inject] ISettingService settingService { get; set; } = default!;
    [Inject] public IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Grouped stays of the current senior, filled by LoadStaysForSenior and emptied when the
    /// report type is not StatLp or loading fails.
    /// </summary>
    GroupedStay[] staysOfSenior { get; set; } = Array.Empty<GroupedStay>();
    private Settings? vodamepSettings { get; set; }
    /// <summary>
    /// Raw stored settings for the current VodamepName; LoadSettings and LoadStaysForSenior read
    /// individual items from it by name.
    /// </summary>
    private BasPar? dbSettingsVodamep { get; set; }

    private string SeniorName { get; set; } = string.Empty;
    private string BerichtTyp { get; set; } = string.Empty;

    /// <summary>
    /// Parameter pair for which settings and stays were last loaded; LoadSettings compares against
    /// it to skip reloading.
    /// </summary>
    private string currentName = string.Empty;
    private int currentSeniorId;
    private GroupedStay? _selectedStay;
    /// <summary>
    /// Assigning a different stay starts loadDataOfStay, while assigning the same instance does
    /// nothing. Callers that need a reload therefore clear _selectedStay first and then reassign
    /// the stay.
    /// </summary>
    private GroupedStay? selectedStay
    {
        get => _selectedStay;
        set
        {
            if (_selectedStay != value)
            {
                _selectedStay = value;
                loadDataOfStay();
            }
        }
    }

    /// <summary>
    /// Unit of work shared by every edit in this component; its context holds the TblSenior2 rows
    /// of the edit model and the change entries.
    /// </summary>
    private UnitOfWork? _uow;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The unit of work is created once per component instance and reused across later
        // parameter changes.
        if (_uow == null)
            _uow = await dataContext.GetUow();        
    }

    protected override async Task OnParametersSetAsync()
    {
        // OnInitializedAsync has finished before this runs, so _uow is set. The name is reloaded
        // on every parameter update, and a senior that does not exist yields an empty name.
        SeniorName = await _uow.GetTdLock(LoadSeniorName) ?? string.Empty;
        await LoadSettings();
    }
    async Task LoadSettings()
    {
        // Settings and stays load only when VodamepName or SeniorId changes, so a rerender of
        // the parent does not wipe the edit form.
        if (currentName == VodamepName && currentSeniorId == SeniorId) return;
        // Stored before the awaits below, so a later call with the same pair returns early even
        // while this load is still running.
        currentName = VodamepName;
        currentSeniorId = SeniorId;
        // Clearing the selection and the edit model hides the form until the stays of the new
        // parameters are loaded.
        selectedStay = null;
        EditModel = null;
        EditContext = null;

        // Settings are read at user level, under a key built from VodamepName.
        dbSettingsVodamep = await settingService.EinstellungBasPar($"VodamepSettings:{VodamepName}", tdcEinstellung.User);
        IEnumerable<ActivitySetting>? activitySettings;
        try
        {
            // FilterLeistungsart holds a JSON array of ActivitySetting; any exception while
            // deserializing leaves activitySettings null instead of aborting the load.
            activitySettings = JsonSerializer.Deserialize<IEnumerable<ActivitySetting>>(dbSettingsVodamep.adhGetItem("FilterLeistungsart"));
        }
        catch { activitySettings = null; }


        // The nameof expressions yield the plain item names FilterStationMandant and BerichtTyp,
        // so the stored item keys must match these property names.
        vodamepSettings = new Settings()
        {
            EinrichtungsName = dbSettingsVodamep.adhGetItem("Einrichtungsname"),
            EinrichtungsNummer = dbSettingsVodamep.adhGetItem("Einrichtungsnummer"),
            FilterStationMandant = dbSettingsVodamep.adhGetItem(nameof(vodamepSettings.FilterStationMandant)),
            ActivitySettings = activitySettings
        };
        BerichtTyp = dbSettingsVodamep.adhGetItem(nameof(BerichtTyp));
        
        if (SeniorId != 0)
        {
            await LoadStaysForSenior();
        }
        // Rerenders explicitly because the settings and stays were replaced after the awaits
        // above.
        StateHasChanged();
    }
    async Task LoadStaysForSenior()
    {
        // Resets the selection first, so a failed or empty load never leaves a form for an earlier
        // stay on screen.
        selectedStay = null;
        EditModel = null;
        EditContext = null;

        if (SeniorId == 0)
        {
            // With no senior there is nothing to query, so the list is emptied and the view
            // refreshed right away.
            staysOfSenior = [];
            StateHasChanged();
            return;
        }

        try
        {
            // The report type is read from the stored settings again; only StatLp produces stays,
            // and any other type yields an empty list.
            var berichtTyp = dbSettingsVodamep?.adhGetItem(nameof(BerichtTyp));
            if (berichtTyp == "StatLp")
            {
                // Selects occupancies with status bit 1 set, in non-imaginary rooms, whose station
                // has no client or a client matching the filter pattern. An occupancy is left out
                // when both its start and its end fall inside a senior group period whose grouping
                // matches vodamep..StatLp and whose label matches nicht..melden. That period runs
                // from midnight of its start day to 23:59 of its end day.
                string staySql = """
                    SELECT sb.SeniorId, sb.VonDatum, sb.BisDatum, sb.AufnahmeArt
                    FROM tblSeniorBelegung sb 
                    INNER JOIN tblZimmer z ON sb.Zimmer = z.Zimmer AND z.imaginaer = 0 
                    LEFT JOIN tblStation s ON z.Station = s.Station
                    WHERE (sb.Status & 1) = 1 AND (LEN(coalesce(s.Mandant,'')) = 0 OR s.Mandant like @Mandant)
                    --Hier eine Bedingung, damit über Senior-Gruppe-Zeitraum Ausnahmen für nicht zu meldende Aufenthalte definiert werden können
                    	AND NOT EXISTS (SELECT sg.SeniorGruppeZRID FROM tblSeniorGruppeZR sg
                    		INNER JOIN tblGruppeSeniorZR gs ON sg.GruppeSeniorZRID = gs.GruppeSeniorZRID
                    		WHERE gs.Gruppierung like '%vodamep%StatLp%' AND gs.Bezeichnung like '%nicht%melden%'
                    			AND sg.SeniorID = sb.SeniorID 
                    			AND sb.vonDatum >= convert(smalldatetime,convert(varchar(8),sg.vonDatum,112),112)
                    				AND sb.bisDatum <= convert(smalldatetime,convert(varchar(8),sg.bisDatum,112)+' 23:59',112))
                    	AND sb.SeniorID in @SeniorIds;
                    """;

                // A separate, short-lived unit of work runs this read and is disposed when the
                // method ends, apart from _uow.
                using var uow = await dataContext.GetUow();
                var stays = await uow.GetTdLock2(async c =>
                {
                    try
                    {
                        // Dapper expands the one-element array into the IN list, which limits the
                        // query to this senior.
                        var result = await c.QueryAsync<dalnono.StatLpReader.DbStayResult>(staySql, new
                        {
                            SeniorIds = new int[] { SeniorId },
                            Mandant = vodamepSettings!.FilterStationMandant,
                            VonDatum = DateTime.MaxValue,
                            BisDatum = DateTime.Now
                        });
                        // Each row becomes a Stay with the senior id as PersonId. The admission
                        // type comes from the first pattern that matches, tested in the order
                        // listed and ignoring case. For example, Dauerpflege maps to Dauerpflege,
                        // Übergangspflege maps to Uebergangspflege, and a null or unrecognized
                        // text maps to Kurzzeitpflege. Urlaub is tested before Remobil, so a text
                        // such as Urlaub nach Remobilisation maps to Urlaubsaufenthalt.
                        return result.Select(sr => new Stay
                        {
                            PersonId = $"{sr.SeniorId}",
                            FromD = sr.VonDatum,
                            ToD = sr.BisDatum,
                            Type = sr.AufnahmeArt switch
                            {
                                null => Vodamep.StatLp.Model.AdmissionType.Kurzzeitpflege,
                                var s when s.StartsWith("Dauer", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Dauerpflege,
                                var s when s.Contains("betreut", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Dauerpflege,
                                var s when s.StartsWith("Senioren", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Dauerpflege,
                                var s when s.StartsWith("Urlaub", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Urlaubsaufenthalt,
                                var s when s.StartsWith("Übergang", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Uebergangspflege,
                                var s when s.Contains("Covid19", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Covid19,
                                var s when s.Contains("Remobil", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Remobilisation,
                                var s when s.Contains("Überleitung", StringComparison.OrdinalIgnoreCase) => Vodamep.StatLp.Model.AdmissionType.Ueberleitungspflege,
                                _ => Vodamep.StatLp.Model.AdmissionType.Kurzzeitpflege
                            }
                        })
                        .OrderBy(x => x.FromD)
                        .ToArray();
                    }
                    catch (Exception ex)
                    {
                        // A query or mapping error is only written to the console, so no error
                        // dialog appears for it.
                        Console.WriteLine(ex);
                    }
                    // Reached only after an exception, since the try block returns on success.
                    return [];
                });
                // The stays are passed to GetGroupedStays already ordered by start date.
                staysOfSenior = stays.GetGroupedStays().ToArray();
            }
            else
            {
                staysOfSenior = [];
            }
        }
        catch (Exception ex)
        {
            // Errors outside the inner query, such as opening the unit of work, are shown to the
            // user and leave an empty list.
            await DialogService.Show("Fehler beim Laden der Belegungsdaten!\n" + ex.Message, DialogResult.Close);
            staysOfSenior = [];
        }
        // The stay with the latest start is selected by default, which loads its data through the
        // setter; with no stays the selection remains null.
        selectedStay = staysOfSenior.OrderByDescending(x => x.From).FirstOrDefault();
        StateHasChanged();
    }
    /// <summary>
    /// The edit model and its EditContext exist only while a stay is selected; both are reset
    /// whenever the stay or the parameters change.
    /// </summary>
    DatenmeldungEditModel? EditModel { get; set; }
    EditContext? EditContext { get; set; }

    /// <summary>
    /// Passed to the edit model as its callback for adding rows. It stamps EintragAm, the timestamp
    /// that the lookups in this component sort by to find the newest row of a date, and attaches
    /// the row to _uow's context.
    /// </summary>
    TblSenior2 addToConext(TblSenior2 tbl)
    {
        tbl.EintragAm = DateTime.Now;
        _uow!.Context.TblSenior2s.Add(tbl);
        return tbl;
    }

    private async Task loadDataOfStay()
    {
        // Clears the previous stay's state first, so the view never mixes data of two stays while
        // the queries below run.
        EditModel = null;
        EditContext = null;
        ChangeEntries = [];
        ChangeDates = [];
        // Captured locally so the queries use the stay that started this load, even if the
        // selection changes during the awaits.
        var stay = selectedStay;
        if (stay == null)
        {
            StateHasChanged();
            return;
        }

        // The stay's own rows: the edit model reads and writes admission data on the rows dated on
        // the stay's start and discharge data on those dated on its end.
        var entries = await _uow.GetTdLock(() => _uow.Context.TblSenior2s
            .Where(x => x.SeniorId == SeniorId && (x.VonDatum == stay.From || x.VonDatum == stay.To))
            .ToListAsync());

        // The edit model works on the stay's rows and the shared _uow, and creates new rows
        // through addToConext.
        EditModel = new DatenmeldungEditModel(entries, SeniorId, stay.From, stay.To, addToConext, _uow);
        EditContext = new EditContext(EditModel);
        // Rerenders when the edit model removes an entry, since that change happens outside this
        // component's own handlers.
        EditModel.RemovedEntityFromList += _ => StateHasChanged();

        // Loads all care-allowance and financing rows of the senior, not only those inside the
        // stay. ChangeDates then lists each distinct date once, even when several rows share it.
        ChangeEntries = await _uow.GetTdLock(() => _uow.Context.TblSenior2s
            .Where(x => x.SeniorId == SeniorId
                && (x.CtlName == "PflegegeldBezug" || x.CtlName == "Finanzierung"))
            .ToListAsync());
        ChangeDates = ChangeEntries.Select(x => x.VonDatum).Distinct().ToArray();
        StateHasChanged();
    }

    /// <summary>
    /// Passes DateTime.MinValue; when no change entry carries that date, ChangeEntry opens the
    /// dialog as a new entry.
    /// </summary>
    Task newEntry() => ChangeEntry(DateTime.MinValue);

    /// <summary>
    /// Opens the change dialog for the entries on date, or for a new entry when none exist, and
    /// writes the result back. For each of the two values, only the newest row per date counts.
    /// </summary>
    async Task ChangeEntry(DateTime date)
    {
        bool editMode = true;

        // When several rows share the date, the one with the latest EintragAm is taken as current.
        var pflegegeldEntry = ChangeEntries.Where(x => x.VonDatum == date && x.CtlName == "PflegegeldBezug").OrderByDescending(x => x.EintragAm).FirstOrDefault();
        var finanzierungEntry = ChangeEntries.Where(x => x.VonDatum == date && x.CtlName == "Finanzierung").OrderByDescending(x => x.EintragAm).FirstOrDefault();

        if (pflegegeldEntry == null && finanzierungEntry == null)
        {
            // Neuer Eintrag
            date = DateTime.Today;
            // A new entry defaults to today, but only when today lies after the stay's start and
            // not after its end. Otherwise it goes one day after the latest known change date, or
            // one day after the stay's start when there are none. For example, with the last
            // change on the 10th, the default becomes the 11th.
            if (date <= selectedStay!.From || date > selectedStay.To)
            {
                //Einträge in diesem Aufenthalt gemacht?                
                if (ChangeDates.Any()) date = ChangeDates.OrderDescending().First().AddDays(1);
                else date = selectedStay.From.AddDays(1);
            }
            
            editMode = false;
        }

        // When no row exists on that exact date, the dialog is prefilled with the value in effect
        // then. That value is the latest row of the stay dated on or before date, with the newest
        // EintragAm winning on ties.
        pflegegeldEntry ??= await _uow.GetTdLock(() => _uow.Context.TblSenior2s
            .Where(x => x.SeniorId == SeniorId && x.VonDatum >= selectedStay!.From && x.VonDatum <= date && x.CtlName == "PflegegeldBezug")
            .OrderByDescending(x => x.VonDatum).ThenByDescending(x => x.EintragAm)
            .FirstOrDefaultAsync());

        finanzierungEntry ??= await _uow.GetTdLock(() => _uow.Context.TblSenior2s
            .Where(x => x.SeniorId == SeniorId && x.VonDatum >= selectedStay!.From && x.VonDatum <= date && x.CtlName == "Finanzierung")
            .OrderByDescending(x => x.VonDatum).ThenByDescending(x => x.EintragAm)
            .FirstOrDefaultAsync());

        // DatesUsed lists every other known change date; the date being edited is left out.
        var content = new DialogChangeNewEntryComponent.RegisterContent
        {
            From = selectedStay!.From,
            To = selectedStay.To,
            Date = date,
            DatesUsed = ChangeDates.Where(x => x != date).ToArray(),
            changeMode = editMode,
            PflegegeldBezug = pflegegeldEntry?.WertText ?? string.Empty,
            Finanzierung = finanzierungEntry?.WertText ?? string.Empty,
            SeniorId = SeniorId
        };

        var width = editMode ? "45rem" : "45rem";
        var height = editMode ? "26rem" : "32rem";
        var (dlgResult, data) = await DialogService.Show<DialogChangeNewEntryComponent.RegisterContent, DialogChangeNewEntryComponent.RegisterContent>(
            new DialogComponentContent<DialogChangeNewEntryComponent>(), DialogResult.None, content, false, width, height);


        // Deleting is honoured only in edit mode, and it removes only the rows dated exactly on
        // date. Values carried over from an earlier date were prefilled from other rows, and those
        // rows stay untouched.
        if (dlgResult != DialogResult.Cancel && data != null && data.DeleteEntry && data.changeMode)
        {
            // Löschen
            if (pflegegeldEntry != null && pflegegeldEntry.VonDatum == date)
            {
                ChangeEntries.Remove(pflegegeldEntry);
                // Removing the row from ChangeEntries as well keeps the local list in step until
                // the reload rebuilds it.
                _uow.Context.TblSenior2s.Remove(pflegegeldEntry);
            }
            if (finanzierungEntry != null && finanzierungEntry.VonDatum == date)
            {
                ChangeEntries.Remove(finanzierungEntry);
                _uow.Context.TblSenior2s.Remove(finanzierungEntry);
            }

            await _uow.Context.SaveChangesAsync();
            // The setter reloads only on a changed value, so the backing field is cleared first to
            // make loadDataOfStay run again and pick up the saved state.
            var localSelectedStay = selectedStay;
            _selectedStay = null;
            selectedStay = localSelectedStay;
            StateHasChanged();
        }
        else if (dlgResult != DialogResult.Cancel && data != null && data.Date != null)
        {
            // The value in effect is looked up again for the date returned by the dialog, which
            // may differ from the date it was opened with.
            pflegegeldEntry = await _uow.GetTdLock(() => _uow.Context.TblSenior2s
                .Where(x => x.SeniorId == SeniorId && x.VonDatum >= selectedStay!.From && x.VonDatum <= data.Date && x.CtlName == "PflegegeldBezug")
                .OrderByDescending(x => x.VonDatum).ThenByDescending(x => x.EintragAm)
                .FirstOrDefaultAsync());

            finanzierungEntry = await _uow.GetTdLock(() => _uow.Context.TblSenior2s
                .Where(x => x.SeniorId == SeniorId && x.VonDatum >= selectedStay!.From && x.VonDatum <= data.Date && x.CtlName == "Finanzierung")
                .OrderByDescending(x => x.VonDatum).ThenByDescending(x => x.EintragAm)
                .FirstOrDefaultAsync());
            // A row is written only when the chosen value differs from the one in effect. An
            // existing row on the same date is updated; otherwise a new row starts at that date.
            // For example, with Stufe3 in effect from an earlier date and Stufe4 chosen for a
            // later date, a new row for the later date is added, while choosing Stufe3 again adds
            // nothing.
            if (pflegegeldEntry?.WertText != data.PflegegeldBezug)
            {
                if (pflegegeldEntry != null && pflegegeldEntry.VonDatum == data.Date)
                {
                    pflegegeldEntry.WertText = data.PflegegeldBezug;
                }
                else
                {
                    _uow.Context.TblSenior2s.Add(
                        new TblSenior2
                        {
                            SeniorId = SeniorId,
                            VonDatum = data.Date.Value,
                            CtlName = "PflegegeldBezug",
                            WertText = data.PflegegeldBezug
                        });
                }
            }
            // The same rule as for the care allowance, applied to the financing value.
            if (finanzierungEntry?.WertText != data.Finanzierung)
            {
                if (finanzierungEntry != null && finanzierungEntry.VonDatum == data.Date)
                {
                    finanzierungEntry.WertText = data.Finanzierung;
                }
                else
                {
                    _uow.Context.TblSenior2s.Add(
                        new TblSenior2
                        {
                            SeniorId = SeniorId,
                            VonDatum = data.Date.Value,
                            CtlName = "Finanzierung",
                            WertText = data.Finanzierung
                        });
                }
            }

            // Both changes are saved together, then the stay is reloaded the same way as after a
            // delete.
            await _uow.Context.SaveChangesAsync();
            var localSelectedStay = selectedStay;
            _selectedStay = null;
            selectedStay = localSelectedStay;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Commits pending edits before showing the history; when the commit result's first case is
    /// false, nothing is shown.
    /// </summary>
    private async Task showHistory(GroupedStay groupedStay)
    {
        if (groupedStay == null) return;
        var sr = await _uow!.Commit();
        if (sr.AsT0 == false)
            return;

        // The backing field is set directly and the load is awaited, so the edit model is ready
        // before the dialog is built.
        if(_selectedStay != groupedStay)
        {
            _selectedStay = groupedStay;
            await loadDataOfStay();
        }

        var content = new DialogComponentContent<HistoryDialog>
        {
            Content = new HistoryDialog
            {
                BisDatum = selectedStay!.To,
                VonDatum = groupedStay.From,
                SeniorId = SeniorId

            }
        };

        await DialogService.Show(content, DialogResult.Close, false, "90rem", "100%", false);
        // After the dialog closes, the stay is reloaded by clearing the backing field and
        // reassigning it, so loadDataOfStay runs again.
        var localSelectedStay = selectedStay;
        _selectedStay = null;
        selectedStay = localSelectedStay;

        StateHasChanged();
    }

    /// <summary>
    /// Goes through the setter, so choosing a different stay loads its data and choosing the
    /// current one does nothing.
    /// </summary>
    private void SelectStay(GroupedStay stay) => selectedStay = stay;


    /// <summary>
    /// The senior's change entries and their distinct dates, refilled by loadDataOfStay and read by
    /// ChangeEntry and getValueFromChangeEntries.
    /// </summary>
    DateTime[] ChangeDates = [];
    List<TblSenior2> ChangeEntries = [];

    /// <summary>
    /// Copies the edit model's admission values into the dialog data, turning null texts into empty
    /// strings. On Ok it copies every value back and commits through _uow; any other result leaves
    /// the edit model unchanged.
    /// </summary>
    private async Task OpenAufnahmedatenDialog()
    {
        if (EditModel == null) return;

        var data = new DatenBearbeitenAufnahmedatenDialog.DialogData
        {
            PflegegeldBezug = EditModel.PflegegeldBezug ?? string.Empty,
            Wohnform = EditModel.Wohnform ?? string.Empty,
            WohnformAndere = EditModel.WohnformAndere ?? string.Empty,
            NachsorgeeinrichtungVorAufnahme = EditModel.NachsorgeeinrichtungVorAufnahme ?? string.Empty,
            RehaVorAufnahme = EditModel.RehaVorAufnahme ?? string.Empty,
            KrankenhausVorAufnahme = EditModel.KrankenhausVorAufnahme ?? string.Empty,
            HauptbetreuungspersonBeziehung = EditModel.HauptbetreuungspersonBeziehung ?? string.Empty,
            HauptbetreuungspersonWohnort = EditModel.HauptbetreuungspersonWohnort ?? string.Empty,
            Finanzierung = EditModel.Finanzierung ?? string.Empty,
            Eigenleistung = EditModel.Eigenleistung ?? string.Empty,
            AmbulanteDiensteHauskrankenpflege = EditModel.AmbulanteDiensteHauskrankenpflege,
            AmbulanteDiensteSozialpsychiatrie = EditModel.AmbulanteDiensteSozialpsychiatrie,
            AmbulanteDiensteBehindertenhilfe = EditModel.AmbulanteDiensteBehindertenhilfe,
            AmbulanteDiensteMobilerHilfsdienst = EditModel.AmbulanteDiensteMobilerHilfsdienst,
            AmbulanteDiensteTherapeutischeDienste = EditModel.AmbulanteDiensteTherapeutischeDienste,
            AmbulanteDienstePrivatBezahltePflegeStunden = EditModel.AmbulanteDienstePrivatBezahltePflegeStunden,
            AmbulanteDiensteTagesbetreuung = EditModel.AmbulanteDiensteTagesbetreuung,
            AmbulanteDiensteSuchthilfe = EditModel.AmbulanteDiensteSuchthilfe,
            AmbulanteDiensteWohnungslosenhilfe = EditModel.AmbulanteDiensteWohnungslosenhilfe,
            AmbulanteDiensteMahlzeitendienst = EditModel.AmbulanteDiensteMahlzeitendienst,
            AmbulanteDienstePrivatBezahltePflege = EditModel.AmbulanteDienstePrivatBezahltePflege,
            GruendePersoenlichEigenerWunsch = EditModel.GruendePersoenlichEigenerWunsch,
            GruendePersoenlichErhoehterBetreuungsbedarf = EditModel.GruendePersoenlichErhoehterBetreuungsbedarf,
            GruendePersoenlichGestiegenerPflegebedarfPsychisch = EditModel.GruendePersoenlichGestiegenerPflegebedarfPsychisch,
            GruendePersoenlichVerwahrlosungsgefahr = EditModel.GruendePersoenlichVerwahrlosungsgefahr,
            GruendePersoenlichAusfallHauptbetreuungsperson = EditModel.GruendePersoenlichAusfallHauptbetreuungsperson,
            GruendePersoenlichGestiegenerPflegebedarfKoerperlich = EditModel.GruendePersoenlichGestiegenerPflegebedarfKoerperlich,
            GruendePersoenlichGestiegenerPflegebedarfSucht = EditModel.GruendePersoenlichGestiegenerPflegebedarfSucht,
            GruendePersoenlichAnderePersoenlicheGruende = EditModel.GruendePersoenlichAnderePersoenlicheGruende ?? string.Empty,
            GruendeFamilieSozialKeineAngehoerigePflegeperson = EditModel.GruendeFamilieSozialKeineAngehoerigePflegeperson,
            GruendeFamilieSozialFehlendeMahlzeiten = EditModel.GruendeFamilieSozialFehlendeMahlzeiten,
            GruendeFamilieSozialKeineBeaufsichtigung = EditModel.GruendeFamilieSozialKeineBeaufsichtigung,
            GruendeFamilieSozialKeineBetreuungsdienste = EditModel.GruendeFamilieSozialKeineBetreuungsdienste,
            GruendeFamilieSozialKeineHauskrankenpflege = EditModel.GruendeFamilieSozialKeineHauskrankenpflege,
            GruendeFamilieSozialAndereSozialeGruende = EditModel.GruendeFamilieSozialAndereSozialeGruende ?? string.Empty,
            GruendeWohnSituationHindernisseZugang = EditModel.GruendeWohnSituationHindernisseZugang,
            GruendeWohnSituationBadWcNichtPflegegerecht = EditModel.GruendeWohnSituationBadWcNichtPflegegerecht,
            GruendeWohnSituationHindernisseWohnung = EditModel.GruendeWohnSituationHindernisseWohnung,
            GruendeWohnSituationHeizungUnterstuetzungsbedarf = EditModel.GruendeWohnSituationHeizungUnterstuetzungsbedarf,
            GruendeWohnSituationKeineAngabe = EditModel.GruendeWohnSituationKeineAngabe,
            GruendeWohnSituationAndereErschwernisse = EditModel.GruendeWohnSituationAndereErschwernisse ?? string.Empty
        };

        var (res, resultData) = await DialogService.Show<DatenBearbeitenAufnahmedatenDialog.DialogData, DatenBearbeitenAufnahmedatenDialog.DialogData>(
            new DialogComponentContent<DatenBearbeitenAufnahmedatenDialog>(), DialogResult.None, data, false,
            width: "min(48rem, calc(100% - 2rem))", height: "calc(100vh - 3rem)");

        if (res == DialogResult.Ok && resultData != null)
        {
            EditModel.PflegegeldBezug = resultData.PflegegeldBezug;
            EditModel.Wohnform = resultData.Wohnform;
            EditModel.WohnformAndere = resultData.WohnformAndere;
            EditModel.NachsorgeeinrichtungVorAufnahme = resultData.NachsorgeeinrichtungVorAufnahme;
            EditModel.RehaVorAufnahme = resultData.RehaVorAufnahme;
            EditModel.KrankenhausVorAufnahme = resultData.KrankenhausVorAufnahme;
            EditModel.HauptbetreuungspersonBeziehung = resultData.HauptbetreuungspersonBeziehung;
            EditModel.HauptbetreuungspersonWohnort = resultData.HauptbetreuungspersonWohnort;
            EditModel.Finanzierung = resultData.Finanzierung;
            EditModel.Eigenleistung = resultData.Eigenleistung;
            EditModel.AmbulanteDiensteHauskrankenpflege = resultData.AmbulanteDiensteHauskrankenpflege;
            EditModel.AmbulanteDiensteSozialpsychiatrie = resultData.AmbulanteDiensteSozialpsychiatrie;
            EditModel.AmbulanteDiensteBehindertenhilfe = resultData.AmbulanteDiensteBehindertenhilfe;
            EditModel.AmbulanteDiensteMobilerHilfsdienst = resultData.AmbulanteDiensteMobilerHilfsdienst;
            EditModel.AmbulanteDiensteTherapeutischeDienste = resultData.AmbulanteDiensteTherapeutischeDienste;
            EditModel.AmbulanteDienstePrivatBezahltePflegeStunden = resultData.AmbulanteDienstePrivatBezahltePflegeStunden;
            EditModel.AmbulanteDiensteTagesbetreuung = resultData.AmbulanteDiensteTagesbetreuung;
            EditModel.AmbulanteDiensteSuchthilfe = resultData.AmbulanteDiensteSuchthilfe;
            EditModel.AmbulanteDiensteWohnungslosenhilfe = resultData.AmbulanteDiensteWohnungslosenhilfe;
            EditModel.AmbulanteDiensteMahlzeitendienst = resultData.AmbulanteDiensteMahlzeitendienst;
            EditModel.AmbulanteDienstePrivatBezahltePflege = resultData.AmbulanteDienstePrivatBezahltePflege;
            EditModel.GruendePersoenlichEigenerWunsch = resultData.GruendePersoenlichEigenerWunsch;
            EditModel.GruendePersoenlichErhoehterBetreuungsbedarf = resultData.GruendePersoenlichErhoehterBetreuungsbedarf;
            EditModel.GruendePersoenlichGestiegenerPflegebedarfPsychisch = resultData.GruendePersoenlichGestiegenerPflegebedarfPsychisch;
            EditModel.GruendePersoenlichVerwahrlosungsgefahr = resultData.GruendePersoenlichVerwahrlosungsgefahr;
            EditModel.GruendePersoenlichAusfallHauptbetreuungsperson = resultData.GruendePersoenlichAusfallHauptbetreuungsperson;
            EditModel.GruendePersoenlichGestiegenerPflegebedarfKoerperlich = resultData.GruendePersoenlichGestiegenerPflegebedarfKoerperlich;
            EditModel.GruendePersoenlichGestiegenerPflegebedarfSucht = resultData.GruendePersoenlichGestiegenerPflegebedarfSucht;
            EditModel.GruendePersoenlichAnderePersoenlicheGruende = resultData.GruendePersoenlichAnderePersoenlicheGruende;
            EditModel.GruendeFamilieSozialKeineAngehoerigePflegeperson = resultData.GruendeFamilieSozialKeineAngehoerigePflegeperson;
            EditModel.GruendeFamilieSozialFehlendeMahlzeiten = resultData.GruendeFamilieSozialFehlendeMahlzeiten;
            EditModel.GruendeFamilieSozialKeineBeaufsichtigung = resultData.GruendeFamilieSozialKeineBeaufsichtigung;
            EditModel.GruendeFamilieSozialKeineBetreuungsdienste = resultData.GruendeFamilieSozialKeineBetreuungsdienste;
            EditModel.GruendeFamilieSozialKeineHauskrankenpflege = resultData.GruendeFamilieSozialKeineHauskrankenpflege;
            EditModel.GruendeFamilieSozialAndereSozialeGruende = resultData.GruendeFamilieSozialAndereSozialeGruende;
            EditModel.GruendeWohnSituationHindernisseZugang = resultData.GruendeWohnSituationHindernisseZugang;
            EditModel.GruendeWohnSituationBadWcNichtPflegegerecht = resultData.GruendeWohnSituationBadWcNichtPflegegerecht;
            EditModel.GruendeWohnSituationHindernisseWohnung = resultData.GruendeWohnSituationHindernisseWohnung;
            EditModel.GruendeWohnSituationHeizungUnterstuetzungsbedarf = resultData.GruendeWohnSituationHeizungUnterstuetzungsbedarf;
            EditModel.GruendeWohnSituationKeineAngabe = resultData.GruendeWohnSituationKeineAngabe;
            EditModel.GruendeWohnSituationAndereErschwernisse = resultData.GruendeWohnSituationAndereErschwernisse;

            await _uow!.Commit();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Same flow as the admission dialog, applied to the five discharge values.
    /// </summary>
    private async Task OpenEntlassungDialog()
    {
        if (EditModel == null) return;

        var data = new DatenBearbeitenEntlassungDialog.DialogData
        {
            Sterbefall = EditModel.Sterbefall ?? string.Empty,
            EntlassungWohin = EditModel.EntlassungWohin ?? string.Empty,
            AbgangWohinSonstige = EditModel.AbgangWohinSonstige ?? string.Empty,
            EntlassungGrund = EditModel.EntlassungGrund ?? string.Empty,
            AbgangWohinAndererGrund = EditModel.AbgangWohinAndererGrund ?? string.Empty
        };

        var (res, resultData) = await DialogService.Show<DatenBearbeitenEntlassungDialog.DialogData, DatenBearbeitenEntlassungDialog.DialogData>(
            new DialogComponentContent<DatenBearbeitenEntlassungDialog>(), DialogResult.None, data, false,
            width: "min(38rem, calc(100% - 2rem))", height: "23rem");

        if (res == DialogResult.Ok && resultData != null)
        {
            EditModel.Sterbefall = resultData.Sterbefall;
            EditModel.EntlassungWohin = resultData.EntlassungWohin;
            EditModel.AbgangWohinSonstige = resultData.AbgangWohinSonstige;
            EditModel.EntlassungGrund = resultData.EntlassungGrund;
            EditModel.AbgangWohinAndererGrund = resultData.AbgangWohinAndererGrund;

            await _uow!.Commit();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Turns a stored housing code into display text; an unknown code is returned unchanged.
    /// </summary>
    private static string WohnformToViewStr(string v) => v switch
        {
            "ZuhauseAlleineLebend" => "zu Hause alleine lebend",
            "ZuhauseNichtAlleineLebend" => "zu Hause nicht alleine lebend",
            "AmbulantBetreut" => "ambulant betreute Wohnung",
            "SeniornWGHeim" => "betreute Wohngemeinschaft",
            "PflegeheimNachGesetz" => "Pflegeheim nach PHG",
            "Sozialpsychiatrie" => "Einrichtung der Sozialpsychiatrie",
            "Suchthilfe" => "Einrichtung der Suchthilfe",
            "Behindertenhilfe" => "Einrichtung der Behindertenhilfe",
            "Wohnungslosenhilfe" => "Einrichtung der Wohnungslosenhilfe",
            "LKHRankweil" => "LKH Rankweil",
            "BetreuteWohnform" => "betreute Wohnform",
            "Sonstige" => "sonstige",
            _ => v
        };

    /// <summary>
    /// Turns a stored relationship code of the main carer into display text; unknown codes pass
    /// through unchanged.
    /// </summary>
    private static string BeziehungToViewStr(string v) => v switch
        {
            "Partner" => "Partner/in",
            "Kind" => "Kind/Schwiegerkind",
            "VerwandtePerson" => "andere verwandte Person",
            "NichtVerwandt" => "nicht verwandte Person",
            "KeinePerson" => "keine Hauptbetreuungsperson",
            "KeineAngabe" => "keine Angabe",
            _ => v
        };

    /// <summary>
    /// Turns a stored code for where the main carer lives into display text; unknown codes pass
    /// through unchanged.
    /// </summary>
    private static string WohnortToViewStr(string v) => v switch
        {
            "Wohnung" => "in der gleichen Wohnung",
            "Haus" => "im gleichen Haus",
            "AnderesHausBis30" => "anderes Haus bis 30 min entfernt",
            "AnderesHausÜber30min" => "anderes Haus über 30 min entfernt",
            "KeineHauptbetreuungsperson" => "keine Hauptbetreuungsperson",
            "KeineAngabe" => "keine Angabe",
            _ => v
        };

    /// <summary>
    /// Expands the stored Ja or Nein into longer display text; anything else passes through
    /// unchanged.
    /// </summary>
    private static string EigenleistungToViewStr(string v) => v switch
        {
            "Ja" => "Ja - kontinuierlich (Ang./Besucher)",
            "Nein" => "Nein - keine",
            _ => v
        };

    /// <summary>
    /// Both known codes map to themselves, so every input is returned as it is.
    /// </summary>
    private static string SterbefallToViewStr(string v) => v switch
        {
            "Krankenhaus" => "Krankenhaus",
            "Pflegeheim" => "Pflegeheim",
            _ => v
        };

    /// <summary>
    /// Turns a stored discharge destination code into display text; unknown codes pass through
    /// unchanged.
    /// </summary>
    private static string EntlassungWohinToViewStr(string v) => v switch
        {
            "NachhauseAlleine" => "nach Hause alleine lebend",
            "NachhauseNichtAlleine" => "nach Hause nicht alleine lebend",
            "AmbulantBetreut" => "ambulant betreute Wohnung",
            "SeniornWGHeim" => "betreute Wohngemeinschaft",
            "PflegeheimNachGesetz" => "Pflegeheim nach PHG",
            "LKHRankweil" => "LKH Rankweil",
            "Sozialpsychiatrie" => "Einrichtung der Sozialpsychiatrie",
            "Suchthilfe" => "Einrichtung der Suchthilfe",
            "Behindertenhilfe" => "Einrichtung der Behindertenhilfe",
            "Wohnungslosenhilfe" => "Einrichtung der Wohnungslosenhilfe",
            "BetreuteWohnform" => "betreute Wohnform",
            "KeineAngabe" => "keine Angabe",
            "Sonstige" => "sonstige",
            _ => v
        };

    /// <summary>
    /// Turns a stored discharge reason code into display text; unknown codes pass through
    /// unchanged.
    /// </summary>
    private static string EntlassungGrundToViewStr(string v) => v switch
        {
            "Ende" => "Ende der Kurzzeitpflege",
            "AbgangErhoehterBetreuungsaufwand" => "erhöhter Betreuungsaufwand",
            "AbgangGeringererBetreuungsaufwand" => "geringerer Betreuungsaufwand",
            "AbgangEigenerWunsch" => "eigener Wunsch",
            "AndererGrund" => "anderer Grund",
            _ => v
        };

    /// <summary>
    /// Display text for one change value on a date. The row with the latest EintragAm wins, and a
    /// missing row gives an empty string.
    /// </summary>
    private string getValueFromChangeEntries(DateTime date, string ctlName)
    {
        var entry = ChangeEntries.Where(x => x.VonDatum == date && x.CtlName == ctlName).OrderByDescending(x => x.EintragAm).FirstOrDefault();

        return DbStrToViewStr(entry?.WertText ?? string.Empty);
    }

    /// <summary>
    /// Maps stored care-allowance levels and financing codes to display text, for example Stufe3 to
    /// PS 3. A null input gives an empty string, and any unknown code comes back unchanged.
    /// </summary>
    private string DbStrToViewStr(string dbStr)
    {
        var dbStrCpy = dbStr ?? string.Empty;
        switch (dbStrCpy)
        {
            case "InBearbeitung":
                return "Antrag in Bearbeitung";
            case "Stufe1":
                return "PS 1";
            case "Stufe2":
                return "PS 2";
            case "Stufe3":
                return "PS 3";
            case "Stufe4":
                return "PS 4";
            case "Stufe5":
                return "PS 5";
            case "Stufe6":
                return "PS 6";
            case "Stufe7":
                return "PS 7";
            case "KeineAngabe":
                return "keine Angabe";
            case "Selbst":
                return "Selbst bzw. Angehörige 100%";
            case "Sozialhilfe":
                return "Mindestsicherung";
            case "Sozialhilfeantrag":
                return "Mindestsicherungsantrag in Bearb.";
            default:
                return dbStr ?? string.Empty;
        }
    }

    /// <summary>
    /// Builds the full name as first and last name separated by a space, or returns null when no
    /// senior has this id. It runs on _uow's context and is called through GetTdLock.
    /// </summary>
    private Task<string?> LoadSeniorName()
    {
        return this._uow!.Context.TblSeniors.Where(x => x.SeniorId == SeniorId).Select(x => $"{x.Vorname} {x.Nachname}").FirstOrDefaultAsync();
    }
}
