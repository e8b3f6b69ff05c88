/*
 * Requires Nachname and Vorname; NotEmpty rejects null, empty and whitespace-only strings.
 */
using FluentValidation;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name
{
    public class NameEditModelValidator : AbstractValidator<NameEditModel>
    {
        public NameEditModelValidator()
        {
            RuleFor(@_ => @_.Nachname).NotEmpty();
            RuleFor(@_ => @_.Vorname).NotEmpty();
        }
    }
}
