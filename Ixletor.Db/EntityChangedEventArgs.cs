using Microsoft.AspNetCore.Components.Forms;

namespace Ixletor.Db;

/// <summary>A field of a tracked entity (or of an edit model standing for it) was changed by <see cref="Source"/>.</summary>
public class EntityChangedEventArgs : EventArgs
{
    public EntityChangedEventArgs(object source, object entity, FieldIdentifier fieldIdentifier)
    {
        Source = source;
        Entity = entity;
        FieldIdentifier = fieldIdentifier;
    }

    public object Source { get; }
    public object Entity { get; }
    public FieldIdentifier FieldIdentifier { get; }
}
