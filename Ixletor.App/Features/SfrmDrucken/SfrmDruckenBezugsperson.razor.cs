/*
 * Lets the user pick one of the four reports in reportOptions, edit its description and options,
 * and open a PDF preview for the persons in the shared state container. On initialization it sets
 * the preferred selection mode, opens a unit of work and loads the distinct Beziehung values for
 * the filter combobox. Whenever SeniorIds in the state container or the Beziehung filter changes,
 * updateBPersonIds queries tblSeniorBezugspersonen and writes the matching person IDs back to
 * PersonIds. showPreview reads those IDs, registers a ReportQueryContainer with the report
 * repository and shows the resulting URL in a PdfView dialog. The markup is written by hand in
 * BuildRenderTree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Dapper;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;
using Ixletor.App.Components;
using Ixletor.Db;
using Ixletor.Db.Services;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;
using Ixletor.App.Legacy;
using System.Data.Common;
using Ixletor.App.Features.Shared;
using Ixletor.App.Services;

namespace Ixletor.App.Features.SfrmDrucken;

/// <summary>
/// Cleanup for IDisposable is done in the OnDispose override, which resets the state container and
/// releases the unit of work.
/// </summary>
public class SfrmDruckenBezugsperson : StateFullComponentBase, IDisposable
{
    /// <summary>
    /// Created once in OnInitializedAsync and disposed in OnDispose; the Beziehung lookup and the
    /// person ID query both run through its GetTdLock2.
    /// </summary>
    private UnitOfWork _uow;

    [Inject]
    private DataContext dataContext { get; set; }

    [Inject]
    private tdCurBenutzer tdCurBenutzer { get; set; }

    [Inject]
    private NavigationManager navigationManager { get; set; }
    
    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private ReportContextRepository ReportRepository { get; set; }
    
    [CascadingParameter]
    public IDialogManager dialogManager { get; set; }
    
    /// <summary>
    /// Turning this on with a report selected overwrites report_description with that report's
    /// default text; turning it off keeps the current text, so the user edits from the default.
    /// </summary>
    private bool automatic_description
    {
        get{return _automatic_descprition;}
        set
        {
            if (_automatic_descprition != value)
            {
                _automatic_descprition = value;
                // An empty actual_report means no report is chosen yet, so there is no default
                // description to copy.
                if (_automatic_descprition && actual_report != string.Empty)
                {
                    report_description = reportOptions.Where(x => x.type == actual_report).FirstOrDefault().default_description;
                }
            }
        }
    }
    /// <summary>
    /// Set in showPreview to the registered report URL and passed to the PdfView dialog as its
    /// source.
    /// </summary>
    private string preview_pdf_string { get; set; } = string.Empty;
    private string report_description { get; set; } = string.Empty;
    
    private bool _automatic_descprition = true;
    
    private bool show_preview { get; set; }
    /// <summary>
    /// True means Feld 2 and false means Notizen; only the rptBezugspersonAdressliste query
    /// receives it.
    /// </summary>
    private bool feld2 { get; set; } = true;

    /// <summary>
    /// Only the rptBezugspersonSenior query receives this flag.
    /// </summary>
    private bool AdressFeld { get; set; }
    /// <summary>
    /// Selecting a report resets feld2 to true, copies the default description while automatic mode
    /// is on, and rerenders. For example, choosing rptBezugspersonSenior sets the description to
    /// "Bericht: 'Adressen von Bezugspersonen mit Beziehung zu Klienten'".
    /// </summary>
    private string actual_report
    {
        get{return _actual_report;}
        set
        {
            if (_actual_report != value)
            {
                _actual_report = value;
                feld2 = true;
                if (automatic_description)
                {
                    report_description = reportOptions.Where(x => x.type == value).FirstOrDefault().default_description;
                }
                StateHasChanged();
            }
        }
    }
    
    private string _actual_report = string.Empty;
    /// <summary>
    /// type is the key matched by actual_report, by the switch in showPreview and by
    /// BuildRenderTree; the two flags decide which extra option controls are rendered.
    /// </summary>
    public class ReportEntry
    {
        public string type;
        public string text;
        public string default_description;
        public bool field2_notes_selection;
        public bool adress_field_checkbox;
    }
    private ReportEntry[] reportOptions = 
    [
        new ReportEntry
        {
            type = "rptBezugspersonAdressliste", 
            text = "Adressenliste mit Telefon, mail, Feld1 und Feld2 oder Notizen",
            default_description = "Bericht: 'Adressenliste mit Telefon, mail, Feld1 und Feld2 oder Notizen'",
            field2_notes_selection = true
        },
        new ReportEntry
        {
            type = "rptBezugspersonAdressliste2", 
            text = "Adressenliste mit allen Kontakten",
            default_description = "Bericht: 'Adressenliste mit allen Kontakten'", 
            field2_notes_selection = false
        },
        new ReportEntry
        {
            type = "rptBezugspersonSenior", 
            text = "Adressen von Bezugspersonen mit Beziehung zu Klienten",
            default_description = "Bericht: 'Adressen von Bezugspersonen mit Beziehung zu Klienten'",
            field2_notes_selection = false,
            adress_field_checkbox = true
        },
        new ReportEntry
        {
            type = "rptBezugspersonKontaktliste", 
            text = "Liste mit allen Kontakten",
            default_description = "Bericht: 'Liste mit allen Kontakten'",
            field2_notes_selection = false
        }
    ];
    

    protected override async Task OnInitializedAsync()
    {
        // The preferred selection mode is set in the state container before the data is loaded.
        await stateContainer.Apply(SetPropertyAction.Create<SelectionMode>(x => x.PreferedSelctionMode, SelectionMode.AddressSingle));
        
        // The ??= reuses an existing unit of work if one was already assigned.
        _uow ??= await dataContext.GetUow();

        beziehung_options = await _uow.GetTdLock2(async c =>
        {
            // The literal '%' row is added so the combobox offers a wildcard that matches every
            // Beziehung in the LIKE of updateBPersonIds; UNION also drops duplicates.
            const string sql = "SELECT '%' AS Beziehung UNION SELECT Beziehung FROM tblSeniorBezugspersonen sb GROUP BY Beziehung ORDER BY Beziehung";
            var result = await c.QueryAsync(sql);
            // Rows are dynamic; null or empty Beziehung values are skipped and the rest are turned
            // into strings for the combobox.
            return result.Where(x => !string.IsNullOrEmpty(x.Beziehung)).Select(x => (string)$"{x.Beziehung}").ToArray();
        });
        
        // Rerenders so the combobox shows the options loaded above.
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
        await base.OnInitializedAsync();
    }
    
    /// <summary>
    /// A change to SeniorIds recomputes PersonIds; that assignment raises a PersonIds change, which
    /// rerenders the counters. updateBPersonIds is started here without being awaited, so the
    /// handler returns before the query finishes.
    /// </summary>
    protected override void stateContainerPropertyChanged(object sender,
        PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SeniorIds")
        {
            updateBPersonIds();
        }
        if (e.PropertyName == "PersonIds")
        {
            StateHasChanged();
        }
        
        base.stateContainerPropertyChanged(sender, e);
    }
    
    /// <summary>
    /// Returns without doing anything when no person is selected or no report is chosen. Otherwise
    /// only the query property for the chosen report is filled, with the current description, its
    /// option flag and every ID from PersonIds.
    /// </summary>
    private async Task showPreview()
    {
        var personen = stateContainer.PersonIds;
        
        if(personen.Length < 1 || string.IsNullOrEmpty(actual_report))
            return;

        var ReportContainer = new ReportQueryContainer();
        
        // A type not listed in these cases leaves every query property of the container unset.
        switch(actual_report)
        {
            case "rptBezugspersonAdressliste":
                ReportContainer.RptBezugspersonAdressliste = new Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery
                {
                    Description = this.report_description,
                    Field2 = this.feld2,
                };
                foreach(var id in personen)
                {
                    ReportContainer.RptBezugspersonAdressliste.PersonIds.Add(id);
                }
                break;
            case "rptBezugspersonAdressliste2":
                ReportContainer.RptBezugspersonAdressliste2 = new Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query
                {
                    Description = report_description,
                };
                foreach(var id in personen)
                {
                ReportContainer.RptBezugspersonAdressliste2.PersonIds.Add(id);
                }   
                break;
            case "rptBezugspersonSenior":
                ReportContainer.RptBezugspersonSenior = new Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery
                {
                    Description = this.report_description,
                    AdressField = this.AdressFeld,
                };
                foreach(var id in personen)
                {
                    ReportContainer.RptBezugspersonSenior.PersonIds.Add(id);
                }
                break;
            case "rptBezugspersonKontaktliste":
                ReportContainer.RptBezugspersonKontaktliste = new Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery
                {
                    Description = report_description,
                };
                
                foreach(var id in personen)
                {
                    ReportContainer.RptBezugspersonKontaktliste.PersonIds.Add(id);
                }
                break;
        }

        // Register returns a link id that becomes part of the report URL; with an id of 7 the
        // source is BaseUri followed by reports/7.
        var link_id = this.ReportRepository.Register(ReportContainer, dataContext);
        this.preview_pdf_string = $"{navigationManager.BaseUri}reports/{link_id}";

        // The configuration callback hands the report URL to the PdfView component when the dialog
        // creates it.
        var dialog = new DialogComponentContent<PdfView>()
        {
           Configuration = (PdfView v) =>
           {
               v.PdfSrc = preview_pdf_string;
           }
        };
        
        // The dialog result is not used; the component rerenders once the dialog closes.
        var result = await dialogManager.Show(dialog);
        this.StateHasChanged();
    }
    private bool show_print_iframe { get; set; } = false;
    private Task PrintReport()
    {
        show_print_iframe = true;
        return Task.CompletedTask;
    }
    
    private string[] beziehung_options { get; set; } = [];
    /// <summary>
    /// "%" is the LIKE wildcard, so the default filter matches every Beziehung.
    /// </summary>
    private string _filter_beziehung = "%";

    /// <summary>
    /// Changing the filter starts a new person ID query at once, without waiting for it to finish.
    /// </summary>
    private string filter_beziehung
    {
        get{return _filter_beziehung;}
        set
        {
            if (value != _filter_beziehung)
            {
                _filter_beziehung = value;
                updateBPersonIds();
            }
        }
    }
    
    /// <summary>
    /// Finds the distinct BPersonIDs linked to any senior in SeniorIds whose Beziehung matches the
    /// filter and stores them as PersonIds. With no seniors it returns an empty array before any
    /// SQL is built, which also avoids an empty IN list.
    /// </summary>
    private async Task updateBPersonIds()
    {
        int[] result = await _uow.GetTdLock2(async c =>
       {
            var senior_ids = stateContainer.SeniorIds.ToArray();
            if (senior_ids.Length == 0)
            {
                return Array.Empty<int>();
            }

            var cmd = c.CreateCommand();
            // One named parameter is generated per senior; for seniors [5, 9] the clause becomes
            // IN (@SeniorId0,@SeniorId1). GROUP BY gives each person once, even when they are
            // linked to several seniors.
            cmd.CommandText = @$"SELECT sb.BPersonID FROM tblSeniorBezugspersonen sb
WHERE sb.Beziehung like @Beziehung AND sb.SeniorID IN ({string.Join(",", senior_ids.Select((x, i) => $"@SeniorId{i}"))})
GROUP BY sb.BPersonID";
            cmd.CommandType = CommandType.Text;
            // The filter is used as a LIKE pattern: "%" matches every value, and a value without
            // wildcards matches only that exact Beziehung.
            cmd.Parameters.Add(new SqlParameter("@Beziehung", SqlDbType.NVarChar){Value = filter_beziehung});
            for (var i = 0; i < senior_ids.Length; i++)
            {
                cmd.Parameters.Add(new SqlParameter($"@SeniorId{i}", SqlDbType.Int){Value = senior_ids[i]});
            }

            await using var reader = await cmd.ExecuteReaderAsync();
            var list = new List<int>();
            while (await reader.ReadAsync())
            {
                list.Add(reader.GetInt32(0));
            }

            return list.ToArray();
        });

        // An empty result clears PersonIds, so the preview button then has no persons and returns
        // early.
        if (result.Length == 0)
        {
            await stateContainer.Apply(SetPropertyAction.Create<int[]>(x => x.PersonIds, Array.Empty<int>()));
        }
        else
        {
            await stateContainer.Apply(
            SetPropertyAction.Create<int[]>(x => x.PersonIds, result));
        }
    }
    
    /// <summary>
    /// Resets IsPersonMultiSelect in the shared state container without awaiting Apply, then
    /// releases the unit of work.
    /// </summary>
    protected override void OnDispose()
    {
        stateContainer.Apply(SetPropertyAction.Create<bool>(x => x.IsPersonMultiSelect, false));
        _uow?.Dispose();
        
        base.OnDispose();
    }

    /// <summary>
    /// Sequence numbers are fixed constants for each source position so the Blazor diff can match
    /// elements across renders. selected_report is null while no report is chosen, which hides both
    /// option blocks.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var selected_report = reportOptions.Where(x => x.type == actual_report).FirstOrDefault();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-row gap-x-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col w-120");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex-initial");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "grid grid-cols-1");
        builder.AddMarkupContent(8, "<label class=\"font-medium text-lg\">Bericht:</label>");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "overflow-auto");
        builder.AddAttribute(11, "style", "max-height: 150px;");
        // Two-way binding: ValueChanged assigns actual_report, whose setter updates the
        // description and rerenders.
        builder.OpenComponent<FluentListbox<ReportEntry>>(12);
        builder.AddAttribute(13, "Items", reportOptions);
        builder.AddAttribute(14, "OptionText", (Func<ReportEntry, string>)(x => x.text));
        builder.AddAttribute(15, "OptionValue", (Func<ReportEntry, string>)(x => x.type));
        builder.AddAttribute(16, "Value", actual_report);
        builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => actual_report = v));
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<string>>)(() => actual_report));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "flex-auto");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "flex flex-row min-w-[239px]");
        builder.AddMarkupContent(25, "<label class=\"font-medium self-end\">Beschreibung:</label>");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "pl-4 self-end");
        builder.OpenElement(28, "input");
        builder.AddAttribute(29, "type", "checkbox");
        builder.AddAttribute(30, "class", "tdchkbox-xs");
        // CreateBinder converts the checkbox value to bool and runs the automatic_description
        // setter; SetUpdatesAttributeName tells the renderer that the browser changes "checked"
        // itself.
        builder.AddAttribute(31, "checked", BindConverter.FormatValue(automatic_description));
        builder.AddAttribute(32, "onchange", EventCallback.Factory.CreateBinder(this, (bool v) => automatic_description = v, automatic_description));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(33, "<label>automatisch</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(34, "textarea");
        builder.AddAttribute(35, "class", " w-full tdinputarea resize-none h-[150px]");
        // The description can be edited only while automatic mode is off.
        builder.AddAttribute(36, "disabled", automatic_description);
        builder.AddAttribute(37, "value", BindConverter.FormatValue(report_description));
        builder.AddAttribute(38, "onchange", EventCallback.Factory.CreateBinder(this, (string v) => report_description = v, report_description));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "grid grid-cols-3 space-x-1");
        builder.OpenElement(41, "button");
        builder.AddAttribute(42, "class", "tdbtn1");
        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, showPreview));
        // Preview stays disabled until a report is chosen; the missing person case is checked
        // inside showPreview.
        builder.AddAttribute(44, "disabled", string.IsNullOrEmpty(actual_report));
        builder.AddContent(45, "Vorschau");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "mt-6");
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "grid grid-cols-2");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "grid grid-cols-1");
        // The Adressfeld checkbox appears only for reports with adress_field_checkbox; otherwise a
        // blank placeholder is rendered in its place.
        if (selected_report != null && selected_report.adress_field_checkbox)
        {
            builder.OpenElement(52, "div");
            builder.OpenElement(53, "input");
            builder.AddAttribute(54, "type", "checkbox");
            builder.AddAttribute(55, "class", "tdchkbox-xs");
            builder.AddAttribute(56, "checked", BindConverter.FormatValue(AdressFeld));
            builder.AddAttribute(57, "onchange", EventCallback.Factory.CreateBinder(this, (bool v) => AdressFeld = v, AdressFeld));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.AddMarkupContent(58, "<label>mit Adressfeld</label>");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(59, "<div class>&nbsp;</div>");
        }
        // The radio pair appears only for reports with field2_notes_selection; each button sets
        // feld2 directly on change, and a fixed-height placeholder stands in when the pair is
        // hidden.
        if (selected_report != null && selected_report.field2_notes_selection)
        {
            builder.AddMarkupContent(60, "<label>mit anzeigen</label>");
            builder.OpenElement(61, "div");
            builder.OpenElement(62, "input");
            builder.AddAttribute(63, "type", "radio");
            builder.AddAttribute(64, "class", "tdradio");
            builder.AddAttribute(65, "checked", feld2);
            builder.AddAttribute(66, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => { feld2 = true; }));
            builder.CloseElement();
            builder.AddMarkupContent(67, "<label>Feld 2</label>");
            builder.CloseElement();
            builder.OpenElement(68, "div");
            builder.OpenElement(69, "input");
            builder.AddAttribute(70, "type", "radio");
            builder.AddAttribute(71, "class", "tdradio");
            builder.AddAttribute(72, "checked", !feld2);
            builder.AddAttribute(73, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => { feld2 = false; }));
            builder.CloseElement();
            builder.AddMarkupContent(74, "<label>Notizen</label>");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(75, "<div style=\"height: 4.5rem\">&nbsp;</div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(76, "<div class=\"grid grid-cols-1\"></div>");
        builder.CloseElement();

        builder.OpenElement(77, "div");
        builder.AddMarkupContent(78, "<label>Auswahl anhand von Beziehungen zwischen Klient und Adresse:</label>");
        builder.OpenElement(79, "div");
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "grid grid-cols-6");
        builder.AddMarkupContent(82, "<label>Adressen:</label>");
        // The address count is shown as 0 when the single PersonId is 0; otherwise it shows how
        // many entries PersonIds has.
        if (stateContainer.PersonId == 0)
        {
            builder.AddMarkupContent(83, "<label>0</label>");
        }
        else
        {
            builder.OpenElement(84, "label");
            builder.AddContent(85, stateContainer.PersonIds.Count());
            builder.CloseElement();
        }
        builder.AddMarkupContent(86, "<label>Beziehung:</label>");
        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "w-full col-span-2");
        builder.OpenComponent<FluentCombobox<string>>(89);
        builder.AddAttribute(90, "Items", beziehung_options);
        builder.AddAttribute(91, "Id", "combobox-beziehung");
        builder.AddAttribute(92, "Autocomplete", (ComboboxAutocomplete?)ComboboxAutocomplete.List);
        builder.AddAttribute(93, "Class", "w-full min-w-full");
        builder.AddAttribute(94, "Value", filter_beziehung);
        builder.AddAttribute(95, "ValueChanged", EventCallback.Factory.Create<string>(this, (string v) => filter_beziehung = v));
        builder.AddAttribute(96, "ValueExpression", (Expression<Func<string>>)(() => filter_beziehung));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(97, "button");
        builder.AddAttribute(98, "class", "tdbtn1");
        // Reruns the person ID query with the current filter and SeniorIds, even if neither has
        // changed.
        builder.AddAttribute(99, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, updateBPersonIds));
        builder.AddMarkupContent(100, "auswählen");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(101, "div");
        builder.AddAttribute(102, "class", "grid grid-cols-6");
        builder.AddMarkupContent(103, "<label>Klienten:</label>");
        // The client count follows the same rule: 0 when SeniorId is 0, otherwise the number of
        // SeniorIds.
        if (stateContainer.SeniorId == 0)
        {
            builder.AddMarkupContent(104, "<label>0</label>");
        }
        else
        {
            builder.OpenElement(105, "label");
            builder.AddContent(106, stateContainer.SeniorIds.Count());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
