/*
 * Drives a Blazor page where the user picks one report from a fixed catalogue, sets its options
 * and opens the PDF for the clients chosen through the selection service. The reportOptions array
 * is the only catalogue. BuildGroups turns it into grouped list entries, and the actual_report
 * setter reads its flags to decide which option panels show and which Datenblatt sections are
 * preset. updateDescription derives the report text from the same array, and each option property
 * re-runs it on change, so the description follows the settings. showPreview turns the current
 * state into one typed query inside a ReportQueryContainer, registers it and hands the returned id
 * to a PdfView dialog. A unit of work opened in OnInitializedAsync supplies the option lists and
 * is released in Dispose.
 */
using Dapper;
using Google.Protobuf.WellKnownTypes;
using Majorsoft.Blazor.Components.Debounce;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.AppV.Components;
using Ixletor.AppV.Services;
using Ixletor.App.Legacy;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Db.XmlQueries;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;

namespace Ixletor.AppV.Features.SfrmDrucken;

public partial class SfrmDruckenSenior : ComponentBase, IDisposable
{
    #region Injects
    [Inject] private Db.Services.DataContext dataContext { get; set; }
    [Inject] private tdCurBenutzer tdCurBenutzer { get; set; }
    [Inject] private NavigationManager navigationManager { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private ReportContextRepository ReportRepository { get; set; } = null!;
    [Inject] public Services.IDialogService DialogService { get; set; } = null!;
    /// <summary>
    /// Source of the client ids that every report in showPreview is run for.
    /// </summary>
    [Inject] private Ixletor.Shared.Interfaces.ISelectionService SelectionService { get; set; } = null!;
    #endregion

    /// <summary>
    /// Backing field for actual_report; empty means no report has been chosen yet, which
    /// showPreview rejects with a dialog.
    /// </summary>
    private string _actual_report = string.Empty;
    private bool _MonthFilterSelected = true;
    /// <summary>
    /// Defaults to the current month, so the birthday lists start filtered to this month until the
    /// user changes it.
    /// </summary>
    private int _selectedMonth = DateTime.Today.Month;
    private bool _onlyNotReturnedHilfsmittel = true;
    private bool _bezeichnungHilfsmittelEnabled = true;
    /// <summary>
    /// Appears as it stands in the automatic description and is passed unchanged as Bezeichnung to
    /// the Hilfsmittel query.
    /// </summary>
    private string _bezeichnungHilfsmittelFilter = "%";
    /// <summary>
    /// While true, updateDescription overwrites report_description on every option change; while
    /// false, whatever text is in report_description is left alone.
    /// </summary>
    private bool _automatic_descprition = true;

    /// <summary>
    /// Values are cast to int and sent as Sorting of the Hilfsmittel query, so the numbers must
    /// stay as they are.
    /// </summary>
    private enum SortTypeHilfsmittel
    {
        retour = 0,
        Bezeichnung = 1,
        Bezeichnung_Bezeichnung2 = 2,
    }

    /// <summary>
    /// Cast to int for Sorting of the Klientenliste query (Name 0, Zimmer 1, KlientNr 2);
    /// reordering the members would change which sort the report receives.
    /// </summary>
    private enum sortType
    {
        Name = 0,
        Zimmer = 1,
        KlientNr = 2,
    }

    /// <summary>
    /// Choosing a report reconfigures the page: the setter copies the entry's flags into the show
    /// properties, presets the Datenblatt sections, resets sorting to Name and rebuilds the
    /// description.
    /// </summary>
    private string actual_report
    {
        get => _actual_report;
        set
        {
            // The guard keeps a reselection of the same report from resetting the sort choice and
            // the user's Datenblatt section choices.
            if (_actual_report != value)
            {

                _actual_report = value;
                // The value must be a type present in reportOptions, otherwise FirstOrDefault
                // yields null and the member access throws. The flags are set before
                // updateDescription runs, because it reads them.
                showSortSelection = reportOptions.Where(x => x.type.Equals(value)).FirstOrDefault()!.sort_selection;
                showMonatSelection = reportOptions.Where(x => x.type.Equals(value)).FirstOrDefault()!.month_selection;
                showHilfsMittelSelection = reportOptions.Where(x => x.type.Equals(value)).FirstOrDefault()!.hilfsmittel_auswahl;
                ShowDatenblattAuswahl = reportOptions.Where(x => x.type.Equals(value)).FirstOrDefault()!.DatenblattAuswhal;
                // Only Datenblatt entries apply a preset; for list reports the previous section
                // choices stay in filterDatenblatt untouched.
                if (ShowDatenblattAuswahl)
                {
                    UpdateFilterDatenblatt(reportOptions.Where(x => x.type.Equals(value)).FirstOrDefault()!.filterDatenblatt);
                }
                selectedSortType = sortType.Name;
                // Runs after the show flags are set, so the month and Hilfsmittel suffixes reflect
                // the newly chosen report.
                updateDescription();
                StateHasChanged();
            }

        }

    }

    private bool showSortSelection { get; set; } = false;
    private bool showMonatSelection { get; set; } = false;
    private bool showHilfsMittelSelection { get; set; } = false;

    private sortType selectedSortType { get; set; } = sortType.Name;

    /// <summary>
    /// This setter and the option setters below re-run updateDescription only on a real change of
    /// value.
    /// </summary>
    private bool MonthFilterSelected
    {
        get => _MonthFilterSelected;
        set
        {
            if (_MonthFilterSelected != value)
            {
                _MonthFilterSelected = value;
                updateDescription();
            }
        }
    }

    private int SelectedMonth
    {
        get => _selectedMonth;
        set
        {
            if (value != _selectedMonth)
            {
                _selectedMonth = value;
                updateDescription();
            }
        }
    }
    private bool OnlyNotReturnedHilfsmittel
    {
        get => _onlyNotReturnedHilfsmittel;
        set
        {
            if (value != _onlyNotReturnedHilfsmittel)
            {
                _onlyNotReturnedHilfsmittel = value;
                updateDescription();
            }
        }
    }
    private bool BezeichnungHilfsmittelEnabled
    {
        get => _bezeichnungHilfsmittelEnabled;
        set
        {
            if (value != _bezeichnungHilfsmittelEnabled)
            {
                _bezeichnungHilfsmittelEnabled = value;
                updateDescription();
            }
        }
    }
    private string BezeichnungHilfsmittelFilter
    {
        get => _bezeichnungHilfsmittelFilter;
        set
        {
            if (_bezeichnungHilfsmittelFilter != value)
            {
                _bezeichnungHilfsmittelFilter = value;
                updateDescription();
            }
        }
    }
    /// <summary>
    /// Unlike the other options, changing this sort does not touch the description.
    /// </summary>
    private SortTypeHilfsmittel HilfsmittelSort { get; set; }

    private bool automatic_description
    {
        get => _automatic_descprition;
        set
        {
            if (_automatic_descprition != value)
            {
                _automatic_descprition = value;
                updateDescription();
            }
        }
    }

    /// <summary>
    /// Sent as Description with every query, so whatever it holds when showPreview runs is what the
    /// report receives.
    /// </summary>
    private string report_description { get; set; } = string.Empty;
    private bool ShowDatenblattAuswahl { get; set; } = false;


    /// <summary>
    /// One catalogue row. type is the key matched by actual_report, updateDescription and the
    /// switch in showPreview; deactivated marks a heading row rather than a selectable report.
    /// </summary>
    private class ReportEntry
    {
        public string type = string.Empty;
        public string text = string.Empty;
        public string default_description = string.Empty;
        public bool sort_selection = false;
        public bool month_selection = false;
        public bool deactivated = false;
        public bool hilfsmittel_auswahl = false;
        /// <summary>
        /// Whether the Datenblatt section panel is shown; filterDatenblatt then holds the sections
        /// preselected for this entry.
        /// </summary>
        public bool DatenblattAuswhal = false;
        public FilterDatenblatt filterDatenblatt = new FilterDatenblatt();
    }

    /// <summary>
    /// Recomputed from reportOptions on every access; since the array contents are not changed
    /// anywhere, each call yields the same groups.
    /// </summary>
    private IEnumerable<Ixletor.AppV.Components.ReportListGroup> _reportGroups =>
        BuildGroups(reportOptions);

    /// <summary>
    /// Walks the catalogue in order, starting a new group at each deactivated row and collecting
    /// the following rows as its items. Example: the Datenblatt heading opens group 'Datenblatt'
    /// with the six Datenblatt reports, the Listen heading closes it and opens 'Listen', and that
    /// group with its five reports is added after the loop.
    /// </summary>
    private static IEnumerable<Ixletor.AppV.Components.ReportListGroup> BuildGroups(ReportEntry[] opts)
    {
        var groups = new List<Ixletor.AppV.Components.ReportListGroup>();
        string? currentName = null;
        var currentItems = new List<Ixletor.AppV.Components.ReportListItem>();
        foreach (var o in opts)
        {
            if (o.deactivated)
            {
                // A heading with no reports after it produces no group, and rows before the first
                // heading are dropped because currentName is still null.
                if (currentName is not null && currentItems.Count > 0)
                    groups.Add(new Ixletor.AppV.Components.ReportListGroup(currentName, currentItems.ToList()));
                // Strips surrounding dashes and spaces, so '-----Listen-----' becomes the group
                // name 'Listen'.
                currentName = o.text.Trim('-', ' ');
                currentItems = new List<Ixletor.AppV.Components.ReportListItem>();
            }
            else
            {
                currentItems.Add(new Ixletor.AppV.Components.ReportListItem(o.type, o.text));
            }
        }
        // Flushes the last group, which no following heading would close.
        if (currentName is not null && currentItems.Count > 0)
            groups.Add(new Ixletor.AppV.Components.ReportListGroup(currentName, currentItems.ToList()));
        return groups;
    }


    /// <summary>
    /// Section switches for the Datenblatt report; the component keeps one working instance, and
    /// each catalogue entry keeps its own preset.
    /// </summary>
    private class FilterDatenblatt
    {
        public bool Stammdaten { get; set; }
        public bool Bild { get; set; }
        public bool NeueSteite { get; set; }
        public bool Zimmerbelegung { get; set; }
        public bool Abwesenheit { get; set; }
        public bool AdressenBezugspers { get; set; }
        public bool Datenblatt { get; set; }
        public bool DatenblattGesamtesFormular { get; set; }
        public bool IcdDiagnosen { get; set; }


        public bool Einstufung { get; set; }
        public bool EinstufungDatum { get; set; }
        public bool EinstufungSystemSelected { get; set; }
        public bool EinstufungBemerkung { get; set; }
        public bool EinstufungDetail { get; set; }
        public bool EinstufungGraph { get; set; }
        public bool EinstufungDetailBeschreibung { get; set; }

        public bool Hilfsmittel { get; set; }
        public bool HilfsmittelBemerkung { get; set; }

        /// <summary>
        /// Date range for the Einstufung section; showPreview converts both ends to UTC timestamps.
        /// </summary>
        public DateTime EinstufungVonDatum { get; set; } = DateTime.Today;
        public DateTime EinstufungBisDatum { get; set; } = new DateTime(2077, 12, 31);
        public int EinstufungsSystem { get; set; } = -1;

    }

    /// <summary>
    /// Copies only the top-level section switches from a preset. Bild, NeueSteite,
    /// DatenblattGesamtesFormular and the Einstufung sub-options, dates and system keep their
    /// current values across report changes.
    /// </summary>
    private void UpdateFilterDatenblatt(FilterDatenblatt newValues)
    {
        filterDatenblatt.Stammdaten = newValues.Stammdaten;
        filterDatenblatt.Zimmerbelegung = newValues.Zimmerbelegung;
        filterDatenblatt.Abwesenheit = newValues.Abwesenheit;
        filterDatenblatt.AdressenBezugspers = newValues.AdressenBezugspers;
        filterDatenblatt.Datenblatt = newValues.Datenblatt;
        filterDatenblatt.IcdDiagnosen = newValues.IcdDiagnosen;


        filterDatenblatt.Einstufung = newValues.Einstufung;
        filterDatenblatt.Hilfsmittel = newValues.Hilfsmittel;
    }
    /// <summary>
    /// Edited in place: presets are copied into it by UpdateFilterDatenblatt instead of replacing
    /// the reference.
    /// </summary>
    private FilterDatenblatt filterDatenblatt { get; set; } = new FilterDatenblatt();
    /// <summary>
    /// Null until OnInitializedAsync has loaded the systems with Verwaltung set to true.
    /// </summary>
    List<TblPflegeStufeSystem>? stufeSystems = null;

    /// <summary>
    /// Null until OnInitializedAsync has loaded the distinct names.
    /// </summary>
    string[]? HilfsmittelOptions;

    /// <summary>
    /// Opened once in OnInitializedAsync, used for both lookups there and disposed in Dispose.
    /// </summary>
    private Db.Services.UnitOfWork? _uow;

    /// <summary>
    /// Order matters: BuildGroups needs each heading row to come before its reports, and the type
    /// strings must match the cases in showPreview.
    /// </summary>
    ReportEntry[] reportOptions = {
        new ReportEntry(){ type = "li", text = "-----------------Datenblatt-----------------", default_description = "", deactivated = true},
        new ReportEntry(){ type = "rptVerlegung", text = "Datenblatt", default_description = "Bericht: 'Datenblatt'" , DatenblattAuswhal = true,
                          filterDatenblatt=new FilterDatenblatt()
                            {
                                Stammdaten=true,
                                Zimmerbelegung=true,
                                Abwesenheit=true,
                                AdressenBezugspers=true,
                                Datenblatt=true,
                                IcdDiagnosen=true,
                                Einstufung=true,
                                Hilfsmittel=true
                            }},
        new ReportEntry(){ type = "rptVerlegungST", text = "Datenblatt - Stammdaten", default_description = "Bericht: 'Datenblatt - Stammdaten'" , DatenblattAuswhal = true,
                           filterDatenblatt=new FilterDatenblatt()
                            {
                                Stammdaten=true,
                            }},
        new ReportEntry(){ type = "rptVerlegungZB", text = "Datenblatt - Zimmerbelegung", default_description = "Bericht: 'Datenblatt - Zimmerbelegung'" , DatenblattAuswhal = true,
                           filterDatenblatt=new FilterDatenblatt()
                            {
                                Zimmerbelegung=true
                            }},
        new ReportEntry(){ type = "rptVerlegungAB", text = "Datenblatt - Abwesenheit", default_description = "Bericht: 'Datenblatt - Abwesenheit'" , DatenblattAuswhal = true,
                           filterDatenblatt=new FilterDatenblatt()
                            {
                                Abwesenheit=true
                            }},
        new ReportEntry(){ type = "rptVerlegungAD", text = "Datenblatt - Adressen", default_description = "Bericht: 'Datenblatt - Adressen'" , DatenblattAuswhal = true,
                            filterDatenblatt=new FilterDatenblatt()
                            {
                                AdressenBezugspers=true
                            }},
        new ReportEntry(){ type = "rptVerlegungEI", text = "Datenblatt - Einstufungen", default_description = "Bericht: 'Datenblatt - Einstufungen'" , DatenblattAuswhal = true,
                            filterDatenblatt=new FilterDatenblatt()
                            {
                                Einstufung=true
                            }},

        new ReportEntry(){ type = "li", text = "-----------------Listen-----------------", default_description = "", deactivated = true},
        new ReportEntry(){ type = "rptSeniorListe", text = "Klientenliste", default_description = "Bericht: 'Klientenliste'", sort_selection = true },
        new ReportEntry(){ type = "rptSeniorGeburtstag", text = "Geburtstagsliste", default_description = "Bericht: 'Geburtstagsliste'", month_selection = true},
        new ReportEntry(){ type = "rptSeniorAlterGruppe", text = "Geburtstagsliste nach Alter", default_description = "Bericht: 'Geburtstagsliste nach Alter'", month_selection = true},
        new ReportEntry(){ type = "rptSeniorVersicherungListe", text = "Versicherungsliste", default_description = "Bericht: 'Versicherungsliste'"},
        new ReportEntry(){ type = "rptSeniorVersicherung", text = "Versicherungsliste (nach Versicherung)", default_description = "Bericht: 'Versicherungsliste (nach Versicherung)'"},
    };

    #region 1. OnInitializedAsync
    /// <summary>
    /// Loads the Hilfsmittel names and the Stufen systems through the unit of work, then requests a
    /// re-render so they appear.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Reuses an existing unit of work, so a repeated initialisation does not open a second
        // one.
        _uow = _uow ?? await dataContext.GetUow();

        // Lade verfügbare Hilfsmittel-Bezeichnungen für die Auswahl im Bericht
        HilfsmittelOptions = await _uow.GetTdLock2(async c =>
        {
            // GROUP BY together with ORDER BY yields each Bezeichnung once, in sorted order.
            var rows = await c.QueryAsync("SELECT Bezeichnung FROM tblSeniorHilfsmittel GROUP BY Bezeichnung ORDER BY Bezeichnung");
            // Dapper returns dynamic rows here; null or empty names are dropped and the rest are
            // cast to string.
            return rows.Where(x => !string.IsNullOrEmpty(x.Bezeichnung)).Select(x => (string)x.Bezeichnung).ToArray();
        });
        // dann lädst du alle Stufen-Systeme, die Verwaltung == true haben
        stufeSystems = await _uow.GetTdLock(() => _uow.Context.TblPflegeStufeSystems
                            .Where(x => x.Verwaltung == true)
                            .ToListAsync());
        await InvokeAsync(StateHasChanged);
        await base.OnInitializedAsync();
    }
    #endregion

