/*
 * Wraps one absence record for editing, and validates it for field rules and for date overlap with
 * the other absences passed in. Date and time edits are split into separate day and time-of-day
 * properties, and each setter rebuilds the stored DateTime. An open end is kept as a fixed
 * sentinel date that reads back as a null BisDatum. The IDbEditContext lets the caller recognise
 * the wrapped entity and detect edits through a hash of the shown values.
 */
using FluentValidation;
using Ixletor.Db.Models;
using Ixletor.Db.Validators;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

/// <summary>
/// Every property reads or writes the wrapped entity directly, so edits are visible on the entity
/// at once; the model keeps no copy.
/// </summary>
public class AbwesenheitEditModel : IDbEditModel
{
    private readonly TblSeniorAbwesenheit _entity;
    /// <summary>
    /// The collection the validator searches for overlapping absences; the wrapped entity may
    /// appear in it because the search skips entries with the same AbwesenheitId.
    /// </summary>
    private readonly IEnumerable<TblSeniorAbwesenheit> _allEntries;

    public AbwesenheitEditModel(TblSeniorAbwesenheit entity, IEnumerable<TblSeniorAbwesenheit> allEntities)
    {
        this._entity = entity;
        this._allEntries = allEntities;
    }

    public TblSeniorAbwesenheit Entity => _entity;
    public IEnumerable<TblSeniorAbwesenheit> AllEntries => _allEntries;

    public int AbwesenheitId => _entity.AbwesenheitId;

    public short Status => _entity.Status;

    public DateTime? LetzteÄnderung => _entity.LetzteÄnderung;
    
    public DateTime VonDatum {
        get => _entity.VonDatum.Date;
        set {
            // Only the day part is replaced and the stored hours, minutes and seconds are kept;
            // any fraction of a second is dropped when the value is rebuilt.
            if (_entity.VonDatum.Date != value.Date) {
                _entity.VonDatum = new DateTime(value.Date.Year, value.Date.Month, value.Date.Day, _entity.VonDatum.TimeOfDay.Hours, _entity.VonDatum.TimeOfDay.Minutes, _entity.VonDatum.TimeOfDay.Seconds);
            }
        }
    }
    
    public TimeSpan VonZeit {
        get => _entity.VonDatum.TimeOfDay;
        set {
            // Keeps the stored day and takes hours, minutes and seconds from value, so a TimeSpan
            // of a day or more loses its day part.
            if (_entity.VonDatum.TimeOfDay != value) {
                _entity.VonDatum = new DateTime(_entity.VonDatum.Date.Year, _entity.VonDatum.Date.Month, _entity.VonDatum.Date.Day, value.Hours, value.Minutes, value.Seconds);
            }
        }
    }
    
    public DateTime? BisDatum {
        get
        {
            // Any stored end at or after the sentinel date means the absence has no end and is
            // shown as null.
            if (_entity.BisDatum >= new DateTime(2077, 12, 31))
            {
                return null;
            }
            return _entity.BisDatum.Date;
        }
        set
        {
            // Assigning null stores the sentinel date, which sets the time to midnight as well.
            if (value == null)
            {
                _entity.BisDatum = new DateTime(2077, 12, 31);
            }
            else
            {
                // When the current end is the sentinel, the new day is always written and keeps
                // the sentinel's midnight time.
                if (BisDatum == null || _entity.BisDatum.Date != value.Value.Date)
                {
                    _entity.BisDatum = new DateTime(value.Value.Date.Year, value.Value.Date.Month, value.Value.Date.Day, _entity.BisDatum.TimeOfDay.Hours, _entity.BisDatum.TimeOfDay.Minutes, _entity.BisDatum.TimeOfDay.Seconds);
                }
            }
        }
    }

    public TimeSpan BisZeit {
        get {
            if (_entity.BisDatum >= new DateTime(2077, 12, 31))
            {
                // An open end reports midnight instead of the sentinel's time.
                return TimeSpan.Zero;
            }
            return _entity.BisDatum.TimeOfDay;
        }
        set {
            if (_entity.BisDatum.TimeOfDay != value) {
                _entity.BisDatum = new DateTime(_entity.BisDatum.Date.Year, _entity.BisDatum.Date.Month, _entity.BisDatum.Date.Day, value.Hours, value.Minutes, value.Seconds);
            }
        }
    }

