/*
 * Wraps a senior record for editing name, number fields and status flags, with a validator that
 * requires first and last name. Five boolean properties each map one bit of the nullable Status
 * field, and each setter changes only its own bit. The edit context matches the entity by
 * reference and hashes the shown values, Status included, so changing any flag changes the hash.
 */
using FluentValidation;
using Ixletor.Db.Models;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class NameEditModel : IDbEditModel
{
    private readonly TblSenior _entity;

    public NameEditModel(TblSenior entity)
    {
        this._entity = entity;
    }

    public string Vorname {
        get => _entity.Vorname;
        set => _entity.Vorname = value;
    }
    
    public string Nachname {
        get => _entity.Nachname;
        set => _entity.Nachname = value;
    }
    
    public string? Rufname {
        get => _entity.Rufname;
        set => _entity.Rufname = value;
    }
    
    public string? SeniorenNummer {
        get => _entity.SeniorenNummer;
        set => _entity.SeniorenNummer = value;
    }
    
    public string? SeniorenNummer1 {
        get => _entity.SeniorenNummer1;
        set => _entity.SeniorenNummer1 = value;
    }
    
    public int SeniorId => _entity.SeniorId;
    
    public short? Status => _entity.Status;
    
    public bool NameGesperrt {
        // Bits used: 1 NameGesperrt, 2 Ausgeblendet, 4 StatAuf, 8 FamHilfe, 16 HKP; a null Status
        // reads as all flags off.
        get => ((_entity.Status ?? 0) & 1) == 1;
        // A null Status is treated as 0, so any assignment leaves it non-null. Example: null, set
        // Ausgeblendet gives 2, then NameGesperrt gives 3, then clearing StatAuf stays 3.
        set => _entity.Status = (short?)(value ? (_entity.Status ?? 0) | 1 : (_entity.Status ?? 0) & ~1);
    }
    
    public bool Ausgeblendet {
        get => ((_entity.Status ?? 0) & 2) == 2;
        set => _entity.Status = (short?)(value ? (_entity.Status ?? 0) | 2 : (_entity.Status ?? 0) & ~2);
    }
    
    public bool FamHilfe {
        get => ((_entity.Status ?? 0) & 8) == 8;
        set => _entity.Status = (short?)(value ? (_entity.Status ?? 0) | 8 : (_entity.Status ?? 0) & ~8);
    }
    
    public bool StatAuf {
        get => ((_entity.Status ?? 0) & 4) == 4;
        set => _entity.Status = (short?)(value ? (_entity.Status ?? 0) | 4 : (_entity.Status ?? 0) & ~4);
    }
    
    public bool HKP {
        get => ((_entity.Status ?? 0) & 16) == 16;
        set => _entity.Status = (short?)(value ? (_entity.Status ?? 0) | 16 : (_entity.Status ?? 0) & ~16);
    }

    DbEditContext IDbEditModel.DbEditContext()
    {
        return new DbEditContext()
        {
            IsMyDbEntity = (object entity) =>
            {
                var e = entity as TblSenior;
                return e != null && e == _entity;
            },
            GetValueHash = () => (SeniorId, Vorname, Nachname, SeniorenNummer, Status, SeniorenNummer1, Rufname).GetHashCode(),
        };
    }
}

public class NameEditModelValidator : AbstractValidator<NameEditModel>
{
    public NameEditModelValidator()
    {
        // NotEmpty rejects null, empty and whitespace-only names.
        RuleFor(_ => _.Nachname).NotEmpty();
        RuleFor(_ => _.Vorname).NotEmpty();
    }
}
