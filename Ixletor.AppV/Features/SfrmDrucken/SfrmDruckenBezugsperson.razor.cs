/*
 * Lets the user pick one of four contact-person reports, preview it as a PDF, and keep the set of
 * selected addresses in step with a shared selection service. On start, the component subscribes
 * to the service's address and client events and loads the relationship values for the filter.
 * When the client selection or the relationship filter changes, updateBPersonIds derives the
 * matching address IDs from tblSeniorBezugspersonen and sends them back to the service.
 * showPreview builds the query for the chosen report and registers it with the report repository
 * to get a token. A PdfView dialog then renders the report from that token.
 */
using System.Data;
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Data.SqlClient;
using Ixletor.App.Legacy;
using Ixletor.AppV.Components;
using Ixletor.AppV.Services;
using Ixletor.Db.Services;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;
using Ixletor.Shared.Interfaces;
using Ixletor.Shared.Messages;
using Microsoft.JSInterop;

namespace Ixletor.AppV.Features.SfrmDrucken;

public partial class SfrmDruckenBezugsperson : ComponentBase, IDisposable
{
    [Inject] private DataContext dataContext { get; set; }
    [Inject] private tdCurBenutzer tdCurBenutzer { get; set; }
    [Inject] private NavigationManager navigationManager { get; set; }
    /// <summary>
    /// Unit of work created once in OnInitializedAsync and shared by the relationship query and
    /// updateBPersonIds; Dispose releases it.
    /// </summary>
    private UnitOfWork? _uow;
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private ReportContextRepository ReportRepository { get; set; }
    [Inject] private ISelectionService SelectionService { get; set; }
    [Inject] public IDialogService DialogService { get; set; }

    /// <summary>
    /// Address and client selections start empty and are filled from the selection service or its
    /// change events.
    /// </summary>
    private int[] SelectedBPersonIds { get; set; } = [];
    private int[] SelectedSeniorIds { get; set; } = [];
    

