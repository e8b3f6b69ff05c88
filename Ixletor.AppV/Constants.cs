/*
 * Holds the app-wide names for the token-login scheme and its cookie, the request parameter keys,
 * a client id and the default authentication scheme.
 */
namespace Ixletor.AppV;
public static class Constants
{
    public const string TokenLoginAuthenticationScheme = "TokenLogin";
    public const string TokenLoginCookieName = ".Ixletor.TokenLogin";
    public const string ParamClientId = "client_id";
    public const string ParamDb = "db";
    public const string ParamToken = "token";
    public const string ClientTransdokV = "transdok_v";

    public static string AuthenticationScheme = "OpenIdConnect";
}
