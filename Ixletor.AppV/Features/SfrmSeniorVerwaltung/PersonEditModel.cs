/*
 * Edits one TblBezugspersonen record, passing most columns straight through and converting country
 * and postal code with place between stored values and display strings via CountryProvider and
 * PlzLocationProvider. _staat and _ort hold the last display strings. The Staat and Ort setters
 * write to the entity only when the incoming text differs from that cache. They then rebuild the
 * cache from what was actually stored. PersonNameEditModelValidator requires both names.
 */
using FluentValidation;
using Transdok.Utils.Web.Components.DbEdit;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class PersonNameEditModel : IDbEditModel
{
    private readonly TblBezugspersonen                      _entity;
    private readonly Ixletor.AppV.Services.CountryProvider      _countryProvider;
    private readonly PlzLocationProvider _plzLocationProvider;
    /// <summary>
    /// Relationship type pairs from the caller, exposed unchanged through BezugsTypen.
    /// </summary>
    private          Tuple<int, string>[]                   _personType;
    /// <summary>
    /// Set in the constructor with the same provider call the Staat getter uses, so an unchanged
    /// value is not written back.
    /// </summary>
    private          string                     _staat;
    private          string                     _ort;

    public PersonNameEditModel(TblBezugspersonen entity, CountryProvider countryProvider, PlzLocationProvider plzLocationProvider, Tuple<int, string>[] personType)
    {
        _entity           = entity;
        _personType       = personType;
        _countryProvider  = countryProvider;
        _plzLocationProvider  = plzLocationProvider;
        // Seeds the Ort cache from the stored code and place, matching what the Ort getter
        // returns.
        _ort=_plzLocationProvider.GetStringFromPlzLocation(_entity.Postleitzahl, _entity.Ort);
        _staat = _countryProvider.GetCountryName(_entity.Land);
        
    }

  
    public int PersonId { get => _entity.BpersonId; }

    public Tuple<int, string>[] BezugsTypen => _personType;

    public int? BezugsTyp { get => _entity.BezugsTypId; set => _entity.BezugsTypId = value; }
    public string[] Countries { get => _countryProvider.Countries; }
    public string[] plzs { get=> _plzLocationProvider.PlzLocationStrings;}

    public string Staat
    {
        get => _countryProvider.GetCountryName(_entity.Land);
        set
        {
            // The new code is stored, then the cache is set from that code's name. Any text that
            // maps to the same code is therefore normalized to the provider's name.
            if (value != _staat)
            {
                _entity.Land = _countryProvider.GetCountryCode(value);
                _staat = _countryProvider.GetCountryName(_entity.Land);
            }
        }
    }
    public string Ort
    {
        get => _plzLocationProvider.GetStringFromPlzLocation( _entity.Postleitzahl, _entity.Ort);
        set
        {
            // The provider splits the chosen string into postal code and place, and both are
            // stored before the cache is rebuilt from them.
            if (value != _ort)
            {
                (_entity.Postleitzahl, _entity.Ort) = _plzLocationProvider.GetPlzAndLocationFromValue(value);
                _ort = _plzLocationProvider.GetStringFromPlzLocation(_entity.Postleitzahl, _entity.Ort);
            }
        }
    }
    
    public string? Vorname { get => _entity.Vorname; set => _entity.Vorname = value; }
    public string? Nachname { get => _entity.Nachname; set => _entity.Nachname = value; }
    public string? Anrede { get => _entity.Anrede; set => _entity.Anrede = value; }
    public string? Titel { get => _entity.Titel; set => _entity.Titel = value; }

    public string? Feld1 { get => _entity.Feld1; set => _entity.Feld1 = value; }
    public string? Feld2 { get => _entity.Feld2; set => _entity.Feld2 = value; }
    public string? Anschrift { get => _entity.Anschrift; set => _entity.Anschrift = value; }
    public string? Notizen { get => _entity.Notizen; set => _entity.Notizen = value; }
   

    /// <summary>
    /// Suggestions for the place field come straight from the provider's search on the typed input.
    /// </summary>
    public string[] PLZLocationSerch(string input) => _plzLocationProvider.GetPlzLocationFromSearch(input);



    /// <summary>
    /// Change detection hashes the id and all editable fields, so an edit to any of them
    /// changes this hash.
    /// </summary>
    DbEditContext IDbEditModel.DbEditContext() => new DbEditContext()
    {
        IsMyDbEntity = entity => entity is TblBezugspersonen x && x == _entity,
        GetValueHash = ()=>(PersonId, Vorname, Nachname, Anrede, Titel, BezugsTyp, _entity.Land, _entity.Postleitzahl, _entity.Ort, Anschrift, Notizen, Feld1, Feld2).GetHashCode()
    };
}

public class PersonNameEditModelValidator : AbstractValidator<PersonNameEditModel>
{
    public PersonNameEditModelValidator()
    {
        // NotEmpty rejects null, empty and whitespace-only surnames; the next rule does the same
        // for first names.
        RuleFor(_ => _.Nachname).NotEmpty();
        RuleFor(_ => _.Vorname).NotEmpty();
    }

}