    protected override async Task OnInitializedAsync()
    { _uow ??= await dataContext.GetUow(); SelectionService.OnAddressesChanged += SelectionServiceOnOnAddressesChanged;
        SelectionService.OnSeniorIdsChanged += SelectionServiceOnOnSeniorIdsChanged;
        await SelectionService.ShowAddressSelection();

        // Loads the distinct relationship values plus a leading "%" row for the filter dropdown.
        // "%" is the LIKE wildcard that filter_beziehung defaults to, so it stands for every
        // relationship. Null and empty values are dropped.
        beziehung_options = await _uow.GetTdLock2(async c =>
        {
            var query =
                $@"SELECT '%' AS Beziehung UNION SELECT Beziehung FROM tblSeniorBezugspersonen sb GROUP BY Beziehung ORDER BY Beziehung";
            var rows = await c.QueryAsync(query);
            return rows.Where(x => !string.IsNullOrEmpty(x.Beziehung)).Select(x => (string)x.Beziehung).ToArray();
        });

        await InvokeAsync(StateHasChanged);
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // On the first render only, waits 100 ms and then pulls the current client and address
        // selections from the service.
        if (firstRender)
        {
            await Task.Delay(100);
            SelectedSeniorIds = await SelectionService.GetSelectedSeniorIdsAsync();
            SelectedBPersonIds = await SelectionService.GetSelectedAddressIdsAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// A new client selection replaces the address selection. updateBPersonIds runs without being
    /// awaited and re-renders when it finishes.
    /// </summary>
    private void SelectionServiceOnOnSeniorIdsChanged(object sender, int[] ids)
    {
        SelectedSeniorIds = ids;
        _ = updateBPersonIds();
    }

    /// <summary>
    /// Address changes are taken over as they come, with no filtering.
    /// </summary>
    private void SelectionServiceOnOnAddressesChanged(object sender, int[] ids)
    {
        SelectedBPersonIds = ids;
        StateHasChanged();
    }

    /// <summary>
    /// Full report URL under the app's base URI, set by showPreview from the registered token.
    /// </summary>
    private string preview_pdf_string { get;set; } = string.Empty;
    private async Task showPreview()
    {
        var selectedAddresses = SelectedBPersonIds ?? [];
        // Stops with a message when no address is chosen. The same message is shown when no report
        // is chosen yet, because actual_report starts empty.
        if (selectedAddresses.Length < 1 || string.IsNullOrEmpty(actual_report))
        {
            await DialogService.Show(new DialogTextContent("Es muss mindestens eine Adresse gewählt sein!"),
                DialogResult.Ok);
            return;
        }

        var reportQueryContainer = new ReportQueryContainer();
        // Each case fills only its own property of the container, and every case copies all
        // selected address IDs into PersonIds. A report type with no case here leaves the
        // container without a query.
        switch (actual_report)
        {
            case "rptBezugspersonAdressliste":
            {
                var query = new RptBezugspersonAdresslisteQuery()
                {
                    Description = report_description,
                    Field2 = feld2
                };
                foreach (var addressId in selectedAddresses)
                    query.PersonIds.Add(addressId);
                reportQueryContainer.RptBezugspersonAdressliste = query;
                break;
            }
            case "rptBezugspersonAdressliste2":
            {
                var query = new RptBezugspersonAdressliste2Query()
                {
                    Description = report_description,
                };
                foreach (var addressId in selectedAddresses)
                    query.PersonIds.Add(addressId);
                reportQueryContainer.RptBezugspersonAdressliste2 = query;
                break;
            }
            case "rptBezugspersonSenior":
            {
                var query = new RptBezugspersonSeniorQuery()
                {
                    Description = report_description,
                    AdressField = AdressFeld
                };
                foreach (var addressId in selectedAddresses)
                    query.PersonIds.Add(addressId);
                reportQueryContainer.RptBezugspersonSenior = query;
                break;
            }
            case "rptBezugspersonKontaktliste":
            {
                var query = new RptBezugspersonKontaktlisteQuery()
                {
                    Description = report_description,
                };
                foreach (var addressId in selectedAddresses)
                    query.PersonIds.Add(addressId);
                reportQueryContainer.RptBezugspersonKontaktliste = query;
                break;
            }
        }

        // The token identifies the registered container. The same token feeds both the URL and the
        // PdfView dialog.
        var token = ReportRepository.Register(reportQueryContainer, dataContext);
        preview_pdf_string =
            $"{navigationManager.BaseUri}reports/{token}";

        var res = await DialogService.Show(new DialogComponentContent<PdfView>()
        {
            Content = new PdfView()
            {
                token = token
            }

        }, DialogResult.OkCancel, true);
        StateHasChanged();
    }

    private bool show_preview { get; set; }
    private bool _automatic_descprition = true;

    /// <summary>
    /// Switching automatic descriptions back on restores the chosen report's default description.
    /// Switching them off keeps whatever text is there.
    /// </summary>
    private bool automatic_description
    {
        get { return _automatic_descprition; }
        set
        {
            if (_automatic_descprition != value)
            {
                _automatic_descprition = value;
                if (_automatic_descprition && actual_report != string.Empty)
                {
                    report_description = reportOptions.Where(x => x.type == actual_report).FirstOrDefault().default_description;
                }
            }
        }
    }

    /// <summary>
    /// One selectable report. type must match a case in showPreview, and the two flags are set only
    /// on the entries that need that option.
    /// </summary>
    public class ReportEntry
    {
        public string type;
        public string text;
        public string default_description;
        public bool field2_notes_selection;

        public bool adress_field_checkbox;
    }
    /// <summary>
    /// Order here is the order shown in the report list built by _reportGroups.
    /// </summary>
    ReportEntry[] reportOptions = new[]
   {
            new ReportEntry
            {
                type = "rptBezugspersonAdressliste",
                text = "Adressenliste mit Telefon, mail, Feld1 und Feld2 oder Notizen",
                default_description = "Bericht: 'Adressenliste mit Telefon, mail, Feld1 und Feld2 oder Notizen'",
                field2_notes_selection = true,
            },
            new ReportEntry
            {
                type = "rptBezugspersonAdressliste2",
                text = "Adressenliste mit allen Kontakten",
            
                default_description = "Bericht: 'Adressenliste mit allen Kontakten'",
            },
            new ReportEntry
            {
                type = "rptBezugspersonSenior",
                text = "Adressen von Bezugspersonen mit Beziehung zu Klienten",
                default_description = "Bericht: 'Adressen von Bezugspersonen mit Beziehung zu Klienten'",
                adress_field_checkbox = true,
            },
            new ReportEntry
            {
                type = "rptBezugspersonKontaktliste",
                text = "Liste mit allen Kontakten",
                default_description = "Bericht: 'Liste mit allen Kontakten'",
            },

        };
    private string _actual_report = string.Empty;

    /// <summary>
    /// Choosing a different report resets feld2 to true. It also replaces the description with the
    /// report's default while automatic descriptions are on, then re-renders.
    /// </summary>
    private string actual_report
    {
        get => _actual_report;
        set
        {
            if (_actual_report != value)
            {
                _actual_report = value;
                feld2 = true;
                if (automatic_description)
                {
                    // Looks up the entry by type. A value not in reportOptions yields null here.
                    var r = reportOptions.Where(x => x.type == value).FirstOrDefault();
                    report_description = r.default_description;
                }

                StateHasChanged();
            }
        }
    }

    private bool feld2 { get; set; } = true;

    /// <summary>
    /// Rebuilt on every access as a single group with an empty title, holding every report option.
    /// </summary>
    private IEnumerable<ReportListGroup> _reportGroups => new[]
    {
        new ReportListGroup("", reportOptions.Select(x => new ReportListItem(x.type, x.text)))
    };

    private string report_description { get; set; } = string.Empty;
    bool AdressFeld { get; set; }


    private bool show_print_iframe { get; set; }

    /// <summary>
    /// Only raises the flag. Any printing happens through what the markup does with
    /// show_print_iframe.
    /// </summary>
    private Task PrintReport()
    {
        show_print_iframe = true;
        return Task.CompletedTask;
    }

    string[] beziehung_options { get; set; } = [];
    string _filter_beziehung { get; set; } = "%";
    /// <summary>
    /// A new relationship pattern recomputes the address selection from the selected clients.
    /// Setting the same value again does nothing.
    /// </summary>
    private string filter_beziehung
    {
        get => _filter_beziehung;
        set
        {
            if (value != _filter_beziehung)
            {
                _filter_beziehung = value;
                _ = updateBPersonIds();                
            }
        }
    }
    private async Task updateBPersonIds()
    {
        // Recomputes the address selection from the selected clients. Only pairs whose
        // relationship matches the LIKE pattern are kept, so the default "%" matches every
        // relationship. GROUP BY leaves each address once even when it is linked to several
        // clients. The list starts with a 0 so the IN clause stays valid with no client selected.
        SelectedBPersonIds = await _uow.GetTdLock2(async c => 
        {
            // For clients 5 and 9 the clause becomes IN (0,'5','9'). The client IDs are written
            // into the text, while the relationship pattern goes in as a parameter.
            var query = $"SELECT sb.BPersonID FROM tblSeniorBezugspersonen sb\n"
                        + $"WHERE sb.Beziehung like @Beziehung AND sb.SeniorID IN ({string.Join(",", SelectedSeniorIds.Select(x=>$"'{x}'").Prepend("0"))})\n"
                        + $"GROUP BY sb.BPersonID";
            var command = c.CreateCommand();
            command.CommandText = query;
            command.CommandType = CommandType.Text;
            // The filter is bound as NVarChar, so a value such as "%" or "Tochter" reaches LIKE as
            // a pattern.
            command.Parameters.Add(new SqlParameter()
            {
                ParameterName = "@Beziehung",
                SqlDbType = SqlDbType.NVarChar,
                Value = _filter_beziehung
            });
            await using var reader = await command.ExecuteReaderAsync();
            var list = new List<int>();
            while (await reader.ReadAsync())
            {
                // Reads the first column as an Int32, one ID per grouped row.
                list.Add(reader.GetInt32(0));
            }
            return list.ToArray();
        }) ?? [];
        StateHasChanged();
        // The service is updated after the local re-render, so other listeners see the recomputed
        // address IDs.
        await SelectionService.SetSelectedAddressIdsAsync(SelectedBPersonIds);
    }

    /// <summary>
    /// Disposes the unit of work and detaches both handlers, so the service no longer calls into
    /// this component.
    /// </summary>
    public void Dispose()
    {
        _uow?.Dispose();
        SelectionService.OnAddressesChanged -= SelectionServiceOnOnAddressesChanged;
        SelectionService.OnSeniorIdsChanged -= SelectionServiceOnOnSeniorIdsChanged;
    }
}
