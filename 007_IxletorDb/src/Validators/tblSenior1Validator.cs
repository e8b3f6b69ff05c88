using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.Db.Validators;

/// <summary>
/// Stammdaten of a client: the birth date is not in the future, and the insurance number, once
/// completed with the birth date (four digits + ddMMyy), has ten digits.
/// </summary>
public class tblSenior1Validator : AbstractValidator<TblSenior1>
{
    public tblSenior1Validator()
    {
        RuleFor(x => x.Geburtsdatum).LessThanOrEqualTo(_ => DateTime.Today)
            .When(x => x.Geburtsdatum.HasValue)
            .WithMessage("Das Geburtsdatum darf nicht in der Zukunft liegen.");
        RuleFor(x => x.Vnummer1).Matches("^[0-9]{10}$")
            .When(x => !string.IsNullOrEmpty(x.Vnummer1))
            .WithMessage("Die Versicherungsnummer muss 10 Ziffern haben.");
    }
}
