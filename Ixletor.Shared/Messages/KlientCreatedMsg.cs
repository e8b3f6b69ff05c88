namespace Ixletor.Shared.Messages;

/// <summary>
/// Broadcast po utworzeniu nowego klienta w słowniku.
/// </summary>
public record KlientCreatedMsg(int Id, string Name);
