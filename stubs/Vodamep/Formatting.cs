// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using FluentValidation;
using FluentValidation.Results;
using Vodamep.ReportBase;

namespace Vodamep;

/// <summary>
/// The output shapes behind the three ResultFormatterTemplate values (Text, HTML, List), shared by all report types.
/// </summary>
internal static class ResultFormatting
{
    private sealed record Template(string Head, string Valid, string GroupStart, string Line, string GroupEnd, Func<string, string> Encode);

    private static readonly Template[] Templates =
    [
        new("Meldung {0} {1}, {2:dd.MM.yyyy} bis {3:dd.MM.yyyy}, {4} Personen\n", "Die Meldung ist gültig.\n", "{0} ({1}):\n", "  {0}{1}{2}\n", "", x => x),
        new("<h3>Meldung {0} {1}, {2:dd.MM.yyyy} bis {3:dd.MM.yyyy}, {4} Personen</h3>\n", "<p>Die Meldung ist gültig.</p>\n", "<h4>{0} ({1})</h4>\n<ul>\n", "<li><b>{0}</b>{1}{2}</li>\n", "</ul>\n", WebUtility.HtmlEncode),
        new("# Meldung {0} {1}, {2:dd.MM.yyyy} bis {3:dd.MM.yyyy}, {4} Personen\n", "Die Meldung ist gültig.\n", "## {0} ({1})\n", "- {0}{1}{2}\n", "", x => x),
    ];

    internal static string SeverityText(Severity severity) => severity switch
    {
        Severity.Error => "Fehler",
        Severity.Warning => "Warnung",
        _ => "Hinweis",
    };

    internal static string Format(int template, IReport report, ValidationResult result, bool ignoreWarnings, Func<string, string> info)
    {
        var t = Templates[template];
        var sb = new StringBuilder();
        sb.AppendFormat(t.Head, report.ReportType, t.Encode($"{report.Institution.Id} {report.Institution.Name}".Trim()), report.FromD, report.ToD, report.Persons.Count);
        var failures = (result?.Errors ?? []).Where(x => !ignoreWarnings || x.Severity == Severity.Error).ToArray();
        if (failures.Length == 0)
            sb.Append(t.Valid);
        foreach (var group in failures.OrderBy(x => x.Severity).GroupBy(x => x.Severity))
        {
            sb.AppendFormat(t.GroupStart, SeverityText(group.Key), group.Count());
            foreach (var f in group.OrderBy(x => info(x.PropertyName)))
            {
                var where = info(f.PropertyName);
                var value = f.AttemptedValue is null or string { Length: 0 } ? "" : $" (Wert: {f.AttemptedValue})";
                sb.AppendFormat(t.Line, t.Encode(where), t.Encode((where.Length > 0 ? ": " : "") + f.ErrorMessage), t.Encode(value));
            }
            sb.Append(t.GroupEnd);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Names what a failure's property path points at: "Person: name" for an item of a person-related list,
    /// the list's name for the list itself, "" for the report's own fields.
    /// </summary>
    internal static string Info(string propertyName, IReadOnlyDictionary<string, Func<int, string?>> personIdAt, Func<string, IPerson?> person)
    {
        var m = Regex.Match(propertyName ?? "", @"^(\w+)(?:\[(\d+)\])?");
        if (!m.Success || !personIdAt.TryGetValue(m.Groups[1].Value, out var idAt))
            return "";
        var id = m.Groups[2].Success ? idAt(int.Parse(m.Groups[2].Value)) : null;
        var p = id is null ? null : person(id);
        return p is null ? m.Groups[1].Value : $"Person: {p.FamilyName} {p.GivenName}";
    }

    internal static bool ValidBirthday(DateTime d) => d > new DateTime(1900, 1, 1) && d <= DateTime.Today;

    internal static Func<int, string?> At<T>(IList<T> list, Func<T, string> personId) => i => i < list.Count ? personId(list[i]) : null;
}
