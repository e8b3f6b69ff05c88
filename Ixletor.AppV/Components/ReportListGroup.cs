/*
 * Immutable records that pair a group label with its list of typed report entries.
 */
namespace Ixletor.AppV.Components;

public record ReportListItem(string Type, string Text);
public record ReportListGroup(string Label, IEnumerable<ReportListItem> Items);