    public string Beschreibung {
        get => _entity.Beschreibung;
        set => _entity.Beschreibung = value;
    }

    public string? Bemerkung {
        get => _entity.Bemerkung;
        set => _entity.Bemerkung = value;
    }

    public bool AbrErsterTag {
        get => _entity.AbrErsterTag;
        set => _entity.AbrErsterTag = value;
    }
    
    public bool AbrLetzterTag {
        get => _entity.AbrLetzterTag;
        set => _entity.AbrLetzterTag = value;
    }
    
    public float AbrDiffTag {
        // A null on the entity reads as 0; any assignment stores a non-null value.
        get => _entity.AbrDiffTag ?? 0;
        set => _entity.AbrDiffTag = value;
    }

    /// <summary>
    /// Returns an empty string when no Pfleger is attached.
    /// </summary>
    public string PflegerName => _entity.Pfleger == null ? string.Empty : _entity.Pfleger.Nachname + " " + _entity.Pfleger.Vorname;

    /// <summary>
    /// Counts the billed days: whole calendar days from start to end inclusive, plus AbrDiffTag,
    /// minus each edge day that is not flagged. Example: start on day 1, end on day 3, AbrDiffTag
    /// 0.5, neither flag set gives 3 + 0.5 - 2 = 1.5.
    /// </summary>
    public float difDaysAbr {
        get
        {
            var diffDays = 0f;
            diffDays += (_entity.BisDatum.Date - _entity.VonDatum.Date).Days + 1;
            diffDays += _entity.AbrDiffTag ?? 0;
            if ((_entity.BisDatum.Date - _entity.VonDatum.Date).Days > 0)
            {
                diffDays -= (_entity.AbrErsterTag ? 0 : 1) + (_entity.AbrLetzterTag ? 0 : 1);
            }
            else
            {
                // A one-day absence loses at most one day, and none if either flag is set, so the
                // result before AbrDiffTag is 0 or 1.
                diffDays -= _entity.AbrErsterTag || _entity.AbrLetzterTag ? 0 : 1;
            }

            return diffDays;
        }
    }
    

    /// <summary>
    /// IsMyDbEntity matches by reference only; the nested inner tuple in the hash groups the
    /// remaining values into a single element.
    /// </summary>
    DbEditContext IDbEditModel.DbEditContext() => new DbEditContext()
    {
        IsMyDbEntity = entity =>
        {
            var e = entity as TblSeniorAbwesenheit;
            return e != null && e == _entity;
        },
        GetValueHash = () =>
            (
                Status,
                VonDatum,
                VonZeit,
                BisDatum,
                BisZeit,
                Beschreibung,
                Bemerkung,
                (
                    AbrErsterTag,
                    AbrLetzterTag,
                    AbrDiffTag,
                    LetzteÄnderung,
                    PflegerName
                    )
            ).GetHashCode()
    };
}

public class AbwesenheitEditModelValidator : AbstractValidator<AbwesenheitEditModel> {
    
    public AbwesenheitEditModelValidator() {
        RuleFor(x => x.Entity).SetValidator(new TblSeniorAbwesenheitValidator());

        // GetOverlapping runs twice on failure, once for the rule and again to put the other
        // absence's Beschreibung into the message.
        RuleFor(x => x).Must(x => string.IsNullOrEmpty(GetOverlapping(x))).WithMessage(x => $"Es gibt eine Überschneidung mit der Abwesenheit '{GetOverlapping(x)}'.");
    }
    
    private string GetOverlapping(AbwesenheitEditModel x)
    {
        // A deleted entry is never reported as overlapping.
        if (x.Entity == null || x.Entity.IsDeleted)
        {
            return string.Empty;
        }
        // Ranges count as inclusive on both ends, using full date and time, so an absence ending
        // at the exact moment another starts still overlaps. FirstOrDefault yields null when
        // nothing overlaps, which the rule treats like an empty string.
        var overlapping = x.AllEntries.Where(xx => xx.AbwesenheitId != x.AbwesenheitId && !xx.IsDeleted).Where(xx => !(xx.VonDatum > x.Entity.BisDatum || xx.BisDatum < x.Entity.VonDatum)).Select(c => c.Beschreibung).FirstOrDefault();
        return overlapping;
    }
}
