/*
 * Validates one contact entry. Type and value are both required, and the value is also checked
 * against an e-mail or phone pattern chosen by the exact, case-sensitive type string.
 */
using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class TblBezugspersonKontaktValidator : AbstractValidator<TblBezugspersonKontakt>
{
    public TblBezugspersonKontaktValidator()
    {
        RuleFor(x => x.Bezeichnung)
            .NotEmpty()
            .WithMessage("Typ ist erforderlich");

        RuleFor(x => x.Kontakt)
            .NotEmpty()
            .WithMessage("Kontakt darf nicht leer sein");

        RuleFor(x => x.Kontakt)
            .EmailAddress()
            .WithMessage("Ungültige E-Mail-Adresse")
            .When(x => x.Bezeichnung == "e-Mail");

        // The pattern accepts digits, whitespace, plus, minus, parentheses, slash and dot. Any
        // type other than the listed ones only gets the non-empty check.
        RuleFor(x => x.Kontakt)
            .Matches(@"^[\d\s\+\-\(\)\/\.]+$")
            .WithMessage("Ungültige Telefonnummer — nur Ziffern, +, -, (, ) erlaubt")
            .When(x => x.Bezeichnung == "Telefon" || x.Bezeichnung == "Fax" || x.Bezeichnung == "Handy");
    }
}
