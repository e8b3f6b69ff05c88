/*
 * Renders a titled block that shows only the items whose Val is true as check-marked chips, a dash
 * when no item is checked, and an optional "Andere Gründe" line holding the Extra text. When Items
 * is null nothing is rendered, not even the title.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace Ixletor.AppV.Features.Datenmeldung;

public class CheckChipsSection : ComponentBase
{
    [Parameter] public string Title { get; set; } = string.Empty;
    /// <summary>
    /// Null means the component outputs no markup at all; an empty sequence still renders the title
    /// and the dash.
    /// </summary>
    [Parameter] public IEnumerable<CheckItem> Items { get; set; }
    [Parameter] public string Extra { get; set; }

    /// <summary>
    /// Val decides whether the chip appears; Lbl is the text shown after the check mark.
    /// </summary>
    public record CheckItem(bool Val, string Lbl);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Items == null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "td-field__label mb-[10px]");
        builder.AddContent(3, Title);
        builder.CloseElement();

        // Materialized once so that Any and the loop do not enumerate Items twice; for
        // (true,"A"),(false,"B") this yields a single chip "✓ A".
        var checkedItems = Items.Where(x => x.Val).ToList();
        if (checkedItems.Any())
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "flex flex-wrap gap-[7px]");
            foreach (var item in checkedItems)
            {
                // Reusing the same sequence numbers in every loop pass is expected, because Blazor
                // sequence numbers mark source positions, not element counts.
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "inline-flex items-center gap-[5px] px-[10px] rounded-full text-[12.5px] font-semibold leading-[1.75]");
                builder.AddAttribute(8, "style", "background: var(--accent-soft); color: var(--accent);");
                builder.AddMarkupContent(9, "\n                        ✓ ");
                builder.AddContent(10, item.Lbl);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            // Reached for an empty Items or when every item has Val false.
            builder.AddMarkupContent(11, "<span class=\"text-[14px]\" style=\"color: var(--label);\">—</span>");
        }

        // Skipped for null or empty Extra, but a whitespace-only value still renders the row.
        if (!string.IsNullOrEmpty(Extra))
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "mt-2 flex items-start gap-2");
            builder.AddMarkupContent(14, "<span class=\"td-field__label mt-[3px]\">Andere Gründe:</span>\n                ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "text-[13.5px]");
            builder.AddAttribute(17, "style", "color: var(--muted);");
            builder.AddContent(18, Extra);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
