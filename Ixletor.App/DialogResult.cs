namespace Ixletor.App;

/// <summary>
/// Buttons a dialog of the DialogManager shows, and the button it was closed with. The flags
/// combine: cancelOk shows "Abbrechen" and "OK".
/// </summary>
[Flags]
public enum DialogResult
{
    none = 0,
    cancel = 2,
    ok = 4,
    yes = 8,
    no = 16,
    close = 32,
    cancelOk = cancel | ok,
    noYes = no | yes,
}
