/*
 * Runs tblSenior1Validator on the wrapped entity, so the entity's own rules decide validity.
 */
using FluentValidation;
using Ixletor.Db.Validators;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class StammEditModelValidator : AbstractValidator<StammEditModel>
{
    public StammEditModelValidator()
    {
        RuleFor(x => x.Entity).SetValidator(new tblSenior1Validator());
    }
}
