namespace Ixletor.App.Services;

/// <summary>
/// Event data for LogoutNotificationService.OnLogout.
/// </summary>
public class LogoutNotificationEventArgs : EventArgs
{
    public LogoutNotificationEventArgs(string sub)
    {
        Sub = sub;
    }

    /// <summary>
    /// Gets the logout subject
    /// </summary>
    public string Sub { get; }
}
