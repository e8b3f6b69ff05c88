/*
 * Blazor component for viewing and editing the "PflegegeldBezug" and "Finanzierung" entries of the
 * selected senior for each stay, under the Vodamep settings named by VodamepName.
 * OnParametersSetAsync loads those settings whenever the name changes. A SeniorId change, or a
 * settings load while a senior is set, reads the senior's occupancy stays with Dapper (only for
 * BerichtTyp "StatLp"), maps them to StatLp stays and groups them. Assigning selectedStay loads
 * that stay's TblSenior2 rows into the edit model and the change list. The change and history
 * dialogs write through the shared _uow and then reassign the selection to force a reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Legacy;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using vNext.BlazorComponents.FluentValidation;
using dalnono;
using FluentValidation;
using Dapper;
using Vodamep.StatLp.Model;
using StatLpStay = Vodamep.StatLp.Model.Stay;

namespace Ixletor.App.Features.Datenmeldung;

public partial class DatenBearbeitenOfName: StateFullComponentBase
{
    /// <summary>
    /// Backing field of selectedStay; code that must await the reload, or force one, writes this
    /// field directly and skips the setter.
    /// </summary>
    private GroupedStay? _selectedStay;
    
    /// <summary>
    /// Unit of work shared by the edit model, the change dialogs and showHistory; it is created
    /// once in OnInitializedAsync and reused for every later query and save.
    /// </summary>
    private UnitOfWork _uow;
    
    [CascadingParameter]
    public IDialogManager DialogManager { get; set; }
    
    [Inject]
    DataContext dataContext { get; set; }
    
    [Inject]
    ISettingService settingService { get; set; }
    
    [Parameter]
    public string VodamepName { get; set; } = string.Empty;
    
    private Settings vodamepSettings { get; set; }
    
    private BasPar dbSettingsVodamep { get; set; }
    
    private GroupedStay[] staysOfSenior { get; set; } = [];
    
    /// <summary>
    /// The setter reloads the stay's data only when the new value differs, so callers that need a
    /// refresh for the same stay first set _selectedStay to null and then assign the stay again.
    /// </summary>
    private GroupedStay selectedStay {
        get => _selectedStay;
        set
        {
            if (_selectedStay != value)
            {
                _selectedStay = value;
                // Starts the load without awaiting it, so the setter returns before EditModel is
                // rebuilt.
                loadDataOfStay();
            }
        }
    }
    private string BerichtTyp { get; set; } = string.Empty;
    
    /// <summary>
    /// Name whose settings are currently loaded; LoadSettings compares it with VodamepName to skip
    /// repeated loads on every parameter set.
    /// </summary>
    private string currentName = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // ??= keeps an existing unit of work if initialization runs again.
        _uow ??= await dataContext.GetUow();
    }

    protected override async Task OnParametersSetAsync()
    {
        await LoadSettings();
    }

    protected override async void stateContainerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a SeniorId change reloads stays; other state changes are passed straight to the
        // base handler.
        if(e.PropertyName == nameof(stateContainer.SeniorId))
        {
            await LoadStaysForSenior();
        }
        base.stateContainerPropertyChanged(sender, e);
    }
    
    private async Task LoadSettings()
    {
        if (this.currentName == VodamepName)
        {
            return;
        }
        
        // The name is stored before the awaits, so a parameter set that arrives during this load
        // does not start a second load for the same name.
        this.currentName = VodamepName;
        selectedStay = null;
        EditModel = null;
        EditContext = null;
        
        dbSettingsVodamep = await settingService.EinstellungBasPar($"VodamepSettings:{VodamepName}", tdcEinstellung.Typ);
        IEnumerable<ActivitySetting>? activitySettings;
        try
        {
            // Invalid JSON, or any other failure while deserializing, leaves activitySettings null
            // instead of aborting the settings load.
            activitySettings = System.Text.Json.JsonSerializer.Deserialize<IEnumerable<ActivitySetting>>(dbSettingsVodamep.adhGetItem("FilterLeistungsart"));
        }
        catch
        {
            activitySettings = null;
        }
        
        vodamepSettings = new Settings
        {
            EinrichtungsName = dbSettingsVodamep.adhGetItem("Einrichtungsname"),
            EinrichtungsNummer = dbSettingsVodamep.adhGetItem("Einrichtungsnummer"),
            FilterStationMandant = dbSettingsVodamep.adhGetItem("FilterStationMandant"),
            ActivitySettings = activitySettings
        };

        BerichtTyp = dbSettingsVodamep.adhGetItem("BerichtTyp");

        // With no senior selected yet, stays are loaded later by stateContainerPropertyChanged.
        if (stateContainer.SeniorId != 0)
        {
            await LoadStaysForSenior();
        }
        StateHasChanged();
    }

    private async Task LoadStaysForSenior()
    {
        selectedStay = null;
        EditModel = null;
        EditContext = null;
        // SeniorId 0 means no senior, so the list is emptied and no query runs.
        if (stateContainer.SeniorId == 0)
        {
            staysOfSenior = [];
            StateHasChanged();
            return;
        }

        try
        {
            string staySql;
            
            // Only "StatLp" has a stay query; any other report type, or settings not yet loaded,
            // produces an empty stay list.
            switch (dbSettingsVodamep?.adhGetItem("BerichtTyp"))
            {
                case "StatLp":
                    // Picks occupancy rows whose Status has bit 1 set, in rooms with imaginaer =
                    // 0, whose station has no Mandant or matches @Mandant. It drops rows that lie
                    // completely inside a senior group period whose grouping and name match the
                    // two LIKE patterns, and keeps only rows whose SeniorID is in the @SeniorIds
                    // list.
                    staySql = """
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
                    // A separate unit of work used only for this read, disposed after the query,
                    // so _uow is left untouched.
                    using (var uow = await dataContext.GetUow())
                    {
                        var stays = await uow.GetTdLock2(async c =>
                            {
                                var res = await c.QueryAsync<StatLpReader.DbStayResult>(staySql, new {SeniorIds = stateContainer.SeniorIds, Mandant = vodamepSettings.FilterStationMandant});
                                // The AufnahmeArt patterns are tested in order and the first match
                                // wins, case-insensitively. For example "Urlaubspflege" becomes
                                // Holiday, "Dauerpflege" becomes Permanent, and null or unmatched
                                // text becomes Unknown.
                                return res
                                    .Select(sr => new StatLpStay
                                    {
                                        PersonId = $"{sr.SeniorId}",
                                        FromD = sr.VonDatum,
                                        ToD = sr.BisDatum,
                                        Type = sr.AufnahmeArt switch
                                        {
                                            var str when str?.StartsWith("Dauer", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Permanent,
                                            var str when str?.Contains("betreut", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Permanent,
                                            var str when str?.StartsWith("Senioren", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Permanent,
                                            var str when str?.StartsWith("Urlaub", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Holiday,
                                            var str when str?.StartsWith("Übergang", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Transitional,
                                            var str when str?.Contains("Covid19", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Covid19,
                                            var str when str?.Contains("Remobil", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.Remobil,
                                            var str when str?.Contains("Überleitung", StringComparison.OrdinalIgnoreCase) == true => AdmissionType.T195Bett,
                                            _ => AdmissionType.Unknown
                                        }
                                    })
                                    .OrderBy(x => x.FromD)
                                    .ToArray();
                            }
                        );
                        // Stays are sorted by FromD before GetGroupedStays is applied to them.
                        staysOfSenior = stays.GetGroupedStays().ToArray();
                        break;
                    }
                default:
                    staysOfSenior = [];
                    break;
            }
        }
        catch (Exception ex)
        {
            // A failed query is shown to the user and leaves an empty list, so the selection below
            // becomes null.
            await DialogManager.Show("Fehler beim Laden der Belegungsdaten!\n" + ex.Message, DialogResult.close);
            staysOfSenior = [];
        }
        // Preselects the stay with the latest start; the setter then loads its data.
        selectedStay = staysOfSenior.OrderByDescending(x => x.From).FirstOrDefault();
        StateHasChanged();
    }
    
    private DatenmeldungEditModel? EditModel { get; set; }
    
    private EditContext? EditContext { get; set; }

    /// <summary>
    /// Callback for the edit model: stamps EintragAm with the current time and adds the row to the
    /// _uow context. It does not save.
    /// </summary>
    private TblSenior2 addToConext(TblSenior2 tbl)
    {
        tbl.EintragAm = DateTime.Now;
        _uow.Context.TblSenior2s.Add(tbl);
        return tbl;
    }
    
    private DateTime[] ChangeDates = [];
    private List<TblSenior2> ChangeEntries = new ();
    /// <summary>
    /// Rebuilds EditModel, EditContext, ChangeEntries and ChangeDates for selectedStay. Everything
    /// is cleared first, so a null stay leaves an empty form.
    /// </summary>
    private async Task loadDataOfStay()
    {
        EditModel = null;
        EditContext = null;
        ChangeEntries = [];
        ChangeDates = [];
        // Takes a local copy so all queries below filter on the same stay, even if the selection
        // changes during the awaits.
        var stay = selectedStay;
        if (stay == null)
        {
            StateHasChanged();
            return;
        }

        // Rows dated on or before the stay start. After sorting by distance from stay.From (a
        // stable sort, so equal dates keep the newest EintragAm first), DistinctBy keeps one row
        // per CtlName. Example: From 1 Mar with rows on 1 Feb and 20 Feb gives distances 28 and 9
        // days, so the 20 Feb row is kept.
        var entries = (await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum <= stay.From && (x.CtlName == "PflegegeldBezug" || x.CtlName == "Finanzierung"))
            .OrderByDescending(x => x.VonDatum)
            .ThenByDescending(x => x.EintragAm)
            .ToListAsync()))?.OrderBy(x => stay.From.Subtract(x.VonDatum).TotalDays).DistinctBy(x => x.CtlName).ToList() ?? [];
        
        // All CtlNames dated on or after the stay start. stay.From minus VonDatum is zero or
        // negative here, so the ascending order puts the latest date first and DistinctBy keeps
        // the latest row per CtlName. Example: From 1 Mar, rows on 5 Mar (-4) and 10 Mar (-9) keep
        // 10 Mar.
        var changeEntries = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum >= stay.From)
            .ToListAsync());
        
        if (changeEntries != null)
        {
            changeEntries = [..changeEntries.OrderBy(x => stay.From.Subtract(x.VonDatum).TotalDays).DistinctBy(x => x.CtlName)];
            // A row dated exactly stay.From matches both queries, and a CtlName can appear once
            // from each list.
            entries.AddRange(changeEntries);
        }
        
        EditModel = new DatenmeldungEditModel(entries, stateContainer.SeniorId, stay.From, stay.To, addToConext, _uow);
        EditContext = new EditContext(EditModel);
        // The component re-renders when the edit model removes an entity from its list.
        EditModel.RemovedEntityFromList += (senior2) =>
        {
            StateHasChanged();
        };
        
        // The two care fields from the stay start onward, in date order; the list of change dates
        // and the per-date lookups are built from this.
        ChangeEntries = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum >= stay.From && (x.CtlName == "PflegegeldBezug" || x.CtlName == "Finanzierung"))
            .OrderBy(x => x.VonDatum)
            .ToListAsync());
        
        ChangeDates = ChangeEntries.Select(x => x.VonDatum).Distinct().ToArray();
        
        StateHasChanged();
    }

    private async Task newEntry()
    {
        // DateTime.MinValue normally matches no change entry, so ChangeEntry opens the dialog in
        // new-entry mode.
        await ChangeEntry(DateTime.MinValue);
    }
    
    /// <summary>
    /// Opens the change dialog for the given change date, or for a new date when no entry exists on
    /// that date, then deletes, updates or adds rows according to the dialog result and reloads the
    /// stay.
    /// </summary>
    private async Task ChangeEntry(DateTime date)
    {
        bool editMode = true;
        var pflegegeldEntry = ChangeEntries.Where(x => x.VonDatum == date && x.CtlName == "PflegegeldBezug")
            .OrderByDescending(x => x.EintragAm)
            .FirstOrDefault();
        var finanzierungEntry = ChangeEntries.Where(x => x.VonDatum == date && x.CtlName == "Finanzierung")
            .OrderByDescending(x => x.EintragAm)
            .FirstOrDefault();
        // For a new entry the default date is today. If today is not after the stay start or lies
        // past its end, the default is the day after the last change date, or the day after the
        // start. Example: stay 1–31 Mar, today 15 Apr, change dates 5 and 10 Mar give 11 Mar. With
        // an open end (To null) only the start bound applies.
        if (pflegegeldEntry == null && finanzierungEntry == null)
        {
            date = DateTime.Today;
            if (date <= selectedStay.From || date > selectedStay.To)
            {
                if (ChangeDates.Any())
                {
                    date = ChangeDates.OrderDescending().First().AddDays(1);
                }
                else
                {
                    date = selectedStay.From.AddDays(1);
                }
            }
            editMode = false;
        }
        
        // A field without a row on that date is pre-filled with the value in effect on that date
        // within the stay: the latest VonDatum, and for equal dates the newest EintragAm.
        pflegegeldEntry ??= await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum >= selectedStay.From && x.VonDatum <= date && x.CtlName == "PflegegeldBezug")
            .OrderByDescending(x => x.VonDatum)
            .ThenByDescending(x => x.EintragAm)
            .FirstOrDefaultAsync());
        
        finanzierungEntry ??= await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum >= selectedStay.From && x.VonDatum <= date && x.CtlName == "Finanzierung")
            .OrderByDescending(x => x.VonDatum)
            .ThenByDescending(x => x.EintragAm)
            .FirstOrDefaultAsync());
        
        var DialogData = new DialogChangeNewEntryComponent.RegisterContent
        {
            From = selectedStay.From,
            To = selectedStay.To,
            Date = date,
            DatesUsed = [.. ChangeDates.Where(x => x != date)],
            changeMode = editMode,
            PflegegeldBezug = pflegegeldEntry?.WertText ?? string.Empty,
            Finanzierung = finanzierungEntry?.WertText ?? string.Empty,
            SeniorId = stateContainer.SeniorId
        };
        
        var dialogContent = new DialogComponentContent<DialogChangeNewEntryComponent>
        {
            Configuration = (v) => v.ContentData = DialogData
        };
        
        var result = await DialogManager.Show(dialogContent);
        var resultData = dialogContent.Content.ContentData;
        
        // Delete applies only in change mode, and it removes only rows dated exactly on the edited
        // date. Values that came from earlier dates are left untouched.
        if (result != DialogResult.cancel && resultData != null && resultData.DeleteEntry && resultData.changeMode)
        {
            if (pflegegeldEntry != null && pflegegeldEntry.VonDatum == date)
            {
                ChangeEntries.Remove(pflegegeldEntry);
                _uow.Context.TblSenior2s.Remove(pflegegeldEntry);
            }
            if (finanzierungEntry != null && finanzierungEntry.VonDatum == date)
            {
                ChangeEntries.Remove(finanzierungEntry);
                _uow.Context.TblSenior2s.Remove(finanzierungEntry);
            }

            await _uow.Context.SaveChangesAsync();
            var stay = selectedStay;
            _selectedStay = null;
            selectedStay = stay;
            StateHasChanged();
        }
        else if (result != DialogResult.cancel && resultData != null && resultData.Date != null)
        {
            // The effective values are looked up again at the date chosen in the dialog, which may
            // differ from the date the dialog opened with.
            pflegegeldEntry = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum >= selectedStay.From && x.VonDatum <= resultData.Date && x.CtlName == "PflegegeldBezug")
                .OrderByDescending(x => x.VonDatum)
                .ThenByDescending(x => x.EintragAm)
                .FirstOrDefaultAsync());
            
            finanzierungEntry = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == stateContainer.SeniorId && x.VonDatum >= selectedStay.From && x.VonDatum <= resultData.Date && x.CtlName == "Finanzierung")
                .OrderByDescending(x => x.VonDatum)
                .ThenByDescending(x => x.EintragAm)
                .FirstOrDefaultAsync());

            // Rows are written only when a value differs from the one already in effect. A row on
            // the chosen date is updated in place; otherwise a new row dated on the chosen date is
            // added.
            if (pflegegeldEntry?.WertText != resultData.PflegegeldBezug)
            {
                if (pflegegeldEntry != null && pflegegeldEntry.VonDatum == resultData.Date)
                    pflegegeldEntry.WertText = resultData.PflegegeldBezug;
                else
                {
                    _uow.Context.TblSenior2s.Add(new TblSenior2
                    {
                        SeniorId = stateContainer.SeniorId,
                        VonDatum = resultData.Date.Value,
                        CtlName = "PflegegeldBezug",
                        WertText = resultData.PflegegeldBezug
                    });
                }
            }
            
            if (finanzierungEntry?.WertText != resultData.Finanzierung)
            {
                if (finanzierungEntry != null && finanzierungEntry.VonDatum == resultData.Date)
                    finanzierungEntry.WertText = resultData.Finanzierung;
                else
                {
                    _uow.Context.TblSenior2s.Add(new TblSenior2
                    {
                        SeniorId = stateContainer.SeniorId,
                        VonDatum = resultData.Date.Value,
                        CtlName = "Finanzierung",
                        WertText = resultData.Finanzierung
                    });
                }
            }
            await _uow.Context.SaveChangesAsync();
            
            // damit Änderung zu vorherigem Eintrag angezeigt wird, weil ChangeEntries nicht aktuell.
            var stay = selectedStay;
            _selectedStay = null;
            selectedStay = stay;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Commits pending changes first and stops if the commit result's AsT0 is false. It then makes
    /// the given stay current, awaiting its load, and shows its history dialog.
    /// </summary>
    private async Task showHistory(GroupedStay groupedStay)
    {
        if (groupedStay == null) return;
        var result = await _uow.Commit();
        if (!result.AsT0)
            return;
        
        // The backing field is written and the load awaited here, because the dialog title and
        // period below read selectedStay.
        if (_selectedStay != groupedStay)
        {
            _selectedStay = groupedStay;
            await loadDataOfStay();
        }
        
        // An end on or after 31.12.2077 is treated as an open end and shown as "jetzt". DateTime.Parse depends on the
        // current culture.
        var strToDate = selectedStay.To.HasValue && selectedStay.To < DateTime.Parse("31.12.2077") ? selectedStay.To.Value.ToString("dd.MM.yyyy") : "jetzt";
        
        var historyContent = new DialogComponentContent<HistoryDialog>
        {
            Configuration = v =>
            {
                v.Title = $"Verlauf von {selectedStay.From:dd.MM.yyyy} bis {strToDate} für {stateContainer.SeniorName}";
                v.TimePeriod = new Tuple<DateTime, DateTime?>(selectedStay.From, selectedStay.To);
            }
        };
        
        await DialogManager.Show(historyContent, DialogResult.close, false, "min(90rem, calc(100% - 3rem))", "calc(100vh - 3rem)");
        // Forces a reload after the dialog, as the data may have changed while it was open.
        var s = selectedStay;
        _selectedStay = null;
        selectedStay = s;
        StateHasChanged();
    }

    /// <summary>
    /// Returns the display text of the newest-entered change entry for that date and field; with no
    /// match the result is an empty string.
    /// </summary>
    private string getValueFromChangeEntries(DateTime date, string ctlName)
    {
        var entry = ChangeEntries.Where(x => x.VonDatum == date && x.CtlName == ctlName)
            .OrderByDescending(x => x.EintragAm)
            .FirstOrDefault();
        return DbStrToViewStr(entry?.WertText ?? string.Empty);
    }

    /// <summary>
    /// Maps stored codes to display labels. Unknown codes pass through unchanged and null becomes
    /// an empty string, e.g. "Stufe3" becomes "PS 3" and "Sozialhilfe" becomes "Mindestsicherung".
    /// </summary>
    private string DbStrToViewStr(string dbStr) =>
        (dbStr ?? string.Empty) switch
        {
            "InBearbeitung" => "Antrag in Bearbeitung",
            "Stufe1" => "PS 1",
            "Stufe2" => "PS 2",
            "Stufe3" => "PS 3",
            "Stufe4" => "PS 4",
            "Stufe5" => "PS 5",
            "Stufe6" => "PS 6",
            "Stufe7" => "PS 7",
            "KeineAngabe" => "keine Angabe",
            "Selbst" => "Selbst bzw. Angehörige 100%",
            "Sozialhilfe" => "Mindestsicherung",
            "Sozialhilfeantrag" => "Mindestsicherungsantrag in Bearb.",
            _ => dbStr ?? string.Empty
        };
}
