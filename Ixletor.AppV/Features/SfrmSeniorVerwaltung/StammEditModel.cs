/*
 * Wraps one TblSenior1 record for an edit form. Most properties read and write the entity
 * directly, while country codes and PLZ/location pairs are shown as display strings and converted
 * back through CountryProvider and PlzLocationProvider. The display strings are cached when the
 * model is built, so a setter does nothing when the form writes back the value it already shows.
 * The IDbEditModel context supplies a hash over every edited value, a test for whether an entity
 * is the wrapped one, and a mapping from each form field to the entity columns it changes.
 */
using Ixletor.AppV.Services;
using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class StammEditModel(
    TblSenior1 entity,
    CountryProvider countryProvider,
    PlzLocationProvider plzLocationProvider,
    TblVersicherung[]? insurances): IDbEditModel
{
    private readonly TblSenior1 _entity = entity;
    private readonly CountryProvider _countryProvider = countryProvider;
    private readonly PlzLocationProvider _plzLocationProvider = plzLocationProvider;
    /// <summary>
    /// The constructor parameter allows null, and Insurence returns whatever was passed in.
    /// </summary>
    private readonly TblVersicherung[] _insurances = insurances;

    /// <summary>
    /// These cached display strings start from the entity's values. The setters compare incoming
    /// text against them, not against the getters.
    /// </summary>
    private string _vorherLand= countryProvider.GetCountryName(entity.VorherLand);
    private string _gebLand = countryProvider.GetCountryName(entity.GeburtsLand);
    private string _vorPlzOrt = plzLocationProvider.GetStringFromPlzLocation(entity.VorherPlz, entity.VorherOrt);
    private string _gebPlzOrt = plzLocationProvider.GetStringFromPlzLocation(entity.GeburtsPlz, entity.GeburtsOrt);
   
    internal TblSenior1 Entity => _entity;

    public int SeniorId=> _entity.SeniorId;
    /// <summary>
    /// Each call asks the provider again, so nothing is cached on this model.
    /// </summary>
    public string[] plzs => _plzLocationProvider.PlzLocationStrings;

    public string[] PLZLocationSerch(string input) => _plzLocationProvider.GetPlzLocationFromSearch(input);

    public TblVersicherung[] Insurence => _insurances;
    public string Geschlecht
    {
        get => _entity.Geschlecht;
        set => _entity.Geschlecht = value;
    }
   
    public string Staatsangehörigkeit
    {
        get => _entity?.Staatsangehörigkeit;
        set => _entity.Staatsangehörigkeit = value;
    }


    public DateTime? Geburtsdatum
    {
        get => _entity.Geburtsdatum;
        set => _entity.Geburtsdatum = value;
    }
    /// <summary>
    /// Returns -1 when there is no birth date. Otherwise it takes the year difference and subtracts
    /// one if this year's birthday is still ahead. For example, with a difference of 24 and the
    /// birthday not yet reached, the birth date lies after today minus 24 years, so 23 is returned.
    /// </summary>
    public int Alter
    {
        get
        {
            if (_entity.Geburtsdatum == null) return -1;
            var NextBirthday = DateTime.Today.Year - _entity.Geburtsdatum.Value.Year;
            NextBirthday -= _entity.Geburtsdatum.Value > DateTime.Today.AddYears(-NextBirthday) ? 1 : 0;
            return Convert.ToInt32(NextBirthday);
        }
    }
    public string GeburtsName
    {
        get => _entity.GeburtsName;
        set => _entity.GeburtsName = value;

    }
    /// <summary>
    /// The getter always looks the name up again from the stored code.
    /// </summary>
    public string VorherLand
        {
            get
            {
                var s = _countryProvider.GetCountryName(_entity.VorherLand);
                return s;

            }
            set
            {
                // When the name changes, the code is stored and the cache is rebuilt from that
                // code. The cache therefore holds the provider's form of the name, not the typed
                // text.
                if (value != _vorherLand)
                {
                    _entity.VorherLand = _countryProvider.GetCountryCode(value);    
                    _vorherLand = _countryProvider.GetCountryName(_entity.VorherLand);
                }
            }
        }
        public string GeburtsLand
        {
            get => _countryProvider.GetCountryName(_entity.GeburtsLand);
            set
            {
                if (value != _gebLand)
                {
                    _entity.GeburtsLand = _countryProvider.GetCountryCode(value);
                    _gebLand = _countryProvider.GetCountryName(_entity.GeburtsLand);
                }
            }

        }
        public string vorPLZOrt
        {
            get => _plzLocationProvider.GetStringFromPlzLocation(_entity.VorherPlz, _entity.VorherOrt);
            set
            {
                // The combined text is split by the provider into PLZ and Ort, and both columns
                // are set in one tuple assignment. The cache is then rebuilt from the stored pair.
                if (value != _vorPlzOrt)
                {
         
                    (_entity.VorherPlz, _entity.VorherOrt) = _plzLocationProvider.GetPlzAndLocationFromValue(value);
                    _vorPlzOrt = _plzLocationProvider.GetStringFromPlzLocation(_entity.VorherPlz, _entity.VorherOrt);
                }
            }
        }

        /// <summary>
        /// Unlike GeburtsLand, this property edits both the PLZ and the Ort of the birthplace
        /// through one combined string.
        /// </summary>
        public string GeburtsOrt
        {
            get => _plzLocationProvider.GetStringFromPlzLocation(_entity.GeburtsPlz, _entity.GeburtsOrt);
            set
            {
                if (value != _gebPlzOrt)
                {
                
                    (_entity.GeburtsPlz, _entity.GeburtsOrt) = _plzLocationProvider.GetPlzAndLocationFromValue(value);
                    _gebPlzOrt = _plzLocationProvider.GetStringFromPlzLocation(_entity.GeburtsPlz, _entity.GeburtsOrt);
                }
            }
        }
        public string VorherAnschrift
        {
            get => _entity.VorherAnschrift;
            set => _entity.VorherAnschrift =value;
        }
        public string Versicherung1
        {
            get => _entity.Versicherung1;
            set => _entity.Versicherung1 = value;
        }
        public string Vnummer1
        {
            get => _entity.Vnummer1;
            set
            {
                // A four-character value gets the birth date appended as ddMMyy, giving ten
                // characters. If there is no birth date, or the length differs, the value is
                // stored exactly as given, including null.
                if (value != null && value.Length == 4)
                {
                    if (_entity.Geburtsdatum != null)
                    {
                        var datPart = _entity.Geburtsdatum.Value.ToString("ddMMyy");
                        _entity.Vnummer1 = value + datPart;
                    }
                    else _entity.Vnummer1 = value;
             
                }
                else  _entity.Vnummer1 = value;
            }
        }
        public string Versicherung2
        {
            get => _entity.Versicherung2;
            set => _entity.Versicherung2 = value;
        }
        public string Vnummer2
        {
            get => _entity.Vnummer2;
            set => _entity.Vnummer2 = value;
        }
        public string Versicherung2Bemerkung
        {
            get => _entity.Versicherung2Bemerkung;
            set => _entity.Versicherung2Bemerkung = value;
        }
        public string Notiz
        {
            get => _entity.Notiz;
            set => _entity.Notiz = value;
        }

    /// <summary>
    /// GetValueHash builds a tuple of all editable properties plus SeniorId and hashes it, so a
    /// change to any of them changes the hash. IsMyDbEntity matches only a TblSenior1 that compares
    /// == to the wrapped entity.
    /// </summary>
    DbEditContext IDbEditModel.DbEditContext()
    {
        return new DbEditContext
        {
            GetValueHash = () => (SeniorId,Geschlecht,Staatsangehörigkeit,Geburtsdatum,GeburtsName,VorherLand,VorherAnschrift,
                GeburtsLand, Versicherung1, Vnummer1, Versicherung2, Vnummer2, Versicherung2Bemerkung, Notiz, vorPLZOrt, GeburtsOrt).GetHashCode(),
            IsMyDbEntity = entity => entity is TblSenior1 s && s == _entity,
            MapEditModel2DbEntity = MapEditModel2DbEntity


        };


        // Translates a model property name into the entity columns it writes. Any model that is
        // not a StammEditModel yields nothing.
        static IEnumerable<(Object model, string fieldName)> MapEditModel2DbEntity(Object model, string fieldName)
        {
            if (model is StammEditModel m)
            {
                switch (fieldName)
                {
                    // vorPLZOrt fans out to VorherOrt and VorherPlz, and GeburtsOrt to GeburtsOrt
                    // and GeburtsPlz. Every other name passes through unchanged.
                    case nameof(vorPLZOrt):
                        yield return (m, nameof(TblSenior1.VorherOrt));
                        yield return (m, nameof(TblSenior1.VorherPlz));
                        yield break;
                    case nameof(GeburtsOrt):
                        yield return (m, nameof(TblSenior1.GeburtsOrt));
                        yield return (m, nameof(TblSenior1.GeburtsPlz));
                        yield break;
                    default:
                        yield return(m,fieldName);
                        break;
                }
            }

        }
    }


}
