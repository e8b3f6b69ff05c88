/*
 * Per-senior editor for data reporting that first checks whether the senior's stored report
 * entries line up with the senior's stays before showing anything editable. OnInitializedAsync
 * loads the client names from a global setting and restores the last selected name, and
 * OnParametersSetAsync then runs the alignment check, which reads StatLp stays for every
 * configured name and compares admission, change and discharge entries against the grouped stays.
 * The render shows a waiting message while checking, one tab per name with DatenBearbeitenOfName
 * for the selected name when aligned, DatenBearbeitenNeuZuordnen when entries do not match, or the
 * exception message. Finishing the reassignment reruns the check through its callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.App.Legacy;
using Ixletor.Db;
using Dapper;
using static dalnono.StatLpReader;
using Vodamep.StatLp.Model;
using Ixletor.AppV.Services;

namespace Ixletor.AppV.Features.Datenmeldung;

public class DatenBearbeiten : ComponentBase
{
    /// <summary>
    /// True only once the check has matched every supported entry to a stay, or when SeniorId is 0;
    /// it decides between the tabs and the reassignment view.
    /// </summary>
    private bool _entriesAlignWithStays;
    /// <summary>
    /// Set when the check throws; _errorMsg then holds the exception message that is rendered.
    /// </summary>
    private bool _error;

    [Parameter]
    public int SeniorId { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }
    
    [Inject]
    private ISettingService settingService { get; set; }
    [Inject]
    private DataContext dataContext { get; set; }
    
    /// <summary>
    /// Filled from the semicolon-separated names setting; also passed to the reassignment
    /// component.
    /// </summary>
    private string[] Names = Array.Empty<string>();
    private string SelectedName = String.Empty;
    /// <summary>
    /// Starts true so the first render shows the waiting message until the first check has
    /// finished.
    /// </summary>
    private bool _chekingStays = true;

    private string _errorMsg = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_chekingStays)
        {
            builder.AddMarkupContent(0, "<div class=\"text-center m-4\"><label class=\"text-base\">Überprüfe ob die Einträge richtig zugeordnet sind!</label></div>");
            return;
        }

        // Tabs appear with at least one client name and aligned entries; without names, aligned
        // entries and no error reach the "no clients" message below.
        if (Names.Length > 0 && _entriesAlignWithStays)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "role", "tablist");
            builder.AddAttribute(3, "class", "tabs tabs-lift bg-base-200 rounded-lg");

            foreach (var name in Names)
            {
                builder.OpenElement(4, "button");
                // Only the tab whose name equals SelectedName gets the active class, and only that
                // tab renders its content below.
                builder.AddAttribute(5, "class", "tab " + (SelectedName == name ? "tab-active" : ""));
                // The foreach variable is fresh per iteration in C#, so each button's lambda
                // selects its own name.
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectName(name)));
                builder.AddContent(7, name);
                builder.CloseElement();

                if (SelectedName == name)
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "tab-content bg-base-100 border-t-base-300 p-1 py-2");
                    builder.OpenComponent<DatenBearbeitenOfName>(10);
                    builder.AddComponentParameter(11, "VodamepName", name);
                    builder.AddComponentParameter(12, "SeniorId", SeniorId);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            return;
        }

        // Not aligned and no exception means at least one entry failed a date check, so the user
        // is sent to reassign entries.
        if (!_entriesAlignWithStays && !_error)
        {
            builder.OpenComponent<DatenBearbeitenNeuZuordnen>(13);
            builder.AddComponentParameter(14, "MandantNames", Names);
            // Called when reassignment is finished so the alignment check runs again.
            builder.AddComponentParameter(15, "OnCompletedAssignment", EventCallback.Factory.Create(this, UnassignedEntriesWhereAssigned));
            builder.AddComponentParameter(16, "SeniorId", SeniorId);
            builder.CloseComponent();
            return;
        }

        if (_error)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "text-center m-4");
            builder.OpenElement(19, "label");
            builder.AddAttribute(20, "class", "text-base");
            builder.AddAttribute(21, "style", "color: var(--danger);");
            builder.AddContent(22, _errorMsg);
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        builder.AddMarkupContent(23, "<div class=\"text-center m-4\"><label class=\"text-base\">Es sind keine Mandanten hinterlegt für die Datenmeldung!</label></div>");
    }

    /// <summary>
    /// Switches the visible tab and stores the name under the MandantSenior scope, which
    /// OnInitializedAsync reads back on the next load.
    /// </summary>
    private void SelectName(string name)
    {
        SelectedName = name;
        settingService.SaveEinstellung<string>("VodamepLetzterName", tdcEinstellung.MandantSenior, name);
    }

    protected override async Task OnInitializedAsync()
    {
        var namen = await settingService.Einstellung<string>("VodamepSettingsNamen", tdcEinstellung.GlobalVar);
        // Empty parts are dropped and the rest trimmed, so "A; B;;" becomes ["A","B"].
        Names = namen.Split(";", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        var letzterName = await settingService.Einstellung<string>("VodamepLetzterName", tdcEinstellung.MandantSenior);
        // A stored name that is no longer configured is ignored and the first name is used
        // instead.
        if (!string.IsNullOrEmpty(letzterName) && Names.Contains(letzterName))
        {
            SelectedName = letzterName;
        }
        else
        {
            // Null when no names are configured, so then no tab is marked active.
            SelectedName = Names.FirstOrDefault();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // Runs on every parameter set, so a new SeniorId is checked again; OnInitializedAsync has
        // already filled Names by then.
        await CheckIfEntriesAlignWithStays();

        await base.OnParametersSetAsync();
    }

    private void UnassignedEntriesWhereAssigned()
    {
        // Reruns the full check after reassignment so the view can move on to the tabs.
        CheckIfEntriesAlignWithStays();
    }

    /// <summary>
    /// Resets the state, gathers grouped stays from every name whose BerichtTyp is StatLp, and then
    /// checks admission, change and discharge entries in that order, stopping at the first failed
    /// check.
    /// </summary>
    private async Task CheckIfEntriesAlignWithStays()
    {
        _chekingStays = true;
        _entriesAlignWithStays = false;
        _error = false;

        // Shows the waiting message before the database work starts.
        StateHasChanged();

        // A SeniorId of 0 counts as aligned without any query.
        if (SeniorId == 0)
        {
            _entriesAlignWithStays = true;
            _chekingStays = false;

            StateHasChanged();

            return;
        }

        _entriesAlignWithStays = false;
        StateHasChanged();

        using (var uow = await dataContext.GetUow())
        {
            try
            {
                var groupedStays = new List<GroupedStay>();
                // Names with another report type add no stays, so with no StatLp name every
                // admission, change or discharge entry fails its check.
                foreach (var vodamepName in Names)
                {
                    var settings =
                        await settingService.EinstellungBasPar("VodamepSettings:" + vodamepName, tdcEinstellung.GlobalVar);

                    if (settings.adhGetItem("BerichtTyp") == "StatLp")
                    {
                        // Selects stays with status bit 1 set in non-imaginary rooms whose station
                        // has no client or one matching FilterStationMandant, leaving out stays
                        // that fall completely inside a senior group period whose grouping and
                        // name mark it as not to be reported.
                        string staySql = @"SELECT sb.SeniorId, sb.VonDatum, sb.BisDatum, sb.AufnahmeArt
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
	AND sb.SeniorID in @SeniorIds;";

                        var allStays = await uow.GetTdLock2( async c =>
                        {
                            // The first matching pattern sets the admission type, for example
                            // "Dauerpflege" gives Regular and "Übergangspflege" gives Transient; a
                            // null or unmatched AufnahmeArt gives default(AdmissionType). The
                            // stays are sorted by start date.
                            var res = (await c.QueryAsync<DbStayResult>(staySql, new { SeniorIds = new[] { SeniorId }, Mandant = settings.adhGetItem("FilterStationMandant") })).Select(
                                sr => new Stay()
                                {
                                    PersonId = $"{sr.SeniorId}",
                                    FromD = sr.VonDatum,
                                    ToD = sr.BisDatum,
                                    Type = sr.AufnahmeArt switch
                                    {
                                        { } dc when dc.StartsWith("Dauer", StringComparison.OrdinalIgnoreCase) => AdmissionType.Regular,
                                        { } dm when dm.Contains("betreut", StringComparison.OrdinalIgnoreCase) => AdmissionType.Regular,
                                        { } @do when @do.StartsWith("Senioren", StringComparison.OrdinalIgnoreCase) => AdmissionType.Regular,
                                        { } id when id.StartsWith("Urlaub", StringComparison.OrdinalIgnoreCase) => AdmissionType.Vacation,
                                        { } @if when @if.StartsWith("Übergang", StringComparison.OrdinalIgnoreCase) => AdmissionType.Transient,
                                        { } @in when @in.Contains("Covid19", StringComparison.OrdinalIgnoreCase) => AdmissionType.Isolation,
                                        { } @is when @is.Contains("Remobil", StringComparison.OrdinalIgnoreCase) => AdmissionType.Remobilization,
                                        { } on when on.Contains("Überleitung", StringComparison.OrdinalIgnoreCase) => AdmissionType.TransitionFromHospital,
                                        _ => default(AdmissionType),
                                    },
                                }
                            ).OrderBy(x => x.FromD)
                                .ToArray();
                            return res;
                        });
                        var stays = allStays;
                        // The list pattern matches only when there is at least one stay, so
                        // grouping runs only on non-empty input.
                        if (stays is [_, ..])
                        {
                            // Groups from all StatLp names collect into one list that the checks
                            // below use.
                            groupedStays.AddRange(stays.GetGroupedStays()
                                .ToArray());
                        }
                    }
                }

                var entriesInDB = await uow.GetTdLock(() => uow.Context.TblSenior2s
                    .Where(x => x.SeniorId == SeniorId)
                    .ToListAsync());

                // Entries whose CtlName is not a supported control name are left out of every
                // check.
                var entriesInDBSupported = entriesInDB.Where(x => DatenmeldungConstants.CtlNames.Contains(x.CtlName))
                    .ToList();

                //Testing Entries Aufnahme Belegungsanfang
                var entriesInDBAufnahme = entriesInDBSupported
                    .Where(x => DatenmeldungConstants.CtlNamesAufnahme.Contains(x.CtlName)).Select(x => x.VonDatum).Distinct().ToList();
                // Each distinct admission date must equal the start of some group exactly; a group
                // starting 1 March and an admission entry dated 2 March fails.
                if (!entriesInDBAufnahme.All(x => groupedStays.Select(y => y.From).Contains(x)))
                {
                    // Leaving the flag false with no error sends the render to the reassignment
                    // component.
                    _entriesAlignWithStays = false;
                    _chekingStays = false;

                    StateHasChanged();

                    return;
                }

                var entriesInDbSupportedAenderung = entriesInDBSupported
                    .Where(x => DatenmeldungConstants.CtlNamesAenderung.Contains(x.CtlName)).ToList();
                //Testing Entries Änderung
                if (!entriesInDbSupportedAenderung.All(x =>
                        groupedStays.Any(groupStay => groupStay.From <= x.VonDatum &&
                                                      ((groupStay.To ?? DateTime.Parse("31.12.2077")) >=
                                                       x.VonDatum))))
                {
                    _entriesAlignWithStays = false;
                    _chekingStays = false;

                    StateHasChanged();
                    return;
                }

                //Testing Entries Entlassung
                var entriesInDBEntalssung = entriesInDBSupported
                    .Where(x => DatenmeldungConstants.CtlNamesEntlassung.Contains(x.CtlName)).Select(x => x.VonDatum)
                    .Distinct().ToList();
                // Each discharge date must equal the end of some group; a group without an end has
                // a null To and so matches no discharge entry.
                if (!entriesInDBEntalssung.All(x =>
                        groupedStays.Select(y => y.To).Contains(x)))
                {
                    _entriesAlignWithStays = false;
                    _chekingStays = false;

                    StateHasChanged();
                    return;
                }

                // All three checks passed.
                _entriesAlignWithStays = true;
            }
            catch (Exception ex)
            {
                // Any failure in settings, queries or grouping lands here; the flag stays false,
                // but _error makes the render show the message instead of the reassignment view.
                _errorMsg = ex.Message;
                _error = true;
            }

            // Reached after a full pass or after an exception; the early returns above clear the
            // waiting flag themselves.
            _chekingStays = false;

            StateHasChanged();
        }
    }
}
