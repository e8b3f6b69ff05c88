/*
 * Backs a Blazor page where the user picks one of several client reports, adjusts its options and
 * opens a PDF preview for the clients selected in the shared state container. A fixed catalogue of
 * ReportEntry rows drives the page. Choosing a report through actual_report looks up its row,
 * switches the option panels on or off, loads its Datenblatt section preset and rebuilds the
 * description. The option properties re-run updateDescription whenever their value changes, so in
 * automatic mode the description follows the settings. showPreview turns the chosen report and its
 * options into a ReportQueryContainer, registers it with the report repository and shows the
 * resulting URL in a PdfView dialog. Initialization turns on client multi-select and loads lookup
 * data through a unit of work, and disposal undoes both.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.App.Components;
using Ixletor.App.Services;
using Ixletor.App.Legacy;
using Majorsoft.Blazor.Components.Debounce;
using Majorsoft.Blazor.Components.Common.JsInterop;
using Microsoft.JSInterop;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Services;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using System.Linq.Expressions;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;
using Ixletor.Db.XmlQueries;

namespace Ixletor.App.Features.SfrmDrucken;

public partial class SfrmDruckenSenior : StateFullComponentBase, IDisposable
{
    /// <summary>
    /// Unit of work opened in OnInitializedAsync and released in OnDispose; both initialization
    /// lookups run through it.
    /// </summary>
    private UnitOfWork? _uow = default!;

    /// <summary>
    /// One row of the report catalogue. type is the key compared with actual_report and with the
    /// cases in showPreview, and the boolean flags decide which option panels the page shows for
    /// that report.
    /// </summary>
    private class ReportEntry
    {
        public string type;
        public string text;
        public string default_description;
        public bool sort_selection = false;
        public bool month_selection = false;
        /// <summary>
        /// Set on the separator rows, so they act as headings rather than choosable reports.
        /// </summary>
        public bool deactivated = false;
        public bool hilfsmittel_auswahl = false;
        public bool DatenblattAuswhal = false;
        /// <summary>
        /// Section preset that is copied into the page's working filter when this report is chosen;
        /// only the Datenblatt rows carry one.
        /// </summary>
        public FilterDatenblatt? filterDatenblatt = null;
    }

    private List<TblPflegeStufeSystem> stufeSystems;

    /// <summary>
    /// Section and option switches for the Datenblatt reports. showPreview maps them onto a
    /// VerlegungQuery, and several options there count only when their parent section is on.
    /// </summary>
    private class FilterDatenblatt
    {
        public bool Stammdaten { get; set; } = false;
        public bool Bild { get; set; } = false;
        public bool NeueSteite { get; set; } = false;
        public bool Zimmerbelegung { get; set; } = false;
        public bool Abwesenheit { get; set; } = false;
        public bool AdressenBezugspers {get; set; } = false;
        public bool Datenblatt { get; set; } = false;
        public bool DatenblattGesamtesFormular { get; set; } = false;
        public bool IcdDiagnosen { get; set; } = false;

        public bool Einstufung { get; set; } = false;
        public bool EinstufungDatum { get; set; } = false;
        public DateTime EinstufungVonDatum { get; set; } = DateTime.Today;
        /// <summary>
        /// Far-future default end of the Einstufung date range. Like the start date, it is
        /// converted to UTC before it becomes a protobuf Timestamp.
        /// </summary>
        public DateTime EinstufungBisDatum { get; set; } = new DateTime(2077,12,31);
        public bool EinstufungSystemSelected { get; set; } = false;
        /// <summary>
        /// Sent unchanged as EinstufungsSystem, so the default -1 goes to the query unless the page
        /// sets another system.
        /// </summary>
        public int EinstufungsSystem { get; set; } = -1;
        public bool EinstufungBemerkung {get; set; } = false;
        public bool EinstufungDetail {get; set; } = false;
        public bool EinstufungGraph {get; set; } = false;
        public bool EinstufungDetailBeschreibung {get; set; } = false;

        public bool Hilfsmittel {get; set; } = false;
    }

    /// <summary>
    /// Catalogue in display order. Rows of type "li" are disabled headings. Most other rows have a
    /// matching case in showPreview. Datenblatt rows differ only in their section preset, and any
    /// property a preset leaves out keeps its false default.
    /// </summary>
    private ReportEntry[] reportOptions = [

        new () {
            type="li",
            text="-----------------Datenblatt-----------------",
            default_description="",
            deactivated = true},
        new () {
            type="rptVerlegung",
            text="Datenblatt",
            default_description="Bericht: 'Datenblatt'",
            DatenblattAuswhal = true,
            filterDatenblatt = new(){
                Stammdaten = true,
                Zimmerbelegung = true,
                Abwesenheit = true,
                AdressenBezugspers = true,
                Datenblatt = true,
                IcdDiagnosen = true,
                Einstufung = true,
                Hilfsmittel = true,
            }
        },
        new () {
            type="rptVerlegungST",
            text="Datenblatt - Stammdaten",
            default_description="Bericht: 'Datenblatt - Stammdaten'",
            DatenblattAuswhal = true,
            filterDatenblatt = new(){
                Stammdaten = true,
                Zimmerbelegung = false,
                Abwesenheit = false,
                AdressenBezugspers = false,
                Datenblatt = false,
                IcdDiagnosen = false,
                Einstufung = false,
                Hilfsmittel = false,
            }
        },
        new () {
            type="rptVerlegungZB",
            text="Datenblatt - Zimmerbelegung",
            default_description="Bericht: 'Datenblatt - Zimmerbelegung'",
            DatenblattAuswhal = true,
            filterDatenblatt = new(){
                Stammdaten = false,
                Zimmerbelegung = true,
                Abwesenheit = false,
                AdressenBezugspers = false,
                Datenblatt = false,
                IcdDiagnosen = false,
                Einstufung = false,
                Hilfsmittel = false,
            }
        },
        new () {
            type="rptVerlegungAB",
            text="Datenblatt - Abwesenheit",
            default_description="Bericht: 'Datenblatt - Abwesenheit'",
            DatenblattAuswhal = true,
            filterDatenblatt = new(){
                Abwesenheit = true,
            }
        },
        new () {
            type="rptVerlegungAD",
            text="Datenblatt - Adressen",
            default_description="Bericht: 'Datenblatt - Adressen'",
            DatenblattAuswhal = true,
            filterDatenblatt = new(){
                AdressenBezugspers=true,
            }
        },
        new () {
            type="rptVerlegungEI",
            text="Datenblatt - Einstufungen",
            default_description="Bericht: 'Datenblatt - Einstufungen'",
            DatenblattAuswhal = true,
            filterDatenblatt = new(){
                Einstufung=true,
            }
        },

        new () {
            type="li",
            text="-----------------Listen-----------------",
            default_description="",
            deactivated = true},
        new () {
            type="rptSeniorListe",
            text="Klientenliste",
            default_description="Bericht: 'Klientenliste'",
            sort_selection=true},
        new () {
            type="rptSeniorGeburtstag",
            text="Geburtstagsliste",
            default_description="Bericht: 'Geburtstagsliste'",
            month_selection=true},
        new () {
            type="rptSeniorAlterGruppe",
            text="Geburtstagsliste nach Alter",
            default_description="Bericht: 'Geburtstagsliste nach Alter'",
            month_selection=true},
        new () {
            type="rptSeniorVersicherungListe",
            text="Versicherungsliste",
            default_description="Bericht: 'Versicherungsliste'"},
        new () {
            type="rptSeniorVersicherung",
            text="Versicherungsliste (nach Versicherung)",
            default_description="Bericht: 'Versicherungsliste (nach Versicherung)'"},
    ];
    /// <summary>
    /// Working filter bound to the Datenblatt options. It stays separate from the catalogue
    /// presets, because values are copied into it, so edits to it never change a preset.
    /// </summary>
    private FilterDatenblatt filterDatenblatt {get; set;} = new();
    /// <summary>
    /// Copies the eight section switches from a preset and leaves Bild, NeueSteite, the date range,
    /// the Einstufung system and the detail options as they were last set. For example, picking
    /// "Datenblatt - Abwesenheit" turns Abwesenheit on and the other seven sections off.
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

    [Inject]
    private DataContext dataContext { get; set; }
    [Inject]
    private tdCurBenutzer tdCurBenutzer { get; set; }
    [Inject]
    private NavigationManager navigationManager { get; set; }
    [Inject]
    IJSRuntime JSRuntime { get; set; }
    [Inject]
    ReportContextRepository ReportRepository { get; set; }
    [CascadingParameter]
    public IDialogManager dialogManager { get; set; }
    /// <summary>
    /// Text sent as Description with every report query. updateDescription fills it in automatic
    /// mode; otherwise it keeps whatever value it was last given.
    /// </summary>
    private string report_description { get; set; } = string.Empty;
    private string _actual_report = string.Empty;
    /// <summary>
    /// Currently chosen report type. The setter acts only on a real change, so choosing the same
    /// report again keeps the current sort and filter state.
    /// </summary>
    private string actual_report
    {
        get { return _actual_report; }
        set 
        {
            if (_actual_report != value)
            {
                _actual_report = value;
                // Each visibility flag is read from the catalogue row whose type equals the new
                // value.
                showSortSelection = (reportOptions.Where(x => x.type.Equals(value))).FirstOrDefault().sort_selection;
                showMonatSelection = (reportOptions.Where(x => x.type.Equals(value))).FirstOrDefault().month_selection;
                showHilfsMittelSelection = (
                    reportOptions.Where(x => x.type.Equals(value))
                    ).FirstOrDefault().hilfsmittel_auswahl;
                ShowDatenblattAuswahl = (
                        reportOptions.Where(x => x.type.Equals(value))
                        ).FirstOrDefault().DatenblattAuswhal;
                // Only Datenblatt reports load a preset; every other report leaves the working
                // filter untouched.
                if (ShowDatenblattAuswahl)
                {
                    UpdateFilterDatenblatt(reportOptions.Where(x=>x.type.Equals(value)).FirstOrDefault().filterDatenblatt);
                }
                // Every report change resets the client sort to Name.
                selectedSortType = sortType.Name;
                // The description is rebuilt before StateHasChanged, so the re-render already
                // shows the text for the new report.
                updateDescription();
                StateHasChanged();
            } 
        }
    }
    private bool showSortSelection { get; set; }
    private bool showMonatSelection { get; set; }
    private bool showHilfsMittelSelection {get; set; }

    /// <summary>
    /// The numeric values (Name 0, Zimmer 1, KlientNr 2) are sent as Sorting by showPreview, so
    /// reordering the members changes the sort the report receives.
    /// </summary>
    enum sortType
    {
        Name,
        Zimmer,
        KlientNr
    }
    private sortType selectedSortType { get; set; }
    /// <summary>
    /// When true, the birthday reports are limited to SelectedMonth; when false, showPreview sends
    /// -1 instead of a month.
    /// </summary>
    private bool _MonthFilterSelected = true;
    /// <summary>
    /// Like the other option properties below, the setter rebuilds the description only when the
    /// value actually changes, so assigning the same value again does nothing.
    /// </summary>
    private bool MonthFilterSelected
    {
        get { return _MonthFilterSelected; }
        set
        {
            if (_MonthFilterSelected != value)
            {
                _MonthFilterSelected = value;
                updateDescription();
            }
        }
    }
    /// <summary>
    /// Defaults to the current month, a value from 1 to 12.
    /// </summary>
    private int _selectedMonth = DateTime.Today.Month;
    private int SelectedMonth
    {
        get { return _selectedMonth; }
        set
        {
            if (value != _selectedMonth)
            {
                _selectedMonth = value;
                updateDescription();
            }
        }
    }
    private bool _onlyNotReturnedHilfsmittel = true;
    private bool OnlyNotReturnedHilfsmittel
    {
        get { return _onlyNotReturnedHilfsmittel; }
        set
        {
            if (value != _onlyNotReturnedHilfsmittel)
            {
                _onlyNotReturnedHilfsmittel = value;
                updateDescription();
            }
        }
    }
    private bool _bezeichnungHilfsmittelEnabled = true;
    private bool BezeichnungHilfsmittelEnabled
    {
        get { return _bezeichnungHilfsmittelEnabled; }
        set
        {
            if (value != _bezeichnungHilfsmittelEnabled)
            {
                _bezeichnungHilfsmittelEnabled = value;
                updateDescription();
            }
        }
    }
    /// <summary>
    /// Sent unchanged as the Bezeichnung filter of the Hilfsmittel query, and added to the
    /// automatic description when that filter is enabled.
    /// </summary>
    private string _bezeichnungHilfsmittelFilter = "%";
    private string BezeichnungHilfsmittelFilter
    {
        get { return _bezeichnungHilfsmittelFilter; }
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
    /// Distinct, sorted, non-empty Hilfsmittel names, loaded once during initialization.
    /// </summary>
    private string[] HilfsmittelOptions;

    /// <summary>
    /// Cast to int for the Hilfsmittel query's Sorting: retour 0, Bezeichnung 1,
    /// Bezeichnung_Bezeichnung2 2.
    /// </summary>
    enum SortTypeHilfsmittel
    {
        retour,
        Bezeichnung,
        Bezeichnung_Bezeichnung2,
    }
    private SortTypeHilfsmittel HilfsmittelSort { get; set; }

    /// <summary>
    /// Turning automatic mode on rebuilds the description at once. Turning it off keeps the current
    /// text, and later option changes no longer overwrite it.
    /// </summary>
    private bool _automatic_descprition = true;
    private bool automatic_description
    {
        get { return _automatic_descprition; }
        set
        {
            if (_automatic_descprition != value)
            {
                _automatic_descprition = value;
                updateDescription();
            }
        }
    }

    private bool ShowDatenblattAuswahl{get; set;}

    /// <summary>
    /// The multi-select flag goes into the shared state first. Then the unit of work is opened, or
    /// reused if one exists, and both lookups run on it before a re-render shows the loaded
    /// options.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await stateContainer.Apply( SetPropertyAction.Create<bool>( x => x.IsSeniorMultiSelect , true ) );
        
        _uow ??= await dataContext.GetUow();

        // GROUP BY returns each name once, and rows whose Bezeichnung is null or empty are dropped
        // after loading.
        HilfsmittelOptions = await _uow.GetTdLock2<string[]>( async c =>
        {
            var rows = await c.QueryAsync("SELECT Bezeichnung FROM tblSeniorHilfsmittel GROUP BY Bezeichnung ORDER BY Bezeichnung");
            return rows.Where( x => !string.IsNullOrEmpty( x.Bezeichnung)).Select( x => (string) x.Bezeichnung).ToArray();
        });
        
        // Only care-level systems whose nullable Verwaltung flag has a value of true are loaded.
        stufeSystems = await _uow.GetTdLock<List<TblPflegeStufeSystem>>(
            () =>  _uow.Context.TblPflegeStufeSystems.Where( x => x.Verwaltung.HasValue && x.Verwaltung.Value ).ToListAsync() );

        await InvokeAsync( () => StateHasChanged( ));
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Builds the description from the chosen report's default text plus one suffix for each active
    /// option. Example: Geburtstagsliste with the month filter on and SelectedMonth 3 gives
    /// "Bericht: 'Geburtstagsliste'; Monat 3". If no catalogue row matches, the base text is empty.
    /// </summary>
    private void updateDescription()
    {
        if (_automatic_descprition)
        {
            report_description = (reportOptions.Where(x => x.type.Equals(actual_report))).FirstOrDefault()?.default_description ?? string.Empty;

            if(showMonatSelection && MonthFilterSelected)
            {
                report_description += $"; Monat {SelectedMonth}";
            }
            if (showHilfsMittelSelection && OnlyNotReturnedHilfsmittel)
            {
                report_description += "; ohne 'zurückgegebene'";
            }
            if (showHilfsMittelSelection && BezeichnungHilfsmittelEnabled)
            {
                report_description += "; Bezeichnung: " + BezeichnungHilfsmittelFilter;
            }
        }
    }

    /// <summary>
    /// Checks that a report and at least one client are chosen, fills exactly one query inside a
    /// new container, registers it and shows the report in a PDF dialog.
    /// </summary>
    private async Task showPreview()
    {
        // Ids of the clients currently selected in the shared state; each one is copied into the
        // SeniorIds of the chosen query.
        int[] tmp = stateContainer.SeniorIds;
        if (String.IsNullOrEmpty(actual_report))
        {
            await dialogManager.Show("Bitte wählen Sie einen Bericht aus der Liste aus.", DialogResult.ok);
            return;
        }
        // Both checks return before anything is registered, so an incomplete selection produces
        // only a message.
        if (tmp.Length < 1)
        {
            await dialogManager.Show("Bitte wählen Sie zumindestens einen Klienten aus der Liste aus.", DialogResult.ok);
            return;
        }
        var container = new ReportQueryContainer();
        switch (actual_report)
        {
            case "rptSeniorListe":
                
                container.RptSeniorListe = new RptSeniorListeQuery()
                {
                    Description = report_description,
                    Sorting = (int)selectedSortType,
                };
                foreach( int id in tmp)
                {
                    container.RptSeniorListe.SeniorIds.Add(id);
                }
                break;
            case "rptSeniorGeburtstag":
                // With the month filter off, -1 is sent in place of a month number; the same rule
                // applies to the age-group report below.
                int monat = SelectedMonth;
                if (!MonthFilterSelected)
                {
                    monat = -1;
                }
                container.RptSeniorGeburtstag = new RptSeniorGeburtstagQuery()
                {
                    Description = report_description,
                    Month = monat
                };
                foreach (int id in tmp)
                {
                    container.RptSeniorGeburtstag.SeniorIds.Add(id );
                }
                break;
            case "rptSeniorAlterGruppe":
                int monatAlter = SelectedMonth;
                if (!MonthFilterSelected)
                {
                    monatAlter = -1;
                }
                container.RptSeniorAlterGruppe = new RptSeniorAlterGruppeQuery()
                {
                    Description = report_description,
                    Month = monatAlter,
                };
                foreach (int id in tmp)
                {
                    container.RptSeniorAlterGruppe.SeniorIds.Add(id );
                }
                break;
            case "rptSeniorVersicherungListe":
                
                container.RptSeniorVersicherungListe = new RptSeniorVersicherungListeQuery()
                {
                    Description = report_description,
                };
                foreach( int id in tmp)
                {
                    container.RptSeniorVersicherungListe.SeniorIds.Add(id);
                }
                break;
            case "rptSeniorVersicherung":
                
                container.RptSeniorVersicherung = new RptSeniorVersicherungQuery()
                {
                    Description = report_description,
                };
                foreach( int id in tmp)
                {
                    container.RptSeniorVersicherung.SeniorIds.Add(id);
                }
                break;
            case "rptSeniorHilfsmittelListe":
                container.RptSeniorHilfsmittelListe = new RptSeniorHilfsmittelListeQuery()
                {
                    Description = report_description,
                    Bezeichnung = BezeichnungHilfsmittelFilter,
                    OnlyNotReturned = OnlyNotReturnedHilfsmittel,
                    Sorting = ( int)HilfsmittelSort,
                };
                foreach( int id in tmp)
                {
                    container.RptSeniorHilfsmittelListe.SeniorIds.Add(id);
                }
                break;
            case "rptVerlegungST":
            case "rptVerlegungZB":
            case "rptVerlegungAB":
            case "rptVerlegungAD":
            case "rptVerlegungEI":
            // All Datenblatt variants build the same query. Its sections come from the working
            // filter, which the chosen row's preset filled and the user may have changed since.
            case "rptVerlegung":
                // Bild, the Einstufung remark, the detail description and the graph are sent as
                // true only when their parent section is on. FormularDatenblatt is a three-way
                // choice: with Datenblatt off the form is not printed, with the whole-form option
                // on the full form is used, and otherwise the short form. Both dates go through
                // ToUniversalTime because Timestamp.FromDateTime accepts only UTC values.
                container.RptVerlegung = new RptVerlegungQuery()
                {
                    Query = new Ixletor.Db.XmlQueries.VerlegungQuery()
                    {
                        Description = report_description,
                        Stammdaten = filterDatenblatt.Stammdaten,
                        Bild = filterDatenblatt.Stammdaten && filterDatenblatt.Bild,
                        Zimmerbelegung = filterDatenblatt.Zimmerbelegung,
                        Abwesenheit = filterDatenblatt.Abwesenheit,
                        AdressenBezugspers = filterDatenblatt.AdressenBezugspers,
                        FormularDatenblatt = 
                            ( filterDatenblatt.Datenblatt ?
                                (filterDatenblatt.DatenblattGesamtesFormular ?
                                    FormularDatenblatt.DbCivosAz :
                                    FormularDatenblatt.DbCivosAzKurz) :
                                FormularDatenblatt.FormularnichtDrucken),
                        IcdDiagnosen = filterDatenblatt.IcdDiagnosen,
                        Einstufung = filterDatenblatt.Einstufung,
                        EinstufungDatumSelected = filterDatenblatt.EinstufungDatum,
                        EinstufungMitBemerkung = filterDatenblatt.Einstufung && filterDatenblatt.EinstufungBemerkung,
                        EinstufungsSystem = filterDatenblatt.EinstufungsSystem,
                        Detaileinstufung = filterDatenblatt.EinstufungDetail,
                        BeschreibungDetaileinstufung =  (filterDatenblatt.EinstufungDetail && filterDatenblatt.EinstufungDetailBeschreibung),
                        Graph = (filterDatenblatt.EinstufungDetail && filterDatenblatt.EinstufungGraph),
                        Hilfsmittel = filterDatenblatt.Hilfsmittel,
                        EinstufungVonDatum = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(filterDatenblatt.EinstufungVonDatum.ToUniversalTime()),
                        EinstufungBisDatum = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(filterDatenblatt.EinstufungBisDatum.ToUniversalTime()), 
                        Settings = new VerlegungSettings()
                        {
                            NeueSeite = filterDatenblatt.NeueSteite,
                        }
                    }
                };
                foreach( int id in tmp)
                {
                    container.RptVerlegung.Query.SeniorIds.Add(id);
                }
                break;
            // Types without a case, such as the "li" headings, end here without a preview.
            default:
                return;
        }


        // Register returns an id under which the container is stored. The preview URL is the app's
        // base URI followed by "reports/" and that id.
        string uuid = ReportRepository.Register(container, dataContext);

        string preview_pdf_string = navigationManager.BaseUri + "reports/" + uuid;

        // The dialog's configuration passes the URL to the PdfView, which loads the registered
        // report from it.
        await dialogManager.Show(new DialogComponentContent<PdfView>
        {
            Configuration = (PdfView v) =>
            {
                v.PdfSrc = preview_pdf_string;
            }
        }, DialogResult.close);
        StateHasChanged();
    }

    /// <summary>
    /// Clears the multi-select flag that initialization set and releases the unit of work, if one
    /// was opened, before the base cleanup runs.
    /// </summary>
    protected override void OnDispose()
    {
        stateContainer.Apply( SetPropertyAction.Create<bool>( x => x.IsSeniorMultiSelect , false ) );
        _uow?.Dispose();
        base.OnDispose();
    }
}
