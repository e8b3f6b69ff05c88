/*
 * Wraps one senior care-level record and its detail rows for a DbEdit form. Detail ordering, the
 * remark flags and the change hash all sort details by PflegeStufePunkt.SortNr, so the constructor
 * loads that reference first. Level choices are limited to the current level's system.
 * DbEditContext claims the record and its details, hashes the editable values including every
 * detail column, and maps the Stufe field to the PflegeStufe navigation.
 */
using Microsoft.EntityFrameworkCore;
using Transdok.Utils.Web.Components.DbEdit;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public class EinstufungEditModel : IDbEditModel
{
    /// <summary>
    /// Every property reads and writes through this record; IsMyDbEntity compares incoming entities
    /// against it.
    /// </summary>
    private readonly TblSeniorPflegeStufe _entity;
    private readonly DbContext _context;

    /// <summary>
    /// Candidate levels for the Stufe setter; while it is empty, setting Stufe changes nothing.
    /// </summary>
    public TblPflegeStufe[] OptionsStufen { get; set; } = [];
   
     

    public EinstufungEditModel(TblSeniorPflegeStufe entity, UnitOfWork uow)
    {
        _entity = entity;
        _context = uow.Context;
        // Each reference must be loaded before the ordering below reads PflegeStufePunkt.SortNr.
        foreach (var pd in _entity.TblSeniorPflegeStufeDetails)
        {
            uow.Context.Entry(pd).Reference(x => x.PflegeStufePunkt).Load();
        }
        LoadOptionsStufen(uow);

        // One flag per detail, in the same SortNr order as PflegeStufeDetail, so index i of both
        // refers to the same row; a flag is true where that detail already has a remark.
        BemerkungTextFieldActive = _entity.TblSeniorPflegeStufeDetails
            .OrderBy(x => x.PflegeStufePunkt.SortNr)
            .Select(x => !string.IsNullOrEmpty(x.Bemerkung)).ToList();

    }

    /// <summary>
    /// Runs the query inside uow.GetTdLock and replaces OptionsStufen with the result.
    /// </summary>
    private async Task LoadOptionsStufen(UnitOfWork uow)
    {
        // Only levels from the current level's system are offered.
        OptionsStufen = await uow.GetTdLock(() => uow.Context.TblPflegeStuves
            .Where(x => x.PflegeStufeSystemId == _entity.PflegeStufe.PflegeStufeSystemId).ToArrayAsync());
    }
    public int SeniorPflegeStufeId { get => _entity.SeniorPflegeStufeId; }

    public string Bemerkung { get => _entity.Bemerkung; set { if (_entity.Bemerkung != value) { _entity.Bemerkung = value; } } }
    public DateTime VonDatum { get => _entity.VonDatum; set { if (_entity.VonDatum != value) { _entity.VonDatum = value; } } }
    public DateTime? BisDatum { get => _entity.BisDatum; }
    public string? Stufe
    {

        // Ps followed directly by Bezeichnung, e.g. Ps "3" and Bezeichnung "b" give "3b"; a null
        // or empty Bezeichnung adds nothing.
        get => _entity.PflegeStufe.Ps +
               (string.IsNullOrEmpty(_entity.PflegeStufe.Bezeichnung) ? string.Empty : _entity.PflegeStufe.Bezeichnung);
        set
            {
                if (_entity.PflegeStufe.Ps != value)
                {
                    // The value is matched against Ps of the options; a value with no match leaves
                    // the level unchanged.
                    var ps = OptionsStufen.Where(x => x.Ps.Equals(value)).FirstOrDefault();
                    if (ps != null)
                        _entity.PflegeStufe = ps;
                }
            }
    }

    /// <summary>
    /// Builds a new sorted array on every read.
    /// </summary>
    public TblSeniorPflegeStufeDetail[] PflegeStufeDetail { get => _entity.TblSeniorPflegeStufeDetails.OrderBy(x=> x.PflegeStufePunkt.SortNr).ToArray(); }

    public bool BemerkungPunkt => _entity.PflegeStufe.PflegeStufeSystem.BemerkungPunkt;
    public List<bool> BemerkungTextFieldActive { get; set; }

    public int PflegeStufeSystemId => _entity.PflegeStufe.PflegeStufeSystemId;

    public string? PflegerEintragName => $"{_entity?.EintragVonNavigation?.Nachname} {_entity?.EintragVonNavigation?.Vorname}";

    public DateTime? EintragAmDatum => _entity.EintragAm;

    public string PflegerName => $"{_entity.Pfleger.Nachname} {_entity.Pfleger.Vorname}";

    public DateTime? LetzteÄnderung => _entity.LetzteÄnderung;


    DbEditContext IDbEditModel.DbEditContext() => new DbEditContext() {
        IsMyDbEntity = entity => { return (entity is TblSeniorPflegeStufe x && x == _entity ) ||(entity is TblSeniorPflegeStufeDetail a && _entity.TblSeniorPflegeStufeDetails.Contains(a)); } ,
        GetValueHash = () => (Bemerkung, VonDatum, Stufe,DetailValueHash(),BemerkungPunkt).GetHashCode(),
        MapEditModel2DbEntity = MapEditModel2DbEntity
    };

    /// <summary>
    /// Adds every current property value of every detail, in SortNr order, to one hash, so a change
    /// to any detail column feeds into GetValueHash.
    /// </summary>
    private int DetailValueHash()
    {
        var hash = new HashCode();
        foreach (var d in PflegeStufeDetail)
        {
            var values = _context.Entry(d).CurrentValues;
            foreach (var p in values.Properties)
                hash.Add(values[p]);
        }
        return hash.ToHashCode();
    }

   static  IEnumerable<(object,string)> MapEditModel2DbEntity(object model, string fieldName)
    {
        switch (model)
        {
            case EinstufungEditModel p:
                switch (fieldName)
                {
                    // Stufe is a display string, so its edits are reported against the record's
                    // PflegeStufe navigation.
                    case "Stufe": { yield return (p._entity, nameof(p._entity.PflegeStufe)); yield break; }
                    default: { yield return (p._entity, fieldName); yield break; }
                }
            // Detail field names pass through unchanged; a model of any other type yields nothing.
            case TblSeniorPflegeStufeDetail e:
                yield return (e, fieldName);
                yield break;
        }
    }



}
