namespace Ixletor.Shared.Messages;

/// <summary>
/// Request: zeige einen Textdialog mit den Schaltflächen aus <see cref="ResultOptions"/>; die Antwort kommt als
/// <see cref="DialogResultMsg"/> mit derselben <see cref="DialogId"/>.
/// </summary>
public record ShowTextDialogMsg(Guid DialogId, string Title, string Text, DialogResult ResultOptions, string? DialogWidth = null, string? DialogHeight = null, bool DialogNoPadding = false, bool DialogFullscreen = false);
