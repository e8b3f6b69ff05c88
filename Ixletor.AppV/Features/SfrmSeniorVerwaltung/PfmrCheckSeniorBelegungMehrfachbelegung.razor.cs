/*
 * Lists room occupancies from a database view in which two seniors' stays overlap or leave gaps,
 * and renders them as a table. On initialisation the component gets a unit of work from the
 * injected DataContext, then LoadData runs one SQL query through it and maps each row to an
 * EntryMultiRoom. BuildRenderTree shows a fixed hint text followed either by one table row per
 * entry or by an empty-list message. The unit of work is shared by LoadData and Dispose, so it
 * must be obtained before loading and is released when the component is disposed.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class PfmrCheckSeniorBelegungMehrfachbelegung : ComponentBase, IDisposable
{
    /// <summary>
    /// Assigned in OnInitializedAsync and used afterwards by LoadData and Dispose; it is unassigned
    /// until the first await in initialisation completes.
    /// </summary>
    private UnitOfWork _uow = null!;

    [Inject] private DataContext dataContext { get; set; } = null!;

    /// <summary>
    /// Starts as an empty array, so any render before the query finishes shows the "Keine Einträge
    /// vorhanden!" hint instead of the table.
    /// </summary>
    private EntryMultiRoom[] Entries { get; set; } = [];

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Must precede LoadData, because the query runs through this unit of work.
        _uow = await dataContext.GetUow();

        await LoadData();
    }

    private async Task LoadData()
    {
        // Each view row names two seniors through SeniorID and SeniorID1; the inner joins drop a
        // row if either id has no tblSenior match. COALESCE turns a missing name part into an
        // empty string, so a senior with only a Nachname yields "Nachname " with a trailing space
        // rather than NULL.
        const string strSQL =
            """
            SELECT sb.Zimmer, COALESCE(s0.Nachname, '') + ' ' + COALESCE(s0.Vorname, '') AS KName0, sb.vonDatum,
                   sb.bisDatum, COALESCE(s1.Nachname, '') + ' ' + COALESCE(s1.Vorname, '') AS KName1, sb.vonDatum1,
                   sb.bisDatum1
            FROM qryCheckSeniorBelegungMehrfachbelegung sb
                     INNER JOIN tblSenior s0 ON sb.SeniorID = s0.SeniorID
                     INNER JOIN tblSenior s1 ON sb.SeniorID1 = s1.SeniorID
            """;
        // The callback receives the connection c and returns the mapped array, which becomes the
        // result a.
        var a = await _uow.GetTdLock2(async c =>
        {
            var query = await c.QueryAsync(strSQL);
            // Dapper returns dynamic rows whose properties follow the SQL column aliases, so
            // vonDatum and bisDatum feed the fields suffixed 0.
            return query.Select(x => new EntryMultiRoom
            {
                Zimmer = x.Zimmer,
                KName0 = x.KName0,
                vonDatum0 = x.vonDatum,
                bisDatum0 = x.bisDatum,
                KName1 = x.KName1,
                vonDatum1 = x.vonDatum1,
                bisDatum1 = x.bisDatum1
            }).ToArray();
        });

        // Entries is assigned only after the whole query has materialised, so a render never sees a
        // partial array.
        Entries = a;
        // Requests a re-render so the loaded rows replace the empty-list hint.
        StateHasChanged();
    }

    public void Dispose()
    {
        _uow.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "max-w-7xl");
        builder.AddMarkupContent(2,
            "<div>\n        Bei folgenden Zimmerbelegungen treten Lücken zwischen den einzelnen Aufnahmen auf,\n        obwohl dieselbe Aufnahme-nummer vergeben wurde. Vergeben Sie bei einer Wiederaufnahme\n        eines Klienten eine neue Aufnahmenummer und achten Sie bei einem Zimmerwechsel drauf,\n        dass keine Überschneidungen oder Lücken aufteten.\n    </div>");

        if (Entries != null && Entries.Any())
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "td-table-wrap");
            builder.AddAttribute(5, "style", "margin-top:12px");
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "td-table");
            builder.AddMarkupContent(8,
                "<thead><tr><th>Zimmer</th>\n                        <th>Klientname 0</th>\n                        <th>von Datum 0</th>\n                        <th>bis Datum 0</th>\n                        <th>Klientname 1</th>\n                        <th>von Datum 1</th>\n                        <th>bis Datum 1</th></tr></thead>\n                ");
            builder.OpenElement(9, "tbody");

            foreach (var entry in Entries)
            {
                // Sequence numbers inside the loop are the same for every row; Blazor's diff
                // matches elements by these source positions, not by row index.
                builder.OpenElement(10, "tr");

                builder.OpenElement(11, "td");
                builder.AddContent(12, entry.Zimmer);
                builder.CloseElement();
                builder.AddMarkupContent(13, "\n                            ");

                builder.OpenElement(14, "td");
                builder.AddContent(15, entry.KName0);
                builder.CloseElement();
                builder.AddMarkupContent(16, "\n                            ");

                builder.OpenElement(17, "td");
                builder.AddAttribute(18, "class", "mono");
                // Formats as two-digit day, month and year separated by dots; the time part is
                // dropped.
                builder.AddContent(19, entry.vonDatum0.ToString("dd.MM.yy"));
                builder.CloseElement();
                builder.AddMarkupContent(20, "\n                            ");

                builder.OpenElement(21, "td");
                builder.AddAttribute(22, "class", "mono");
                builder.AddContent(23, entry.bisDatum0.ToString("dd.MM.yy"));
                builder.CloseElement();
                builder.AddMarkupContent(24, "\n                            ");

                builder.OpenElement(25, "td");
                builder.AddContent(26, entry.KName1);
                builder.CloseElement();
                builder.AddMarkupContent(27, "\n                            ");

                builder.OpenElement(28, "td");
                builder.AddAttribute(29, "class", "mono");
                builder.AddContent(30, entry.vonDatum1.ToString("dd.MM.yy"));
                builder.CloseElement();
                builder.AddMarkupContent(31, "\n");

                builder.OpenElement(32, "td");
                builder.AddAttribute(33, "class", "mono");
                builder.AddContent(34, entry.bisDatum1.ToString("dd.MM.yy"));
                builder.CloseElement();

                builder.CloseElement();
            }

            // These three calls close tbody, table and the wrapper div, in that order; the outer
            // div is closed at the end.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(35, "<p class=\"td-empty__hint\">Keine Einträge vorhanden!</p>");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Holds one displayed row: the room plus name and stay period for each of the two seniors.
    /// </summary>
    private class EntryMultiRoom
    {
        public string Zimmer { get; set; } = null!;

        public string KName0 { get; set; } = null!;

        public string KName1 { get; set; } = null!;

        public DateTime vonDatum0 { get; set; }

        public DateTime vonDatum1 { get; set; }

        public DateTime bisDatum0 { get; set; }

        public DateTime bisDatum1 { get; set; }
    }
}
