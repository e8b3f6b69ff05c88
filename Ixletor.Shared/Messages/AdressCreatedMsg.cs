namespace Ixletor.Shared.Messages;

/// <summary>
/// Nachricht: Eine Adresse wurde erstellt.
/// </summary>
/// <param name="Id">Die ID der erstellten Adresse.</param>
/// <param name="Name">Der Name der erstellten Adresse.</param>
public record AdressCreatedMsg(int Id, string Name);
