namespace Ixletor.Shared.Messages;

/// <summary>
/// Ergebnisse von showDialog.
/// </summary>
public enum DialogResult
{
    None = 0,
    Cancel = 2,
    Ok = 4,
    Yes = 8,
    No = 16,
    Close = 32,
    /// <summary>
    /// Each value is a separate bit, so CancelOk equals 2 | 4 = 6 and NoYes equals 24.
    /// </summary>
    CancelOk = Cancel | Ok,
    NoYes = No | Yes,
    /// <summary>
    /// Results a dialog closes itself with, beyond its buttons.
    /// </summary>
    Abort = 64,
    DeleteEntry = 128,
    /// <summary>
    /// Shows the text as an error, with the OK button.
    /// </summary>
    Error = 256,
    /// <summary>
    /// Other names the callers use for the values above.
    /// </summary>
    OK = Ok,
    OKOnly = Ok,
    OkCancel = CancelOk,
    YesNo = NoYes,
    Confirm = CancelOk,
};
