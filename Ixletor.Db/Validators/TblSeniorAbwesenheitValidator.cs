/*
 * Rejects an absence whose end date lies before its start date.
 */
using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.Db.Validators;

/// <summary>An absence ends no earlier than it starts.</summary>
public class TblSeniorAbwesenheitValidator : AbstractValidator<TblSeniorAbwesenheit>
{
    public TblSeniorAbwesenheitValidator()
    {
        // Equal dates pass, so a one-day absence, as CreateSeniorAbwesenheit makes by default, is
        // valid.
        RuleFor(x => x.BisDatum).GreaterThanOrEqualTo(x => x.VonDatum)
            .WithMessage("Das Bis-Datum darf nicht vor dem Von-Datum liegen.");
    }
}
