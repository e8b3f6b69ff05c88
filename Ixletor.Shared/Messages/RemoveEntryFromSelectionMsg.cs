using Ixletor.Shared.Models;

namespace Ixletor.Shared.Messages;

/// <summary>
/// Request: usuń wpis o danym <see cref="EntryId"/> z selekcji o danym <see cref="Type"/>.
/// </summary>
public record RemoveEntryFromSelectionMsg(SelectionType Type, int EntryId);
