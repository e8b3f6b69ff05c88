/*
 * Edit model for the senior master-data form built around a TblSenior1 entity. Most properties
 * pass straight through to the entity. The country and PLZ/Ort properties use the two providers to
 * convert between display strings and the stored codes or split PLZ and Ort columns. The
 * constructor caches the current display strings, and each converting setter compares against its
 * cache, so only a changed display value rewrites entity fields. The DbEditContext gives an
 * entity-identity check, a hash over the model's values and a map from model field names to entity
 * column names. Validation applies the entity validator to Entity.
 */
using FluentValidation;
using Ixletor.App.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Validators;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

/// <summary>Wraps <see cref="TblSenior1"/> plus the data the form needs for drop-down
/// lookups (country list, PLZ/Ort list, insurance list).
/// </summary>
public class StammEditModel : IDbEditModel
{
    /// <summary>
    /// Every setter writes into this entity, and DbEditContext identifies it with ==.
    /// </summary>
    private readonly TblSenior1 _entity;
    private readonly CountryProvider _countryProvider;
    private readonly PlzLocationProvider _plzLocationProvider;
    /// <summary>
    /// Last known display strings. The constructor sets them and the converting setters refresh
    /// them. They are used only to skip a setter when the incoming string equals the current
    /// display value.
    /// </summary>
    private string _vorherLand;
    private string _gebLand;
    private string _vorPlzOrt;
    private string _gebPlzOrt;

    /// <summary>Builds the wrapper around an existing entity.</summary>
    /// <param name="entity">The senior being edited.</param>
    /// <param name="countryProvider">Lookup provider for country name/code translations.</param>
    /// <param name="plzLocationProvider">Lookup provider for PLZ → location autocompletion.</param>
    /// <param name="insurances">Available insurance companies for the dropdown.</param>
    public StammEditModel(TblSenior1 entity, CountryProvider countryProvider, PlzLocationProvider plzLocationProvider, TblVersicherung[] insurances)
    {
        _entity = entity;
        _insurances = insurances;
        _countryProvider = countryProvider;
        _plzLocationProvider = plzLocationProvider;


        // Derived from the stored values so that a form binding that writes back an unchanged
        // display string rewrites nothing.
        _vorherLand = _countryProvider.GetCountryName(_entity.VorherLand);
        _gebLand = _countryProvider.GetCountryName(_entity.GeburtsLand);
        _gebPlzOrt = _plzLocationProvider.GetStringFromPlzLocation(_entity.GeburtsPlz, _entity.GeburtsOrt);
        _vorPlzOrt = _plzLocationProvider.GetStringFromPlzLocation(_entity.VorherPlz, _entity.VorherOrt);
    }

    internal TblSenior1 Entity => _entity;

    public int SeniorId => _entity.SeniorId;

    public string[] plzs => _plzLocationProvider.PlzLocationStrings;

    /// <summary>Returns the PLZ+Ort strings that match a free-text search.</summary>
    /// <param name="input">The search input.</param>
    /// <returns>Matching PLZ+Ort strings.</returns>
    public string[] PLZLocationSerch(string input) => _plzLocationProvider.GetPlzLocationFromSearch(input);

    private TblVersicherung[] _insurances;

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
    /// Age in whole years, or -1 when no birth date is set. The year difference is reduced by one
    /// if this year's birthday has not yet come. For example, a birth year 40 below the current
    /// year with the birthday later in the year gives 39.
    /// </summary>
    public int Alter
    {
        get
        {
            if (!_entity.Geburtsdatum.HasValue)
                return -1;
            int age = Convert.ToInt32(DateTime.Today.Year - _entity.Geburtsdatum.Value.Year);
            // DateTime.Today.AddYears(-age) is the date exactly age years ago. A birth date after
            // it means the birthday is still ahead this year.
            age -= _entity.Geburtsdatum.Value >
                   DateTime.Today.AddYears(-age) ? 1 : 0;

            return age;
        }
    }

    public string GeburtsName
    {
        get => _entity.GeburtsName;
        set => _entity.GeburtsName = value;
    }

