/*
 * Lists Bezugspersonen rows for selection, filtered by optional LIKE and flag filters, and mirrors
 * the chosen id into the shared StateContainer. The first read of Entries starts fillListView. On
 * that first run it loads the dropdown option lists and restores the user's saved filters, then
 * queries through Dapper; each later run saves the filters before querying. Every Active and Value
 * setter reruns fillListView, and DataContext pushes TblBezugspersonen changes into HandleUpdate,
 * which patches or reloads the list. Counting a person's links and deleting a person both act on
 * whatever PersonId holds when called.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel;
using System.Data;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using Ixletor.App.Helpers.Filters;
using Ixletor.App.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Legacy;

public class frmPersonAuswahl : IDisposable, IHandleUpdate<TblBezugspersonen>, INotifyPropertyChanged
{
    /// <summary>
    /// Null until the first fillListView run sets it; it only acts as a gate, so option loading and
    /// settings restore happen once and later runs take the save branch instead.
    /// </summary>
    private Task? _initTask;
    private readonly DataContext _dataContext;
    private readonly StateContainer _stateContainer;
    private readonly ISettingService _settingService;
    private readonly tdCurBenutzer _tdCurBenutzer;

    /// <summary>
    /// One row of the list: Id is BPersonID, Name is "Nachname Vorname" with missing parts as empty
    /// text, and Spalte2 is filled from the query's second column, which is currently the empty
    /// literal.
    /// </summary>
    public class Entry1
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Spalte2 { get; set; } = string.Empty;
    }

    /// <summary>
    /// The getter finds the row whose Id equals PersonId, so it is null when that person is
    /// filtered out or the list is still empty. Setting null clears the selection to 0, and setting
    /// the already selected row writes nothing.
    /// </summary>
    public Entry1? SelectedEntry
    {
        get => Entries.Where(x => x.Id == PersonId).FirstOrDefault();
        set
        {
            if (value != null)
            {
                if (value.Id != PersonId)
                {
                    PersonId = value.Id;
                }
            }
            else
            {
                PersonId = 0;
            }
        }
    }

    private Entry1[] entries = Array.Empty<Entry1>();
    /// <summary>
    /// The first read starts a load without awaiting it and returns the current array, which is
    /// empty at first; the filled list arrives later through PropertyChanged when fillListView
    /// assigns it.
    /// </summary>
    public Entry1[] Entries
    {
        get
        {
            if (this._initTask == null)
            {
                #pragma warning disable 4014
                this.fillListView();
                #pragma warning restore 4014
            }

            return this.entries;
        }

        // Replacing the array is what tells bound views to refresh, so code that changes the list
        // should assign a new array here.
        private set
        {
            this.entries = value;
            this.OnPropertyChanged(nameof(this.Entries));
        }
    }

    /// <summary>
    /// Reads straight from the StateContainer, so the selection is shared with other users of that
    /// container. The setter starts SetPersonId without awaiting it and skips the call when the
    /// value is unchanged.
    /// </summary>
    public int PersonId
    {
        get => this._stateContainer.PersonId;
        set
        {
            if (this._stateContainer.PersonId != value)
            {
                _ = this.SetPersonId(value);
            }
        }
    }

    /// <summary>
    /// With active set, GB.Bezeichnung is matched by LIKE against SelectedItem; the default "%"
    /// matches any group name but still excludes rows with no group, since LIKE never matches NULL.
    /// </summary>
    public FilterSelect FilterGruppe { get; set; } = new()
    {
        active = false,
        SelectedItem = "%",
        Options = [],
    };

    public bool ExtendedFilter { get; set; }
    public bool FilterGruppeActive
    {
        get => this.FilterGruppe.active;
        set
        {
            this.FilterGruppe.active = value;
            _ = this.fillListView();
        }
    }

    public string FilterGruppeValue
    {
        get => this.FilterGruppe.SelectedItem;
        set
        {
            this.FilterGruppe.SelectedItem = value;
            _ = this.fillListView();
        }
    }

    /// <summary>
    /// The text filters below work alike: value is a LIKE pattern, so "%" and "_" are wildcards.
    /// For example "Mü%" keeps every surname starting with "Mü" once Active is true.
    /// </summary>
    public FilterText FilterAnrede { get; set; } = new() {active = false, value = "%"};

    public bool FilterAnredeActive
    {
        get => this.FilterAnrede.active;
        set
        {
            this.FilterAnrede.active = value;
            _ = this.fillListView();
        }
    }

    public string FilterAnredeValue
    {
        get => this.FilterAnrede.value;
        set
        {
            this.FilterAnrede.value = value;
            _ = this.fillListView();
        }
    }

    public FilterText FilterNachname { get; set; } = new() {active = false, value = "%"};

    public bool FilterNachnameActive
    {
        get => this.FilterNachname.active;
        set
        {
            this.FilterNachname.active = value;
            _ = this.fillListView();
        }
    }

    public string FilterNachnameValue
    {
        get => this.FilterNachname.value;
        set
        {
            this.FilterNachname.value = value;
            _ = this.fillListView();
        }
    }

    public FilterText FilterVorname { get; set; } = new() {active = false, value = "%"};

    public bool FilterVornameActive
    {
        get => this.FilterVorname.active;
        set
        {
            this.FilterVorname.active = value;
            _ = this.fillListView();
        }
    }

    public string FilterVornameValue
    {
        get => this.FilterVorname.value;
        set
        {
            this.FilterVorname.value = value;
            _ = this.fillListView();
        }
    }

    public FilterText FilterOrt { get; set; } = new() {active = false, value = "%"};

    public bool FilterOrtActive
    {
        get => this.FilterOrt.active;
        set
        {
            this.FilterOrt.active = value;
            _ = this.fillListView();
        }
    }

    public string FilterOrtValue
    {
        get => this.FilterOrt.value;
        set
        {
            this.FilterOrt.value = value;
            _ = this.fillListView();
        }
    }

    /// <summary>
    /// Keeps only rows where SB.BezugID is null; because SB is left-joined, a person with no
    /// tblSeniorBezugspersonen row yields such a row and passes.
    /// </summary>
    private bool FilterOhBezug { get; set; }

    public bool FilterOhBezugActive
    {
        get => this.FilterOhBezug;
        set
        {
            this.FilterOhBezug = value;
            _ = this.fillListView();
        }
    }

    /// <summary>
    /// Option lists filled once by loadFilterBezugOptions: residents from tblSenior and stations
    /// from tblStation.
    /// </summary>
    public Entry[] FilterBezugStationOptions { get; set; } = [];
    public Entry[] FilterBezugNamenOptions { get; set; } = [];

    /// <summary>
    /// Turns the Bezug filter on; which of the three Bezug conditions applies is chosen from
    /// FilterBezugImHaus and FilterBezugStation.
    /// </summary>
    private bool FilterBezugBool;
    /// <summary>
    /// Holds the live value for the current Bezug mode, while the two fields below park the value
    /// of the mode not in use.
    /// </summary>
    private string FilterBezugAuswahl = string.Empty;
    private string FilterBezugAuswahlSenior = string.Empty;
    private string FilterBezugAuswahlStation = "%";

    public bool FilterBezugActive
    {
        get => this.FilterBezugBool;
        set
        {
            this.FilterBezugBool = value;
            _ = this.fillListView();
        }
    }

    /// <summary>
    /// When set together with the Bezug filter, it takes precedence over the station and resident
    /// choices in fillListView.
    /// </summary>
    private bool FilterBezugImHaus;

    private bool FilterBezugStation;

    public bool FilterBezugStationActive
    {
        get => this.FilterBezugStation;
        set
        {
            // Parks the live value in the slot of the mode being left, then loads the slot of the
            // mode being entered. For example, in resident mode with "17" selected, switching to
            // station mode stores "17" in FilterBezugAuswahlSenior and shows the station slot, "%"
            // at first; switching back restores "17".
            if (this.FilterBezugStation)
            {
                this.FilterBezugAuswahlStation = this.FilterBezugAuswahl;
            }
            else
            {
                this.FilterBezugAuswahlSenior = this.FilterBezugAuswahl;
            }

            this.FilterBezugAuswahl = value ? this.FilterBezugAuswahlStation : this.FilterBezugAuswahlSenior;

            this.FilterBezugStation = value;
            _ = this.fillListView();
        }
    }

    public bool FilterBezugImHausActive
    {
        get => this.FilterBezugImHaus;
        set
        {
            this.FilterBezugImHaus = value;
            _ = this.fillListView();
        }
    }

    /// <summary>
    /// Sets the value for whichever Bezug mode is active; the other mode's parked value is left
    /// untouched.
    /// </summary>
    public string FilterBezugValue
    {
        get => this.FilterBezugAuswahl;
        set
        {
            this.FilterBezugAuswahl = value;
            _ = this.fillListView();
        }
    }

    /// <summary>
    /// Matches SB.Beziehung by LIKE against SelectedItem, whose options come from
    /// tblBeziehungsBezeichnung.
    /// </summary>
    public FilterSelect FilterBeziehung { get; set; } = new()
    {
        active = false,
        SelectedItem = "%",
        Options = [],
    };

    public bool FilterBeziehungActive
    {
        get => this.FilterBeziehung.active;
        set
        {
            this.FilterBeziehung.active = value;
            _ = this.fillListView();
        }
    }

    public string FilterBeziehungValue
    {
        get => this.FilterBeziehung.SelectedItem;
        set
        {
            this.FilterBeziehung.SelectedItem = value;
            _ = this.fillListView();
        }
    }

    public frmPersonAuswahl(
        StateContainer stateContainer,
        DataContext dataContext,
        ISettingService settingService,
        tdCurBenutzer tdCurBenutzer)
    {
        _dataContext = dataContext;
        _stateContainer = stateContainer;
        _settingService = settingService;
        _tdCurBenutzer = tdCurBenutzer;
        // Registers this instance so that DataContext calls HandleUpdate when a TblBezugspersonen
        // entity changes; Dispose removes it again.
        dataContext.Subscribe<TblBezugspersonen>(this);
    }

    public void Dispose()
    {
        // Without this, DataContext keeps calling HandleUpdate on a disposed instance.
        this._dataContext.UnSubscribe<TblBezugspersonen>(this);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null!) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Changes to TblSenior are ignored; the list only reacts to TblBezugspersonen updates.
    /// </summary>
    public Task HandleUpdate(TblSenior entity)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds and runs the filtered query, publishes the rows through Entries and trims the
    /// StateContainer selection to them. The unit of work is disposed in finally on every path. If
    /// an exception is thrown, tcs stays uncompleted, but _initTask remains set, so later runs go
    /// to the save branch.
    /// </summary>
    public async Task fillListView()
    {
        var uow = await this._dataContext.GetUow();
        try
        {
            TaskCompletionSource? tcs = null;
            // _initTask is set before the first await inside this branch, so reads of Entries
            // later in this run no longer start another load.
            if (this._initTask == null)
            {
                tcs = new TaskCompletionSource();
                this._initTask = tcs.Task;

                await this.loadFilterBeziehungOptions(uow);
                await this.loadFilterGruppeOptions(uow);
                await this.loadFilterBezugOptions(uow);

                // Restoring writes backing fields directly, so it triggers no nested fillListView;
                // the restored filters take effect in the query below.
                await this.LoadFilterFromSettings();
            }
            else
            {
                // The returned task is not awaited here, so the query below runs while the save is
                // still in progress.
                this.SaveFilterToSettings();
            }

            var sbColumns = string.Empty;

            // SB is left-joined, so a person linked to several residents appears once per link
            // until the GROUP BY below collapses them to one row per BPersonID.
            var strSQL = "SELECT B.BPersonID AS ID, COALESCE(B.Nachname, '') + ' ' + COALESCE(B.Vorname, '') AS Name ,\n" +
                            $"{(!string.IsNullOrEmpty(sbColumns) ? sbColumns : "''")}  as Spalte2 \n" +
                            "FROM tblGruppeBezugsperson GB RIGHT OUTER JOIN tblBezugspersonen B LEFT OUTER JOIN \n" +
                            "tblSeniorLeistungKTräger KT ON B.BPersonID = KT.BPersonID LEFT OUTER JOIN \n" +
                            "tblBezugspersonGruppe BG ON B.BPersonID = BG.BPersonID ON GB.GruppeBPersonID = BG.GruppeBPersonID LEFT OUTER JOIN \n" +
                            "tblSeniorBezugspersonen SB ON B.BPersonID = SB.BPersonID LEFT OUTER JOIN \n" +
                            "qryAktuelleBelegung aktBel ON SB.SeniorID = aktBel.SeniorID";

            var parameters = new DynamicParameters();
            // Each active filter appends its condition, and every condition after the first is
            // preceded by " AND ". For example, Nachname "A%" and Ort "%dorf" give "B.Nachname
            // like @Nachname  AND B.Ort like @Ort ". Values go in as Dapper parameters and are
            // never pasted into the SQL text.
            var whereClause = string.Empty;
            if (this.FilterGruppe.active)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "GB.Bezeichnung like @Gruppe ";
                parameters.Add("Gruppe", this.FilterGruppe.SelectedItem ?? string.Empty);
            }

            if (this.FilterAnrede.active)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "B.Anrede like @Anrede ";
                parameters.Add("Anrede", this.FilterAnrede.value ?? string.Empty);
            }

            if (this.FilterNachname.active)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "B.Nachname like @Nachname ";
                parameters.Add("Nachname", this.FilterNachname.value ?? string.Empty);
            }

            if (this.FilterVorname.active)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "B.Vorname like @Vorname ";
                parameters.Add("Vorname", this.FilterVorname.value ?? string.Empty);
            }

            if (this.FilterOrt.active)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "B.Ort like @Ort ";
                parameters.Add("Ort", this.FilterOrt.value ?? string.Empty);
            }

            if (this.FilterOhBezug)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "SB.BezugID is null ";
            }

            if (this.FilterBezugBool)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                // The in-house check keeps rows that have a current occupancy whose imaginaer is
                // 0; a null imaginaer is treated as 1 and is excluded.
                if (this.FilterBezugImHaus)
                {
                    whereClause += "((Not aktBel.SeniorID Is Null) and COALESCE(aktBel.imaginaer,1)=0)";
                }
                else if (this.FilterBezugStation)
                {
                    whereClause += "aktBel.Station like @BezugAuswahl ";
                    parameters.Add("BezugAuswahl", this.FilterBezugAuswahl ?? string.Empty);
                }
                else
                {
                    // The selected value is compared to SB.SeniorID as a parameter, so it must
                    // hold the resident's id, not the name.
                    whereClause += "SB.SeniorID = @BezugAuswahl ";
                    parameters.Add("BezugAuswahl", this.FilterBezugAuswahl ?? string.Empty);
                }
            }

            if (this.FilterBeziehung.active)
            {
                if (whereClause.Length > 0)
                {
                    whereClause += " AND ";
                }

                whereClause += "SB.Beziehung like @Beziehung ";
                parameters.Add("Beziehung", this.FilterBeziehung.SelectedItem ?? string.Empty);
            }

            if (whereClause.Length > 0)
            {
                strSQL += " WHERE " + whereClause;
            }

            // Name is built only from grouped columns, so it is valid under this GROUP BY; the
            // empty sbColumns adds no further grouping.
            strSQL += " GROUP BY B.BPersonID, B.Nachname, B.Vorname\n" +
                        $"{(!string.IsNullOrEmpty(sbColumns) ? "," + sbColumns : "")}\n" +
                        "ORDER BY B.Nachname";
            // The query runs with the connection GetTdLock2 passes to the delegate; dynamic
            // columns ID, Name and Spalte2 are mapped by name into Entry1, and a null result
            // becomes an empty array.
            var entries = await uow.GetTdLock2(async c =>
            {
                var result = await c.QueryAsync(strSQL, parameters);
                return result.Select(x =>
                new Entry1
                {
                    Id = x.ID,
                    Name = x.Name ?? string.Empty,
                    Spalte2 = x.Spalte2 ?? string.Empty,
                }).ToList();
            });
            this.Entries = entries?.ToArray() ?? [];

            if (this._stateContainer.IsPersonMultiSelect)
            {
                // With multi-select on, the id set is cut down to ids still present. For example,
                // PersonIds {3, 7, 9} with only 3 and 9 listed becomes {3, 9}.
                await this._stateContainer.Apply(
                    SetPropertyAction.Create(x => x.PersonIds, this.Entries
                        .Where(x => this._stateContainer.PersonIds.Contains(x.Id))
                        .Select(x => x.Id)
                        .ToArray())
                );
            }
            else if (this.Entries.All(x => x.Id != this._stateContainer.PersonId))
            {
                await this._stateContainer.Apply(SetPropertyAction.Create(x => x.PersonId, 0));
            }

            tcs?.SetResult();
        }
        finally
        {
            uow.Dispose();
        }
    }

    /// <summary>
    /// The property change is raised only after the StateContainer has applied the new id.
    /// </summary>
    private async Task SetPersonId(int value)
    {
        await this._stateContainer.Apply(SetPropertyAction.Create(x => x.PersonId, value));
        this.OnPropertyChanged(nameof(this.PersonId));
    }

    /// <summary>
    /// Only flips the extended-filter flag and saves it; the list is not requeried because the flag
    /// is no filter.
    /// </summary>
    public async Task toggleFilterView()
    {
        this.ExtendedFilter = !this.ExtendedFilter;
        await this.SaveFilterToSettings();
    }

    /// <summary>
    /// A listed person is renamed in place as "Nachname Vorname"; interpolating a null part gives
    /// empty text, matching the COALESCE in the query. A person not yet in the list, such as a new
    /// one, triggers a full requery so the filters decide whether it appears.
    /// </summary>
    public async Task HandleUpdate(TblBezugspersonen entity)
    {
        var selectedEntry = this.Entries.Where(x => x.Id == entity.BpersonId).FirstOrDefault();
        if (selectedEntry != null)
        {
            selectedEntry.Name = $"{entity.Nachname} {entity.Vorname}";
            this.OnPropertyChanged(nameof(this.Entries));
        }
        else
        {
            await this.fillListView();
        }
    }

    public async Task loadFilterGruppeOptions(UnitOfWork uow)
    {
        var strSQL = "SELECT Bezeichnung FROM tblGruppeBezugsperson g ORDER BY Bezeichnung";
        var result = await uow.GetTdLock2(async c =>
        {
            var result = await c.QueryAsync(strSQL);
            return result.Select(x => (string)x.Bezeichnung).ToList();
        });
        // A null result from GetTdLock2 leaves an empty option list.
        var options = result ?? [];

        this.FilterGruppe.Options = options.ToArray();
    }

    public async Task loadFilterBezugOptions(UnitOfWork uow)
    {
        // Without COALESCE, a null surname or first name makes the whole Name null in SQL Server,
        // and it then becomes empty text below.
        var strSQL = "SELECT SeniorID as ID, Nachname + ' ' + Vorname AS Name FROM tblSenior ORDER BY Nachname, Vorname";

        var result = await uow.GetTdLock2(async c =>
        {
            var result = await c.QueryAsync(strSQL);
            return result.Select(x => new Entry
            {
                Id = (int)x.ID,
                Name = x.Name ?? string.Empty
            }).ToList();
        });
        var options = result ?? [];

        this.FilterBezugNamenOptions = options.ToArray();

        // ROW_NUMBER numbers the stations 1, 2, 3 in name order, so these ids are only row
        // positions and are not table keys.
        strSQL = "SELECT ROW_NUMBER() OVER(ORDER BY Station) AS ID, Station as Name FROM tblStation ORDER BY Station";

        result = await uow.GetTdLock2(async c =>
        {
            var result = await c.QueryAsync(strSQL);
            return result.Select(x => new Entry
            {
                Id = (int)x.ID,
                Name = x.Name ?? string.Empty
            }).ToList();
        });
        options = result;

        if (options != null)
        {
            this.FilterBezugStationOptions = options.ToArray();
        }
        else
        {
            this.FilterBezugStationOptions = [];
        }
    }

    /// <summary>
    /// Options are read once per instance, on the first fillListView run; a null result gives an
    /// empty list.
    /// </summary>
    private async Task loadFilterBeziehungOptions(UnitOfWork uow)
    {
        var strSQL = "SELECT Bezeichnung FROM tblBeziehungsBezeichnung ORDER BY Bezeichnung";
        var result = await uow.GetTdLock2(async c =>
        {
            var result = await c.QueryAsync(strSQL);
            return result.Select(x => x.Bezeichnung as string).ToList();
        });
        var options = result;
        if (options == null)
        {
            this.FilterBeziehung.Options = [];
        }
        else
        {
            this.FilterBeziehung.Options = options.ToArray();
        }
    }

    /// <summary>
    /// Item1 counts the person's rows in tblSeniorbezugspersonen and Item2 those in
    /// tblpflegerbezugspersonen; the result is null when no row comes back.
    /// </summary>
    public async Task<Tuple<int, int>?> GetCountOfBeziehungen()
    {
        var uow = await this._dataContext.GetUow();
        try
        {
            // PersonId is an int, so it goes into the SQL text as digits. For example, with
            // PersonId 12 both subqueries test BPersonID = 12.
            var strSQL = $"SELECT (select count(*) from tblSeniorbezugspersonen where BPersonID = {this.PersonId}) as AnzS, (select count(*) from tblpflegerbezugspersonen where BPersonID = {this.PersonId}) as AnzP";

            var result = await uow.GetTdLock2(async c =>
            {
                var result = await c.QueryAsync(strSQL);
                return result.Select(x => new Tuple<int, int>(x.AnzS, x.AnzP)).FirstOrDefault();
            });

            return result;
        }
        finally
        {
            uow.Dispose();
        }
    }

    /// <summary>
    /// Removes the tracked TblBezugspersonen row for the current PersonId and commits it; the unit
    /// of work is disposed even when Commit throws.
    /// </summary>
    public async Task DeleteBPerson()
    {
        var uow = await this._dataContext.GetUow();
        try
        {
            var entity = uow.Context.TblBezugspersonens.Where(x => x.BpersonId == this.PersonId).FirstOrDefault();
            uow.Context.Remove(entity);
            await uow.Commit();
        }
        finally
        {
            uow.Dispose();
        }
    }

    /// <summary>
    /// Reads the per-user setting and sets backing fields directly rather than the public setters,
    /// so restoring reruns no query and saves nothing. "-1" marks a checked box; filters missing
    /// from the string keep their defaults.
    /// </summary>
    private async Task LoadFilterFromSettings()
    {
        var filtersString = await this._settingService.Einstellung<string>("frmBPersonAuswahl:Filter", tdcEinstellung.tdcBenutzer);
        if (!string.IsNullOrEmpty(filtersString))
        {
            var filters = new BasPar(filtersString);
            var value = filters.adhGetItem<string>("chkGruppe");
            var value2 = filters.adhGetItem<string>("cboGruppe");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterGruppe.active = true;
                this.FilterGruppe.SelectedItem = value2;
            }

            value = filters.adhGetItem<string>("chkAnrede");
            value2 = filters.adhGetItem<string>("txtAnrede");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterAnrede.active = true;
                this.FilterAnrede.value = value2;
            }

            value = filters.adhGetItem<string>("chkNachname");
            value2 = filters.adhGetItem<string>("txtNachname");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterNachname.active = true;
                this.FilterNachname.value = value2;
            }

            value = filters.adhGetItem<string>("chkVorname");
            value2 = filters.adhGetItem<string>("txtVorname");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterVorname.active = true;
                this.FilterVorname.value = value2;
            }

            value = filters.adhGetItem<string>("chkOrt");
            value2 = filters.adhGetItem<string>("txtOrt");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterOrt.active = true;
                this.FilterOrt.value = value2;
            }

            value = filters.adhGetItem<string>("chkOhneBezug");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterOhBezug = true;
            }

            // cboStation fills the live Bezug value in either mode; the two parked slots are not
            // restored, so the other mode starts from its default.
            value = filters.adhGetItem<string>("chkBezugZu");
            value2 = filters.adhGetItem<string>("cboStation");
            var flag = filters.adhGetItem<string>("chkImHaus");
            var flag2 = filters.adhGetItem<string>("chkStation");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                FilterBezugBool = true;
                this.FilterBezugAuswahl = value2;
                this.FilterBezugImHaus = flag == "-1";
                this.FilterBezugStation = flag2 == "-1";
            }

            value = filters.adhGetItem<string>("chkBeziehung");
            value2 = filters.adhGetItem<string>("cboBeziehung");
            if (!string.IsNullOrEmpty(value) && value == "-1")
            {
                this.FilterBeziehung.active = true;
                this.FilterBeziehung.SelectedItem = value2;
            }

            value = filters.adhGetItem<string>("tglFilter");
            // Besides "-1", the extended-filter flag also accepts "Wahr".
            if (!string.IsNullOrEmpty(value) && (value == "-1" || value == "Wahr"))
            {
                this.ExtendedFilter = true;
            }
        }
    }

    /// <summary>
    /// Writes only active filters with their values, using the same keys LoadFilterFromSettings
    /// reads, so an inactive filter's value is lost on the next load.
    /// </summary>
    private async Task SaveFilterToSettings()
    {
        var filters = new BasPar();
        if (this.FilterGruppe.active)
        {
            filters.adhPutItem("chkGruppe", "-1");
            filters.adhPutItem("cboGruppe", this.FilterGruppe.SelectedItem);
        }

        if (this.FilterAnrede.active)
        {
            filters.adhPutItem("chkAnrede", "-1");
            filters.adhPutItem("txtAnrede", this.FilterAnrede.value);
        }

        if (this.FilterNachname.active)
        {
            filters.adhPutItem("chkNachname", "-1");
            filters.adhPutItem("txtNachname", this.FilterNachname.value);
        }

        if (this.FilterVorname.active)
        {
            filters.adhPutItem("chkVorname", "-1");
            filters.adhPutItem("txtVorname", this.FilterVorname.value);
        }

        if (this.FilterOrt.active)
        {
            filters.adhPutItem("chkOrt", "-1");
            filters.adhPutItem("txtOrt", this.FilterOrt.value);
        }

        if (this.FilterOhBezug)
        {
            filters.adhPutItem("chkOhneBezug", "-1");
        }

        if (this.FilterBezugBool)
        {
            filters.adhPutItem("chkBezugZu", "-1");
            // cboStation holds the chosen station or resident; LoadFilterFromSettings reads it in both modes.
            filters.adhPutItem("cboStation", this.FilterBezugAuswahl);
            if (this.FilterBezugImHaus)
            {
                filters.adhPutItem("chkImHaus", "-1");
            }

            if (this.FilterBezugStation)
            {
                filters.adhPutItem("chkStation", "-1");
            }
        }

        if (this.FilterBeziehung.active)
        {
            filters.adhPutItem("chkBeziehung", "-1");
            filters.adhPutItem("cboBeziehung", this.FilterBeziehung.SelectedItem);
        }

        if (this.ExtendedFilter)
        {
            filters.adhPutItem("tglFilter", "-1");
        }

        // Without a user name nothing is stored and the earlier saved filters stay in place.
        var username = await this._tdCurBenutzer.Benutzername();
        if (string.IsNullOrEmpty(username))
        {
            return;
        }

        var settingValue = filters.getStringForDb();
        await this._settingService.SaveEinstellung("frmBPersonAuswahl:Filter", tdcEinstellung.tdcBenutzer, settingValue, username);
    }

    /// <summary>
    /// The added row stays first only until the next fillListView, which replaces the list with
    /// query rows sorted by Nachname.
    /// </summary>
    public void AddEntryOnTop(Entry1 entry)
    {
        this.Entries = new Entry1[] { entry }.Concat(this.Entries)
           .ToArray();
        this.OnPropertyChanged(nameof(this.Entries));
    }
}
