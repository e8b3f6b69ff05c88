/*
 * Renders the list of contact persons linked to one senior, with a button to add a relation and an
 * edit button on each row. On initialization it obtains a unit of work from DataContext and loads
 * the relations, and it reloads them whenever parameters are set. Each load sets a flag so that
 * the next OnAfterRenderAsync scrolls the row matching AdresseId into view. BuildRenderTree builds
 * the markup by hand from the loaded list, and the unit of work lives until the component is
 * disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Interfaces;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Adresse;

public class SfrmSeniorVerwaltungAdresseView : ComponentBase, IDisposable
{
    /// <summary>
    /// Created once in OnInitializedAsync, reused by every LoadData call and disposed in Dispose.
    /// </summary>
    private UnitOfWork? _uow;

    /// <summary>
    /// Set by each load and cleared by the scroll it triggers, so the scroll runs once per load
    /// rather than after every render.
    /// </summary>
    private bool _scrollToSelected;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private DataContext DataContext { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private ISelectionService SelectionService { get; set; } = null!;

    [Parameter]
    public int SeniorId { get; set; }

    [Parameter]
    public int? AdresseId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Must complete before LoadData, which dereferences _uow without a null check.
        _uow ??= await DataContext.GetUow();
        await LoadData();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Blazor calls this after OnInitializedAsync, so _uow is already set. A change of SeniorId
        // or AdresseId reloads the list and re-arms the scroll.
        await LoadData();
    }

    private async Task LoadData()
    {
        // Cleared first so that SeniorId 0 shows the empty-state text instead of a previous
        // senior's rows.
        _relations = [];
        if (SeniorId != 0)
        {
            // The query runs through the unit of work's GetTdLock and reads the rows without
            // change tracking, since they are only displayed. Include loads each related person,
            // whose surname and first name give the sort order and the shown name.
            _relations = await _uow!.GetTdLock(
                () => _uow.Context.TblSeniorBezugspersonens.AsNoTracking()
                    .Where(x => x.SeniorId == SeniorId)
                    .Include(x => x.Bperson)
                    .OrderBy(x => x.Bperson.Nachname).ThenBy(x => x.Bperson.Vorname).ToListAsync());
        }

        _scrollToSelected = true;
        // InvokeAsync runs the re-render on the component's dispatcher.
        await InvokeAsync(StateHasChanged);
    }

    private async Task SelectPerson(int bpersonId)
    {
        await SelectionService.SetSelectedAddressIdsAsync([bpersonId]);
    }

    private async Task OnRowKey(KeyboardEventArgs e, int bpersonId)
    {
        if (e.Key is "Enter" or " ")
        {
            await SelectPerson(bpersonId);
        }
    }

    /// <summary>
    /// Disposes the unit of work only if initialization created one.
    /// </summary>
    public void Dispose() => _uow?.Dispose();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs after the rows are rendered and scrolls the selected row into view; "nearest"
        // avoids moving when it is already visible.
        if (_scrollToSelected)
        {
            _scrollToSelected = false;
            // Uses eval to run the script in the page; the "?." makes it do nothing when no row
            // carries the id.
            await JSRuntime.InvokeVoidAsync("eval", "document.getElementById('selected-entry')?.scrollIntoView({ block: 'nearest' });");
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so Blazor's diff can match elements. Rows
        // inside the loop reuse the same numbers on every iteration.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "td-vcard");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "td-vcard__head");
        builder.AddAttribute(4, "style", "margin-bottom: 6px;");
        builder.AddMarkupContent(5, "<div class=\"td-vcard__icon\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><path d=\"M17 21v-2a4 4 0 0 0-4-4H5a4 4 0 0 0-4 4v2\"></path>\n                <circle cx=\"9\" cy=\"7\" r=\"4\"></circle>\n                <path d=\"M23 21v-2a4 4 0 0 0-3-3.87\"></path>\n                <path d=\"M16 3.13a4 4 0 0 1 0 7.75\"></path></svg></div>\n        ");
        builder.AddMarkupContent(6, "<span class=\"td-vcard__title\">Adressen / Bezugspersonen</span>\n        ");
        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "type", "button");
        builder.AddAttribute(9, "class", "td-btn td-btn--sm");
        builder.AddAttribute(10, "style", "margin-left: auto;");
        // BezugId 0 opens the edit dialog for a new relation of this senior.
        builder.AddMultipleAttributes(11, DialogUrlHelper.GetDialogAttributes<SfrmSeniorVerwaltungAdresseEditDialog>(NavigationManager, "70rem", "95rem", new { SeniorId, BezugId = 0 }, true));
        builder.AddMarkupContent(12, "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><path d=\"M12 5v14M5 12h14\"></path></svg>\n            Hinzufügen\n        ");
        builder.CloseElement();
        builder.CloseElement();

        if (_relations.Count > 0)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "bz-viewlist");
            foreach (var relation in _relations)
            {
                var person = relation.Bperson;
                // Shows "Nachname, Vorname", only Nachname when Vorname is blank, or a dash when
                // no person was loaded.
                var name = person != null
                    ? person.Nachname + (string.IsNullOrWhiteSpace(person.Vorname) ? "" : ", " + person.Vorname)
                    : "—";
                // A null AdresseId matches no row, so nothing is highlighted or scrolled to.
                var isSelected = relation.BpersonId == AdresseId;

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "bz-viewitem " + (isSelected ? "is-selected" : ""));
                // Only the selected row gets the id that the scroll script looks for; a null value
                // makes Blazor leave the attribute out.
                builder.AddAttribute(17, "id", isSelected ? "selected-entry" : null);
                builder.AddAttribute(18, "role", "button");
                builder.AddAttribute(19, "tabindex", "0");
                // The row's own behaviour comes from GetAddrChangedAttributes, built from the
                // person's id.
                builder.AddMultipleAttributes(20, DialogUrlHelper.GetAddrChangedAttributes([relation.BpersonId]));

                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "class", "bz-viewitem__name");
                builder.AddContent(23, name);
                builder.CloseElement();
                builder.AddMarkupContent(24, "\n                    ");

                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "bz-viewitem__rel");
                builder.AddContent(27, relation.Beziehung);
                builder.CloseElement();
                builder.AddMarkupContent(28, "\n                    ");

                builder.OpenElement(29, "span");
                builder.AddAttribute(30, "class", "bz-viewitem__note " + (string.IsNullOrWhiteSpace(relation.Notiz) ? "is-empty" : ""));
                builder.AddContent(31, string.IsNullOrWhiteSpace(relation.Notiz) ? "—" : relation.Notiz);
                builder.CloseElement();
                builder.AddMarkupContent(32, "\n                    ");

                builder.OpenElement(33, "button");
                builder.AddAttribute(34, "type", "button");
                builder.AddAttribute(35, "class", "bz-iconbtn");
                builder.AddAttribute(36, "title", "Beziehung bearbeiten");
                // Keeps the click from reaching the row, so pressing edit does not also trigger
                // the row's attributes.
                builder.AddEventStopPropagationAttribute(37, "onclick", true);
                // Opens the same dialog with this row's BezugId to edit the existing relation.
                builder.AddMultipleAttributes(38, DialogUrlHelper.GetDialogAttributes<SfrmSeniorVerwaltungAdresseEditDialog>(NavigationManager, "70rem", "95rem", new { SeniorId, relation.BezugId }, true));
                builder.AddMarkupContent(39, "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\" style=\"width:14px;height:14px\"><path d=\"M4 20h4L18.5 9.5a2 2 0 0 0 0-2.8l-1.2-1.2a2 2 0 0 0-2.8 0L4 16v4Z\"></path>\n                            <path d=\"M13.5 6.5 17.5 10.5\"></path></svg>");
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            // Shown when SeniorId is 0 or the senior has no relations.
            builder.AddMarkupContent(40, "<p class=\"bz-empty\">Keine Beziehungen erfasst</p>");
        }

        builder.CloseElement();
        builder.AddMarkupContent(41, "\n");
    }

    /// <summary>
    /// Replaced on every load, ordered by surname and then first name.
    /// </summary>
    private List<TblSeniorBezugspersonen> _relations = [];
}
