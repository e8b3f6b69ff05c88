using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.Db.Validators;

/// <summary>A client needs a surname and a first name (the name dialog asks for both).</summary>
public class TblSeniorValidator : AbstractValidator<TblSenior>
{
    public TblSeniorValidator()
    {
        RuleFor(x => x.Nachname).NotEmpty().WithMessage("Nachname ist erforderlich!");
        RuleFor(x => x.Vorname).NotEmpty().WithMessage("Vorname ist erforderlich!");
    }
}
