/*
 * Backs a filterable list of seniors whose filters (station, group, surname, forename, gender,
 * reference person, in-house, a status-bit filter) rebuild the list through fillListView when
 * changed. fillListView assembles a SQL query from the active filters, runs it through Dapper and
 * publishes the rows as Entries. The first call loads dropdown options, restores the saved filters
 * and sets _initTask; later calls save the current filters instead. The selected senior lives in
 * the shared StateContainer, whose SeniorId changes are relayed as PropertyChanged. TblSenior
 * updates from the DataContext patch names in place, and Dispose removes both subscriptions.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Ixletor.App.Helpers.Filters;
using Ixletor.App.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Entry = Ixletor.App.Helpers.Filters.Entry;

namespace Ixletor.App.Legacy;

public class frmSeniorAuswahl : IDisposable, INotifyPropertyChanged, IHandleUpdate<TblSenior>
{
    /// <summary>
    /// Stays null until the first fillListView call assigns it. Entries uses the null check to
    /// trigger the first load, and fillListView uses it to choose between loading filters and
    /// saving them.
    /// </summary>
    private Task _initTask;
    private readonly DataContext _dataContext;
    private readonly StateContainer _stateContainer;
    private readonly ISettingService _settingService;
    private readonly tdCurBenutzer _tdCurBenutzer;
    /// <summary>
    /// Only toggled and persisted here, under the key tglFilter; it adds nothing to the list query.
    /// </summary>
    public bool extendedFilters;

    private bool _in_house;
    private bool _showed;
    /// <summary>
    /// Starts empty so bindings read an empty list before the first query returns.
    /// </summary>
    private Entry[] entries = Array.Empty<Entry>();

    /// <summary>
    /// Derived from SeniorId on every read rather than stored, so it returns null when the selected
    /// id is not in the current list. Setting null resets the selection to 0, and setting an entry
    /// whose id already matches changes nothing.
    /// </summary>
    public Entry SelectedEntry
    {
        get => Entries.Where(x => x.Id == SeniorId).FirstOrDefault();
        set
        {
            if (value != null)
            {
                if (value.Id != SeniorId) SeniorId = value.Id;
            }
            else
            {
                SeniorId = 0;
            }
        }
    }

    /// <summary>
    /// '%' is the SQL LIKE wildcard, so activating this filter without choosing a station still
    /// drops seniors whose current station is null.
    /// </summary>
    public FilterSelect Station = new()
    {
        active = false,
        SelectedItem = "%",
        Options = Array.Empty<string>()
    };

    /// <summary>
    /// Toggling the flag always re-queries, even if the value is unchanged, while the selection
    /// setters below re-query only on an actual change.
    /// </summary>
    public bool FilterStation
    {
        get { return Station.active; }
        set
        {
            Station.active = value;
            fillListView();
        }
    }

    public string SelectedStation
    {
        get { return Station.SelectedItem; }
        set
        {
            if (Station.SelectedItem != value)
            {
                Station.SelectedItem = value;
                fillListView();
            }
        }
    }

    public FilterSelect Gruppe = new()
    {
        active = false,
        SelectedItem = "%",
        Options = Array.Empty<string>()
    };

    public bool FilterGruppe
    {
        get { return Gruppe.active; }
        set
        {
            Gruppe.active = value;
            fillListView();
        }
    }

    public string GroupId
    {
        get { return Gruppe.SelectedItem; }
        set
        {
            if (Gruppe.SelectedItem != value)
            {
                Gruppe.SelectedItem = value;
                fillListView();
            }
        }
    }

    private FilterText Surname = new()
    {
        active = false,
        value = "%"
    };

    public bool FilterSurname
    {
        get { return Surname.active; }
        set
        {
            Surname.active = value;
            fillListView();
        }
    }

    public string SurnameText
    {
        get { return Surname.value; }
        set
        {
            if (Surname.value != value)
            {
                Surname.value = value;
                fillListView();
            }
        }
    }

    private FilterText Forename = new()
    {
        active = false,
        value = "%"
    };

    public bool FilterForename
    {
        get { return Forename.active; }
        set
        {
            Forename.active = value;
            fillListView();
        }
    }

    public string ForenameText
    {
        get { return Forename.value; }
        set
        {
            if (Forename.value != value)
            {
                Forename.value = value;
                fillListView();
            }
        }
    }

    /// <summary>
    /// Unlike the other selects it starts at 'w' rather than '%', so activating it without a choice
    /// filters on that exact value.
    /// </summary>
    public FilterSelect Gender = new()
    {
        active = false,
        SelectedItem = "w",
        Options = Array.Empty<string>()
    };

    public bool FilterGender
    {
        get { return Gender.active; }
        set
        {
            Gender.active = value;
            fillListView();
        }
    }

    public string SelectedGender
    {
        get { return Gender.SelectedItem; }
        set
        {
            if (Gender.SelectedItem != value)
            {
                Gender.SelectedItem = value;
                fillListView();
            }
        }
    }

    /// <summary>
    /// This flag and Showed have no separate value: setting either to true adds a fixed condition
    /// in fillListView.
    /// </summary>
    public bool inHouse
    {
        get => _in_house;
        set
        {
            _in_house = value;
            fillListView();
        }
    }

    public bool Showed
    {
        get => _showed;
        set
        {
            _showed = value;
            fillListView();
        }
    }

    /// <summary>
    /// Matched in fillListView against surname and forename joined the same way as the option texts
    /// built in fillReferencePerson, so a chosen option string matches itself under LIKE.
    /// </summary>
    public FilterSelect ReferencePreson = new()
    {
        active = false,
        SelectedItem = "%",
        Options = Array.Empty<string>()
    };

    public bool FilterReferencePreson
    {
        get { return ReferencePreson.active; }
        set
        {
            ReferencePreson.active = value;
            fillListView();
        }
    }

    public string SelectedReferencePreson
    {
        get { return ReferencePreson.SelectedItem; }
        set
        {
            if (ReferencePreson.SelectedItem != value)
            {
                ReferencePreson.SelectedItem = value;
                fillListView();
            }
        }
    }

    /// <summary>
    /// Registers for TblSenior updates and StateContainer changes; Dispose undoes both, so an
    /// instance keeps receiving callbacks until it is disposed.
    /// </summary>
    public frmSeniorAuswahl(
        StateContainer stateContainer,
        DataContext dataContext,
        ISettingService settingService,
        tdCurBenutzer tdCurBenutzer
    )
    {
        _dataContext = dataContext;
        _stateContainer = stateContainer;
        _settingService = settingService;
        _tdCurBenutzer = tdCurBenutzer;
        dataContext.Subscribe<TblSenior>(this);
        _stateContainer.PropertyChanged += StateContainer_PropertyChanged;
    }

    private void StateContainer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the SeniorId change is relayed, re-raised under this class's own property name so
        // bindings on SeniorId refresh when another component changes the selection.
        if (e.PropertyName == nameof(StateContainer.SeniorId)) OnPropertyChanged(nameof(SeniorId));
    }

    /// <summary>
    /// Reads straight from the shared state; the setter starts an update only when the value
    /// differs from the stored one.
    /// </summary>
    public int SeniorId
    {
        get => _stateContainer.SeniorId;
        set
        {
            if (_stateContainer.SeniorId != value) SetSeniorId(value);
        }
    }

    /// <summary>
    /// Raises SeniorId only after the StateContainer has applied the new value, so listeners
    /// reading it see the updated id.
    /// </summary>
    private async Task SetSeniorId(int value)
    {
        await _stateContainer.Apply(SetPropertyAction.Create<int>(x => x.SeniorId, value));

        OnPropertyChanged(nameof(SeniorId));
    }

    public Entry[] Entries
    {
        get
        {
            // Reading Entries before any load starts fillListView and returns the current array at
            // once; the setter raises PropertyChanged when the rows arrive.
            if (_initTask == null) fillListView();

            return entries;
        }
        private set
        {
            entries = value;
            OnPropertyChanged(nameof(Entries));
        }
    }

    /// <summary>
    /// Only seniors already in the list are touched: the name is rebuilt from Nachname and Vorname
    /// alone. New seniors or changed filter matches show up only on the next fillListView.
    /// </summary>
    public async Task HandleUpdate(TblSenior entity)
    {
        var existing = Entries.Where(x => x.Id == entity.SeniorId).FirstOrDefault();

        if (existing != null)
        {
            existing.Name = $"{entity.Nachname} {entity.Vorname}";

            // The array reference is unchanged, so the event is raised explicitly to make bindings
            // re-read the mutated entry.
            OnPropertyChanged(nameof(Entries));
        }
    }

    private async void readStationenFromDB()
    {
        using var uow = await _dataContext.GetUow();
        //read names of stations 
        var strSQL = "Select Station From tblStation;";

        // A null result from GetTdLock2 falls back to an empty array, so Options is not left null.
        this.Station.Options = await uow.GetTdLock2(async c =>
        {
            var all = await SqlMapper.QueryAsync(c, strSQL);
            return all.Select(x => (string)x.Station).ToArray();
        }) ?? Array.Empty<string>();
    }

    private async void readGruppenFromDB()
    {
        using var uow = await _dataContext.GetUow();
        //read names of groups 
        var strSQL = "Select g.Bezeichnung as Name, g.GruppeSeniorID as ID From tblGruppeSenior As g;";

        // Only the group names are kept as options; the selected ID column is dropped and null
        // names become empty strings.
        this.Gruppe.Options = await uow.GetTdLock2(async c =>
        {
            var all = await SqlMapper.QueryAsync(c, strSQL);
            return all.Select(x => (string)x.Name ?? string.Empty).ToArray();
        }) ?? Array.Empty<string>();
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Flips the flag and persists it together with the current filter state, without re-querying
    /// the list.
    /// </summary>
    public async Task toggleFilterView()
    {
        if (extendedFilters)
            extendedFilters = false;
        else
            extendedFilters = true;
        await SaveFilterToSettings();
    }

    public async Task fillReferencePerson()
    {
        using var uow = await _dataContext.GetUow();
        // Null name parts become empty strings and are joined by one space, ordered by surname
        // then forename; for example Nachname X with Vorname null gives 'X '.
        var           strSQL = "Select tbl.BPersonID as ID, coalesce(tbl.Nachname,'') + ' ' + coalesce(tbl.Vorname,'') AS Name " +
                     "from tblBezugspersonen as tbl Order By tbl.Nachname, tbl.Vorname;";

        ReferencePreson.Options = await uow.GetTdLock2(async c =>
        {
            var all = (await SqlMapper.QueryAsync(c, strSQL));
            return all.Select(x => (string)x.Name ?? string.Empty).ToArray();
        }) ?? Array.Empty<string>();
    }

    /// <summary>
    /// Runs three blocking checks on one unit of work and stops at the first that finds data,
    /// showing a message and returning false. Only when all pass is the senior deleted, after which
    /// orphaned reference persons are offered for deletion and true is returned.
    /// </summary>
    public async Task<bool> checkIfClientCanBeRemoved(int id, IDialogManager dialogManager)
    {
        //Check, if id is referenced
        using var uow = await _dataContext.GetUow();

        // DateDiff counts day boundaries from vonDatum to now, so an assignment starting yesterday
        // yields 1 and blocks, while one starting today (0) or later (negative) does not.
        var strSQL = "SELECT top 1 sb.BelegungID " +
                     "FROM tblSeniorBelegung sb " +
                     $"WHERE sb.SeniorID = {id} " +
                     "AND DateDiff(day,sb.vonDatum,GetDate()) > 0";

        var fdb = await uow.GetTdLock2(async c =>
        {
            var all = (await SqlMapper.QueryAsync(c, strSQL));
            if (!all.Any()) return false;

            return true;
        });

        if (fdb)
        {
            await dialogManager.Show(
                "Diese Klientin / Dieser Klient kann nicht aus der Datenbank gelöscht werden! Es ist noch eine Belegung zugeordnet.",
                DialogResult.ok);
            return false;
        }


        // The union returns a row if either a DFN row with Status bit value 2 clear or any report
        // exists; only existence is tested, so the returned ID does not matter.
        strSQL = "SELECT top 1 d.DFNID as ID " +
                 "FROM tblDFN d " +
                 $"WHERE d.SeniorID = {id} " +
                 "AND d.Status & 2 = 0 " +
                 "union " +
                 "SELECT top 1 b.BerichtID as ID FROM tblBericht b " +
                 $"WHERE b.SeniorID = {id}";

        var dc = await uow.GetTdLock2(async c =>
        {
            var all = (await SqlMapper.QueryAsync(c, strSQL));
            if (!all.Any()) return false;

            return true;
        });

        if (dc)
        {
            await dialogManager.Show(
                "Diese Klientin / Dieser Klient kann nicht aus der Datenbank gelöscht werden! Es wurden bereits Durchführungsnachweise oder Berichte dokumentiert.",
                DialogResult.ok);
            return false;
        }


        strSQL = "SELECT top 1 s2.SeniorID as ID FROM tblSenior2 s2 " +
                 $"WHERE s2.SeniorID = {id}";


        var ok = await uow.GetTdLock2(async c =>
        {
            var all = (await SqlMapper.QueryAsync(c, strSQL));
            if (!all.Any()) return false;

            return true;
        });


        if (ok)
        {
            await dialogManager.Show(
                "Diese Klientin / Dieser Klient kann nicht aus der Datenbank gelöscht werden! Es wurden bereits Daten in der Anamnese oder im Datenblatt eingetragen.",
                DialogResult.ok);
            return false;
        }


        // Finds the client's reference persons with no row in tblPflegerBezugspersonen and no link
        // to any other client; each LEFT JOIN paired with an IS NULL test keeps only rows without
        // a match.
        strSQL = $"SELECT sb.BPersonID FROM " +
                 // Alle Bezugspersonen des Klienten
                 $"(SELECT BPersonID FROM tblSeniorBezugspersonen WHERE SeniorID = {id}) sb " +
                 // Alle, die auch Pfleger sind, müssen als erstes gefiltert werden
                 $"LEFT JOIN tblPflegerBezugspersonen bp ON sb.BPersonID = bp.BPersonID " +
                 // Alle, die bei anderen Klienten eingetragen sind
                 $"LEFT JOIN (SELECT BPersonID FROM tblSeniorBezugspersonen WHERE NOT SeniorID = {id}) sb1 " +
                 $"ON sb.BPersonID = sb1.BPersonID " +
                 $"WHERE sb1.BPersonID is NULL AND bp.BPersonID is NULL";

        var bpersons = await uow.GetTdLock2(async con =>
        {
            var all = (await SqlMapper.QueryAsync(con, strSQL));

            // No candidates yields an empty array, which later skips the dialog.
            if (!all.Any()) return Array.Empty<int>();

            return all.Select(x => (int)x.BPersonID).ToArray();
        });


        // The shared selection is set to 0 before removal, so nothing keeps the deleted id as
        // selected.
        await _stateContainer.Apply(SetPropertyAction.Create<int>(x => x.SeniorId, 0));
        // SingleAsync throws when no row or more than one row has this id, so the delete never
        // targets a guessed row.
        var d = await uow.GetTdLock(() => uow.Context.TblSeniors.Where(x => x.SeniorId == id).SingleAsync());
        uow.Context.Remove(d);

        await uow.Commit();


        // Without orphaned reference persons the list is reloaded and the method returns at once.
        if (bpersons.Length == 0)
        {
            await fillListView();
            return true;
        }

        var dcd = new DialogComponentContent<AdressDeleteComponent>();

        // The dialog receives the candidate ids and is awaited until it closes; only then is the
        // list reloaded.
        var displaytask = dialogManager.Show(dcd, DialogResult.none);
        dcd.Content.BPersonsToDeleteID = bpersons.ToList();
        await displaytask;

        await fillListView();

        return true;
    }

    /// <summary>
    /// On the first call loads the station and group options without awaiting them, awaits the
    /// reference-person options and the saved filters, then sets _initTask. Later calls persist the
    /// current filters instead.
    /// </summary>
    public async Task fillListView()
    {
        TaskCompletionSource initCompletion = null;

        if (_initTask == null)
        {
            //read stations to dropdown
            readStationenFromDB();

            //read groups to dropdown
            readGruppenFromDB();

            //read reference presons to dropdown
            
            await fillReferencePerson();

            await LoadFilterFromSettings();

            initCompletion = new TaskCompletionSource();
            _initTask = initCompletion.Task;
        }
        else
        {
            SaveFilterToSettings();
        }

        // Chooses the second column from an app setting: '1' SeniorenNummer, '2' SeniorenNummer1,
        // '0' none, and '3' or any other value the room from today's occupancy.
        var spalte2Val = await _settingService.Einstellung<string>("frmSeniorAuswahlSpalte2",
            tdcEinstellung.DatamodulAppSettings);

        var spalte2Sql = spalte2Val switch
        {
            "3" => "aktBel.Zimmer",
            "1" => "s.SeniorenNummer",
            "2" => "s.SeniorenNummer1",
            "0" => "",
            _   => "aktBel.Zimmer"
        };

        var wherecond = string.Empty;
        // Formatted as yyyyMMdd for fnTdSeniorBelegung, so aktBel holds each senior's occupancy as
        // of today.
        var monthDT = DateTime.Now;
        var parameters = new DynamicParameters();

        using var uow = await _dataContext.GetUow();

        // When a Rufname exists it is shown in single quotes between the names: Nachname X,
        // Rufname Y, Vorname Z gives X 'Y' Z, otherwise X Z. With setting '0' a literal 0 fills
        // Spalte2.
        var strSQL = $"SELECT s.SeniorID, case when len(coalesce(s.Rufname,'')) > 0 then \n" +
                     $"               coalesce(s.Nachname,'') + ' ''' + s.Rufname + ''' ' + coalesce(s.Vorname,'') else \n" +
                     $"               coalesce(s.Nachname,'') + ' ' + coalesce(s.Vorname,'') end AS Name, \n" +
                     $"{(!string.IsNullOrEmpty(spalte2Sql) ? spalte2Sql : "0")} as Spalte2,\n" +
                     $"        s.Status, max(s1.geschlecht) as geschlecht \n" +
                     $"        FROM tblSenior s \n" +
                     $"        LEFT OUTER JOIN fnTdSeniorBelegung('{monthDT:yyyyMMdd}') aktBel ON s.SeniorID = aktBel.SeniorID \n" +
                     $"        LEFT OUTER JOIN tblSenior1 s1 ON s.SeniorID = s1.SeniorID \n" +
                     $"        LEFT OUTER JOIN tblSeniorGruppe sg ON s.SeniorID = sg.SeniorID \n" +
                     $"        LEFT OUTER JOIN tblGruppeSenior gs ON gs.GruppeSeniorID = sg.GruppeSeniorID ";

        // The reference-person filter is an inner join rather than a WHERE condition, grouped by
        // SeniorID so a senior with several matching persons still yields one row.
        if (ReferencePreson.active)
        {
            strSQL += $"INNER JOIN (SELECT SeniorID FROM tblSeniorBezugspersonen sb0 " +
                      $"INNER JOIN tblBezugspersonen b0 ON sb0.BPersonID = b0.BPersonID " +
                      $"WHERE coalesce(b0.Nachname,'') + ' ' + coalesce(b0.Vorname,'') like @referencePerson " +
                      $"GROUP BY SeniorID) sb ON s.SeniorID = sb.SeniorID ";
            parameters.Add("referencePerson", ReferencePreson.SelectedItem);
        }

        // Each active filter appends a LIKE condition joined with AND and passes its value as a
        // Dapper parameter; a value without wildcards matches exactly, while % in it matches as a
        // pattern.
        if (Station.active)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            wherecond += "aktBel.Station like @station ";
            parameters.Add("station", SelectedStation);
        }

        if (Gruppe.active)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            wherecond += "gs.Bezeichnung like @gruppe ";
            parameters.Add("gruppe", Gruppe.SelectedItem);
        }

        if (Surname.active)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            wherecond += "s.Nachname like @surname ";
            parameters.Add("surname", Surname.value);
        }

        if (Forename.active)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            wherecond += "s.Vorname like @forename ";
            parameters.Add("forename", Forename.value);
        }

        if (Gender.active)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            wherecond += "s1.geschlecht like @gender ";
            parameters.Add("gender", Gender.SelectedItem);
        }

        if (_in_house)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            // Keeps seniors with an occupancy today whose imaginaer flag is 0.
            wherecond += "((Not aktBel.BelegungID Is Null) and (aktBel.imaginaer = 0))";
        }

        if (_showed)
        {
            if (wherecond.Length > 0) wherecond += " AND ";

            // Keeps seniors whose Status has bit value 2 clear: Status 1 is kept and Status 3
            // excluded.
            wherecond += "s.Status & " + 2.ToString() + "  = 0 ";
        }

        if (wherecond.Length > 0)
            strSQL += " WHERE " + wherecond;

        // Grouping by every non-aggregated column, with geschlecht taken as max, collapses the
        // duplicate rows produced by the group joins into one per senior. With setting '0' the
        // second column is left out of the grouping.
        strSQL += $"GROUP BY s.SeniorID, s.Nachname, s.Vorname, s.Rufname, {(!string.IsNullOrEmpty(spalte2Sql) ? $"{spalte2Sql}," : "")} s.Status ";
        strSQL += "ORDER BY s.Nachname, s.Vorname ";

        var result = await uow.GetTdLock2(async c =>
        {
            var all = (await SqlMapper.QueryAsync(c, strSQL, parameters));

            return all.Select(x => new Entry
            {
                Id = (int)x.SeniorID,
                Name = (string)x.Name ?? string.Empty,
                Spalte2 = Convert.ToString((object)x.Spalte2) ?? string.Empty
            }).ToList();
        });

        // A null result from GetTdLock2 yields an empty list rather than null.
        if (result == null)
            this.Entries = Array.Empty<Entry>();
        else
            this.Entries = result.ToArray();

        // Prunes the shared selection to ids still shown: in multi-select mode SeniorIds [4, 7]
        // with only 7 listed becomes [7]; otherwise a selected id missing from the list resets to
        // 0.
        if (_stateContainer.IsSeniorMultiSelect)
        {
            var idsToSelect = this.Entries.Where(x => _stateContainer.SeniorIds.Contains(x.Id)).Select(x => x.Id).ToArray();
            await _stateContainer.Apply(SetPropertyAction.Create<int[]>(x => x.SeniorIds, idsToSelect));
        }
        else 
        {
            if (this.Entries.All(x => x.Id != _stateContainer.SeniorId))
                await _stateContainer.Apply(SetPropertyAction.Create<int>(x => x.SeniorId, 0));
        }

        // Only the run that created _initTask completes it; later runs pass null here.
        initCompletion?.SetResult();
    }

    /// <summary>
    /// Reads the per-user string written by SaveFilterToSettings and activates each filter whose
    /// chk key holds '-1', taking its value from the paired cbo or txt key. Filters absent from the
    /// string keep their current state. Most filters are set on the fields and start no query, but
    /// inHouse and Showed go through their setters, which call fillListView.
    /// </summary>
    private async Task LoadFilterFromSettings()
    {
        var strFilter = await this._settingService.Einstellung<string>("frmSeniorAuswahl:Filter", tdcEinstellung.DatamodulUserSettings);

        if (!string.IsNullOrEmpty(strFilter))
        {
            var boxValues = new BasPar(strFilter);
            var checkBoxEnabled = boxValues.adhGetItem<string>("chkStation");
            var comboBoxValue = boxValues.adhGetItem<string>("cboStation");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.Station.active = true;
                this.Station.SelectedItem = comboBoxValue;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkGruppe");
            comboBoxValue = boxValues.adhGetItem<string>("cboGruppeSenior");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.Gruppe.active = true;
                this.Gruppe.SelectedItem = comboBoxValue;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkNachname");
            var textBoxValue = boxValues.adhGetItem<string>("txtNachname");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.Surname.active = true;
                this.Surname.value = textBoxValue;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkVorname");
            textBoxValue = boxValues.adhGetItem<string>("txtVorname");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.Forename.active = true;
                this.Forename.value = textBoxValue;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkGeschlecht");
            comboBoxValue = boxValues.adhGetItem<string>("cboGeschlecht");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.Gender.active = true;
                this.Gender.SelectedItem = comboBoxValue;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkHaus");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.inHouse = true;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkAusblenden");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.Showed = true;
            };

            checkBoxEnabled = boxValues.adhGetItem<string>("chkBezugZu");
            comboBoxValue = boxValues.adhGetItem<string>("cboBezugZu");

            if (!string.IsNullOrEmpty(checkBoxEnabled) && checkBoxEnabled == "-1")
            {
                this.ReferencePreson.active = true;
                this.ReferencePreson.SelectedItem = comboBoxValue;
            };
            

            var toggleExtendetFilterCheckboxEnabled = boxValues.adhGetItem<string>("tglFilter");
            if (!string.IsNullOrEmpty(toggleExtendetFilterCheckboxEnabled) && toggleExtendetFilterCheckboxEnabled == "-1")
            {
                this.extendedFilters = true;
            }
        }
    }

    /// <summary>
    /// Writes only active filters, each as a '-1' flag plus its value, so inactive ones are absent
    /// and keep their defaults when loaded. Nothing is saved when no user name is available.
    /// </summary>
    private async Task SaveFilterToSettings()
    {
        var filters = new BasPar();

        if (this.Station.active)
        {
            filters.adhPutItem("chkStation", "-1");
            filters.adhPutItem("cboStation", this.Station.SelectedItem);
        }

        if (this.Gruppe.active)
        {
            filters.adhPutItem("chkGruppe", "-1");
            filters.adhPutItem("cboGruppeSenior", this.Gruppe.SelectedItem);
        }

        if (this.Surname.active)
        {
            filters.adhPutItem("chkNachname", "-1");
            filters.adhPutItem("txtNachname", this.Surname.value);
        }

        if (this.Forename.active)
        {
            filters.adhPutItem("chkVorname", "-1");
            filters.adhPutItem("txtVorname", this.Forename.value);
        }

        if (this.Gender.active)
        {
            filters.adhPutItem("chkGeschlecht", "-1");
            filters.adhPutItem("cboGeschlecht", this.Gender.SelectedItem);
        }

        if (this.inHouse)
        {
            filters.adhPutItem("chkHaus", "-1");
        };

        if (this.Showed)
        {
            filters.adhPutItem("chkAusblenden", "-1");
        };

        if (this.ReferencePreson.active)
        {
            filters.adhPutItem("chkBezugZu", "-1");
            filters.adhPutItem("cboBezugZu", this.ReferencePreson.SelectedItem);
        }

        if (this.extendedFilters)
        {
            filters.adhPutItem("tglFilter", "-1");
        }

        string? user = await _tdCurBenutzer.Benutzername();

        if (string.IsNullOrEmpty(user))
            return;

        var filterString = filters.getStringForDb();

        await this._settingService.SaveEinstellung("frmSeniorAuswahl:Filter", tdcEinstellung.DatamodulUserSettings, filterString, user);
    }

    /// <summary>
    /// Undoes both registrations made in the constructor.
    /// </summary>
    public void Dispose()
    {
        _dataContext.UnSubscribe<TblSenior>(this);
        _stateContainer.PropertyChanged -= StateContainer_PropertyChanged;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Prepends without querying, so the entry stays first until the next fillListView re-sorts by
    /// surname and forename.
    /// </summary>
    public void addEntryOnTop(Entry entry)
    {
        this.Entries = [entry, ..this.Entries];
        OnPropertyChanged(nameof(Entries));
    }
}