    /// <summary>
    /// Builds the text from the chosen entry's default_description plus one suffix per active
    /// option. Example: Geburtstagsliste with the month filter on and month 3 gives "Bericht:
    /// 'Geburtstagsliste'; Monat 3". With the automatic description off, nothing changes.
    /// </summary>
    private void updateDescription()
    {
        if (_automatic_descprition)
        {
            // With no report chosen, no entry has an empty type, so the base text is empty.
            report_description = reportOptions.FirstOrDefault(x => x.type.Equals(actual_report))?.default_description ?? string.Empty;

            if (showMonatSelection && MonthFilterSelected)
            {
                report_description += $"; Monat {SelectedMonth}";
            }

            if (showHilfsMittelSelection && OnlyNotReturnedHilfsmittel)
            {
                report_description += "; ohne 'zurückgegebene'";
            }
            // With the default filter the suffix reads "; Bezeichnung: %".
            if (showHilfsMittelSelection && BezeichnungHilfsmittelEnabled)
            {
                report_description += "; Bezeichnung: " + BezeichnungHilfsmittelFilter;
            }
        }

    }

    /// <summary>
    /// Checks the choice, translates the page state into one typed query, registers it and shows
    /// the resulting PDF in a dialog.
    /// </summary>
    private async Task showPreview()
    {
        // The selection is read before the checks, so it is fetched even when no report is chosen.
        int[] actualselection = await SelectionService.GetSelectedSeniorIdsAsync();
        var selectSeniors = actualselection;



        if (string.IsNullOrEmpty(actual_report))
        {
            await DialogService.Show("Bitte wählen Sie einen Bericht aus der Liste aus.", Ixletor.Shared.Messages.DialogResult.OKOnly);
            return;
        }
        if (selectSeniors.Length < 1)// kein Klient ausgewählt
        {
            await DialogService.Show("Bitte wählen Sie zumindestens einen Klienten aus der Liste aus.", Ixletor.Shared.Messages.DialogResult.OKOnly);
            return;
        }
        var listOfSenior = selectSeniors;



        // Each case sets exactly one property of the container, keyed by the type of the chosen
        // entry.
        var reportT = new ReportQueryContainer();
        switch (actual_report)
        {

            case "rptSeniorListe":
                var query = new RptSeniorListeQuery
                {
                    Description = report_description,
                    Sorting = (int)selectedSortType
                };
                foreach (var seniorId in listOfSenior)
                {
                    query.SeniorIds.Add(seniorId);
                }
                reportT.RptSeniorListe = query;
                break;
            case "rptSeniorGeburtstag":
                // A switched-off month filter is sent as -1 instead of the selected month; the
                // age-group case below does the same.
                var month2 = SelectedMonth;
                if (!MonthFilterSelected)
                {
                    month2 = -1;
                }
                var query2 = new RptSeniorGeburtstagQuery
                {
                    Description = report_description,
                    Month = month2
                };
                foreach (var seniorId in listOfSenior)
                {
                    query2.SeniorIds.Add(seniorId);
                }
                reportT.RptSeniorGeburtstag = query2;
                break;
            case "rptSeniorAlterGruppe":
                var month3 = SelectedMonth;
                if (!MonthFilterSelected)
                {
                    month3 = -1;
                }
                var query3 = new RptSeniorAlterGruppeQuery
                {
                    Description = report_description,
                    Month = month3
                };
                foreach (var seniorId in listOfSenior)
                {
                    query3.SeniorIds.Add(seniorId);
                }
                reportT.RptSeniorAlterGruppe = query3;
                break;
            case "rptSeniorVersicherungListe":
                var query4 = new RptSeniorVersicherungListeQuery
                {
                    Description = report_description
                };
                foreach (var seniorId in listOfSenior)
                {
                    query4.SeniorIds.Add(seniorId);
                }
                reportT.RptSeniorVersicherungListe = query4;
                break;
            case "rptSeniorVersicherung":
                var query5 = new RptSeniorVersicherungQuery
                {
                    Description = report_description
                };
                foreach (var seniorId in listOfSenior)
                {
                    query5.SeniorIds.Add(seniorId);
                }
                reportT.RptSeniorVersicherung = query5;
                break;
            case "rptSeniorHilfsmittelListe":
                var query6 = new RptSeniorHilfsmittelListeQuery
                {
                    Description = report_description,
                    Bezeichnung = BezeichnungHilfsmittelFilter,
                    OnlyNotReturned = OnlyNotReturnedHilfsmittel,
                    Sorting = (int)HilfsmittelSort
                };
                foreach (var seniorId in listOfSenior)
                {
                    query6.SeniorIds.Add(seniorId);
                }
                reportT.RptSeniorHilfsmittelListe = query6;
                break;

            // All six Datenblatt variants share one query; they differ only in the section
            // switches preset when the entry was chosen, plus any later changes by the user.
            case "rptVerlegung":
            case "rptVerlegungST":
            case "rptVerlegungZB":
            case "rptVerlegungAB":
            case "rptVerlegungAD":
            case "rptVerlegungEI":
                var query7 = new RptVerlegungQuery();
                // Dependent options are combined with their parent switch, so Bild is sent only
                // with Stammdaten, and Graph only with EinstufungDetail. FormularDatenblatt folds
                // two switches into three states: Datenblatt off gives DbNichtGedruckt, otherwise
                // DatenblattGesamtesFormular picks DbGesamtesFormular over DbNurAusgefFelder.
                // Dates pass through ToUniversalTime because Timestamp.FromDateTime accepts only
                // UTC values.
                var xmlQuery = new Ixletor.Db.XmlQueries.VerlegungQuery
                {
                    Description = report_description,
                    Stammdaten = filterDatenblatt.Stammdaten,
                    Bild = filterDatenblatt.Stammdaten && filterDatenblatt.Bild,
                    Zimmerbelegung = filterDatenblatt.Zimmerbelegung,
                    Abwesenheit = filterDatenblatt.Abwesenheit,
                    AdressenBezugspers = filterDatenblatt.AdressenBezugspers,

                    FormularDatenblatt =
                        !filterDatenblatt.Datenblatt ? FormularDatenblatt.DbNichtGedruckt :
                        filterDatenblatt.DatenblattGesamtesFormular ? FormularDatenblatt.DbGesamtesFormular : FormularDatenblatt.DbNurAusgefFelder,
                    IcdDiagnosen = filterDatenblatt.IcdDiagnosen,

                    Einstufung = filterDatenblatt.Einstufung,
                    EinstufungDatumSelected = filterDatenblatt.EinstufungDatum,
                    EinstufungMitBemerkung = filterDatenblatt.Einstufung && filterDatenblatt.EinstufungBemerkung,
                    EinstufungsSystem = filterDatenblatt.EinstufungsSystem,
                    Detaileinstufung = filterDatenblatt.EinstufungDetail,
                    BeschreibungDetaileinstufung = filterDatenblatt.EinstufungDetail && filterDatenblatt.EinstufungDetailBeschreibung,
                    Graph = filterDatenblatt.EinstufungDetail && filterDatenblatt.EinstufungGraph,
                    Hilfsmittel = filterDatenblatt.Hilfsmittel,
                    EinstufungVonDatum = Timestamp.FromDateTime(filterDatenblatt.EinstufungVonDatum.ToUniversalTime()),
                    EinstufungBisDatum = Timestamp.FromDateTime(filterDatenblatt.EinstufungBisDatum.ToUniversalTime()),
                    Settings = new VerlegungSettings { NeueSeite = filterDatenblatt.NeueSteite },
                };

                foreach (var seniorId in listOfSenior)
                {
                    xmlQuery.SeniorIds.Add(seniorId);
                }
                query7.Query = xmlQuery;
                reportT.RptVerlegung = query7;
                break;
            // Any other type, such as a heading row, ends here without a report or a message.
            default:
                return;
        }
        // The returned id is handed to PdfView as its token.
        var reportId = ReportRepository.Register(reportT, dataContext);




        var _parameter1 = new DialogComponentContent<PdfView>()
        {
            Content = new PdfView()
            {
                token = reportId
            }
        };
        // Awaited so the re-render below happens after the dialog is closed; the dialog result is
        // not used.
        var _returnvalue = await DialogService.Show(
            _parameter1, Ixletor.Shared.Messages.DialogResult.Close);

        StateHasChanged();
    }

    #region IDisposable
    /// <summary>
    /// Releases the unit of work if initialisation got far enough to open it.
    /// </summary>
    public void Dispose()
    {
        _uow?.Dispose();
    }
    #endregion
}

#pragma warning restore IDE1006,CA1822
