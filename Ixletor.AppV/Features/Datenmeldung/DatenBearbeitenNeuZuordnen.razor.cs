/*
 * Lets a user reattach one senior's tblSenior2 entries to that senior's occupancy stays, or delete
 * them. On the first parameter set it opens a unit of work, reads the stays for every mandant
 * whose settings report StatLp, and merges them into grouped stays. It then works out which entry
 * dates fit no stay and which entries already lie near a stay. Picking a date loads the entries
 * covering it, and picking a stay loads the entries at its start and end. Move and delete check
 * these collections, commit through the shared unit of work and rebuild the unassigned dates.
 */
namespace Ixletor.AppV.Features.Datenmeldung;

using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Legacy;
using Ixletor.AppV.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Vodamep;
using Vodamep.StatLp.Model;
using static dalnono.StatLpReader;

public partial class DatenBearbeitenNeuZuordnen : ComponentBase, IDisposable
{
    /// <summary>
    /// Dates of admission, change or discharge entries that match no grouped stay; the user picks
    /// from these to fill _unassignedEntries.
    /// </summary>
    private List<DateTime> _unassignedDates = [];
    /// <summary>
    /// Grouped stays as (start, end or null, mandant name), sorted by start and without exact
    /// duplicates.
    /// </summary>
    private List<Tuple<DateTime, DateTime?, string>> _groupedStays = [];
    /// <summary>
    /// Entries whose vonDatum..bisDatum range covers SelectedDate; these are the candidates for
    /// moving or deleting.
    /// </summary>
    private List<TblSenior2> _unassignedEntries = [];

    private Tuple<DateTime, DateTime?, string>? _selectedStay;

    [Parameter]
    public string[] MandantNames { get; set; } = [];

    /// <summary>
    /// Entries covering the selected stay's start and, for a real end, its end.
    /// CheckIfEntryCanBeMoved lets a stay hold only one entry per CtlName.
    /// </summary>
    List<TblSenior2> StayEntries { get; set; } = [];

    [Parameter]
    public EventCallback OnCompletedAssignment { get; set; }

    [Parameter]
    public int SeniorId { get; set; }

    [Inject]
    DataContext dataContext { get; set; } = null!;

    [Inject]
    ISettingService settingService { get; set; } = null!;

    [Inject]
    public IDialogService DialogService { get; set; } = null!;

    private UnitOfWork _uow = null!;

    DateTime _selectedDate;
    DateTime SelectedDate
    {
        get { return _selectedDate; }
        // The load is started without being awaited; GetUnassignedEntriesForSelectedDate calls
        // StateHasChanged itself once its query returns.
        set
        {
            if (value != _selectedDate)
            {
                _selectedDate = value;
                GetUnassignedEntriesForSelectedDate();
            }
        }
    }


    Tuple<DateTime, DateTime?, string>? selectedStay
    {
        get { return _selectedStay; }
        set
        {
            // Tuple equality is structural, so picking a stay with the same dates and mandant does
            // not reload.
            if (!Equals(_selectedStay, value))
            {
                _selectedStay = value;
                loadDataOfStay();
            }
        }
    }

    /// <summary>
    /// Rebuilds StayEntries from the rows covering the stay start, plus the rows covering the end
    /// when the stay is closed. Overlapping rows can be added twice.
    /// </summary>
    async Task loadDataOfStay()
    {
        StayEntries = [];

        List<TblSenior2> f = await GetEntriesForDate(selectedStay!.Item1);
        StayEntries.AddRange(f);

        // Entries at the stay's end are added only for a real end. An end on or after 31.12.2077 marks an open stay.
        if (selectedStay.Item2 != null && selectedStay.Item2.HasValue)
        {
            if (selectedStay.Item2.Value < DateTime.Parse("31.12.2077"))
            {
                List<TblSenior2> s = await GetEntriesForDate(selectedStay.Item2.Value);
                StayEntries.AddRange(s);
            }
        }

        StateHasChanged();
    }




    /// <summary>
    /// Pairs each entry that lies near a grouped stay with that stay's start and end. An entry
    /// appears here at most once, and such entries can't be deleted.
    /// </summary>
    List<Tuple<DateTime, DateTime?, TblSenior2>> _entriesNearStay = [];

