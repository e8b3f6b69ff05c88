/*
 * Displays the confirmation text for assigning entries to stays: missing entries are added to the
 * stay, and entries that can change during a stay are moved to its start. When EntriesToDelete
 * holds entries, a table lists each one's CtlName and WertText as entries to be deleted.
 * EntriesToDelete has no [Parameter] attribute, so Blazor does not fill it from component
 * parameters.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.Datenmeldung;

public class DatenZuordnenConsentComponent : ComponentBase
{
    /// <summary>
    /// Starts as an empty list, so without any assignment only the two notices are shown.
    /// </summary>
    public List<TblSenior2> EntriesToDelete { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-2 flex flex-col gap-2");
        builder.AddMarkupContent(2, "<label>Einträge welche nicht vorhanden sind werden der Belegung hinzugefügt!</label>\n    ");
        builder.AddMarkupContent(3, "<label>Einträge welche während der Belegung geändert werden können werden dem Beginn zugeordnet!</label>");

        // The deletion notice and its table appear only when at least one entry is listed.
        if (EntriesToDelete.Count > 0)
        {
            builder.AddMarkupContent(4, "<label>Folgende Einträge werden bereinigt (gelöscht):</label>\n        ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "td-table-wrap");
            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "class", "td-table");
            builder.OpenElement(9, "tbody");

            // One row per entry, with the control name in the first cell and its text value in the
            // second.
            foreach (var entry in EntriesToDelete)
            {
                builder.OpenElement(10, "tr");
                builder.OpenElement(11, "td");
                builder.AddContent(12, entry.CtlName);
                builder.CloseElement();
                builder.AddMarkupContent(13, "\n                    ");
                builder.OpenElement(14, "td");
                builder.AddContent(15, entry.WertText);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
