namespace Ixletor.Shared.Models;

/// <summary>
/// Die einzelnen Entitätentypen für die Selektion.
/// </summary>
public enum SelectionType
{
    /// <summary>
    /// Values are implicit (0, 1, 2); reordering members changes their numbers.
    /// </summary>
    SeniorId,
    PflegerId,
    AdresseId,
    /// <summary>
    /// Another name for <see cref="AdresseId"/>.
    /// </summary>
    Address = AdresseId,
};
