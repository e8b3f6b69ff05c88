/*
 * Backs a selectable, filterable list of tblPfleger rows whose selection lives in the shared
 * StateContainer.PflegerId. The list loads lazily. The first read of Entries starts fillListView,
 * which on its first run reads the team and activity options and restores saved filters. On later
 * runs it saves the current filters instead. Filter setters reload the list by building a
 * parameterized SQL query, so the stored setting follows the latest filter state. TblPfleger
 * updates published through DataContext patch entry names in place, and Dispose undoes both
 * subscriptions made in the constructor.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dapper;
using Ixletor.App.Components;
using Ixletor.App.Helpers.Filters;
using Ixletor.App.Services;
using Ixletor.Db;
using Ixletor.Db.Services;

namespace Ixletor.App.Legacy;

#nullable disable

public class frmPflegerAuswahl : IDisposable, INotifyPropertyChanged, IHandleUpdate<Db.Models.TblPfleger>
{
    /// <summary>
    /// Null until the first fillListView has read the option lists. After that it holds a task that
    /// completes at the end of the first load, and being non-null is what sends later loads down
    /// the save branch instead of the load branch.
    /// </summary>
    private Task _initTask;

    private readonly StateContainer _stateContainer;
    private readonly DataContext _dataContext;
    private readonly tdSQLBenutzer _tdSQLBenutzer;
    private readonly ISettingService _settingService;
    private readonly tdCurBenutzer _tdCurBenutzer;

    /// <summary>
    /// Reads and writes go to the shared StateContainer, so a PflegerId change made there by other
    /// code also raises PropertyChanged here through _stateContainer_PropertyChanged.
    /// </summary>
    public int PflegerId
    {
        get => _stateContainer.PflegerId;
        set
        {
            if (_stateContainer.PflegerId != value)
            {
                _stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PflegerId, value));
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Derived from PflegerId and Entries rather than stored. The getter returns null when the
    /// selected id is not in the current list, for example after a filter hides it. Setting null
    /// clears the selection to 0.
    /// </summary>
    public Entry SelectedEntry
    {
        get { return Entries.Where(x => x.Id == PflegerId).FirstOrDefault(); }
        set
        {
            if (value != null)
            {
                if (value.Id != PflegerId) PflegerId = value.Id;
            }
            else
            {
                PflegerId = 0;
            }
        }
    }

    /// <summary>
    /// Starts as an empty array, so reads made before the first query finishes return empty rather
    /// than null.
    /// </summary>
    private Entry[] entries = [];

    public Entry[] Entries
    {
        get
        {
            // The first read starts loading without awaiting it and returns the still-empty array.
            // The private setter raises PropertyChanged once the query finishes, so bound views
            // refresh then.
            if (_initTask == null) fillListView();
            return entries;
        }
        private set
        {
            entries = value;
            OnPropertyChanged();
        }
    }

    public bool extendedFilters { get; set; } = false;

    /// <summary>
    /// Filters start inactive with "%" as their value. Under LIKE, "%" matches any non-null text,
    /// so switching a filter on without editing its value keeps every row that has a value.
    /// </summary>
    private FilterSelect Team { get; set; } = new() { active = false, Options = [], SelectedItem = "%" };
    private FilterText Surname = new() { active = false, value = "%" };
    private FilterText Forename = new() { active = false, value = "%" };
    private bool _filterAusgebelendet = false;
    private bool _filterLogin = false;
    private FilterSelect _activity { get; set; } = new() { active = false, Options = [], SelectedItem = "%" };
    /// <summary>
    /// Selects which base query in fillListView fills the second column. With "2", that column is
    /// the current group label.
    /// </summary>
    private string Spalte2 { get; set; } = "2";

    public frmPflegerAuswahl(StateContainer stateContainer, DataContext dataContext, tdSQLBenutzer tdSQLBenutzer,
        ISettingService settingService, tdCurBenutzer tdCurBenutzer)
    {
        _stateContainer = stateContainer;
        _dataContext = dataContext;
        _tdSQLBenutzer = tdSQLBenutzer;
        _settingService = settingService;
        _tdCurBenutzer = tdCurBenutzer;

        // Both subscriptions are removed in Dispose. Until then the state container and data
        // context keep calling into this instance.
        _stateContainer.PropertyChanged += _stateContainer_PropertyChanged;
        dataContext.Subscribe<Db.Models.TblPfleger>(this);
    }

    private void _stateContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(StateContainer.PflegerId)) OnPropertyChanged(nameof(PflegerId));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Dispose()
    {
        _dataContext.UnSubscribe<Db.Models.TblPfleger>(this);
        _stateContainer.PropertyChanged -= _stateContainer_PropertyChanged;
    }

    public string[] FilterTeamOptions => Team.Options;

    public bool FilterTeam
    {
        get => Team.active;
        set
        {
            if (Team.active != value)
            {
                Team.active = value;
                fillListView();
            }
        }
    }

    public string SelectedTeam
    {
        get => Team.SelectedItem;
        set
        {
            if (Team.SelectedItem != value)
            {
                Team.SelectedItem = value;
                fillListView();
            }
        }
    }

    /// <summary>
    /// Unlike most of the other filter setters, this one reloads even when the value is unchanged.
    /// </summary>
    public bool FilterSurname
    {
        get => Surname.active;
        set
        {
            Surname.active = value;
            fillListView();
        }
    }

    public string SurnameText
    {
        get => Surname.value;
        set
        {
            if (Surname.value != value)
            {
                Surname.value = value;
                fillListView();
            }
        }
    }

    public bool FilterForename
    {
        get => Forename.active;
        set
        {
            Forename.active = value;
            fillListView();
        }
    }

    public string ForenameText
    {
        get => Forename.value;
        set
        {
            if (Forename.value != value)
            {
                Forename.value = value;
                fillListView();
            }
        }
    }

    public bool FilterAusgebelendet
    {
        get => _filterAusgebelendet;
        set
        {
            if (_filterAusgebelendet != value)
            {
                _filterAusgebelendet = value;
                fillListView();
            }
        }
    }

    public bool FilterLogin
    {
        get => _filterLogin;
        set
        {
            if (_filterLogin != value)
            {
                _filterLogin = value;
                fillListView();
            }
        }
    }

    public string[] FilterActivityOptions => _activity.Options;

    public bool FilterActivity
    {
        get => _activity.active;
        set
        {
            if (_activity.active != value)
            {
                _activity.active = value;
                fillListView();
            }
        }
    }

    public string SelectedActivity
    {
        get => _activity.SelectedItem;
        set
        {
            if (_activity.SelectedItem != value)
            {
                _activity.SelectedItem = value;
                fillListView();
            }
        }
    }

    /// <summary>
    /// Builds the query from the base SELECT chosen by Spalte2 plus one AND-joined condition per
    /// active filter, runs it through a unit of work, and replaces Entries. Setters call it without
    /// awaiting, so only an awaited call guarantees the list is current.
    /// </summary>
    public async Task fillListView()
    {
        TaskCompletionSource tcsInit = null;
        if (_initTask == null)
        {
            await readTeamsFromDB();
            await readActivitysFromDB();

            tcsInit = new TaskCompletionSource();
            _initTask = tcsInit.Task;
            // LoadFilterFromSettings writes the backing fields directly, so restoring filters does
            // not set off nested reloads through the property setters.
            await LoadFilterFromSettings();
        }
        else
        {
            // Every reload after the first persists the filter state that produced it.
            SaveFilterToSettings();
        }

        using var uow = await _dataContext.GetUow();
        var strSQL = string.Empty;
        switch (Spalte2)
        {
            case "1":
                strSQL =
                    "SELECT   p.PflegerID, coalesce(p.Nachname,'') + ' ' + coalesce(p.Vorname,'') AS Name, p.Status, min(dIst.DienstKürzelID) as Spalte2 \nFROM tblPfleger p LEFT OUTER JOIN tblPflegerTeam pt RIGHT OUTER JOIN tblTeam t ON pt.TeamID = t.TeamID ON p.PflegerID = pt.PflegerID \nLEFT JOIN (SELECT dist.PflegerID, min(d.DienstKZ) as DienstKürzelID FROM tblPflegerDienst dist INNER JOIN qryhtblDatum h ON datediff(day,dist.vonDatum,h.von) = 0 INNER JOIN tblDienst d ON d.DienstID = dist.DienstID WHERE dist.Nummer=1 \nGROUP BY dist.PflegerID) dIst ON dIst.PflegerID = p.PflegerID ";
                break;
            case "2":
                strSQL =
                    "SELECT   p.PflegerID, coalesce(p.Nachname,'') + ' ' + coalesce(p.Vorname,'') AS Name, p.Status, (select top 1 gp.Bezeichnung from tblGruppePflegerZR gp inner join tblPflegerGruppeZR pg ON gp.GruppePflegerZRID = pg.GruppePflegerZRID where gp.Bereich & 8 <> 0 and pg.PflegerID = p.PflegerID and getdate() between pg.vonDatum and pg.bisDatum ) as Spalte2   FROM tblPfleger p LEFT OUTER JOIN tblPflegerTeam pt RIGHT OUTER JOIN tblTeam t ON pt.TeamID = t.TeamID ON p.PflegerID = pt.PflegerID ";
                break;
            case "3":
                strSQL =
                    "SELECT  p.PflegerID, coalesce(p.Nachname,'') + ' ' + coalesce(p.Vorname,'') AS Name, p.Status, max(coalesce(p1.Personalnummer,''))  as Spalte2  \nFROM tblPfleger p LEFT OUTER JOIN tblPfleger1 p1 ON p.PflegerID = p1.PflegerID LEFT OUTER JOIN tblPflegerTeam pt RIGHT OUTER JOIN tblTeam t ON pt.TeamID = t.TeamID ON p.PflegerID = pt.PflegerID ";
                break;
            default:
                strSQL =
                    "SELECT  p.PflegerID, coalesce(p.Nachname,'') + ' ' + coalesce(p.Vorname,'') AS Name, p.Status, null  as Spalte2  \nFROM tblPfleger p LEFT OUTER JOIN tblPflegerTeam pt RIGHT OUTER JOIN tblTeam t ON pt.TeamID = t.TeamID ON p.PflegerID = pt.PflegerID  ";
                break;
        }

        var filters = string.Empty;
        var parameters = new DynamicParameters();
        // Values are passed as Dapper parameters and used unchanged as LIKE patterns, so wildcards
        // must come from the user. SurnameText "Mü%" matches every Nachname starting with Mü,
        // while "Meier" matches only Meier. A null value becomes an empty pattern, which matches
        // only empty text.
        if (FilterTeam)
        {
            // The prefix is added only when an earlier condition exists, so the first active
            // filter carries no leading AND.
            if (filters.Length > 0) filters += " AND ";
            filters += "[t].[Teamname] like @team ";
            parameters.Add("team", SelectedTeam ?? string.Empty);
        }

        if (FilterSurname)
        {
            if (filters.Length > 0) filters += " AND ";
            filters += "[p].[Nachname] like @surname ";
            parameters.Add("surname", SurnameText ?? string.Empty);
        }

        if (FilterForename)
        {
            if (filters.Length > 0) filters += " AND ";
            filters += "[p].[Vorname] like @forename ";
            parameters.Add("forename", ForenameText ?? string.Empty);
        }

        if (FilterAusgebelendet)
        {
            if (filters.Length > 0) filters += " AND ";
            // Keeps only rows whose Status has bit 2 clear. Status 1 gives 1 & 2 = 0 and is kept;
            // Status 3 gives 3 & 2 = 2 and is dropped.
            filters += "[p].[Status] & 2  = 0 ";
        }

        if (FilterLogin)
        {
            if (filters.Length > 0) filters += " AND ";
            // In SQL Server, len of a null Benutzername is null and fails the comparison, so both
            // null and empty user names are excluded.
            filters += "len([p].[Benutzername]) > 0";
        }

        if (FilterActivity)
        {
            if (filters.Length > 0) filters += " AND ";
            // Uses the same group subquery as base query "2". A row passes when any group that is
            // current today and has Bereich bit 8 set has a label matching @activity.
            filters +=
                "exists (select * from tblGruppePflegerZR gp inner join tblPflegerGruppeZR pg ON gp.GruppePflegerZRID = pg.GruppePflegerZRID where gp.Bereich & 8 <> 0 and pg.PflegerID = p.PflegerID and getdate() between pg.vonDatum and pg.bisDatum and gp.Bezeichnung like @activity)";
            parameters.Add("activity", SelectedActivity ?? string.Empty);
        }

        if (!string.IsNullOrEmpty(filters)) strSQL += " WHERE " + filters;

        // Grouping collapses the duplicate rows the team join produces for a Pfleger in several
        // teams. The aggregates in queries "1" and "3" also need it.
        strSQL += "GROUP BY  p.PflegerID, p.Nachname, p.Vorname, p.Status  ORDER BY  p.Nachname, p.Vorname";

        // A null result is treated as an empty list.
        var items = await uow.GetTdLock2(async c =>
        {
            var lstResults = await c.QueryAsync(strSQL, parameters);
            // Rows arrive as dynamic objects. A null Name or Spalte2 becomes an empty string, so
            // entries never carry null text.
            return lstResults.Select(x => new Entry
            {
                Id = x.PflegerID, Name = x.Name ?? string.Empty, Spalte2 = x.Spalte2 ?? string.Empty
            }).ToList();
        });
        if (items == null) Entries = [];
        else Entries = items.ToArray();

        // tcsInit is only non-null on the first run. Completing it here marks _initTask as
        // finished after Entries has been filled.
        tcsInit?.SetResult();
    }

    private async Task readTeamsFromDB()
    {
        using var uow = await _dataContext.GetUow();

        var strSQL = "Select Teamname from tblTeam;";

        // A null query result leaves an empty options array rather than null.
        Team.Options = await uow.GetTdLock2(
            async c => (await c.QueryAsync(strSQL)).Select(x => new string(x.Teamname)).ToArray())
            ?? [];
    }

    private async Task readActivitysFromDB()
    {
        using var uow = await _dataContext.GetUow();

        var strSQL = "SELECT Tätigkeit FROM tblTätigkeit ORDER BY Tätigkeit";

        _activity.Options = await uow.GetTdLock2(
            async c => (await c.QueryAsync(strSQL)).Select(x => new string(x.Tätigkeit)).ToArray())
            ?? [];
    }

    /// <summary>
    /// Persists immediately but does not reload, since the flag affects only which filters are
    /// shown.
    /// </summary>
    public async Task toggleFilterView()
    {
        extendedFilters = !extendedFilters;
        await SaveFilterToSettings();
    }

    /// <summary>
    /// The selection and ContentKey are cleared before the reload, so no state still points at the
    /// deleted id.
    /// </summary>
    public async Task deletePfleger(IDialogManager dialogManager, int id)
    {
        await _tdSQLBenutzer.tdDeletePfleger(dialogManager, id);
        await _stateContainer.Apply(SetPropertyAction.Create<string>(x => x.ContentKey,
            string.Empty));
        await _stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PflegerId, 0));

        await fillListView();
    }

    /// <summary>
    /// Only Name is patched; Spalte2 and the sort order stay as they were until the next reload.
    /// Updates for ids not in the current list are ignored.
    /// </summary>
    public Task HandleUpdate(Db.Models.TblPfleger entity)
    {
        var entry = Entries.Where(x => x.Id == entity.PflegerId).FirstOrDefault();
        if (entry != null)
        {
            entry.Name = entity.Nachname + " " + entity.Vorname;
            OnPropertyChanged(nameof(Entries));
        }

        return Task.CompletedTask;
    }

    private async Task LoadFilterFromSettings()
    {
        // The setting is stored per current user under a fixed key. A missing or empty value
        // leaves every filter at its default.
        var savedFilter = await _settingService.Einstellung<string>("frmPflegerAuswahl:Filter", tdcEinstellung.CurBenutzer);
        if (!string.IsNullOrEmpty(savedFilter))
        {
            BasPar filters = new(savedFilter);
            var strFilter = filters.adhGetItem<string>("chkTeam");
            var strSelectedTeam = filters.adhGetItem<string>("cboTeam");
            // A flag counts as checked only when stored as "-1". Any other value leaves that
            // filter inactive with its default value.
            if (!string.IsNullOrEmpty(strFilter) && strFilter == "-1")
            {
                Team.active = true;
                Team.SelectedItem = strSelectedTeam;
            }

            strFilter = filters.adhGetItem<string>("chkNachname");
            strSelectedTeam = filters.adhGetItem<string>("txtNachname");
            if (!string.IsNullOrEmpty(strFilter) && strFilter == "-1")
            {
                Surname.active = true;
                Surname.value = strSelectedTeam;
            }

            strFilter = filters.adhGetItem<string>("chkVorname");
            strSelectedTeam = filters.adhGetItem<string>("txtVorname");
            if (!string.IsNullOrEmpty(strFilter) && strFilter == "-1")
            {
                Forename.active = true;
                Forename.value = strSelectedTeam;
            }

            strFilter = filters.adhGetItem<string>("chkAusblenden");
            if (!string.IsNullOrEmpty(strFilter) && strFilter == "-1") _filterAusgebelendet = true;
            strFilter = filters.adhGetItem<string>("chkLogin");
            if (!string.IsNullOrEmpty(strFilter) && strFilter == "-1") _filterLogin = true;

            strFilter = filters.adhGetItem<string>("chkTätigkeit");
            strSelectedTeam = filters.adhGetItem<string>("cboTätigkeit");
            if (!string.IsNullOrEmpty(strFilter) && strFilter == "-1")
            {
                _activity.active = true;
                _activity.SelectedItem = strSelectedTeam;
            }

            strFilter = filters.adhGetItem<string>("tglFilter");
            // Accepts "Wahr" in addition to "-1".
            if (!string.IsNullOrEmpty(strFilter) && (strFilter == "-1" || strFilter == "Wahr")) extendedFilters = true;
        }
    }

    /// <summary>
    /// Writes only active filters. An inactive filter's text is therefore not kept, and after the
    /// next load that filter comes back with its default "%" value.
    /// </summary>
    private async Task SaveFilterToSettings()
    {
        BasPar filters = new();
        if (Team.active)
        {
            filters.adhPutItem("chkTeam", "-1");
            filters.adhPutItem("cboTeam", Team.SelectedItem);
        }

        if (Surname.active)
        {
            filters.adhPutItem("chkNachname", "-1");
            filters.adhPutItem("txtNachname", Surname.value);
        }

        if (Forename.active)
        {
            filters.adhPutItem("chkVorname", "-1");
            filters.adhPutItem("txtVorname", Forename.value);
        }

        if (_filterAusgebelendet) filters.adhPutItem("chkAusblenden", "-1");
        if (_filterLogin) filters.adhPutItem("chkLogin", "-1");

        if (_activity.active)
        {
            filters.adhPutItem("chkTätigkeit", "-1");
            filters.adhPutItem("cboTätigkeit", _activity.SelectedItem);
        }

        if (extendedFilters) filters.adhPutItem("tglFilter", "-1");

        var user = await _tdCurBenutzer.Benutzername();
        // Nothing is saved when no user name is available, so the settings keep their previous
        // value.
        if (string.IsNullOrEmpty(user)) return;
        var saveString = filters.getStringForDb();

        await _settingService.SaveEinstellung("frmPflegerAuswahl:Filter", tdcEinstellung.CurBenutzer, saveString, user);
    }

    /// <summary>
    /// Prepends without querying the database. The entry only stays until the next reload, which
    /// may drop or reorder it according to the filters and ORDER BY.
    /// </summary>
    public void AddEntryOnTop(Entry entry)
    {
        Entries = new Entry[] { entry }.Concat(Entries).ToArray();
        OnPropertyChanged(nameof(Entries));
    }
}
