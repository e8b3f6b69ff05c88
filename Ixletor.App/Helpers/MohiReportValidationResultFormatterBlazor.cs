/*
 * Groups the FluentValidation failures of a Mohi report by severity into lists of display entries.
 * Each entry takes its location text from the base formatter's GetInfo, together with the failure
 * message and the attempted value.
 */
using FluentValidation.Results;
using Google.Protobuf;
using Microsoft.AspNetCore.Components;
using Vodamep.Mohi.Model;
using Vodamep.Mohi.Validation;

namespace Ixletor.App.Helpers;

public class MohiReportValidationResultFormatterBlazor (
	ResultFormatterTemplate template,
	bool ignoreWarnings = false)
	: MohiReportValidationResultFormatterBase(template, ignoreWarnings)
{

	public Dictionary<FluentValidation.Severity, List<VodaMepValidationEntry>> Format(MohiReport report, ValidationResult validationResult)
    {
		// A null result yields an empty dictionary instead of throwing.
		if (validationResult == null)
			return new Dictionary<FluentValidation.Severity, List<VodaMepValidationEntry>>();

        // With ignoreWarnings set, only Error failures remain. A key appears only for severities
        // that actually occur: one Warning and two Errors with ignoreWarnings true give a single
        // Error key with two entries.
        var sortedValidationFailures =
		validationResult.Errors
			.Where(x => !_ignoreWarnings || x.Severity == FluentValidation.Severity.Error)
			.OrderBy(x => x.Severity).GroupBy(x => x.Severity);

        var entries = new Dictionary<FluentValidation.Severity, List<VodaMepValidationEntry>>();

		foreach (var sortedValidationFailure in sortedValidationFailures)
		{
			// Attempted values that are protobuf messages become an empty string instead of their
			// ToString text.
			var validationEntries = sortedValidationFailure.Select(x => new VodaMepValidationEntry()
			{
				 Info = base.GetInfo(report, x.PropertyName),
					Message = x.ErrorMessage,
					Value = x.AttemptedValue is IMessage ? "" : x.AttemptedValue?.ToString()
			}).ToArray();

			var item = validationEntries.ToList();
			entries.Add(sortedValidationFailure.Key, item);
		}

		return entries;
    }
}
