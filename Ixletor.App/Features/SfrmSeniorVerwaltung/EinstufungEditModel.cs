/*
 * Wraps a senior's care-level classification with its detail rows for editing. The constructor
 * loads each detail's PflegeStufePunkt so the details can be ordered by SortNr, and starts loading
 * the selectable levels of the same level system. The Stufe property swaps the entity's
 * PflegeStufe for one of those options. The edit context claims the entity and its details, hashes
 * their values, and maps the Stufe field onto the PflegeStufe navigation.
 */
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class EinstufungEditModel : IDbEditModel
{
    private readonly TblSeniorPflegeStufe _entity;

    /// <summary>
    /// Stays empty until the load started by the constructor finishes; until then the Stufe setter
    /// finds no match and changes nothing.
    /// </summary>
    public TblPflegeStufe[] OptionsStufen { get; set; } = [];

    public EinstufungEditModel(TblSeniorPflegeStufe entity, UnitOfWork uow)
    {
        _entity = entity;
        foreach (var item in _entity.TblSeniorPflegeStufeDetails)
        {
            // Loads the navigation explicitly because ordering by PflegeStufePunkt.SortNr below
            // and in PflegeStufeDetail needs it.
            uow.Context.Entry(item).Reference(x => x.PflegeStufePunkt).Load();
        }
        
        // The task is not awaited, so the constructor returns before OptionsStufen is filled.
        _ = LoadOptionsStufen(uow);
        
        // One flag per detail row in SortNr order, true where that row already has a Bemerkung.
        BemerkungTextFieldActive = _entity.TblSeniorPflegeStufeDetails
            .OrderBy(x => x.PflegeStufePunkt.SortNr)
            .Select(x => !string.IsNullOrEmpty(x.Bemerkung)).ToList();
    }
    
    private async Task LoadOptionsStufen(UnitOfWork uow)
    {
        var loadedTblPflegeStufe = await uow.GetTdLock(() => uow.Context.TblPflegeStuves.Where(x => x.PflegeStufeSystemId == _entity.PflegeStufe.PflegeStufeSystemId).ToArrayAsync());
        OptionsStufen = loadedTblPflegeStufe;
    }

    public int SeniorPflegeStufeId => _entity.SeniorPflegeStufeId;
    
    public string Bemerkung {
        get => _entity.Bemerkung;
        set {
            if (_entity.Bemerkung != value) {
                _entity.Bemerkung = value;
            }
        }
    }
    
    public DateTime VonDatum {
        get => _entity.VonDatum;
        set {
            if (_entity.VonDatum != value) {
                _entity.VonDatum = value;
            }
        }
    }
    
    public DateTime? BisDatum {
        get => _entity.BisDatum;
    }
    
    public string Stufe {
        // Ps and Bezeichnung are joined with no separator.
        get => _entity.PflegeStufe.Ps + (string.IsNullOrEmpty(_entity.PflegeStufe.Bezeichnung) ? string.Empty : _entity.PflegeStufe.Bezeichnung);
        set {
            // The new value is compared with Ps alone; the first option whose Ps equals it
            // replaces PflegeStufe, and a value with no match is ignored.
            if (_entity.PflegeStufe.Ps != value)
            {
                var selectedItem = OptionsStufen.Where(x => x.Ps.Equals(value)).FirstOrDefault();
                if (selectedItem != null)
                {
                    _entity.PflegeStufe = selectedItem;
                }
            }
        }
    }
    
    public TblSeniorPflegeStufeDetail[] PflegeStufeDetail => _entity.TblSeniorPflegeStufeDetails.OrderBy(x => x.PflegeStufePunkt.SortNr).ToArray();

    public bool BemerkungPunkt => _entity.PflegeStufe.PflegeStufeSystem.BemerkungPunkt;

    public List<bool> BemerkungTextFieldActive { get; set; }

    public int PflegeStufeSystemId => _entity.PflegeStufe.PflegeStufeSystemId;
    
    /// <summary>
    /// When the navigation is null, the concatenation yields a single space rather than an empty
    /// string.
    /// </summary>
    public string PflegerEintragName => _entity?.EintragVonNavigation?.Nachname + " " + _entity?.EintragVonNavigation?.Vorname;
    public DateTime? EintragAmDatum => _entity.EintragAm;


    public string PflegerName => _entity.Pfleger.Nachname + " " + _entity.Pfleger.Vorname;
    
    public DateTime? LetzteÄnderung => _entity.LetzteÄnderung;

    DbEditContext IDbEditModel.DbEditContext()
    {
        return new DbEditContext()
        {
            IsMyDbEntity = entity =>
            {
                var e = entity as TblSeniorPflegeStufe;
                var e1 = entity as TblSeniorPflegeStufeDetail;
                // Claims both the wrapped entity and any of its detail rows, so changes to details
                // count as edits of this model.
                return e != null ? e == _entity : e1 != null ? _entity.TblSeniorPflegeStufeDetails.Contains(e1) : false;
            },
            GetValueHash = () => (Bemerkung, VonDatum, Stufe, PflegeStufeDetailHash(), BemerkungPunkt).GetHashCode(),
            MapEditModel2DbEntity = MapEditModel2DbEntity
        };
    }

    private int PflegeStufeDetailHash()
    {
        // Details are hashed in SortNr order, so the same values give the same hash regardless of
        // collection order.
        var hash = new HashCode();
        foreach (var d in PflegeStufeDetail)
        {
            hash.Add(d);
            hash.Add(d.Bemerkung);
            hash.Add(d.Punkte);
        }
        return hash.ToHashCode();
    }

    /// <summary>
    /// Stufe maps to the PflegeStufe navigation, any other model field to the entity property of
    /// the same name, and a detail row field to that row; any other object yields nothing.
    /// </summary>
    private static IEnumerable<(object DbEntity, string DbEntityPropertyName)> MapEditModel2DbEntity(object model, string fieldName)
    {
        if (model is EinstufungEditModel m && fieldName == nameof(Stufe))
        {
            yield return (m._entity, nameof(TblSeniorPflegeStufe.PflegeStufe));
            yield break;
        }
        
        if (model is EinstufungEditModel m1)
        {
            yield return (m1._entity, fieldName);
            yield break;
        }

        if (model is TblSeniorPflegeStufeDetail m2)
        {
            yield return (m2, fieldName);
            yield break;
        }
    }
}
