/*
 * Lets the user pick one of several occupancy reports, set its inputs (stations, dates, care-level
 * system, grouping and extra options), and preview it as a PDF. OnInitializedAsync loads stations,
 * care-level systems and grouping names through one unit of work, which is kept until OnDispose.
 * The property setters that the form binds to call updateDescription, so report_description
 * follows the inputs while automatic mode is on. Changing the selected report also resets the
 * detail depth and switches senior multi-select in the shared stateContainer. showPreview checks
 * the inputs, builds one query with protobuf Timestamps, registers it with the report repository
 * and opens the PDF URL in a dialog.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Metadata.Ecma335;
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Google.Protobuf.WellKnownTypes;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;
using BlazorContextMenu;

namespace Ixletor.App.Features.SfrmDrucken;
public partial class SfrmDruckenStation : StateFullComponentBase
{
    #region Services
    /// <summary>
    /// Supplies the unit of work in OnInitializedAsync and is also passed to
    /// ReportRepository.Register in showPreview.
    /// </summary>
    [Inject] DataContext dataContext { get; set; }
    [Inject] ReportContextRepository ReportRepository { get; set; }
    [Inject] NavigationManager navigationManager { get; set; }
    /// <summary>
    /// Cascaded from an ancestor component and used both for validation messages and for the PDF
    /// preview dialog.
    /// </summary>
    [CascadingParameter] public IDialogManager dialogManager { get; set; }

    #endregion

    /// <summary>
    /// Opened in OnInitializedAsync and disposed in OnDispose. The ??= keeps an already opened unit
    /// of work if initialization runs again.
    /// </summary>
    private UnitOfWork? _uow;
    private List<TblPflegeStufeSystem> _stufeSystems;
    /// <summary>
    /// Loaded once, sorted by Station. StationIndexSelect indexes into this list, and the selected
    /// stations are the same object references.
    /// </summary>
    private List<TblStation> _stations;

    #region Report-Form

    /// <summary>
    /// Rebuilt by updateDescription and sent as Description with every report query.
    /// </summary>
    private String? report_description { get; set; } = String.Empty;
    /// <summary>
    /// The setters check this flag before rebuilding the description, so manual edits to
    /// report_description are kept while it is false.
    /// </summary>
    private Boolean _automatic_descprition = true;

    /// <summary>
    /// Flags for the inputs a report uses. updateDescription reads Stations, Vom, Von with Bis, PSS
    /// and GewichtungAbw, and showPreview reads Stations for its at-least-one-station check.
    /// </summary>
    private class ReportInputOptions
    {
        public Boolean Stations = false;
        public Boolean Von = false;
        public Boolean Bis = false;
        public Boolean Vom = false;
        public Boolean PSS = false;
        public Boolean Abwesenheit = false;
        public Boolean Bemerkung = false;
        public Boolean ZusatzInfo = false;
        public Boolean Filter = false;
        public Boolean MitGeb = false;
        public Boolean DetailTiefe = false;
        public Boolean GewichtungAbw = false;
        public Boolean Gruppierung = false;
    }

    /// <summary>
    /// type is the key matched by actual_report and by the switch in showPreview. Entries with type
    /// "li" are deactivated separator rows.
    /// </summary>
    private class ReportEntry
    {
        public String? type;
        public String? text;
        public String? default_description;
        public Boolean deactivated;
        public ReportInputOptions inputOptions;

    }

    /// <summary>
    /// Null until a report is chosen, or when the chosen value matches no entry.
    /// </summary>
    private ReportEntry? _actual_report = null;

    /// <summary>
    /// The rptBelegungListe entry has no inputOptions, so its description is only the default text
    /// and showPreview skips the station check for it. Both separators share type "li", so
    /// selecting that value resolves to the first separator.
    /// </summary>
    private ReportEntry[] reportOptions = new ReportEntry[]
    {
            new ReportEntry() { type = "li", text = "-------------------Listen--------------------", default_description = "", deactivated = true },
            new ReportEntry() { type = "rptBelegungStation", text = "Klientenliste der aktuellen Belegung", default_description = "Bericht: 'Klientenliste der aktuellen Belegung'", deactivated = false, inputOptions = new ReportInputOptions(){ Stations = true, Vom = true, Abwesenheit = true } },
            new ReportEntry() { type = "rptBelegungPflegestufe", text = "Klientenliste der aktuellen Belegung mit Pflegestufe", default_description = "Bericht: 'Klientenliste der aktuellen Belegung mit Pflegestufe'", deactivated = false, inputOptions = new ReportInputOptions() { Stations = true, Vom = true, PSS = true, Bemerkung = true } },
            new ReportEntry() { type = "rptBelegungPflegestufeWechsel", text = "Klientenliste Wechsel der Pflegestufe während eines Zeitraumes", default_description = "Bericht: 'Klientenliste Wechsel der Pflegestufe während eines Zeitraumes'", deactivated = false, inputOptions = new ReportInputOptions() { Von = true, Bis = true, PSS = true } },
            new ReportEntry() { type = "rptBelegungStationZeitraum", text = "Klientenliste für einen bestimmten Zeitraum", default_description = "Bericht: 'Klientenliste für einen bestimmten Zeitraum'", deactivated = false, inputOptions = new ReportInputOptions() { Stations = true, Von = true, Bis = true, ZusatzInfo = true, Filter = true } },
            new ReportEntry() { type = "rptBelegungAbwesenheit", text = "Abwesenheitsliste für einen bestimmten Zeitraum", default_description = "Bericht: 'Abwesenheitsliste für einen bestimmten Zeitraum'", deactivated = false, inputOptions = new ReportInputOptions() { Stations = true, Von = true, Bis = true, MitGeb = true } },

            new ReportEntry() { type = "li", text = "-----------------Statistiken-----------------", default_description = "", deactivated = true },
            new ReportEntry() { type = "rptBelegungTag", text = "Zimmerbelegungstage", default_description = "Bericht: 'Zimmerbelegungstage'", deactivated = false, inputOptions = new ReportInputOptions() { Stations = true, Von = true, Bis = true, DetailTiefe = true } },
            new ReportEntry() { type = "rptBelegungZuAbgänge", text = "Zu- und Abgänge während eines Zeitraumes", default_description = "Bericht: 'Zu- und Abgänge während eines Zeitraumes'", deactivated = false, inputOptions = new ReportInputOptions() { Stations = true, Von = true, Bis = true } },
            new ReportEntry() { type = "rptBelegungStatistik", text = "Belegunsstatistik", default_description = "Bericht: ", deactivated = false, inputOptions = new ReportInputOptions() { Stations = true, Von = true, Bis = true, PSS = true, GewichtungAbw = true, DetailTiefe = true, Gruppierung = true } },

            new ReportEntry() { type = "rptBelegungListe", text = "Liste der Belegungen innerhalb eines Zeitraumes", default_description = "Bericht: 'Liste der Belegungen innerhalb eines Zeitraumes'", deactivated = false},


    };
    /// <summary>
    /// The getter yields an empty string when no report is selected. The setter does nothing if the
    /// type is unchanged. Otherwise it looks up the entry, resets the detail depth for the two
    /// reports that have one, adjusts senior multi-select and rebuilds the description.
    /// </summary>
    private String actual_report
    {
        get => _actual_report?.type ?? string.Empty;
        set
        {
            if (_actual_report?.type != value)
            {
                // A value with no matching entry sets _actual_report to null, so the getter then
                // returns an empty string.
                _actual_report = reportOptions.Where(x => x.type == value).FirstOrDefault();
                switch (_actual_report?.type ?? string.Empty)
                {
                    // For example, choosing rptBelegungTag sets detailTiefe to the number 0 entry
                    // of detailTiefeOptionsTag. Reports outside these two cases keep whatever
                    // depth was set before.
                    case "rptBelegungTag":
                        detailTiefe = detailTiefeOptionsTag.First();
                        break;
                    case "rptBelegungStatistik":
                        detailTiefe = detailTiefeOptionsStatistik.First();
                        break;
                    default:
                        break;
                };
                updateKlientSelect();
                updateDescription();
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Senior multi-select is on only for rptBelegungListe with BelegungListe == 1, and off for
    /// every other combination. Each branch first checks the current state, so Apply runs only when
    /// the flag actually has to change.
    /// </summary>
    private async Task updateKlientSelect()
    {
        if (actual_report == "rptBelegungListe" && BelegungListe == 1 && !stateContainer.IsSeniorMultiSelect)
        {
            await stateContainer.Apply(SetPropertyAction.Create<Boolean>(x => x.IsSeniorMultiSelect, true));
        }
        else if (stateContainer.IsSeniorMultiSelect && !(actual_report == "rptBelegungListe" && BelegungListe == 1))
        {
            await stateContainer.Apply(SetPropertyAction.Create<Boolean>(x => x.IsSeniorMultiSelect, false));
        }
    }

    /// <summary>
    /// Filled by StationIndexSelect (matched by reference), HandleStationCheckChange (matched by
    /// Station name) or the SelectedStations setter.
    /// </summary>
    private List<TblStation> _selectedStations = new List<TblStation>();

    /// <summary>
    /// Any change of the flag, on or off, rebuilds the description once.
    /// </summary>
    private Boolean AutomaticDescription
    {
        get
        {
            return _automatic_descprition;
        }
        set
        {
            if (_automatic_descprition != value)
            {
                _automatic_descprition = value;
                updateDescription();
            }
        }
    }
    private TblPflegeStufeSystem _stufeSystemSelected;
    /// <summary>
    /// The value is always stored. The description is rebuilt only in automatic mode.
    /// </summary>
    private TblPflegeStufeSystem StufeSystemSelected
    {
        get => _stufeSystemSelected;
        set
        {
            _stufeSystemSelected = value;
            if (_automatic_descprition) updateDescription();
        }
    }
    /// <summary>
    /// Acts as a write-only toggle, and the getter always returns -1. Setting an index removes the
    /// station at that position if it is already selected, and adds it otherwise.
    /// </summary>
    private int StationIndexSelect
    {
        get => -1;
        set
        {
            Int32 index = (Int32)value;
            // With three stations, for example, -1 or 3 returns without changing anything.
            if (index < 0 || index >= _stations.Count) return; // Check if the index is valid
            TblStation stat = _stations[index];
            if (_selectedStations.Where(x => x == stat).Any()) // Check if it already exists in the list

                _selectedStations.Remove(stat);
            else
                if (stat != null)
                _selectedStations.Add(stat);
            // Runs even when automatic description is off, unlike the other setters.
            updateDescription();
        }
    }

    private IEnumerable<TblStation>? SelectedStations
    {
        get => _selectedStations;
        set
        {
            // Replaces the whole selection with the given sequence as a list.
            _selectedStations = value.AsList();
            if (AutomaticDescription) updateDescription();
        }
    }

    /// <summary>
    /// Keyed by station name. A true boolean value adds the matching station from _stations unless
    /// it is already selected. Any other value removes it if it is selected.
    /// </summary>
    private void HandleStationCheckChange(string station, ChangeEventArgs value)
    {
        if (value.Value is bool isChecked && isChecked)
        {
            if (!_selectedStations.Where(x => x.Station == station).Any())
            {
                _selectedStations.Add(_stations.Where(x => x.Station == station).FirstOrDefault());
            }
        }
        else if (_selectedStations.Where(x => x.Station == station).Any())
        {
            _selectedStations.Remove(_stations.Where(x => x.Station == station).First());
        }
        if (AutomaticDescription) updateDescription();
    }

    /// <summary>
    /// Weight for absent days, 1 by default. It appears in the description with one decimal (0.5
    /// shows as 0.5) and is sent as AbwGew only for rptBelegungStatistik.
    /// </summary>
    private float _AbwGew = 1;
    private float AbwGew
    {
        get => _AbwGew;
        set
        {
            _AbwGew = value;
            if (_automatic_descprition) updateDescription();
        }
    }

    /// <summary>
    /// Abwesenheit goes to rptBelegungStation, MitGeb to rptBelegungAbwesenheit, and Bemerkung to
    /// rptBelegungPflegestufe.
    /// </summary>
    private Boolean Abwesenheit { get; set; } = false;
    private Boolean MitGeb { get; set; } = false;
    private Boolean Bemerkung { get; set; } = false;
    /// <summary>
    /// Defaults to today. The Vom setter ignores null, so showPreview can read Vom.Value.
    /// </summary>
    private DateTime? _vom = DateTime.Today;

    private DateTime? Vom
    {
        get
        {
            return _vom;
        }
        set
        {
            if (value != null)
            {
                _vom = value;
                if (_automatic_descprition) updateDescription();
            }
        }
    }

    /// <summary>
    /// Null until OnInitializedAsync sets January 1 of the current year. Like Bis, the setter
    /// ignores null, so once set it stays non-null.
    /// </summary>
    private DateTime? _von { get; set; } = null;
    private DateTime? Von
    {
        get
        {
            return _von;
        }
        set
        {
            if (value != null)
            {
                _von = value;
                if (_automatic_descprition) updateDescription();
            }
        }
    }

    /// <summary>
    /// Set to December 31 of the current year in OnInitializedAsync.
    /// </summary>
    private DateTime? _bis { get; set; } = null;

    private DateTime? Bis
    {
        get
        {
            return _bis;
        }
        set
        {
            if (value != null)
            {
                _bis = value;
                if (_automatic_descprition) updateDescription();
            }
        }
    }

    /// <summary>
    /// number is sent as Detailtiefe, and Beschreibung is its label.
    /// </summary>
    private class DetailTiefe
    {
        public Int32 number { get; set; } = 0;
        public String? Beschreibung { get; set; } = null;
    }
    /// <summary>
    /// Depth 0 to 3 for rptBelegungStatistik, running from the total overview down to detail
    /// points.
    /// </summary>
    private DetailTiefe[] detailTiefeOptionsStatistik =
    {
        new DetailTiefe() {  number = 0, Beschreibung = "Gesamtübersicht"},
        new DetailTiefe() {  number = 1, Beschreibung = "Gruppiert nach Station"},
        new DetailTiefe() {  number = 2, Beschreibung = "mit Klientenliste"},
        new DetailTiefe() {  number = 3, Beschreibung = "mit Detailpunkte"},
    };
    /// <summary>
    /// Depth options 0 to 2 for rptBelegungTag, with empty labels.
    /// </summary>
    private DetailTiefe[] detailTiefeOptionsTag =
    {
        new DetailTiefe() {  number = 0, Beschreibung = ""},
        new DetailTiefe() {  number = 1, Beschreibung = ""},
        new DetailTiefe() {  number = 2, Beschreibung = ""}
    };
    /// <summary>
    /// Null until a report with depth options is selected. showPreview then sends 0.
    /// </summary>
    private DetailTiefe detailTiefe { get; set; }

    /// <summary>
    /// Item1 is the value stored in Grouping and sent as FraGruppierung2, where -1 means no
    /// grouping. The array position differs from the value: index 4 holds value 3, which is why
    /// GroupStaions rewrites indices 1, 2 and 4.
    /// </summary>
    private Tuple<Int32, String>[] GroupingOPtions = new Tuple<Int32, string>[]
        {
            new Tuple<Int32, string>(0, "Station"),
            new Tuple<Int32, string>(1, "Gruppe"),
            new Tuple<Int32, string>(2, "Sontiges"),
            new Tuple<Int32, string>(-1, "keine Gruppierung"),
            new Tuple<Int32, string>(3, "Monat")
        };
    /// <summary>
    /// Sent as Anzeige in the rptBelegungListe query.
    /// </summary>
    private Int32 BelegungListeAnsicht = 1;
    private Int32 _belegungListe = 1;
    /// <summary>
    /// Sent as Belegungsliste. The value 1 makes showPreview send the senior IDs from
    /// stateContainer, and updateKlientSelect turns multi-select on for it.
    /// </summary>
    private Int32 BelegungListe
    {
        get=>_belegungListe;
        set
        {
            if (value != _belegungListe)
            {
                _belegungListe = value;
                updateKlientSelect();
            }
        }
    }

    private Boolean _groupStations = false;
    /// <summary>
    /// Only relabels options 1, 2 and 4 with a "Station + " prefix. Their values stay the same. The
    /// flag itself is sent as GroupOnStation.
    /// </summary>
    private Boolean GroupStaions
    {
        get
        {
            return _groupStations;
        }
        set
        {
            _groupStations = value;
            if (value)
            {
                 GroupingOPtions[1]=new Tuple<Int32, string>(1, "Station + Gruppe");
                 GroupingOPtions[2] = new Tuple<Int32, string>(2, "Station + Sontiges");
                 GroupingOPtions[4] = new Tuple<Int32, string>(3, "Station + Monat");
            }
            else
            {
                GroupingOPtions[1] = new Tuple<Int32, string>(1, "Gruppe");
                GroupingOPtions[2] = new Tuple<Int32, string>(2, "Sontiges");
                GroupingOPtions[4] = new Tuple<Int32, string>(3, "Monat");
            }
        }
    }
    private Int32 _grouping = 0;
    private Int32 Grouping
    {
        get => _grouping;
        set
        {
            _grouping = value;
        }
    }

    /// <summary>
    /// Filled in OnInitializedAsync with the distinct, non-empty grouping names. Gruppierung2Gruppe
    /// starts as the first name, or null if there are none.
    /// </summary>
    private String?[] Gruppierung2GruppeOptions;
    private String? Gruppierung2Gruppe { get; set; } = null;
    /// <summary>
    /// Set to "Aufnahmeart" in OnInitializedAsync. It is sent as CboGruppierung2Sonst, with an
    /// empty string replacing null.
    /// </summary>
    private String? Gruppierung2Sonst { get; set; } = null;
    /// <summary>
    /// One of OptionsZusatzinfo, passed as plain text to rptBelegungStationZeitraum.
    /// </summary>
    private String ZusatzInfo { get; set; } = "keine";
    private String[] OptionsZusatzinfo = new String[]
    {
                    "keine",
                    "Geburtsdatum",
                    "Geschlecht",
                    "Versicherung1",
                    "Versicherung2",
                    "Versicherungsnummer1",
                    "Versicherungsnummer2",
                    "Klientennummer I",
                    "Klientennummer II"
    };

    /// <summary>
    /// Passed unchanged as Filter to rptBelegungStationZeitraum.
    /// </summary>
    private String Filter { get; set; } = "%";

    /// <summary>
    /// Joins the selected station names in name order with " + ", so stations B and A give "A + B".
    /// Then it starts from the default description and appends one line for each input the report
    /// flags. Reports without inputOptions get only their default text, or an empty string when
    /// none is selected.
    /// </summary>
    private void updateDescription()
    {
        String stationen = "";
        foreach (TblStation stat in _selectedStations.OrderBy(x => x.Station))
        {
            if (!String.IsNullOrEmpty(stationen)) stationen += " + ";
            stationen += stat.Station;
        }
        if (_actual_report != null && _actual_report.inputOptions != null)
        {
            report_description = _actual_report?.default_description;
            if (_actual_report.inputOptions.Stations) report_description += $"\nStation: {stationen}";
            if (_actual_report.inputOptions.Vom) report_description += $"\nTag: {Vom?.ToString("dd.MM.yyyy")}";
            // The period line needs both the Von and Bis flags. A report flagging only one of them
            // gets no period line.
            if (_actual_report.inputOptions.Von && _actual_report.inputOptions.Bis) report_description += $"\nZeitraum: {Von:dd.MM.yyyy}-{Bis:dd.MM.yyyy}";
            if (_actual_report.inputOptions.PSS) report_description += $"\nPflegeStufe-System: {_stufeSystemSelected?.Bezeichnung ?? String.Empty}";
            if (_actual_report.inputOptions.GewichtungAbw) report_description += $"\nGewichtung abwesender Tage: {AbwGew:0.0}";
        }
        else
        {
            report_description = _actual_report?.default_description ?? String.Empty;
        }
        StateHasChanged();
    }
    #endregion


    /// <summary>
    /// Runs in order: unit of work, stations, care-level systems, grouping names, then default
    /// dates. Only care-level systems with Verwaltung true are loaded, and the first becomes the
    /// selection, or null if there are none.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _uow ??= await dataContext.GetUow();
        _stations = await _uow.GetTdLock<List<TblStation>>(async () => await _uow.Context.TblStations.OrderBy(x => x.Station).ToListAsync());

        _stufeSystems = await _uow.GetTdLock<List<TblPflegeStufeSystem>>(async () => await _uow.Context.TblPflegeStufeSystems.Where(x => x.Verwaltung != null && x.Verwaltung.Value == true).ToListAsync());
        _stufeSystemSelected = _stufeSystems.FirstOrDefault();

        Gruppierung2GruppeOptions = await _uow.GetTdLock2(async c =>
       {
           // Returns each Gruppierung that has at least one linked tblSeniorGruppeZR row, once per
           // name because of the GROUP BY, in alphabetical order.
           const string GroupingQuery = "SELECT gs.Gruppierung FROM tblGruppeSeniorZR gs INNER JOIN tblSeniorGruppeZR sg ON gs.GruppeSeniorZRID = sg.GruppeSeniorZRID GROUP BY gs.Gruppierung ORDER BY gs.Gruppierung";

           // Rows come back as dynamic objects. Null or empty names are dropped before the array
           // is built.
           return (await c.QueryAsync(GroupingQuery)).Where(x => !string.IsNullOrEmpty(x.Gruppierung ?? "")).Select(x => new String(x.Gruppierung)).ToArray();
       });
        Gruppierung2Gruppe = Gruppierung2GruppeOptions.FirstOrDefault();
        Gruppierung2Sonst = "Aufnahmeart";

        Int32 year = DateTime.Now.Year;
        // Assigned through the properties, so each assignment also rebuilds the description when
        // automatic mode is on.
        Von = new DateTime(year, 1, 1);
        Bis = new DateTime(year, 12, 31);
        await base.OnInitializedAsync();
    }

    #region Methods

    /// <summary>
    /// Checks the selection, lets the switch fill exactly one query field of the container,
    /// registers the container, and shows the PDF from BaseUri + "reports/" + id. Dates are
    /// converted with ToUniversalTime because Timestamp.FromDateTime accepts only UTC DateTimes.
    /// </summary>
    private async Task showPreview()
    {
        if (String.IsNullOrEmpty(actual_report))
        {
            await dialogManager.Show("Bitte wählen Sie einen Bericht aus der Liste aus.", DialogResult.ok);
            return;
        }
        // The station check applies only to reports whose inputOptions flag Stations, so it is
        // skipped for rptBelegungListe.
        if (_actual_report.inputOptions != null && _actual_report.inputOptions.Stations && _selectedStations.Count == 0)
        {
            await dialogManager.Show("Bitte wählen Sie mindestens eine Station aus der Liste aus.", DialogResult.ok);
            return;
        };

        ReportQueryContainer rptContainer = new ReportQueryContainer();
        String reportId;

        switch (actual_report)
        {
            case "rptBelegungStatistik":
                // The three reports that send a care-level system ID stop here with a message when
                // none is selected.
                if (StufeSystemSelected == null)
                {
                    await dialogManager.Show("Bitte wählen Sie ein Pflegesystem aus.", DialogResult.ok);
                    return;
                };
                RptBelegungStatistikQuery statQ = new RptBelegungStatistikQuery()
                {
                    AbwGew = AbwGew,
                    CboGruppierung2Gruppe = Gruppierung2Gruppe ?? String.Empty,
                    CboGruppierung2Sonst = Gruppierung2Sonst ?? String.Empty,
                    FraGruppierung2 = Grouping,
                    PflegestufeSystem = StufeSystemSelected.PflegeStufeSystemId,
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description,
                    Detailtiefe = detailTiefe?.number ?? 0,
                    GroupOnStation = GroupStaions
                };
                // Stations are sent sorted by name, the same order used in the description.
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    statQ.Station.Add(station.Station);
                }
                rptContainer.RptBelegungStatistik = statQ;
                break;
            case "rptBelegungTag":
                RptBelegungTagQuery tagQ = new RptBelegungTagQuery()
                {
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description,
                    Detailtiefe = detailTiefe?.number ?? 0
                };
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    tagQ.Station.Add(station.Station);
                }
                rptContainer.RptBelegungTag = tagQ;
                break;
            case "rptBelegungZuAbgänge":
                RptBelegungZuAbgangQuery query = new RptBelegungZuAbgangQuery()
                {
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description
                };
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    query.Station.Add(station.Station);
                }
                rptContainer.RptBelegungZuAbgang = query;
                break;
            case "rptBelegungListe":
                RptBelegungListeQuery query2 = new RptBelegungListeQuery()
                {
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description,
                    Anzeige = BelegungListeAnsicht,
                    Belegungsliste = BelegungListe
                };
                // The senior IDs from stateContainer are included only for BelegungListe == 1, the
                // mode in which updateKlientSelect turned multi-select on.
                if (BelegungListe == 1)
                {
                    foreach (Int32 seniorId in stateContainer.SeniorIds)
                    {
                        query2.SeniorIds.Add(seniorId);
                    }
                }
                rptContainer.RptBelegungListe = query2;
                break;
            case "rptBelegungStation":
                RptBelegungStationQuery query3 = new RptBelegungStationQuery()
                {
                    Vom = Timestamp.FromDateTime(Vom.Value.ToUniversalTime()),
                    Description = report_description,
                    Abwesenheit = Abwesenheit
                };
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    query3.Station.Add(station.Station);
                }
                rptContainer.RptBelegungStation = query3;
                break;
            case "rptBelegungPflegestufe":
                if (StufeSystemSelected == null)
                {
                    await dialogManager.Show("Bitte wählen Sie ein Pflegesystem aus.", DialogResult.ok);
                    return;
                };
                RptBelegungPflegestufeQuery query4 = new RptBelegungPflegestufeQuery()
                {
                    Vom = Timestamp.FromDateTime(Vom.Value.ToUniversalTime()),
                    Description = report_description,
                    Bemerkung = Bemerkung,
                    PSS = StufeSystemSelected.PflegeStufeSystemId
                };
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    query4.Station.Add(station.Station);
                }
                rptContainer.RptBelegungPflegestufe = query4;
                break;
            case "rptBelegungPflegestufeWechsel":
                if (StufeSystemSelected == null)
                {
                    await dialogManager.Show("Bitte wählen Sie ein Pflegesystem aus.", DialogResult.ok);
                    return;
                };
                rptContainer.RptBelegungPflegestufeWechsel = new RptBelegungPflegestufeWechselQuery()
                {
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description,
                    PSS = StufeSystemSelected.PflegeStufeSystemId
                };
                break;
            case "rptBelegungStationZeitraum":
                RptBelegungStationZeitraumQuery query5 = new RptBelegungStationZeitraumQuery()
                {
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description,
                    Filter = Filter,
                    ZusatzInfo = ZusatzInfo
                };
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    query5.Station.Add(station.Station);
                }
                rptContainer.RptBelegungStationZeitraum = query5;
                break;
            case "rptBelegungAbwesenheit":
                RptBelegungAbwesenheitQuery query6 = new RptBelegungAbwesenheitQuery()
                {
                    Von = Timestamp.FromDateTime(Von.Value.ToUniversalTime()),
                    Bis = Timestamp.FromDateTime(Bis.Value.ToUniversalTime()),
                    Description = report_description,
                    MitGeb = MitGeb
                };
                foreach (TblStation station in _selectedStations.OrderBy(x => x.Station))
                {
                    query6.Station.Add(station.Station);
                }
                rptContainer.RptBelegungAbwesenheit = query6;
                    break;
            default:
                break;
        };

        // The returned id becomes the last path segment of the preview URL.
        reportId = ReportRepository.Register(rptContainer, dataContext);
        String preview_pdf_string = navigationManager.BaseUri + "reports/" + reportId;

       // The PdfView in the dialog is configured to load the registered report URL.
       var content = new DialogComponentContent<PdfView>()
       {
           Configuration = (PdfView v) =>
           {
               v.PdfSrc = preview_pdf_string;
           }
       };
        // Waits until the user closes the dialog, then re-renders.
        var result = await dialogManager.Show(content, DialogResult.close);

        StateHasChanged();
    }

    /// <summary>
    /// Disposes the unit of work opened in OnInitializedAsync before the base cleanup.
    /// </summary>
    protected override void OnDispose()
    {
        _uow?.Dispose();
        base.OnDispose();
    }

    #endregion
}