    /// <summary>
    /// The getter converts the stored code every time. The setter converts the name to a code and
    /// back, so the cache holds the provider's form of the name.
    /// </summary>
    public string VorherLand
    {
        get
        {
            string retVal = _countryProvider.GetCountryName(_entity.VorherLand);
            return retVal;
        }
        set
        {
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

    /// <summary>
    /// The provider splits the combined string into PLZ and Ort, and the tuple assignment writes
    /// both entity columns.
    /// </summary>
    public string vorPLZOrt
    {
        get => _plzLocationProvider.GetStringFromPlzLocation(_entity.VorherPlz, _entity.VorherOrt);
        set
        {
            if (value != _vorPlzOrt)
            {
                (_entity.VorherPlz, _entity.VorherOrt) = _plzLocationProvider.GetPlzAndLocationFromValue(value);
                _vorPlzOrt = _plzLocationProvider.GetStringFromPlzLocation(_entity.VorherPlz, _entity.VorherOrt);
            }
        }
    }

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
        set => _entity.VorherAnschrift = value;
    }

    public string Versicherung1
    {
        get => _entity.Versicherung1;
        set => _entity.Versicherung1 = value;
    }

    /// <summary>
    /// When exactly 4 characters are entered and a birth date exists, the birth date as ddMMyy is
    /// appended. For example, "1234" with day 5, month 3 and a year ending in 81 becomes
    /// "1234050381". Any other value, including null, is stored unchanged.
    /// </summary>
    public string Vnummer1
    {
        get => _entity.Vnummer1;
        set
        {
            //Spezielle Validierung der SVN
            if (value != null && value.Length == 4 && _entity.Geburtsdatum.HasValue)
            {
                string svn = _entity.Geburtsdatum.Value.ToString("ddMMyy");
                _entity.Vnummer1 = value + svn;
            }
            else
            {
                _entity.Vnummer1 = value;
            }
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

    DbEditContext IDbEditModel.DbEditContext()
    {
        // vorPLZOrt and GeburtsOrt each map to two entity columns. Other field names pass through
        // unchanged, and a model that is not a StammEditModel yields nothing. The model half of
        // each pair is the edit model itself.
        static IEnumerable<(object model, string fieldName)> MapEditModel2DbEntity(object model,
            string fieldName)
        {
            if (model is StammEditModel)
            {
                switch (fieldName)
                {
                    case nameof(vorPLZOrt):
                        yield return (model, nameof(TblSenior1.VorherOrt));
                        yield return (model, nameof(TblSenior1.VorherPlz));
                        break;
                    case nameof(GeburtsOrt):
                        yield return (model, nameof(TblSenior1.GeburtsOrt));
                        yield return (model, nameof(TblSenior1.GeburtsPlz));
                        break;
                    default:
                        yield return (model, fieldName);
                        break;
                }
            }
        }

        // IsMyDbEntity matches only this wrapper's own entity. GetValueHash combines sixteen model
        // values into one tuple hash, display strings included.
        return new DbEditContext()
        {
            IsMyDbEntity = x => x is TblSenior1 entity && entity == _entity,
            GetValueHash = () =>
                (SeniorId, Geschlecht, Staatsangehörigkeit, Geburtsdatum, GeburtsName,
                    VorherLand,
                    VorherAnschrift, GeburtsLand, Versicherung1, Vnummer1, Versicherung2, Vnummer2,
                    Versicherung2Bemerkung, Notiz, vorPLZOrt, GeburtsOrt).GetHashCode(),
            MapEditModel2DbEntity = MapEditModel2DbEntity,
        };
    }
}

/// <summary>
/// Holds no rules for the model's own properties. All rules come from tblSenior1Validator applied
/// to Entity.
/// </summary>
public class StammEditModelValidator : AbstractValidator<StammEditModel>
{
    /// <summary>Validation is delegated to the entity validator.</summary>
    public StammEditModelValidator() =>
        RuleFor(x => x.Entity).SetValidator(new tblSenior1Validator());
}
