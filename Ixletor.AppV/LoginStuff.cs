/*
 * Carries login notifications: RaiseEventAsync passes LoginEventArgs to the LoginSuceeded
 * subscribers and returns a completed task without awaiting the tasks those handlers return.
 */
using System.Security.Claims;

namespace Ixletor.AppV;

public class LoginEventArgs : EventArgs
{
    public int UserId { get; set; }

    public string SessionId { get; set; } = String.Empty;
}

public class AccountEventService
{
    public delegate Task LoginEventHandler(object sender, LoginEventArgs args);

    public event LoginEventHandler? LoginSuceeded;

    public Task RaiseEventAsync(LoginEventArgs args)
    {
        LoginSuceeded?.Invoke(this, args);
        return Task.CompletedTask;
    }
}
