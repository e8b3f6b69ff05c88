/*
 * Validates a TblSeniorBelegung record with FluentValidation: Zimmer must not be empty, VonDatum
 * must be set, and BisDatum must be set and must not fall before VonDatum.
 */
using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung
{
    public class SfrmSeniorVerwaltungBelegungValidator : AbstractValidator<TblSeniorBelegung>
    {
        public SfrmSeniorVerwaltungBelegungValidator()
        {
            RuleFor(_ => _.Zimmer)
                .NotEmpty()
                .WithMessage("'Zimmer' darf nicht leer sein!");

            RuleFor(_ => _.VonDatum)
                .NotNull()
                .WithMessage("'von Datum' muss einen Wert haben!");

            RuleFor(_ => _.BisDatum)
                .NotNull()
                .Must((Tbl, date) => fromDateBeforeToDate(Tbl, date))
                .WithMessage("'bis Datum' kann nicht vor dem 'von Datum' liegen!");
        }
        /// <summary>
        /// This is a lifted nullable comparison: if either date is null the result is false, so a
        /// missing VonDatum also fails this rule, while equal dates pass.
        /// </summary>
        public bool fromDateBeforeToDate(TblSeniorBelegung table, DateTime? date) => date >= table.VonDatum;
    }
}
