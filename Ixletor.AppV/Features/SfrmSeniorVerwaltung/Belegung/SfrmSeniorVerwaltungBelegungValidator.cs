/*
 * Checks an occupancy edit: room and dates must be set, the end may not precede the start, and the
 * period may not overlap other active entries.
 */
using System.Linq;

using FluentValidation;

using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Belegung;

public class SfrmSeniorVerwaltungBelegungValidator : AbstractValidator<BelegungEditModel>
{
    public SfrmSeniorVerwaltungBelegungValidator()
    {
        RuleFor(_ => _.Zimmer)
            .NotEmpty().WithMessage("'Zimmer' darf nicht leer sein!");

        RuleFor(_ => _.VonDatum)
            .NotNull().WithMessage("'von Datum' muss einen Wert haben!");

        RuleFor(_ => _.BisDatum)
            .NotNull().Must((m, d) => d >= m.VonDatum)
            .WithMessage("'bis Datum' kann nicht vor dem 'von Datum' liegen!");

        // This rule runs on the whole model because the overlap check needs both dates and the
        // list of active entries.
        RuleFor(_ => _)
            .Must(m => !HasOverlap(m))
            .WithMessage("Dieser Zeitraum überschneidet sich mit einem bestehenden aktiven Aufenthalt!");
    }

    private static bool HasOverlap(BelegungEditModel m)
    {
        // Both ends count, so an existing 1–5 and a new 5–8 overlap because 5 <= 5; the entry
        // being edited is skipped by its BelegungId.
        return m.AllActiveEntries.Any(e =>
            e.BelegungId != m.Entity.BelegungId &&
            m.VonDatum <= e.BisDatum &&
            m.BisDatum >= e.VonDatum);
    }
}