    protected override async Task OnParametersSetAsync()
    {
        // Loading runs only while no unit of work exists, so later parameter changes, such as a
        // new SeniorId, don't reload the data.
        if (_uow == null)
        {
            _uow = await dataContext.GetUow();

            // Stays must be loaded first, because GetUnassignedDates compares every entry date
            // against _groupedStays.
            await LoadStaysForSenior();
            await GetUnassignedDates();
        }

        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Only mandants whose BasPar setting BerichtTyp equals "StatLp" add stays. Any exception is
    /// written to the console, and the stays gathered up to that point are kept.
    /// </summary>
    private async Task LoadStaysForSenior()
    {
        try
        {
            _groupedStays = [];
            foreach (var name in MandantNames)
            {
                BasPar settings = await settingService.EinstellungBasPar($"VodamepSettings:{name}", tdcEinstellung.globalt);
                if (settings.adhGetItem("BerichtTyp") == "StatLp")
                {
                    string staySql =
        @"SELECT sb.SeniorId, sb.VonDatum, sb.BisDatum, sb.AufnahmeArt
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

                    // The FilterStationMandant setting feeds the LIKE filter on the station's
                    // mandant. If the query fails, t.Result throws, and the outer catch handles
                    // it.
                    Vodamep.StatLp.Model.Stay[] stays = await _uow.GetTdLock2((c) => c.QueryAsync<DbStayResult>(staySql, new { SeniorIds = new int[] { SeniorId }, Mandant = settings.adhGetItem("FilterStationMandant") }).ContinueWith(t =>
                    {
                        return t.Result.Select(sr =>
                        {
                            var s = new Vodamep.StatLp.Model.Stay { PersonId = $"{sr.SeniorId}", FromD = sr.VonDatum, ToD = sr.BisDatum };

                            // The first matching case wins. For example, "Urlaub Covid19" becomes
                            // ShortTerm, not Covid, and a null or unmatched value gets the default
                            // type.
                            switch (sr.AufnahmeArt)
                            {
                                case var art when art != null && art.StartsWith("Dauer", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.LongTerm;
                                    break;
                                case var art when art != null && art.Contains("betreut", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.LongTerm;
                                    break;
                                case var art when art != null && art.StartsWith("Senioren", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.LongTerm;
                                    break;
                                case var art when art != null && art.StartsWith("Urlaub", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.ShortTerm;
                                    break;
                                case var art when art != null && art.StartsWith("Übergang", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.Transition;
                                    break;
                                case var art when art != null && art.Contains("Covid19", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.Covid;
                                    break;
                                case var art when art != null && art.Contains("Remobil", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.Remobil;
                                    break;
                                case var art when art != null && art.Contains("Überleitung", StringComparison.OrdinalIgnoreCase):
                                    s.Type = AdmissionType.Rehab;
                                    break;
                                default:
                                    s.Type = default;
                                    break;
                            }

                            return s;
                        }).OrderBy(x => x.FromD).ToArray();
                    }));

                    // Merge mode joins adjacent stays of the same type. Each result is tagged with
                    // the mandant name so the same period under two mandants stays separate.
                    _groupedStays.AddRange(stays.GetGroupedStays(GroupedStay.SameTypeGroupMode.Merge).Select(x => new Tuple<DateTime, DateTime?, string>(x.From, x.To, name)).ToArray());
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        // Distinct removes a stay only when start, end and mandant name all match.
        _groupedStays = _groupedStays.Distinct().OrderBy(x => x.Item1).ToList();

        StateHasChanged();
    }

    private async Task GetUnassignedDates()
    {
        // Resetting the selection clears _unassignedEntries through the setter, unless the date
        // was already MinValue.
        SelectedDate = DateTime.MinValue;

        List<TblSenior2> m = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == SeniorId).ToListAsync());

        // Admission dates count as unassigned when no grouped stay starts exactly on them.
        List<DateTime> startDates = m.Where(x => DatenmeldungConstants.CtlNamesAufnahme.Contains(x.CtlName)).Select(x => x.VonDatum).Distinct().ToList();

        List<TblSenior2> changeEntries = m.Where(x => DatenmeldungConstants.CtlNamesAenderung.Contains(x.CtlName)).ToList();
        List<DateTime> changeEntriesStartDates = m.Where(x => DatenmeldungConstants.CtlNamesEntlassung.Contains(x.CtlName)).Select(x => x.VonDatum).Distinct().ToList();

        _unassignedDates = startDates.Where(x => !_groupedStays.Select(y => y.Item1).Contains(x)).Distinct().ToList();


        // A change entry is unassigned when its vonDatum lies in no stay. A stay without an end is
        // treated as running to 31.12.2077.
        List<DateTime> changeEntriesStartDatesWithoutStay = changeEntries.Where(x => !_groupedStays.Any(groupStay => groupStay.Item1 <= x.VonDatum && (groupStay.Item2 ?? DateTime.Parse("31.12.2077")) >= x.VonDatum)).Select(x => x.VonDatum).Distinct().ToList();

        _unassignedDates.AddRange(changeEntriesStartDatesWithoutStay);

        // Discharge dates count as unassigned when no stay ends exactly on them.
        _unassignedDates.AddRange(changeEntriesStartDates.Where(x => !_groupedStays.Select(y => y.Item2).Contains(x)).Distinct().ToList());

        _unassignedDates = _unassignedDates.Distinct().OrderBy(x => x).ToList();

        _entriesNearStay = [];

        foreach (Tuple<DateTime, DateTime?, string> stay in _groupedStays)
        {
            // Every stay is probed once per known CtlName.
            foreach (string ctlNameStr in DatenmeldungConstants.CtlNames)
            {
                SqlParameter ctlNameParam = new("@CtlName", ctlNameStr);
                SqlParameter addmissionDate = new("@VonDatum", stay.Item1);

                // Discharge entries are matched against the stay end instead of its start.
                if (DatenmeldungConstants.CtlNamesEntlassung.Contains(ctlNameStr))
                {
                    if (stay.Item2 == null)
                        continue;

                    // A stay ending on or after 31.12.2077 has no real discharge, so no discharge entry is
                    // looked up for it.
                    if (stay.Item2 >= DateTime.Parse("31.12.2077"))
                        continue;

                    addmissionDate = new SqlParameter("@VonDatum", stay.Item2 ?? DateTime.Parse("31.12.2077"));
                }

                SqlParameter seniorId = new("@SeniorId", SeniorId);

                // The row matches when the stay date falls between three days before its vonDatum
                // and its bisDatum. Sorting by DATEDIFF descending picks the latest-starting row.
                // For a stay starting 10.03, rows starting 01.03 (difference −9) and 12.03
                // (difference 2) both match, and the 12.03 row wins.
                TblSenior2? entry = await _uow.GetTdLock(()
                    => _uow.Context.TblSenior2s.FromSqlRaw(
                        "SELECT top 1 * " +
                        "FROM tblSenior2 s2 " +
                        "WHERE s2.ctlName like @CtlName AND s2.SeniorID = @SeniorId " +
                        "AND @VonDatum BETWEEN DATEADD(day, -3, s2.vonDatum) AND s2.bisDatum " +
                        "ORDER BY DATEDIFF(day, @VonDatum, s2.vonDatum) DESC",
                        ctlNameParam, addmissionDate, seniorId).FirstOrDefaultAsync());

                if (entry != null)
                {
                    // An entry already found for another stay is reassigned only when the new stay
                    // starts earlier than the recorded one.
                    if (_entriesNearStay.Any(x => x.Item3.Senior2Id == entry.Senior2Id))
                    {
                        Tuple<DateTime, DateTime?, TblSenior2> oldEntry = _entriesNearStay.First(x => x.Item3.Senior2Id == entry.Senior2Id);
                        if (oldEntry.Item1 > (stay.Item1))
                        {
                            _entriesNearStay.Remove(oldEntry);
                            _entriesNearStay.Add(new Tuple<DateTime, DateTime?, TblSenior2>(stay.Item1, stay.Item2, entry));
                        }
                    }
                    else if (entry != null)
                    {
                        _entriesNearStay.Add(new Tuple<DateTime, DateTime?, TblSenior2>(stay.Item1, stay.Item2, entry));
                    }
                }
            }
        }

        StateHasChanged();
    }

    private async Task GetUnassignedEntriesForSelectedDate()
    {
        // MinValue means no date is picked, so nothing is queried.
        if (DateTime.MinValue == SelectedDate)
        {
            _unassignedEntries = [];
            StateHasChanged();
            return;
        }

        List<TblSenior2>? l = await GetEntriesForDate(SelectedDate);
        _unassignedEntries = l;
        StateHasChanged();
    }

    private async Task<List<TblSenior2>> GetEntriesForDate(DateTime date)
    {
        // Both ends are inclusive, so a row ending on the given date is still returned.
        List<TblSenior2> result = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.FromSqlRaw(
            "SELECT * " +
            "FROM tblSenior2 s2 " +
            "WHERE s2.SeniorID = @SeniorId AND @VonDatum BETWEEN s2.vonDatum AND s2.bisDatum",
            new SqlParameter("@SeniorId", SeniorId), new SqlParameter("@VonDatum", date)).ToListAsync());

        return result;
    }

    private bool CheckIfEntryCanBeMoved(TblSenior2 entry)
    {
        // A move needs a picked stay and no entry with the same CtlName already in StayEntries.
        if (selectedStay == null || !StayEntries.All(x => x.CtlName != entry.CtlName))
            return false;

        // Discharge entries need a real stay end, because MoveEntry sets their vonDatum to that
        // end.
        if (DatenmeldungConstants.CtlNamesEntlassung.Contains(entry.CtlName)
            && (selectedStay.Item2 == null || selectedStay.Item2 >= DateTime.Parse("31.12.2077")))
            return false;

        // An entry already near a stay can only be moved to that same stay. The check compares the
        // stay's start and end.
        if (_entriesNearStay.Any(x => x.Item3.Senior2Id == entry.Senior2Id))
        {
            if (_entriesNearStay.Count(x => x.Item3.Senior2Id == entry.Senior2Id) > 1)
                throw new Exception("More than one entry near stay");

            Tuple<DateTime, DateTime?, TblSenior2> oldEntry = _entriesNearStay.OrderBy(x => x.Item3.VonDatum).First(x => x.Item3.Senior2Id == entry.Senior2Id);
            return selectedStay.Item1 == oldEntry.Item1 && selectedStay.Item2 == oldEntry.Item2;
        }

        // Otherwise the move is refused when a near-stay entry with the same CtlName spans the
        // picked stay. With a null stay end, the lifted comparison is false, so no entry blocks
        // the move.
        return !_entriesNearStay.Any(x => x.Item3.CtlName == entry.CtlName && x.Item3.VonDatum <= selectedStay.Item1 && x.Item3.BisDatum >= selectedStay.Item2);
    }

    private bool CheckIfEntryCanBeDeleted(TblSenior2 entry)
            => _entriesNearStay.Any(x => x.Item3.Senior2Id == entry.Senior2Id)
                    ? false
                    : true;

    private async Task DeleteEntry(TblSenior2 entry)
    {
        if (CheckIfEntryCanBeDeleted(entry))
        {
                // Nothing is removed unless the user answers Yes.
                if (await DialogService.Show("Möchten Sie den Eintrag wirklich löschen?", Ixletor.Shared.Messages.DialogResult.YesNo) == Ixletor.Shared.Messages.DialogResult.Yes)
            {
                _unassignedEntries.Remove(entry);
                _uow.Context.TblSenior2s.Remove(entry);
                await _uow.Commit();
                // The unassigned dates are rebuilt because the deleted row may have been the last
                // one on its date.
                await GetUnassignedDates();
                StateHasChanged();
            }
        }
    }

    private async Task MoveEntry(TblSenior2 entry)
    {
        if (CheckIfEntryCanBeMoved(entry))
        {
            _unassignedEntries.Remove(entry);


            if (DatenmeldungConstants.CtlNamesEntlassung.Contains(entry.CtlName))
            {
                // A discharge entry is moved onto the stay end. For an open stay it gets
                // 31.12.2077, though CheckIfEntryCanBeMoved refuses that case beforehand.
                entry.VonDatum = selectedStay!.Item2 ?? DateTime.Parse("31.12.2077");
            }
            else
            {
                // When the entry ends before the stay end, it can be stretched only if no row with
                // the same CtlName starts on or after that end. Otherwise it goes back to the
                // unassigned list, and nothing is committed.
                if (selectedStay!.Item2 != null && entry.BisDatum < selectedStay.Item2)
                {
                    List<TblSenior2> stayEntriesAfterOldEntry = await _uow.GetTdLock(() => _uow.Context.TblSenior2s.Where(x => x.SeniorId == SeniorId && x.CtlName == entry.CtlName && x.VonDatum >= _selectedStay!.Item2).ToListAsync());
                    if (stayEntriesAfterOldEntry.Any())
                    {
                        _unassignedEntries.Add(entry);
                        return;
                    }
                    entry.BisDatum = DateTime.Parse("31.12.2077");
                }
                // Every non-discharge entry then starts at the stay start.
                entry.VonDatum = selectedStay.Item1;
            }

            // The changed dates are committed before the entry joins StayEntries and the
            // unassigned dates are rebuilt.
            await _uow.Commit();
            StayEntries.Add(entry);
            await GetUnassignedDates();
        }
    }

    private void GoToDatenmeldung()
    {
        // The callback is started and not awaited.
        _ = OnCompletedAssignment.InvokeAsync();
    }

    public void Dispose()
    {
        // The null check covers a component disposed before OnParametersSetAsync created the unit
        // of work.
        _uow?.Dispose();
    }
}
