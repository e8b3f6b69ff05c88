/*
 * Groups a TbReport's validation failures by severity into display entries, in the same way as the
 * StatLp formatter. When ignoreWarnings is set, only errors pass the filter. Groups appear in
 * ascending severity order.
 */
using FluentValidation;
using FluentValidation.Results;
using Google.Protobuf;
using Vodamep.Tb.Model;
using Vodamep.Tb.Validation;

namespace Ixletor.App.Helpers;

public class TbReportValidationResultFormatterBlazor : TbReportValidationResultFormatterBase
{

    public TbReportValidationResultFormatterBlazor(ResultFormatterTemplate template, bool ignoreWarnings = false) : base(template, ignoreWarnings)
    {
    }

    public Dictionary<Severity, List<VodaMepValidationEntry>> Format(TbReport report, ValidationResult validationResult)
    {
        // A null validation result returns an empty dictionary.
        if (validationResult == null) return new();
        var errors = validationResult
            .Errors
            .Where(x => !_ignoreWarnings || x.Severity == Severity.Error)
            .OrderBy(x => x.Severity)
            .GroupBy(x => x.Severity);

        var grouppedFailures = new Dictionary<Severity, List<VodaMepValidationEntry>>();

        foreach (IGrouping<Severity, ValidationFailure> group in errors)
        {
            // A protobuf message as the attempted value becomes "", and a null value stays null.
            var entries = group.Select(x => new VodaMepValidationEntry
            {
                Info = GetInfo(report, x.PropertyName),
                Message = x.ErrorMessage,
                Value = x.AttemptedValue is IMessage ? "": x.AttemptedValue?.ToString()
            })
                .ToArray();

            List<VodaMepValidationEntry> list = entries.ToList();
            // Each severity key is unique after grouping, so this Add never throws for a duplicate
            // key.
            grouppedFailures.Add(group.Key, list);
        }

        return grouppedFailures;
    }
}
