/*
 * Edits the occupancy records of the senior held in the shared state container, in a Blazor
 * component. On init it opens a unit of work, derives the edit lock from permissions, then loads
 * rooms and records. Changing SeniorId or ShowDeleted reloads the records. Selecting a record
 * builds a fresh EditContext and recomputes which fields are disabled. Date edits rebuild the
 * colour groups of consecutive stays, and nextAufNr derives admission numbers from earlier records
 * through Dapper SQL. The unit of work lives as long as the component and is released in
 * OnDispose.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Permissions;
using Ixletor.Db.Models;
using Vodamep.StatLp.Model;
using ValidationResult = FluentValidation.Results.ValidationResult;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public partial class SfrmSeniorVerwaltungBelegung : StateFullComponentBase, IDisposable
{
    [Inject] Db.Services.DataContext dataContext { get; set; } = default!;
    [Inject] AuthenticationStateProvider authenticationStateProvider { get; set; } = default!;

    /// <summary>
    /// CreateGroupedStays matches these labels by prefix or substring: "Dauerbewohner", "betreutes
    /// Wohnen" and "Seniorenzimmer" become AssistanceInLivingAndCare. Labels with no matching rule,
    /// such as "Krankenhaus" or "Tagesbetreuung" ("betreuung" does not contain "betreut"), become
    /// Unknown.
    /// </summary>
    private string[] OptionsAufnahme = new string[] { "Dauerbewohner", "Urlaubsgast", "Übergangspflege", "Überleitungspflege", "Krisenintervention", "geriatr. Remobilisation", "betreutes Wohnen", "Seniorenzimmer", "Tagesbetreuung", "Nachtbetreuung", "Notübernachtung", "Krankenhaus", "Covid19 Entlastungspflege" };
    private string[] OptionsEntlassung = new string[] { "Entlassung", "anderes Zimmer", "verstorben", "andere Aufnahmeart" };
    /// <summary>
    /// Kept newest first by VonDatum, and addBelegungsEntry inserts at index 0 to preserve that
    /// order.
    /// </summary>
    List<TblSeniorBelegung> Belegung { get; set; } = new List<TblSeniorBelegung>();

    /// <summary>
    /// Rebuilt from scratch on each CreateGroupedStays call. Its order decides the colour each
    /// group gets in GetColorClass.
    /// </summary>
    List<GroupedStay> groupedStays = new List<GroupedStay>();

    [CascadingParameter] public IDialogManager dialogManager { get; set; } = default!;
    /// <summary>
    /// GetColorClass picks an entry by group index modulo the array length, so neighbouring groups
    /// alternate between the two tints.
    /// </summary>
    static string[] ColorClasses = [
     "bg-cyan-100 hover:bg-cyan-200",
    "bg-sky-100 hover:bg-sky-200",
];

    /// <summary>
    /// Bridges a string-valued selection to selectedEntity by BelegungId. An empty value is ignored
    /// rather than clearing the selection. A non-numeric value makes int.Parse throw, and an
    /// unknown id selects null.
    /// </summary>
    private string SelectedValue
    {
        get => selectedEntity?.BelegungId.ToString() ?? string.Empty;
        set
        {
            if (string.IsNullOrEmpty(value))
                return;

            if (selectedEntity is null || int.Parse(value) != selectedEntity.BelegungId)
            {
                selectedEntity = Belegung.SingleOrDefault(x => x.BelegungId == int.Parse(value));
            }
        }
    }

    EditContext _editContext;
    /// <summary>
    /// The setter moves the OnFieldChanged subscription from the old context to the new one, so
    /// only the current record's edits reach the handler.
    /// </summary>
    private EditContext editContext
    {
        get => _editContext;
        set
        {
            if (_editContext is not null)
                _editContext.OnFieldChanged -= _editContext_OnFieldChanged;

            _editContext = value;

            if (_editContext is not null)
                _editContext.OnFieldChanged += _editContext_OnFieldChanged;
        }
    }

    TblSeniorBelegung _selectedEntity;
    /// <summary>
    /// Assigning the same reference does nothing. A new value gets its own EditContext, or null
    /// when cleared, and then the disabled flags are recomputed against it.
    /// </summary>
    private TblSeniorBelegung selectedEntity
    {
        get => _selectedEntity;
        set
        {
            if (_selectedEntity != value)
            {
                _selectedEntity = value;
                editContext = _selectedEntity != null ? new EditContext(_selectedEntity) : null;
                setFieldsDisabled();
            }
        }
    }


    /// <summary>
    /// Proxies the flag on the selected record and raises a field change so the EditContext sees
    /// the edit. It needs a non-null selectedEntity and editContext.
    /// </summary>
    private bool Abrechnung
    {
        get => selectedEntity.Abrechnung;
        set
        {
            if (selectedEntity.Abrechnung != value)
            {
                selectedEntity.Abrechnung = value;
                editContext.NotifyFieldChanged(editContext.Field(nameof(selectedEntity.Abrechnung)));
            }
        }
    }

    Room[] OptionsZimmer { get; set; }

    public int SeniorId => stateContainer.SeniorId;

    /// <summary>
    /// One unit of work serves every query in the component until OnDispose releases it.
    /// </summary>
    Db.Services.UnitOfWork _uow;
    private bool _showDeleted;

    protected override async Task OnInitializedAsync()
    {
        // Must run before LoadRooms and LoadData, which both query through _uow.
        _uow = await dataContext.GetUow();
        _uow.Context.SavedChanges += Context_SavedChanges;

        await base.OnInitializedAsync();

        // Locked when the change permission is missing, or when the deny permission is granted
        // even alongside it. It is set before LoadData because setFieldsDisabled reads it.
        this.fLocked = !(await this.authenticationStateProvider.HasPermission("td231KlientÄndern")) ||
            await this.authenticationStateProvider.HasPermission("td231KlientÄndernDenyBelegung");

        await LoadRooms();
        await LoadData();
    }

    /// <summary>
    /// Recomputes the disabled flags after any save, since saved dates or status decide them.
    /// </summary>
    private void Context_SavedChanges(object? sender, SavedChangesEventArgs e)
    {
        setFieldsDisabled();
    }

    protected override void stateContainerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SeniorId))
        {
            // Clears the selection first so the disabled flags and the EditContext don't refer to
            // the previous senior's record. LoadData is started without being awaited.
            selectedEntity = null;
            LoadData();
        }
        base.stateContainerPropertyChanged(sender, e);
    }

    private void _editContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        // Only date changes affect grouping. A new start date is also validated at once, and the
        // regrouping runs without being awaited.
        if (e.FieldIdentifier.FieldName == nameof(TblSeniorBelegung.VonDatum))
        {
            editContext.Validate();
            CreateGroupedStays();
        }
        if (e.FieldIdentifier.FieldName == nameof(TblSeniorBelegung.BisDatum))
        {
            CreateGroupedStays();
        }
    }

    /// <summary>
    /// Switching this reloads the list, because the two modes use different queries.
    /// </summary>
    private bool ShowDeleted
    {
        get => _showDeleted;
        set
        {
            if (value != _showDeleted)
            {
                _showDeleted = value;
                LoadData();
            }
        }
    }





    bool fLocked { get; set; }

    Aufnahmen[] aufnahmen { get; set; } = [];

    /// <summary>
    /// With SeniorId 0 nothing is queried, but the selection is still cleared. The default query
    /// keeps only Status 1 rows. The ShowDeleted query keeps every status and also loads room and
    /// station, which CreateGroupedStays reads.
    /// </summary>
    private async Task LoadData()
    {
        if (SeniorId != 0)
        {
            if (ShowDeleted == false)
            {
                Belegung = await _uow.GetTdLock(
                    () => _uow.Context.TblSeniorBelegungs
                    .Where(x => (x.SeniorId == SeniorId) && (x.Status == 1))
                    .Include(x => x.Pfleger)
                    .OrderByDescending(x => x.VonDatum)
                    .ToListAsync());
            }
            else
            {
                Belegung = await _uow.GetTdLock(
                    () => _uow.Context.TblSeniorBelegungs
                    .Where(x => x.SeniorId == SeniorId)
                    .Include(x => x.Pfleger)
                    .Include(x => x.ZimmerNavigation)
                    .ThenInclude(x => x.StationNavigation)
                    .OrderByDescending(x => x.VonDatum)
                    .ToListAsync());
            }

            // Groups are rebuilt before the admission list so row colours match the freshly loaded
            // records.
            await CreateGroupedStays();

            await loadAufnahmen();
        }
        // Any selection is dropped after every reload, so the user has to pick a record again.
        selectedEntity = null;
        StateHasChanged();
    }

    /// <summary>
    /// Mandanten die eine Station hinterlegt haben durchwandern
    /// Von jedem Mandanten den Aufenthaltszeitraum in einer Liste sammeln (Liste gruppieren)
    /// Aus den gesammelten Aufenthaltszeiträumen die Farben für die Zimmer erstellen
    /// </summary>
    /// <returns></returns>
    private async Task CreateGroupedStays()
    {
        // All stations are loaded only to collect their distinct Mandant values.
        List<TblStation> stations = await _uow.GetTdLock(
            () => _uow.Context.TblStations
            .Include(x => x.TblZimmers)
            .ToListAsync());

        List<string> mandanten = stations.Select(x => x.Mandant).Distinct().ToList();

        groupedStays = new();
        foreach (string mandant in mandanten)
        {
            // Picks this senior's records whose room belongs to a station of the current Mandant.
            // A Mandant with no records is skipped.
            List<TblSeniorBelegung> data = Belegung.Where(x => x.ZimmerNavigation?.StationNavigation?.Mandant == mandant).ToList();
            if (data.Count == 0) continue;

            // Only Status 1 rows count. The type rules are tested top to bottom and the first
            // match wins, so "Übergangspflege" hits the "Übergang" rule before any later one.
            Stay[] stayArray = data.Where(x => x.Status == 1)
                .Select(sr =>
                {
                    Stay stay = new Stay
                    {
                        PersonId = $"{sr.SeniorId}",
                        FromD = sr.VonDatum,
                        ToD = sr.BisDatum,
                        Type =
                            sr.AufnahmeArt?.StartsWith("Dauer", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.AssistanceInLivingAndCare :
                            sr.AufnahmeArt?.Contains("betreut", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.AssistanceInLivingAndCare :
                            sr.AufnahmeArt?.StartsWith("Senioren", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.AssistanceInLivingAndCare :
                            sr.AufnahmeArt?.StartsWith("Urlaub", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.AssistanceInAcuteCare :
                            sr.AufnahmeArt?.StartsWith("Übergang", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.ShortTermCareAfterHospital :
                            sr.AufnahmeArt?.Contains("Covid19", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.EmergencyRelief :
                            sr.AufnahmeArt?.Contains("Remobil", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.RehabilitationBeforeBasicCare :
                            sr.AufnahmeArt?.Contains("Überleitung", StringComparison.OrdinalIgnoreCase) == true ? AdmissionType.RehabilitationAfterAcuteCare :
                            AdmissionType.Unknown,
                    };
                    return stay;
                })
                .OrderBy(x => x.FromD)
                .ToArray();
            // If grouping throws for one Mandant, that Mandant adds no groups, and the loop
            // continues with the rest.
            try
            {
                this.groupedStays.AddRange(stayArray.GetGroupedStays(GroupedStay.SameTypeGroupMode.SplitByTo).ToArray());
            }
            catch (Exception exc)
            {
                string xxx = exc.Message;
            }
        }
        StateHasChanged();
    }

    /// <summary>
    /// Uses the first group whose range covers the record's whole VonDatum–BisDatum span. A record
    /// in the third group (index 2) gets 2 % 2 = 0, the cyan class. Records not in Status 1 or
    /// covered by no group get no class.
    /// </summary>
    private string GetColorClass(int belegungId)
    {
        var belegung = Belegung.FirstOrDefault(x => x.BelegungId == belegungId);
        if ((belegung is null) || (belegung.Status != 1)) return "";

        GroupedStay res = groupedStays.FirstOrDefault(x => (x.From <= belegung.VonDatum.Date) && (x.To >= belegung.BisDatum.Date));
        if (res != null)
        {
            int index = 0;
            foreach (GroupedStay grStay in groupedStays)
            {
                if (grStay == res)
                {
                    return ColorClasses[index % ColorClasses.Length];
                }
                index++;
            }
        }
        return "";
    }

    /// <summary>
    /// RoomFelder mit Daten laden (Zimmer + Senior, der gerade im Zimmer liegt)
    /// </summary>
    /// <returns></returns>
    private async Task LoadRooms()
    {
        // Returns one row per room with a non-empty name. A single-occupancy room shows its
        // current occupant's name; a multi-occupancy room shows "mehrfachb.(n)" with n current
        // occupants. Rooms flagged imaginaer get 'imaginär' in column i, the others NULL.
        string strSQL = "SELECT z.Zimmer, "
            + "CASE WHEN z.mehrfachbelegung = 0 THEN MAX(COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '')) ELSE 'mehrfachb.(' + CONVERT(varchar(5), COUNT(s.SeniorID)) + ')' END AS Senior, "
            + "CASE WHEN z.imaginaer <> 0 THEN 'imaginär' END AS i "
            + "FROM tblZimmer z LEFT OUTER JOIN "
            + "qryAktuelleBelegung ab ON z.Zimmer = ab.Zimmer LEFT OUTER JOIN "
            + "tblSenior s ON ab.SeniorID = s.SeniorID"
            + " Where (z.Zimmer != '') "
            + "GROUP BY z.Zimmer, z.mehrfachbelegung, z.imaginaer "
            + "ORDER BY z.Zimmer";

        OptionsZimmer = await _uow.GetTdLock2(async c =>
        {
            var query = await c.QueryAsync(strSQL);
            return query.Select((x =>
            new Room
            {
                number = x.Zimmer,
                Senior = x.Senior,
                imag = x.i
            })).ToArray();
        });
    }

    /// <summary>
    /// Auflistung der bisher verwendeten Aufnahmenummern
    /// </summary>
    private async Task loadAufnahmen()
    {
        // Formats a stored number as parts of 2, 5 and 3 characters, so "2300042001" displays as
        // "23-00042-001". Only Status bit 1 rows in non-imaginary rooms count. Each number shows
        // its earliest start and latest end as dd.mm.yyyy (style 104), highest Nummer first.
        string strSQL =
            @"SELECT Left(sb.AufnahmeNr,2)+ '-' +(SubString(sb.AufnahmeNr,3,5)) + '-' +(Right(sb.AufnahmeNr,3)) as AufnahmeNr,
            sb.Nummer as N, convert(varchar(10), min(sb.vonDatum), 104) as vonDatum, convert(varchar(10), max(bisDatum), 104) as bisDatum
            FROM tblSeniorBelegung sb
            INNER JOIN tblZimmer z ON sb.ZImmer = z.Zimmer and z.imaginaer = 0
            WHERE(sb.Status & 1) = 1 And SeniorID = @SeniorId
            GROUP BY sb.AufnahmeNr, sb.Nummer, sb.SeniorID
            order by sb.Nummer desc";

        this.aufnahmen = await _uow.GetTdLock2(
            async c =>
        {
            var query = await c.QueryAsync(strSQL, new { SeniorId });
            return query.Select(x =>
                new Aufnahmen
                {
                    AufnahmeNr = x.AufnahmeNr ?? string.Empty,
                    N = x.N,
                    vonDatum = x.vonDatum,
                    bisDatum = x.bisDatum
                }).ToArray();
        });
        StateHasChanged();
    }

    /// <summary>
    /// Aufnahmenummer erstellen
    /// letzte Nummer wird gelesen 
    /// </summary>
    /// <returns></returns>
    private async Task nextAufNr()
    {
        // The first query takes this senior's highest admission number and the latest end date
        // stored under it.
        string strSQL =
        @"SELECT TOP 1 (SubString(sb.AufnahmeNr,3,5)) AS HauptNummer,
        (Right(sb.AufnahmeNr,3)) AS SubNummer, sb.AufnahmeNr, 
        Left(sb.AufnahmeNr,2) AS Jahr, sb.SeniorID,max(sb.bisDatum) as bisDatum
        FROM tblSeniorBelegung sb WHERE (Len(sb.AufnahmeNr) > 0) AND sb.SeniorID = 
       @SeniorId AND (sb.Status & 1) = 1 GROUP BY sb.AufnahmeNr,sb.SeniorID order by sb.AufnahmeNr desc ";
        var query = await _uow.GetTdLock2(async c => await SelectAufNr(c, strSQL, new { SeniorId }));
        List<AufNrEntry>? List = query;
        if (List != null && List.Count != 0)
        {
            DateTime? dt = List[0].bisDatum;
            // diff = previous end minus new start. With a diff of 0 or 1 day the new stay
            // continues the old one and reuses its number. Otherwise the sub number increases:
            // "2300042001" becomes "2300042002".
            if ((dt.HasValue) && ((dt.Value - selectedEntity.VonDatum).TotalDays > 1 || (dt.Value - selectedEntity.VonDatum).TotalDays < 0))
            {
                // aufnahmenuummer im selben Jahr; aber nur bis zum Entlassungsdatum
                selectedEntity.AufnahmeNr =
                   List[0].Jahr + List[0].Haputnummer + (int.Parse(List[0].SubNummer) + 1).ToString("000");
            }
            else
            {
                // aufnahmenuummer im selben Jahr
                selectedEntity.AufnahmeNr = List[0].AufnahmeNr;
            }
            // Raises the field change so the EditContext registers a value set in code.
            editContext?.NotifyFieldChanged(editContext.Field(nameof(selectedEntity.AufnahmeNr)));
        }
        else
        {
            // aufnahmenummer über Jahreswechsel hinweg
            strSQL = @"SELECT TOP 1 (SubString(sb.AufnahmeNr,3,5)) AS HauptNummer,
                (Right(sb.AufnahmeNr,3)) AS SubNummer, sb.AufnahmeNr, 
                Left(sb.AufnahmeNr,2) AS Jahr, sb.SeniorID 
                FROM tblSeniorBelegung sb WHERE (Len(sb.AufnahmeNr) > 0) AND 
                Left(sb.AufnahmeNr,2) = @Jahr and (sb.Status & 1)=1 GROUP BY sb.AufnahmeNr, sb.SeniorID 
                order by sb.AufnahmeNr desc ";
            // The senior has no number yet, so the highest number of the current two-digit year is
            // used. The main number increases and the sub number restarts: "2300042001" becomes
            // "2300043000".
            List = await _uow.GetTdLock2(async c => await SelectAufNr(c, strSQL, new { Jahr = DateTime.Today.ToString("yy") }));
            if (List != null && List.Count != 0)
            {
                selectedEntity.AufnahmeNr = List[0].Jahr + (int.Parse(List[0].Haputnummer) + 1).ToString("00000") + "000";
                editContext?.NotifyFieldChanged(editContext.Field(nameof(selectedEntity.AufnahmeNr)));
            }
            else
            {
                // erste Aufnahmenr im Jahr
                strSQL = "SELECT TOP 1 (SubString(sb.AufnahmeNr,3,5)) AS HauptNummer, " +
                "(Right(sb.AufnahmeNr,3)) AS SubNummer, sb.AufnahmeNr, " +
                "Left(sb.AufnahmeNr,2) AS Jahr, sb.SeniorID " +
                "FROM tblSeniorBelegung sb WHERE (Len(sb.AufnahmeNr) > 0) AND " +
                "Left(sb.AufnahmeNr,1) like '[0]' and (sb.Status & 1)=1 GROUP BY sb.AufnahmeNr, sb.SeniorID " +
                "order by sb.AufnahmeNr desc ";
                // With no number for this year, this query only fetches the highest number whose
                // first character is '0', to show it to the user. The user then types the number
                // by hand.
                List = await _uow.GetTdLock2(async c => await SelectAufNr(c, strSQL));
                if (List != null && List.Count != 0)
                {
                    await dialogManager.Show(
                    "Für dieses Jahr ist keine vorausgehende Nummer vorhanden. " +
                    "Geben Sie den Wert selber ein." +
                    "Die letzte Aufnahmenummer war: " + List[0].Jahr + " " + List[0].Haputnummer + " xxx");
                }
                else
                {
                    // keine vorhanden
                    await dialogManager.Show(
                        "Für dieses Jahr ist keine vorausgehende Nummer vorhanden. " +
                        "Geben Sie den Wert selber ein.");
                }
            }
        }
    }

    /// <summary>
    /// Maps Dapper's dynamic rows onto AufNrEntry using the column aliases of the queries above.
    /// </summary>
    private static async Task<List<AufNrEntry>> SelectAufNr(System.Data.Common.DbConnection c, string SQL, object? param = null)
    {
        var query = await c.QueryAsync(SQL, param);
        var AufnrList = query.Select(x =>
            new AufNrEntry()
            {
                Haputnummer = x.HauptNummer,
                SubNummer = x.SubNummer,
                AufnahmeNr = x.AufnahmeNr,
                Jahr = x.Jahr,
                SeniorId = x.SeniorID,
                bisDatum = x.bisDatum
            }).ToList();
        return AufnrList;
    }

    /// <summary>
    /// Display row for the admission list. The dates are already formatted by SQL as strings.
    /// </summary>
    private class Aufnahmen
    {
        public string AufnahmeNr { get; set; }
        public int N { get; set; }
        public string vonDatum { get; set; }
        public string bisDatum { get; set; }
    }

    /// <summary>
    /// Choice in the room picker: room name, current occupant or occupant count, and the imaginary
    /// marker.
    /// </summary>
    private class Room
    {
        public string? number { get; set; }
        public string? Senior { get; set; }
        public string? imag { get; set; }
    }

    /// <summary>
    /// Parts of a stored number as strings: Jahr holds the first two characters, Haputnummer the
    /// next five, SubNummer the last three.
    /// </summary>
    private class AufNrEntry
    {
        public string Haputnummer { get; set; }
        public string SubNummer { get; set; }
        public string AufnahmeNr { get; set; }
        public string Jahr { get; set; }
        public int SeniorId { get; set; }
        public DateTime? bisDatum { get; set; }
    }


    /// <summary>
    /// Unhooks the event before disposing the context it belongs to.
    /// </summary>
    protected override void OnDispose()
    {
        _uow.Context.SavedChanges -= Context_SavedChanges;
        _uow.Dispose();
    }

    /// <summary>
    /// Only dates strictly before today count as past. Today and null are not past.
    /// </summary>
    bool dateIsinPast(DateTime? date)
    {
        if (date.HasValue && date.Value < DateTime.Today) return true;
        return false;
    }

    bool FromDateDisabled { get; set; }
    bool AufnahmeAlsDisabled { get; set; }
    private bool ToDateDisabled { get; set; }
    bool AuszugsgrundDisabled { get; set; }
    bool noEdits { get; set; }

    /// <summary>
    /// FromDateDisabled, AufnahmeAlsDisabled, ToDateDisabled, AuszugsgrundDisabled und noEdits setzen
    /// </summary>
    private void setFieldsDisabled()
    {
        if (selectedEntity is null) return;

        if (dateIsinPast(selectedEntity.VonDatum))
            FromDateDisabled = true;
        else
            FromDateDisabled = fLocked;

        if (dateIsinPast(selectedEntity.BisDatum))
        {
            ToDateDisabled = true;
            AuszugsgrundDisabled = fLocked || !string.IsNullOrEmpty(selectedEntity.GrundEntlassung);
            AufnahmeAlsDisabled = fLocked || !string.IsNullOrEmpty(selectedEntity.AufnahmeArt);
        }
        else
        {
            ToDateDisabled = fLocked;
            AuszugsgrundDisabled = fLocked;
            AufnahmeAlsDisabled = fLocked;
        }

        noEdits = fLocked || (selectedEntity is not null && selectedEntity.Status != 1);
        InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }




    /// <summary>
    /// Creates and commits a record that starts today with the end date shown. If the commit leaves
    /// BelegungId at 0, the record is not shown or selected.
    /// </summary>
    private async Task addBelegungsEntry()
    {
        var entry = await _uow.CreateSeniorBelegung(SeniorId, "", DateTime.Today, new DateTime(2077, 12, 31));
        await _uow.Commit();

        if (entry.BelegungId == 0) return;

        Belegung.Insert(0, entry);
        selectedEntity = entry;
    }

    public SfrmSeniorVerwaltungBelegung()
    {}

    /// <summary>
    /// Deletes only after the user confirms. The row stays listed only if the delete returns an
    /// entity and deleted rows are being shown.
    /// </summary>
    private async Task removeBelegungsEntry()
    {
        if (selectedEntity is null) return;

        var result = await dialogManager.Show("Wollen sie diesen Eintrag wirklich löschen?", DialogResult.noYes);
        if (result != DialogResult.yes) return;

        TblSeniorBelegung isdeleted = await _uow.DeleteSeniorBelegung(selectedEntity);
        if (isdeleted is null || !ShowDeleted)
        {
            Belegung.Remove(selectedEntity);
        }
        selectedEntity = null;
        StateHasChanged();
    }

    /// <summary>
    /// The check dialogs below only open their components; they read nothing from this component.
    /// </summary>
    private async Task mehrfachBelegung()
    {
        await dialogManager.Show(new DialogComponentContent<PfmrCheckSeniorBelegungMehrfachbelegung>());
    }

    private async Task AufnahmeNrCheck()
    {
        await dialogManager.Show(new DialogComponentContent<PfrmCheckSeniorBelegungAufnahmeNr>());
    }

    private async Task AufnamheNRDoppeltCheck()
    {
        await dialogManager.Show(new DialogComponentContent<PfrmCheckSeniorBelegungAufnahmeNrDoppelt>());
    }




    /// <summary>
    /// Goes through the Abrechnung property so the change is reported to the EditContext. The outer
    /// fLocked test is already covered, because noEdits includes fLocked.
    /// </summary>
    private void toggleAbrechnung()
    {
        if (!fLocked)
            if (!noEdits)
                Abrechnung = !Abrechnung;
    }
}
