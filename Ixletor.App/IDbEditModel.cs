/*
 * Declares how an edit model exposes its DbEditContext, plus delegates for matching entities,
 * mapping fields to entities and hashing values.
 */
namespace Ixletor.App;

public interface IDbEditModel
{
    DbEditContext DbEditContext();
}

public delegate bool IsMyDbEntity(object dbEntity);
public delegate System.Collections.Generic.IEnumerable<(object dbEntity, string fieldName)> MapEditModel2DbEntity(object model, string fieldName);

public delegate int GetValueHash();
