/*
 * Wraps one absence record of a senior for editing and checks it before saving.
 * AbwesenheitEditModel holds a reference to the entity and writes each change straight through to
 * it. It splits the stored start and end timestamps into separate date and time properties, and
 * shows an end on or after 2077-12-31 as no end date. It also keeps the sibling records passed in,
 * which AbwesenheitEditModelValidator searches to reject a period that overlaps another
 * non-deleted absence in that list.
 */
using FluentValidation;
using Ixletor.Db.Models;
using Ixletor.Db.Validators;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Abwesenheit;

public class AbwesenheitEditModel(
            TblSeniorAbwesenheit entity,
            IEnumerable<TblSeniorAbwesenheit> allEntities) : IDbEditModel
{
    private readonly TblSeniorAbwesenheit _entity = entity;
    private readonly IEnumerable<TblSeniorAbwesenheit> _allEntries = allEntities;
    public TblSeniorAbwesenheit Entity => _entity;
    public IEnumerable<TblSeniorAbwesenheit> AllEntries => _allEntries;

    public int AbwesenheitId => _entity.AbwesenheitId;
    public short Status => _entity.Status;
    public DateTime? LetzteÄnderung => _entity.LetzteÄnderung;
    

    /// <summary>
    /// Replaces only the calendar date and carries over the existing hours, minutes and seconds, so
    /// picking a new day keeps the chosen start time; an unchanged date leaves the entity
    /// untouched.
    /// </summary>
    public DateTime VonDatum
    {
        get => _entity.VonDatum.Date;
        set
        {
            if (_entity.VonDatum.Date != value.Date)
            {
                _entity.VonDatum = new DateTime(value.Date.Year, value.Date.Month, value.Date.Day
                    , _entity.VonDatum.TimeOfDay.Hours, _entity.VonDatum.TimeOfDay.Minutes, _entity.VonDatum.TimeOfDay.Seconds);
            }
        }
    }
    public TimeSpan VonZeit
    {
        get => _entity.VonDatum.TimeOfDay;
        set
        {
            if (_entity.VonDatum.TimeOfDay != value)
            {
                _entity.VonDatum = new DateTime(_entity.VonDatum.Date.Year, _entity.VonDatum.Date.Month, _entity.VonDatum.Date.Day
                    , value.Hours, value.Minutes, value.Seconds);
            }
        }
    }

    public DateTime? BisDatum
    {
        // An end at or beyond 2077-12-31 marks an open-ended absence and is reported as null.
        get => _entity.BisDatum >= new DateTime(2077, 12, 31) ? null : _entity.BisDatum.Date;
        set
        {
            // Clearing the end date stores the 2077-12-31 marker at midnight.
            if (value == null)
            {
                _entity.BisDatum = new DateTime(2077, 12, 31);
                return;
            }

            // An open-ended record always takes the new date and keeps the marker's time of day;
            // otherwise only a different date is written.
            if (BisDatum is null || _entity.BisDatum.Date != value.Value.Date)
            {
                _entity.BisDatum = new DateTime(value.Value.Date.Year, value.Value.Date.Month, value.Value.Date.Day
                    , _entity.BisDatum.TimeOfDay.Hours, _entity.BisDatum.TimeOfDay.Minutes, _entity.BisDatum.TimeOfDay.Seconds);
            }
        }
    }

    public TimeSpan BisZeit
    {
        get => _entity.BisDatum >= new DateTime(2077, 12, 31) ? TimeSpan.Zero : _entity.BisDatum.TimeOfDay;
        set
        {
            if (_entity.BisDatum.TimeOfDay != value)
            {
                _entity.BisDatum = new DateTime(_entity.BisDatum.Date.Year, _entity.BisDatum.Date.Month, _entity.BisDatum.Date.Day
                    , value.Hours, value.Minutes, value.Seconds);
            }
        }
    }

    public string Beschreibung { get => _entity.Beschreibung; set => _entity.Beschreibung = value; }

    public string Bemerkung { get => _entity.Bemerkung; set => _entity.Bemerkung = value; }
    public bool AbrErsterTag { get => _entity.AbrErsterTag; set => _entity.AbrErsterTag = value; }
    public bool AbrLetzterTag { get => _entity.AbrLetzterTag; set => _entity.AbrLetzterTag = value; }
    public float AbrDiffTag { get => _entity.AbrDiffTag ?? 0; set => _entity.AbrDiffTag = value; }

    public string PflegerName => _entity.Pfleger == null ? string.Empty : _entity.Pfleger.Nachname + " " + _entity.Pfleger.Vorname;

    /// <summary>
    /// Counts billable days as the inclusive day span plus AbrDiffTag, minus one for each of the
    /// first and last day whose flag is not set. Example: the 1st to the 3rd with both flags off
    /// and AbrDiffTag 0 gives 3 - 2 = 1. A single-day absence counts 1, or 0 when neither flag is
    /// set.
    /// </summary>
    public float difDaysAbr
    {
        get
        {
            float Days = 0;
            Days = Days + (_entity.BisDatum.Date - _entity.VonDatum.Date).Days + 1;
            Days = Days + (_entity.AbrDiffTag ?? 0);
            if ((_entity.BisDatum.Date - _entity.VonDatum.Date).Days > 0)
            {
                Days = Days - ((!_entity.AbrErsterTag ? 1 : 0) + (!_entity.AbrLetzterTag ? 1 : 0));
            }
            else
            {
                Days = Days - (_entity.AbrErsterTag || _entity.AbrLetzterTag ? 0 : 1);
            }
            return Days;
        }
    }


    DbEditContext IDbEditModel.DbEditContext()
    {
        // IsMyDbEntity matches by reference to the wrapped entity. The nested tuple lets all
        // twelve shown values, including the computed PflegerName, feed one hash.
        return new DbEditContext
        {
            IsMyDbEntity = (entity) => { return entity is TblSeniorAbwesenheit ent && ent == _entity; },
            GetValueHash = () => (Status, VonDatum, VonZeit, BisDatum, BisZeit, Beschreibung, Bemerkung, (AbrErsterTag, AbrLetzterTag, AbrDiffTag, LetzteÄnderung, PflegerName)).GetHashCode(),
        };
    }

}

