/*
 * Wraps a contact-person database row for editing. Plain fields pass straight through to the
 * entity, while country and postcode/place are translated between display strings and stored
 * values by the two providers. The Staat and Ort setters write to the entity only when the
 * incoming text differs from the cached display string, then refresh that cache from what was
 * actually stored. The explicit IDbEditModel implementation lets the edit framework recognize this
 * model's entity and detect changes through a hash over the stored values.
 */
using Ixletor.App.Services;
using Ixletor.Db.Models;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

/// <summary>
/// Contact person edit model; country and place are shown as display strings and stored as code and
/// postcode plus place.
/// </summary>
public class PersonNameEditModel : IDbEditModel
{
    /// <summary>
    /// Every property reads and writes this instance directly, so edits are applied to the entity
    /// at once, with no separate commit step.
    /// </summary>
    private readonly TblBezugspersonen _entity;
    private readonly CountryProvider _countryProvider;
    private readonly PlzLocationProvider _plzLocationProvider;
    private Tuple<int, string>[] _personType;
    
    /// <summary>
    /// Last display strings seen for country and place; only the Staat and Ort setters and the
    /// constructor update them.
    /// </summary>
    private string _staat;
    private string _ort;

    public PersonNameEditModel(TblBezugspersonen entity, CountryProvider countryProvider, PlzLocationProvider plzLocationProvider, Tuple<int, string>[] personType)
    {
        this._entity = entity;
        this._personType = personType;
        this._countryProvider = countryProvider;
        this._plzLocationProvider = plzLocationProvider;
        
        // Cached display strings are compared against in the setters, so writing back the same
        // text does nothing.
        _ort = _plzLocationProvider.GetStringFromPlzLocation(_entity.Postleitzahl, _entity.Ort);
        _staat = _countryProvider.GetCountryName(_entity.Land);
    }
    
    public int PersonId => _entity.BpersonId;
    
    public Tuple<int, string>[] BezugsTypen => _personType;

    public int? BezugsTyp
    {
        get => _entity.BezugsTypId;
        set => _entity.BezugsTypId = value;
    }

    public string[] Countries => _countryProvider.Countries;
    public string[] plzs => _plzLocationProvider.PlzLocationStrings;

    public string Staat
    {
        // Recomputed from the stored code on each read rather than taken from _staat.
        get => _countryProvider.GetCountryName(_entity.Land);
        set
        {
            if (value != _staat)
            {
                // An unknown country name is stored as whatever GetCountryCode returns; the cache
                // then holds the name for that code, not the typed text.
                _entity.Land = _countryProvider.GetCountryCode(value);
                _staat = _countryProvider.GetCountryName(_entity.Land);
            }
        }
    }
    
    public string Ort
    {
        get => _plzLocationProvider.GetStringFromPlzLocation(_entity.Postleitzahl, _entity.Ort);
        set
        {
            if (value != _ort)
            {
                (_entity.Postleitzahl, _entity.Ort) = _plzLocationProvider.GetPlzAndLocationFromValue(value);
                // The cache takes the formatted form of what was stored, which can differ from the
                // typed value.
                _ort = _plzLocationProvider.GetStringFromPlzLocation(_entity.Postleitzahl, _entity.Ort);
            }
        }
    }

    public string Vorname
    {
        get => _entity.Vorname;
        set => _entity.Vorname = value;
    }
    
    public string Nachname
    {
        get => _entity.Nachname;
        set => _entity.Nachname = value;
    }
    
    public string? Anrede
    {
        get => _entity.Anrede;
        set => _entity.Anrede = value;
    }
    
    public string? Titel
    {
        get => _entity.Titel;
        set => _entity.Titel = value;
    }
    
    public string? Feld1
    {
        get => _entity.Feld1;
        set => _entity.Feld1 = value;
    }
    
    public string? Feld2
    {
        get => _entity.Feld2;
        set => _entity.Feld2 = value;
    }
    
    public string? Anschrift
    {
        get => _entity.Anschrift;
        set => _entity.Anschrift = value;
    }
    
    public string? Notizen
    {
        get => _entity.Notizen;
        set => _entity.Notizen = value;
    }



    public string[] PLZLocationSerch(string input) => _plzLocationProvider.GetPlzLocationFromSearch(input);
    

    DbEditContext IDbEditModel.DbEditContext()
    {
        return new DbEditContext()
        {
            IsMyDbEntity = (object entity) =>
            {
                var e = entity as TblBezugspersonen;
                return e != null && e == _entity;
            },
            GetValueHash = () => ((PersonId, Vorname, Nachname, Anrede, Titel, Feld1, Feld2),
                (Anschrift, Notizen, BezugsTyp, _entity.Land, _entity.Postleitzahl, _entity.Ort)).GetHashCode(),
        };
    }
}
