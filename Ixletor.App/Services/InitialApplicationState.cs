/*
 * Holds an optional XSRF token for the application's initial state.
 */
namespace Ixletor.App.Services;

public class InitialApplicationState
{
    public string? XsrfToken { get; set; }
}
