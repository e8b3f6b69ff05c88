/*
 * Holds the XsrfToken string, which stays null until something sets it.
 */
namespace Ixletor.App.Services;

public class TokenProvider
{
    public string XsrfToken { get; set; }
}
