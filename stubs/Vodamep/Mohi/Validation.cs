// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
using FluentValidation;
using FluentValidation.Results;
using Vodamep.Mohi.Model;

namespace Vodamep.Mohi.Validation;

public enum ResultFormatterTemplate { Text, HTML, List }

public class MohiReportValidator : AbstractValidator<MohiReport>
{
    public MohiReportValidator()
    {
        RuleFor(x => x.Institution.Id).NotEmpty().WithMessage("Die Einrichtungsnummer fehlt.");
        RuleFor(x => x.SourceSystemId).NotEmpty().WithMessage("Das meldende System fehlt.");
        RuleFor(x => x.FromD).Must(d => d.Day == 1).WithMessage("Der Meldezeitraum muss am Monatsersten beginnen.");
        RuleFor(x => x.ToD).Must((r, to) => to > r.FromD && to.Year == r.FromD.Year && to.Month == r.FromD.Month && to.AddDays(1).Month != to.Month)
            .WithMessage("Der Meldezeitraum muss genau ein Kalendermonat sein.");

        RuleForEach(x => x.Persons).ChildRules(p =>
        {
            p.RuleFor(x => x.FamilyName).NotEmpty().WithMessage("Der Familienname fehlt.");
            p.RuleFor(x => x.GivenName).NotEmpty().WithMessage("Der Vorname fehlt.");
            p.RuleFor(x => x.BirthdayD).Must(ResultFormatting.ValidBirthday).WithMessage("Das Geburtsdatum fehlt oder ist ungültig.");
            p.RuleFor(x => x.Gender).NotEqual(Gender.Unknown).WithMessage("Das Geschlecht fehlt.");
            p.RuleFor(x => x.Postcode).NotEmpty().WithMessage("Die Postleitzahl fehlt.");
            p.RuleFor(x => x.City).NotEmpty().WithMessage("Der Ort fehlt.");
            p.RuleFor(x => x.Nationality).NotEmpty().WithMessage("Die Staatsangehörigkeit fehlt.");
            p.RuleFor(x => x.CareAllowance).NotEqual(CareAllowance.Unknown).WithMessage("Die Angabe zum Pflegegeld fehlt.");
            p.RuleFor(x => x.MainAttendanceRelation).NotEqual(MainAttendanceRelation.Unknown).WithSeverity(Severity.Warning).WithMessage("Die Beziehung zur Hauptbetreuungsperson fehlt.");
            p.RuleFor(x => x.MainAttendanceCloseness).NotEqual(MainAttendanceCloseness.Unknown).WithSeverity(Severity.Warning).WithMessage("Der Wohnort der Hauptbetreuungsperson fehlt.");
        });
        RuleForEach(x => x.Persons).Must((r, p) => r.Activities.Any(a => a.PersonId == p.Id)).WithMessage("Zur Person sind keine Leistungen gemeldet.");

        RuleForEach(x => x.Activities).Must((r, a) => r.Persons.Any(p => p.Id == a.PersonId)).WithMessage("Zur Leistung fehlt die Person.");
        RuleForEach(x => x.Activities).ChildRules(a =>
            a.RuleFor(x => x.HoursPerMonth).GreaterThan(0).WithMessage("Die Stunden müssen größer als 0 sein."));
        RuleForEach(x => x.Activities).Must((r, a) => a.HoursPerMonth <= (r.ToD.Date - r.FromD.Date).TotalDays * 24 + 24)
            .WithMessage("Es sind mehr Stunden gemeldet, als der Monat hat.");
    }
}

public abstract class MohiReportValidationResultFormatterBase
{
    protected readonly ResultFormatterTemplate _template;
    protected bool _ignoreWarnings;

    protected MohiReportValidationResultFormatterBase(ResultFormatterTemplate template, bool ignoreWarnings)
    {
        _template = template;
        _ignoreWarnings = ignoreWarnings;
    }

    public string GetInfo(MohiReport report, string propertyName) => ResultFormatting.Info(propertyName,
        new Dictionary<string, Func<int, string?>>
        {
            [nameof(MohiReport.Persons)] = ResultFormatting.At(report.Persons, x => x.Id),
            [nameof(MohiReport.Activities)] = ResultFormatting.At(report.Activities, x => x.PersonId),
        },
        id => report.Persons.FirstOrDefault(p => p.Id == id));
}

public class MohiReportValidationResultFormatter(ResultFormatterTemplate template, bool ignoreWarnings = false)
    : MohiReportValidationResultFormatterBase(template, ignoreWarnings)
{
    public string Format(MohiReport report, ValidationResult validationResult) =>
        ResultFormatting.Format((int)_template, report, validationResult, _ignoreWarnings, p => GetInfo(report, p));
}
