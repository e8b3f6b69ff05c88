/*
 * Notify wraps the given sub in event args and raises OnLogout; with no handler attached it does
 * nothing.
 */
namespace Ixletor.AppV.Services;

public class LogoutNotificationEventArgs : EventArgs
{
    public LogoutNotificationEventArgs(string sub)
    {
        Sub = sub;
    }
    public string Sub { get; }
}

public class LogoutNotificationService
{
    public void Notify(string sub )
    {
        OnLogout?.Invoke(this, new LogoutNotificationEventArgs(sub));
    }

    public event EventHandler<LogoutNotificationEventArgs>? OnLogout;
}
