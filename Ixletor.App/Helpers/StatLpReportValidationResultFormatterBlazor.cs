/*
 * Converts a FluentValidation result for a StatLp report into display entries grouped by severity.
 * Failures are filtered, keeping only errors when ignoreWarnings is set, then ordered and grouped
 * by severity. Each failure becomes an entry holding the base class's info text for its property
 * path, the message and the attempted value.
 */
using FluentValidation.Results;
using Google.Protobuf;
using Vodamep.StatLp.Model;
using Vodamep.StatLp.Validation;

namespace Ixletor.App.Helpers;

public class VodaMepValidationEntry
{
    public string Info { get; set; }
    public string Message { get; set;}
    public string Value { get; set; }
}

public class StatLpReportValidationResultFormatterBlazor : StatReportValidationResultFormatterBase
{

    public StatLpReportValidationResultFormatterBlazor(ResultFormatterTemplate template, bool ignoreWarnings = false) : base(template, ignoreWarnings)
    {
    }

    public Dictionary<FluentValidation.Severity, List<VodaMepValidationEntry>> Format(StatLpReport report, ValidationResult validationResult)
    {
        // A null result yields an empty dictionary rather than an exception.
        if (validationResult == null) return new();
        var errors = validationResult
            .Errors
            .Where(x => !_ignoreWarnings || x.Severity == FluentValidation.Severity.Error)
            .OrderBy(x => x.Severity)
            .GroupBy(x => x.Severity);

        var grouppedFailures = new Dictionary<FluentValidation.Severity, List<VodaMepValidationEntry>>();

        foreach (IGrouping<FluentValidation.Severity, ValidationFailure> group in errors)
        {
            // Attempted values that are protobuf messages show as an empty string. Other values
            // use ToString, and null stays null.
            var entries = group.Select(x => new VodaMepValidationEntry
            {
                Info =  GetInfo(report, x.PropertyName),
                Message = x.ErrorMessage,
                Value = x.AttemptedValue is IMessage ? "" : x.AttemptedValue?.ToString()
            })
                .ToArray();

            List<VodaMepValidationEntry> list = entries.ToList();
            // Add cannot collide here, because GroupBy yields each severity exactly once.
            grouppedFailures.Add(group.Key, list);
        }

        return grouppedFailures;
    }
}
