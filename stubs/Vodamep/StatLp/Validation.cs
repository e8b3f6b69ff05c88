// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
using FluentValidation;
using FluentValidation.Results;
using Vodamep.StatLp.Model;

namespace Vodamep.StatLp.Validation;

public enum ResultFormatterTemplate { Text, HTML, List }

public class StatLpReportValidator : AbstractValidator<StatLpReport>
{
    public StatLpReportValidator()
    {
        RuleFor(x => x.Institution.Id).NotEmpty().WithMessage("Die Einrichtungsnummer fehlt.");
        RuleFor(x => x.FromD).Must(d => d.Month == 1 && d.Day == 1).WithMessage("Der Meldezeitraum muss am 1. Jänner beginnen.");
        RuleFor(x => x.ToD).Must((r, to) => to > r.FromD && to.Year == r.FromD.Year).WithMessage("Der Meldezeitraum muss im Jahr seines Beginns enden.");

        RuleForEach(x => x.Persons).ChildRules(p =>
        {
            p.RuleFor(x => x.FamilyName).NotEmpty().WithMessage("Der Familienname fehlt.");
            p.RuleFor(x => x.GivenName).NotEmpty().WithMessage("Der Vorname fehlt.");
            p.RuleFor(x => x.BirthdayD).Must(ResultFormatting.ValidBirthday).WithMessage("Das Geburtsdatum fehlt oder ist ungültig.");
        });
        RuleForEach(x => x.Persons)
            .Must((r, p) => r.Admissions.Any(a => a.PersonId == p.Id)).WithMessage("Die Aufnahme fehlt.")
            .Must((r, p) => r.Attributes.Any(a => a.PersonId == p.Id && a.Finance != Finance.None)).WithMessage("Die Angabe zur Finanzierung fehlt.")
            .Must((r, p) => r.Attributes.Any(a => a.PersonId == p.Id && a.CareAllowance != CareAllowance.None)).WithMessage("Die Angabe zum Pflegegeld fehlt.")
            .Must((r, p) => GroupsWithoutOverlap(r, p.Id)).WithMessage("Die Aufenthalte überschneiden sich.");

        RuleForEach(x => x.Stays)
            .Must((r, s) => r.Persons.Any(p => p.Id == s.PersonId)).WithMessage("Zum Aufenthalt fehlt die Person.")
            .Must(s => s.FromD <= s.ToD).WithMessage("Der Aufenthalt endet vor seinem Beginn.")
            .Must(s => s.Type != AdmissionType.None).WithMessage("Die Aufnahmeart ist unbekannt.");

        RuleForEach(x => x.Admissions).ChildRules(a =>
        {
            a.RuleFor(x => x.Gender).NotEqual(Gender.None).WithMessage("Das Geschlecht fehlt.");
            a.RuleFor(x => x.Nationality).NotEmpty().WithMessage("Die Staatsangehörigkeit fehlt.");
            a.RuleFor(x => x.LastPostcode).NotEmpty().WithMessage("Die Postleitzahl des letzten Wohnorts fehlt.");
            a.RuleFor(x => x.LastCity).NotEmpty().WithMessage("Der letzte Wohnort fehlt.");
            a.RuleFor(x => x.HousingTypeBeforeAdmission).NotEqual(AdmissionLocation.NotSet).WithMessage("Die Wohnsituation vor der Aufnahme fehlt.");
            a.RuleFor(x => x.OtherHousingType).NotEmpty().When(x => x.HousingTypeBeforeAdmission == AdmissionLocation.Other).WithMessage("Die sonstige Wohnsituation ist nicht beschrieben.");
            a.RuleFor(x => x.MainAttendanceRelation).NotEqual(MainAttendanceRelation.None).WithMessage("Die Beziehung zur Hauptbetreuungsperson fehlt.");
            a.RuleFor(x => x.MainAttendanceCloseness).NotEqual(MainAttendanceCloseness.None).WithMessage("Der Wohnort der Hauptbetreuungsperson fehlt.");
            a.RuleFor(x => x.HousingReasonOther).NotEmpty().When(x => x.HousingReason == HousingReason.Other).WithMessage("Die andere Erschwernis der Wohnsituation ist nicht beschrieben.");
        });
        RuleForEach(x => x.Admissions)
            .Must(a => a.PersonalChanges.Count + a.SocialChanges.Count > 0 || a.PersonalChangeOther.Length + a.SocialChangeOther.Length > 0)
            .WithSeverity(Severity.Warning).WithMessage("Es ist kein Grund für die Aufnahme angegeben.");

        RuleForEach(x => x.Leavings).ChildRules(l =>
        {
            l.RuleFor(x => x.LeavingReason).NotEqual(LeavingReason.None).WithMessage("Die Art des Abgangs fehlt.");
            l.RuleFor(x => x.DeathLocation).NotEqual(DeathLocation.None).When(x => x.LeavingReason == LeavingReason.Died).WithMessage("Der Sterbeort fehlt.");
            l.RuleFor(x => x.DischargeLocation).NotEqual(DischargeLocation.None).When(x => x.LeavingReason == LeavingReason.Discharged).WithMessage("Der Ort nach der Entlassung fehlt.");
            l.RuleFor(x => x.DischargeReason).NotEqual(DischargeReason.None).When(x => x.LeavingReason == LeavingReason.Discharged).WithMessage("Der Grund der Entlassung fehlt.");
            l.RuleFor(x => x.DischargeLocationOther).NotEmpty().When(x => x.DischargeLocation == DischargeLocation.Other).WithMessage("Der sonstige Ort nach der Entlassung ist nicht beschrieben.");
            l.RuleFor(x => x.DischargeReasonOther).NotEmpty().When(x => x.DischargeReason == DischargeReason.OtherReason).WithMessage("Der andere Grund der Entlassung ist nicht beschrieben.");
        });
    }

    private static bool GroupsWithoutOverlap(StatLpReport report, string personId)
    {
        try
        {
            report.GetGroupedStays(personId, GroupedStay.SameTypeGroupMode.DateAndType).ToArray();
            return true;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }
}

public abstract class StatReportValidationResultFormatterBase
{
    protected readonly ResultFormatterTemplate _template;
    protected bool _ignoreWarnings;

    protected StatReportValidationResultFormatterBase(ResultFormatterTemplate template, bool ignoreWarnings)
    {
        _template = template;
        _ignoreWarnings = ignoreWarnings;
    }

    public string GetInfo(StatLpReport report, string propertyName) => ResultFormatting.Info(propertyName,
        new Dictionary<string, Func<int, string?>>
        {
            [nameof(StatLpReport.Persons)] = ResultFormatting.At(report.Persons, x => x.Id),
            [nameof(StatLpReport.Stays)] = ResultFormatting.At(report.Stays, x => x.PersonId),
            [nameof(StatLpReport.Admissions)] = ResultFormatting.At(report.Admissions, x => x.PersonId),
            [nameof(StatLpReport.Leavings)] = ResultFormatting.At(report.Leavings, x => x.PersonId),
            [nameof(StatLpReport.Attributes)] = ResultFormatting.At(report.Attributes, x => x.PersonId),
        },
        id => report.Persons.FirstOrDefault(p => p.Id == id));
}

public class StatLpReportValidationResultFormatter(ResultFormatterTemplate template, bool ignoreWarnings = false)
    : StatReportValidationResultFormatterBase(template, ignoreWarnings)
{
    public string Format(StatLpReport report, ValidationResult validationResult) =>
        ResultFormatting.Format((int)_template, report, validationResult, _ignoreWarnings, p => GetInfo(report, p));
}
