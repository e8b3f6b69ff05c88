/*
 * Turns a FluentValidation result for a MohiReport into display entries keyed by severity. Format
 * filters and groups the failures, and maps each property path to readable text through the
 * inherited GetInfo, which reads the report.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using FluentValidation.Results;
using Vodamep.Mohi.Model;
using Vodamep.Mohi.Validation;

namespace Ixletor.AppV.Helpers;

public class MohiReportValidationResultFormatterBlazor : MohiReportValidationResultFormatterBase
{
    public MohiReportValidationResultFormatterBlazor(ResultFormatterTemplate template, bool ignoreWarnings = false)
        : base(template, ignoreWarnings)
    {
    }

    public Dictionary<Severity, List<VodaMepValidationEntry>> Format(MohiReport report, ValidationResult validationResult)
    {
        // A null result gives an empty dictionary instead of an exception.
        if (validationResult is not { })
        {
            return new Dictionary<Severity, List<VodaMepValidationEntry>>();
        }

        // With the ignore-warnings flag set, only Error failures pass. OrderBy makes the groups
        // come out in FluentValidation's enum order: Error, then Warning, then Info.
        var failuresGroups = validationResult.Errors
            .Where(x => !_ignoreWarnings || x.Severity == Severity.Error)
            .OrderBy(x => x.Severity)
            .GroupBy(x => x.Severity);

        var result = new Dictionary<Severity, List<VodaMepValidationEntry>>();
        foreach (var failureGroup in failuresGroups)
        {
            // A protobuf message value shows as an empty string, and a null value stays null.
            var warnings = failureGroup
                .Select(x => new VodaMepValidationEntry {
                    Info = GetInfo(report, x.PropertyName),
                    Message = x.ErrorMessage,
                    Value = x.AttemptedValue is Google.Protobuf.IMessage ? "" : x.AttemptedValue?.ToString()

                })
                .ToArray();

            var warningsL = warnings.ToList();
            // Keys can't collide, because GroupBy yields each severity once.
            result.Add(failureGroup.Key, warningsL);
        }

        return result;
    }
}