public class AbwesenheitEditModelValidator : AbstractValidator<AbwesenheitEditModel>
{
    public AbwesenheitEditModelValidator()
    {
        RuleFor(x => x.Entity).SetValidator(new TblSeniorAbwesenheitValidator());
        RuleFor(x => x.Beschreibung).NotEmpty().WithMessage("Beschreibung ist erforderlich!");
      
        // GetOverlapping runs twice: once for the check and again to name the conflicting absence
        // in the message.
        RuleFor(x => x).Must(x => string.IsNullOrEmpty(GetOverlapping(x))).WithMessage(x => $"Es gibt eine Überschneidung mit der Abwesenheit '{GetOverlapping(x)}'.");
    }

    private string GetOverlapping(AbwesenheitEditModel x)
    {
        // A missing or deleted record is never reported as overlapping.
        if (x.Entity == null || x.Entity.IsDeleted) return string.Empty;
        // Compares full timestamps with inclusive bounds, so two periods sharing a single moment
        // count as overlapping. An open-ended record reaches to the 2077-12-31 marker and overlaps
        // every later entry. The record's own AbwesenheitId and deleted entries are skipped, and
        // the first match's Beschreibung is returned.
        var y = x.AllEntries.Where(xx => (xx.AbwesenheitId != x.AbwesenheitId) && !xx.IsDeleted).Where(xx =>
                (xx.VonDatum <= x.Entity.BisDatum && xx.BisDatum >= x.Entity.VonDatum))
            .Select(a => a.Beschreibung).FirstOrDefault();
        return y ?? string.Empty;
    }
}
