/*
 * Exposes one senior entity for editing by passing each property through to the entity or its
 * TblSenior1 detail record, so an edit changes those objects directly. Five bool properties each
 * read and write one bit of the shared Status short. Read-only properties pick, from the child
 * collections, the room, stays, absences and care level that apply today. The explicit
 * IDbEditModel member reports which entity the model owns and hashes its root name and status
 * fields.
 */
using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name
{
    public class NameEditModel : IDbEditModel
    {
        /// <summary>
        /// Every property reads and writes this instance; the model holds no values of its own.
        /// </summary>
        private readonly TblSenior _entity;


        public NameEditModel(TblSenior entity)
        {
            _entity = entity;
        }

        public string? Vorname
        {
            get => _entity.Vorname;
            set => _entity.Vorname = value;
        }

        public string? Nachname
        {
            get => _entity.Nachname;
            set => _entity.Nachname = value;
        }

        public string? Rufname
        {
            get => _entity.Rufname;
            set => _entity.Rufname = value;
        }

        public string? SeniorenNummer
        {
            get => _entity.SeniorenNummer;
            set => _entity.SeniorenNummer = value;
        }


        public string? SeniorenNummer1
        {
            get => _entity.SeniorenNummer1;
            set => _entity.SeniorenNummer1 = value;
        }
        public int SeniorId => _entity.SeniorId;

        public short? Status => _entity.Status;

        /// <summary>
        /// Each flag owns one bit of Status: 1, 2, 4, 8 and 16. A null Status counts as 0. Setting
        /// ORs the bit in and clearing ANDs it out, so the other bits are kept. For example, with
        /// Status 5, clearing NameGesperrt gives 5 &amp; ~1 = 4.
        /// </summary>
        public bool NameGesperrt
        {
            get => (_entity.Status.GetValueOrDefault() & 1) == 1;
            set => _entity.Status = (short)(value ? _entity.Status.GetValueOrDefault() | 1 : _entity.Status.GetValueOrDefault() & ~1);
        }
        public bool Ausgeblendet
        {
            get => (_entity.Status.GetValueOrDefault() & 2) == 2;
            set => _entity.Status = (short)(value ? _entity.Status.GetValueOrDefault() | 2 : _entity.Status.GetValueOrDefault() & ~2);
        }
        public bool FamHilfe
        {
            get => (_entity.Status.GetValueOrDefault() & 8) == 8;
            set => _entity.Status = (short)(value ? _entity.Status.GetValueOrDefault() | 8 : _entity.Status.GetValueOrDefault() & ~8);
        }

        public bool StatAuf
        {
            get => (_entity.Status.GetValueOrDefault() & 4) == 4;
            set => _entity.Status = (short)(value ? _entity.Status.GetValueOrDefault() | 4 : _entity.Status.GetValueOrDefault() & ~4);
        }
        public bool HKP
        {
            get => (_entity.Status.GetValueOrDefault() & 16) == 16;
            set => _entity.Status = (short)(value ? _entity.Status.GetValueOrDefault() | 16 : _entity.Status.GetValueOrDefault() & ~16);
        }

        public DateTime? Geburtsdatum => _entity.TblSenior1.Geburtsdatum;
        /// <summary>
        /// Returns -1 when there is no birth date. Otherwise it takes the difference in years and
        /// subtracts one if this year's birthday has not yet come. Born 15 June, checked on 1
        /// March, a difference of 24 gives 23.
        /// </summary>
        public int Alter
        {
            get
            {
                if (_entity.TblSenior1.Geburtsdatum == null)
                {
                    return -1;
                }
                var age = Convert.ToInt32(DateTime.Today.Year - _entity.TblSenior1.Geburtsdatum.Value.Year);                
                age -= _entity.TblSenior1.Geburtsdatum.Value > DateTime.Today.AddYears(-age) ? 1 : 0;
                return age;
            }
        }


        public string? Geschlecht => _entity.TblSenior1.Geschlecht;


        /// <summary>
        /// Falls back to Guid.Empty when the detail record or its image is missing.
        /// </summary>
        public Guid BildGuid => _entity.TblSenior1?.Bild?.BildGuid ?? Guid.Empty;

        public string? Versicherung1
        {
            get => _entity.TblSenior1?.Versicherung1;
            set
            {
                if (_entity.TblSenior1 is { } d)
                {
                    d.Versicherung1 = value;
                }
            }
        }

        public string? Vnummer1
        {
            get => _entity.TblSenior1?.Vnummer1;
            set
            {
                // A four-character value gets the birth date appended as ddMMyy. For day 15, month
                // 06 and a year ending 41, "1234" is stored as "1234150641". Any other value, or
                // any value when there is no birth date, is stored unchanged. Without a detail
                // record nothing is stored.
                var geb = _entity.TblSenior1?.Geburtsdatum?.ToString("ddMMyy");
                if (value is { Length: 4 } && geb is not null && _entity.TblSenior1 is { } d)
                {
                    d.Vnummer1 = value + geb;
                    return;
                }
                if (_entity.TblSenior1 is { } d2)
                {
                    d2.Vnummer1 = value;
                }
            }
        }

        public string? Versicherung2
        {
            get => _entity.TblSenior1?.Versicherung2;
            set
            {
                if (_entity.TblSenior1 is { } d)
                {
                    d.Versicherung2 = value;
                }
            }
        }

        public string? Vnummer2
        {
            get => _entity.TblSenior1?.Vnummer2;
            set
            {
                if (_entity.TblSenior1 is { } d)
                {
                    d.Vnummer2 = value;
                }
            }
        }

        public string? Versicherung2Bemerkung
        {
            get => _entity.TblSenior1?.Versicherung2Bemerkung;
            set
            {
                if (_entity.TblSenior1 is { } d)
                {
                    d.Versicherung2Bemerkung = value;
                }
            }
        }

        public string? Notiz
        {
            get => _entity.TblSenior1?.Notiz;
            set
            {
                if (_entity.TblSenior1 is { } d)
                {
                    d.Notiz = value;
                }
            }
        }

        /// <summary>
        /// Takes the first occupancy whose range includes today, whatever its Status. It returns an
        /// empty string when none matches.
        /// </summary>
        public string Zimmer => _entity.TblSeniorBelegungs?.Where(x => x.VonDatum <= DateTime.Today && x.BisDatum >= DateTime.Today).Select(x => x.Zimmer)?.FirstOrDefault() ?? string.Empty;

        /// <summary>
        /// Both bounds are inclusive, and only entries with Status 1 count.
        /// </summary>
        public TblSeniorBelegung[] Belegungs => _entity.TblSeniorBelegungs?.Where(x => x.Status == 1 && x.VonDatum <= DateTime.Today && x.BisDatum >= DateTime.Today).ToArray()!;

        public TblSeniorAbwesenheit[] Abwesenheits => _entity.TblSeniorAbwesenheits?.Where(x => x.Status == 1 && x.VonDatum <= DateTime.Today && x.BisDatum >= DateTime.Today).ToArray()!;
        /// <summary>
        /// Keeps levels that started by today and ended no more than 10 days ago. A null BisDatum
        /// makes the lifted comparison false, so that level is dropped. A null Verwaltung also
        /// excludes the level. The latest VonDatum wins.
        /// </summary>
        public TblSeniorPflegeStufe PflegeStufe => _entity.TblSeniorPflegeStuves?.Where(x => x.VonDatum <= DateTime.Today && ((x.BisDatum - DateTime.Now)?.TotalDays >= -10))
            .Where(x => x.PflegeStufe.PflegeStufeSystem.Verwaltung ?? false)
            .OrderByDescending(x => x.VonDatum)
            .FirstOrDefault()!;


        /// <summary>
        /// Only these seven root fields feed the hash, so edits to TblSenior1 values such as
        /// insurance or notes leave it unchanged.
        /// </summary>
        DbEditContext IDbEditModel.DbEditContext() => new ()
        {
            IsMyDbEntity = e => e is TblSenior entity && entity == _entity,
            GetValueHash = () => (SeniorId, Vorname, Nachname, SeniorenNummer, Status, SeniorenNummer1, Rufname).GetHashCode()
        };
    }
}
