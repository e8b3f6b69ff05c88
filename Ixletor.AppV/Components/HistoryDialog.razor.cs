/*
 * Shows a routed, server-interactive dialog that lists one senior's TblSenior2 history entries
 * within a date range, grouped by CtlName, with a delete button on each row. Data is loaded only
 * after the first render: OnAfterRenderAsync queries the entries through a unit of work, keeps
 * those whose CtlName is in DatenmeldungConstants.CtlNames, refreshes each one, loads all Pflegers
 * for the name lookup, builds Title and calls StateHasChanged. BuildRenderTree then renders from
 * History, Pflegers and Title. DeleteEntry removes a row, commits, and requeries History with the
 * same filter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Features.Shared;
using Ixletor.AppV.Features.Datenmeldung;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Microsoft.EntityFrameworkCore;

namespace Ixletor.AppV.Components;

/// <summary>
/// BisDatum may be left out of the route; the queries then use the fixed fallback end date from the
/// code, which also means "open-ended" in Title and in the Bis column.
/// </summary>
[Route("Datenmeldung/history/{SeniorId:int}/{VonDatum:datetime}/{BisDatum:datetime?}")]
[HistoryDialog.ServerNoPrerenderRenderMode]
[Layout(typeof(DialogLayout))]
public class HistoryDialog : ComponentBase
{
    public Tuple<DateTime, DateTime?>? TimePeriod { get; set; }
    /// <summary>
    /// BuildRenderTree shows a subtitle only once this is longer than its initial value "Verlauf".
    /// </summary>
    public string Title { get; set; } = "Verlauf";

    [Parameter]
    public int SeniorId { get; set; }

    [Parameter]
    public DateTime VonDatum { get; set; }

    [Parameter]
    public DateTime? BisDatum { get; set; }

    /// <summary>
    /// Stays empty until the first-render load finishes, so the empty-state markup is what appears
    /// at first.
    /// </summary>
    private List<TblSenior2> History { get; set; } = new();
    /// <summary>
    /// Holds every Pfleger row; each table row looks up its employee name here by PflegerId.
    /// </summary>
    private List<TblPfleger> Pflegers { get; set; } = new();

    [Inject]
    public DataContext DataContext { get; set; } = null!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Loading only on the first render keeps the StateHasChanged call below from starting
        // another load and another render.
        if (firstRender)
        {
            using var uow = await DataContext.GetUow();

            // VonDatum bounds both ends inclusively; entries are matched by their own start date
            // only, not by their end date.
            var history = await uow.GetTdLock(() => uow.Context.TblSenior2s
                                        .Where(x => x.SeniorId == SeniorId && x.VonDatum >= VonDatum && x.VonDatum <= BisDatum.GetValueOrDefault(new DateTime(2077, 12, 31))).ToListAsync());
            // The CtlName filter runs in memory after ToListAsync; a null result becomes an empty
            // list.
            History = history?.Where(x => DatenmeldungConstants.CtlNames.Contains(x.CtlName)).ToList() ?? new List<TblSenior2>();
            
            foreach (var entry in History)
            {
                // ReloadAsync overwrites each entity's values with the current database row, in
                // case the context already tracked older copies.
                await uow.GetTdLock(() => uow.Context.TblSenior2s.Entry(entry).ReloadAsync());
            }

            Pflegers = await uow.GetTdLock(() => uow.Context.TblPflegers.ToListAsync());

            // Builds "Vorname Nachname"; if no senior matches, the result is null and Title ends
            // after "für".
            var senior = await uow.GetTdLock(() => uow.Context.TblSeniors
                                        .Where(x => x.SeniorId == SeniorId).Select(x => $"{x.Vorname} {x.Nachname}").FirstOrDefaultAsync());
            
            // BisDatum is shown as "jetzt" when it is missing or equals the fallback end date.
            Title = $"Verlauf von {VonDatum:dd.MM.yyyy} bis {(BisDatum is null || BisDatum == DateTime.Parse("31.12.2077") ? "jetzt" : BisDatum.Value.ToString("dd.MM.yyyy"))} für {senior}";
            // Needed because finishing OnAfterRenderAsync does not by itself trigger another
            // render.
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task DeleteEntry(TblSenior2 entry)
    {
        if (entry is null) 
            return;
        
        using var uow = await DataContext.GetUow();

        // Removes the same object that the table rendered, then commits. The requery below uses
        // the first load's date and CtlName filters, so the table drops the deleted row.
        uow.Context.TblSenior2s.Remove(entry);
        await uow.Commit();

            var history = await uow.GetTdLock(() => uow.Context.TblSenior2s
                                        .Where(x => x.SeniorId == SeniorId && x.VonDatum >= VonDatum && x.VonDatum <= BisDatum.GetValueOrDefault(new DateTime(2077, 12, 31))).ToListAsync());
            History = history.Where(x => DatenmeldungConstants.CtlNames.Contains(x.CtlName)).ToList(); 
            StateHasChanged();
    }

    /// <summary>
    /// Render tree is built by hand. Each sequence number is tied to one position in this code and
    /// repeats across loop iterations, which Blazor's diffing expects.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "h-full flex flex-col overflow-hidden");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "td-panel__head");
        builder.AddMarkupContent(4, "<div class=\"td-vcard__icon\"><svg width=\"16\" height=\"16\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><circle cx=\"12\" cy=\"12\" r=\"10\"></circle>\n                <polyline points=\"12 6 12 12 16 14\"></polyline></svg></div>\n        ");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "min-width: 0;");
        builder.AddMarkupContent(7, "<div class=\"td-panel__title\">Verlauf</div>");
        // Substring drops the leading "Verlauf ", leaving "von … bis … für …" as the subtitle.
        if (Title.Length > "Verlauf".Length)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "td-panel__sub");
            builder.AddContent(10, Title.Substring("Verlauf ".Length));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(11, "\n\n    ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "flex-1 min-h-0 overflow-y-auto");

        // One group for each distinct CtlName, in the order it first appears in History. For
        // example, entries with CtlNames A, B, A give two groups, A with a count of 2 and B with a
        // count of 1.
        var ctlNames = History.Select(x => x.CtlName).Distinct().ToList();
        if (ctlNames.Count > 0)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "td-table-wrap");
            builder.AddAttribute(16, "style", "border-radius: 0; box-shadow: none; border-left: none; border-right: none; border-top: none;");
            builder.OpenElement(17, "table");
            builder.AddAttribute(18, "class", "td-table");
            builder.AddMarkupContent(19, "<thead><tr><th>Mitarbeiter</th>\n                            <th>Von</th>\n                            <th>Bis</th>\n                            <th>Wert</th>\n                            <th></th></tr></thead>\n                    ");
            builder.OpenElement(20, "tbody");

            foreach (var ctl in ctlNames)
            {
                // Within a group, the most recent VonDatum comes first.
                var entries = History.Where(x => x.CtlName == ctl).OrderByDescending(x => x.VonDatum).ToList();

                builder.OpenElement(21, "tr");
                builder.OpenElement(22, "td");
                builder.AddAttribute(23, "colspan", "5");
                builder.AddAttribute(24, "style", "padding: 8px 14px; background: var(--fill); border-bottom: 1px solid var(--line-strong);");
                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "style", "font-size: 11px; font-weight: 700; letter-spacing: .07em; text-transform: uppercase; color: var(--section);");
                builder.AddContent(27, ctl);
                builder.CloseElement();
                builder.AddMarkupContent(28, "\n                                    ");
                builder.OpenElement(29, "span");
                builder.AddAttribute(30, "class", "grp-count ml-2");
                builder.AddContent(31, entries.Count);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                foreach (var entry in entries)
                {
                    // If no Pfleger matches, both name parts are null and the cell holds only the
                    // space.
                    var pfleger = Pflegers.FirstOrDefault(x => x.PflegerId == entry.PflegerId);

                    builder.OpenElement(32, "tr");

                    builder.OpenElement(33, "td");
                    builder.AddContent(34, pfleger?.Vorname);
                    builder.AddContent(35, " ");
                    builder.AddContent(36, pfleger?.Nachname);
                    builder.CloseElement();
                    builder.AddMarkupContent(37, "\n                                    ");

                    builder.OpenElement(38, "td");
                    builder.AddAttribute(39, "class", "mono");
                    builder.AddContent(40, entry.VonDatum.ToString("dd.MM.yyyy"));
                    builder.CloseElement();
                    builder.AddMarkupContent(41, "\n                                    ");

                    builder.OpenElement(42, "td");
                    builder.AddAttribute(43, "class", "mono");
                    // The fallback end date is shown as a dash instead of a date.
                    builder.AddContent(44, entry.BisDatum == DateTime.Parse("31.12.2077") ? "—" : entry.BisDatum.ToString("dd.MM.yyyy"));
                    builder.CloseElement();
                    builder.AddMarkupContent(45, "\n                                    ");

                    builder.OpenElement(46, "td");
                    builder.AddContent(47, entry.WertText);
                    builder.CloseElement();
                    builder.AddMarkupContent(48, "\n                                    ");

                    builder.OpenElement(49, "td");
                    builder.AddAttribute(50, "class", "actions");
                    builder.OpenElement(51, "button");
                    builder.AddAttribute(52, "class", "td-icon-btn td-icon-btn--danger");
                    // foreach gives each iteration its own entry variable, so each button deletes
                    // its own row.
                    builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteEntry(entry)));
                    builder.AddAttribute(54, "title", "Löschen");
                    builder.AddMarkupContent(55, "<svg width=\"13\" height=\"13\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><path d=\"M3 6h18M8 6V4h8v2M19 6l-1 14H6L5 6\"></path></svg>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            // Closes tbody, table and the wrapper div, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // Shown whenever History has no entries, including before the first load finishes.
            builder.AddMarkupContent(56, "<div class=\"td-empty\"><div class=\"td-empty__icon\"><svg width=\"18\" height=\"18\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\"><circle cx=\"12\" cy=\"12\" r=\"10\"></circle>\n                        <polyline points=\"12 6 12 12 16 14\"></polyline></svg></div>\n                <p class=\"td-empty__title\">Keine Einträge vorhanden</p>\n                <p class=\"td-empty__hint\">Für den gewählten Zeitraum wurden keine Einträge gefunden.</p></div>");
        }

        // Closes the scrolling container, then the outer flex column.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Render mode for this component: interactive server rendering with prerendering turned off.
    /// </summary>
    private sealed class ServerNoPrerenderRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The false argument turns off prerendering.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
