/*
 * Raises OnLogout with the given subject for any subscribers; with no subscribers, Notify does
 * nothing.
 */
namespace Ixletor.App.Services;

public class LogoutNotificationService
{
    public void Notify(string sub)
    {
        OnLogout?.Invoke(this, new LogoutNotificationEventArgs(sub));
    }

    public event EventHandler<LogoutNotificationEventArgs>? OnLogout;
}
