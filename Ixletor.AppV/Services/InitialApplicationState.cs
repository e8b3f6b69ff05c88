/*
 * Carries a single settable XsrfToken string and contains no logic.
 */
namespace Ixletor.AppV.Services;

public class InitialApplicationState
{
    public string XsrfToken { get; set; }
}
