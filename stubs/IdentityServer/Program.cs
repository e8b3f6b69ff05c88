// Stand-in for the identity server host: a plain OpenID Connect provider (code flow + PKCE) whose users, claims and clients come from appsettings.json.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

// Runs a small OpenID Connect provider whose state lives in process memory apart from an optional
// PEM key file. Discovery and JWKS publish the endpoints and the RSA key. Authorize checks the
// client and redirect URI, signs the user in with a cookie or reuses an existing one, and stores a
// one-time code that expires after five minutes. Token checks the client secret, the code and the
// PKCE verifier, then issues a signed id_token and access_token whose sub joins PflegerId, server
// and database, taking the database from an acr_values "db:" entry if one was sent. Userinfo
// returns chosen claims of a valid access token, and endsession signs out and redirects only to a
// registered URI.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(o => o.Cookie.Name = ".IdSrv.Session");
var app = builder.Build();

var settings = app.Configuration.GetSection("IdSrv");
var users = settings.GetSection("Users").Get<UserConfig[]>() ?? [];
var clients = settings.GetSection("Clients").Get<ClientConfig[]>() ?? [];
var lifetime = TimeSpan.FromMinutes(settings.GetValue("TokenLifetimeMinutes", 60));
var signingKey = LoadKey(settings["KeyFile"], app.Environment.ContentRootPath);
var credentials = new SigningCredentials(signingKey, SecurityAlgorithms.RsaSha256);
var codes = new ConcurrentDictionary<string, CodeGrant>();
var tokens = new JsonWebTokenHandler();

string Issuer(HttpRequest r) => string.IsNullOrEmpty(settings["Issuer"]) ? $"{r.Scheme}://{r.Host}{r.PathBase}" : settings["Issuer"]!.TrimEnd('/');

app.UseAuthentication();

app.MapGet("/.well-known/openid-configuration", (HttpRequest r) =>
{
    var iss = Issuer(r);
    return Results.Json(new Dictionary<string, object>
    {
        ["issuer"] = iss,
        ["authorization_endpoint"] = iss + "/connect/authorize",
        ["token_endpoint"] = iss + "/connect/token",
        ["userinfo_endpoint"] = iss + "/connect/userinfo",
        ["end_session_endpoint"] = iss + "/connect/endsession",
        ["jwks_uri"] = iss + "/.well-known/openid-configuration/jwks",
        ["scopes_supported"] = new[] { "openid", "profile" },
        ["claims_supported"] = new[] { "sub", "name", "pvalue", "sid", "db" },
        ["response_types_supported"] = new[] { "code" },
        ["response_modes_supported"] = new[] { "query", "form_post" },
        ["grant_types_supported"] = new[] { "authorization_code" },
        ["subject_types_supported"] = new[] { "public" },
        ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
        ["code_challenge_methods_supported"] = new[] { "S256", "plain" },
        ["token_endpoint_auth_methods_supported"] = new[] { "client_secret_post", "client_secret_basic" },
    });
});

app.MapGet("/.well-known/openid-configuration/jwks", () =>
{
    var p = signingKey.Rsa.ExportParameters(false);
    return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = signingKey.KeyId, n = Base64UrlEncoder.Encode(p.Modulus), e = Base64UrlEncoder.Encode(p.Exponent) } } });
});

// Authorize: GET/POST with the OIDC parameters; a signed-in browser gets its code at once,
// others see the login form, which posts back here with the parameters as hidden fields.
app.MapMethods("/connect/authorize", ["GET", "POST"], async (HttpContext ctx) =>
{
    var p = ctx.Request.HasFormContentType
        ? ctx.Request.Form.ToDictionary(x => x.Key, x => x.Value.ToString())
        : ctx.Request.Query.ToDictionary(x => x.Key, x => x.Value.ToString());
    string P(string key) => p.TryGetValue(key, out var v) ? v : string.Empty;

    var client = clients.FirstOrDefault(c => c.ClientId == P("client_id"));
    if (client is null || !client.RedirectUris.Contains(P("redirect_uri")))
        return Results.BadRequest("unknown client_id or redirect_uri");
    var mode = P("response_mode") is "form_post" ? "form_post" : "query";
    if (P("response_type") != "code")
        return Reply(P("redirect_uri"), mode, new() { ["error"] = "unsupported_response_type", ["state"] = P("state") });

    UserConfig? user = null;
    string? error = null;
    if (p.ContainsKey("__login"))
    {
        user = users.FirstOrDefault(u => string.Equals(u.UserName, P("username"), StringComparison.OrdinalIgnoreCase) && u.Password == P("password"));
        if (user is null) error = "Benutzername oder Kennwort falsch.";
        else
        {
            var identity = new ClaimsIdentity([new Claim("name", user.UserName), new Claim("sid", Guid.NewGuid().ToString("N"))], CookieAuthenticationDefaults.AuthenticationScheme);
            await ctx.SignInAsync(new ClaimsPrincipal(identity));
            ctx.User = new ClaimsPrincipal(identity);
        }
    }
    else if (ctx.User.Identity?.IsAuthenticated == true && !P("prompt").Contains("login"))
        user = users.FirstOrDefault(u => u.UserName == ctx.User.FindFirst("name")?.Value);

    if (user is null)
    {
        if (P("prompt").Contains("none"))
            return Reply(P("redirect_uri"), mode, new() { ["error"] = "login_required", ["state"] = P("state") });
        return LoginForm(p.Where(x => x.Key is not ("username" or "password" or "__login")), error);
    }

    // acr_values "db:<name> token:<guid>": db chooses the tenant database of the sign-in.
    var acr = P("acr_values").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(':', 2)).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);
    var code = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
    codes[code] = new CodeGrant(client.ClientId, P("redirect_uri"), user, ctx.User.FindFirst("sid")!.Value, P("nonce"), P("scope"),
        P("code_challenge"), P("code_challenge_method"), acr.GetValueOrDefault("db"), DateTime.UtcNow.AddMinutes(5));
    return Reply(P("redirect_uri"), mode, new() { ["code"] = code, ["state"] = P("state"), ["iss"] = Issuer(ctx.Request) });
});

app.MapPost("/connect/token", (HttpContext ctx) =>
{
    var f = ctx.Request.Form;
    string clientId = f["client_id"].ToString(), secret = f["client_secret"].ToString();
    var basic = ctx.Request.Headers.Authorization.ToString();
    if (basic.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..].Trim())).Split(':', 2);
        clientId = WebUtility.UrlDecode(pair[0]);
        secret = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty;
    }
    var client = clients.FirstOrDefault(c => c.ClientId == clientId);
    if (client is null || client.ClientSecret != secret)
        return TokenError("invalid_client", 401);
    if (f["grant_type"] != "authorization_code")
        return TokenError("unsupported_grant_type");
    if (!codes.TryRemove(f["code"].ToString(), out var grant) || grant.Expires < DateTime.UtcNow
        || grant.ClientId != clientId || grant.RedirectUri != f["redirect_uri"].ToString())
        return TokenError("invalid_grant");
    if (!string.IsNullOrEmpty(grant.CodeChallenge))
    {
        var verifier = f["code_verifier"].ToString();
        var expected = grant.CodeChallengeMethod == "S256" ? Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) : verifier;
        if (string.IsNullOrEmpty(verifier) || expected != grant.CodeChallenge)
            return TokenError("invalid_grant");
    }

    var iss = Issuer(ctx.Request);
    var claims = UserClaims(grant);
    // pvalue reaches the client from userinfo (its JsonKeyClaimAction); the id_token leaves it out so the claim is not doubled.
    var idClaims = new Dictionary<string, object>(claims.Where(x => x.Key != "pvalue")) { ["auth_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
    if (!string.IsNullOrEmpty(grant.Nonce)) idClaims["nonce"] = grant.Nonce;
    var atClaims = new Dictionary<string, object>(claims) { ["client_id"] = clientId, ["scope"] = grant.Scope, ["jti"] = Guid.NewGuid().ToString("N") };
    return Results.Json(new
    {
        id_token = Create(iss, clientId, idClaims),
        access_token = Create(iss, iss + "/resources", atClaims),
        token_type = "Bearer",
        expires_in = (int)lifetime.TotalSeconds,
        scope = grant.Scope,
    });
});

app.MapMethods("/connect/userinfo", ["GET", "POST"], async (HttpContext ctx) =>
{
    var header = ctx.Request.Headers.Authorization.ToString();
    var result = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
        ? await tokens.ValidateTokenAsync(header[7..].Trim(), Validation(Issuer(ctx.Request), true))
        : null;
    if (result is not { IsValid: true })
    {
        ctx.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
        return Results.StatusCode(401);
    }
    var info = new[] { "sub", "name", "pvalue", "sid", "db" }
        .Where(result.Claims.ContainsKey).ToDictionary(k => k, k => result.Claims[k].ToString());
    return Results.Json(info);
});

// End session: drops the login cookie and goes back to a registered post_logout_redirect_uri.
app.MapMethods("/connect/endsession", ["GET", "POST"], async (HttpContext ctx) =>
{
    var p = ctx.Request.HasFormContentType ? ctx.Request.Form.ToDictionary(x => x.Key, x => x.Value.ToString()) : ctx.Request.Query.ToDictionary(x => x.Key, x => x.Value.ToString());
    await ctx.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
    var clientId = p.GetValueOrDefault("client_id");
    if (p.TryGetValue("id_token_hint", out var hint))
    {
        var hintResult = await tokens.ValidateTokenAsync(hint, Validation(Issuer(ctx.Request), false));
        if (hintResult.IsValid && hintResult.Claims.TryGetValue("aud", out var aud)) clientId = aud.ToString();
    }
    var target = p.GetValueOrDefault("post_logout_redirect_uri");
    var client = clients.FirstOrDefault(c => c.ClientId == clientId);
    if (!string.IsNullOrEmpty(target) && client is not null && client.PostLogoutRedirectUris.Contains(target))
        return Results.Redirect(string.IsNullOrEmpty(p.GetValueOrDefault("state")) ? target : $"{target}{(target.Contains('?') ? '&' : '?')}state={Uri.EscapeDataString(p["state"])}");
    return Results.Content("<!DOCTYPE html><html><body><p>Abgemeldet.</p></body></html>", "text/html; charset=utf-8");
});

app.Run();

Dictionary<string, object> UserClaims(CodeGrant g)
{
    var db = string.IsNullOrEmpty(g.Db) ? g.User.Database : g.Db;
    return new()
    {
        ["sub"] = $"{g.User.PflegerId}&{g.User.Server}&{db}",
        ["name"] = g.User.Name ?? g.User.UserName,
        ["pvalue"] = g.User.PValue.ToString(),
        ["sid"] = g.Sid,
        ["db"] = db,
    };
}

string Create(string issuer, string audience, Dictionary<string, object> claims) => tokens.CreateToken(new SecurityTokenDescriptor
{
    Issuer = issuer,
    Audience = audience,
    Claims = claims,
    IssuedAt = DateTime.UtcNow,
    NotBefore = DateTime.UtcNow,
    Expires = DateTime.UtcNow.Add(lifetime),
    SigningCredentials = credentials,
});

TokenValidationParameters Validation(string issuer, bool lifetimeToo) => new()
{
    ValidIssuer = issuer,
    IssuerSigningKey = signingKey,
    ValidateAudience = false,
    ValidateLifetime = lifetimeToo,
};

static IResult TokenError(string error, int status = 400) => Results.Json(new { error }, statusCode: status);

static IResult Reply(string redirectUri, string mode, Dictionary<string, string> values)
{
    var pairs = values.Where(x => !string.IsNullOrEmpty(x.Value));
    if (mode == "form_post")
    {
        var fields = string.Concat(pairs.Select(x => $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(x.Key)}\" value=\"{WebUtility.HtmlEncode(x.Value)}\"/>"));
        return Results.Content($"<!DOCTYPE html><html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"{WebUtility.HtmlEncode(redirectUri)}\">{fields}<noscript><button>Weiter</button></noscript></form></body></html>", "text/html; charset=utf-8");
    }
    var query = string.Join("&", pairs.Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value)}"));
    return Results.Redirect(redirectUri + (redirectUri.Contains('?') ? "&" : "?") + query);
}

static IResult LoginForm(IEnumerable<KeyValuePair<string, string>> request, string? error)
{
    var hidden = string.Concat(request.Select(x => $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(x.Key)}\" value=\"{WebUtility.HtmlEncode(x.Value)}\"/>"));
    var message = error is null ? "" : $"<p style=\"color:red\">{WebUtility.HtmlEncode(error)}</p>";
    return Results.Content($"""
        <!DOCTYPE html><html><head><meta charset="utf-8"><title>Anmelden</title></head><body>
        <h1>Anmelden</h1>{message}
        <form method="post" action="/connect/authorize">{hidden}<input type="hidden" name="__login" value="1"/>
        <p><label>Benutzername <input name="username" autofocus/></label></p>
        <p><label>Kennwort <input name="password" type="password"/></label></p>
        <p><button type="submit">Anmelden</button></p></form></body></html>
        """, "text/html; charset=utf-8");
}

// The signing key: from KeyFile (PEM, created there on first start) or a new one per start.
static RsaSecurityKey LoadKey(string? keyFile, string root)
{
    var rsa = RSA.Create(2048);
    if (!string.IsNullOrEmpty(keyFile))
    {
        var path = Path.Combine(root, keyFile);
        if (File.Exists(path)) rsa.ImportFromPem(File.ReadAllText(path));
        else { Directory.CreateDirectory(Path.GetDirectoryName(path)!); File.WriteAllText(path, rsa.ExportRSAPrivateKeyPem()); }
    }
    var modulus = rsa.ExportParameters(false).Modulus!;
    return new RsaSecurityKey(rsa) { KeyId = Base64UrlEncoder.Encode(SHA256.HashData(modulus))[..16] };
}

record UserConfig
{
    public string UserName { get; init; } = "";
    public string Password { get; init; } = "";
    public int PflegerId { get; init; }
    public string Server { get; init; } = "";
    public string Database { get; init; } = "";
    public string? Name { get; init; }
    public long PValue { get; init; }
}

record ClientConfig
{
    public string ClientId { get; init; } = "";
    public string ClientSecret { get; init; } = "";
    public string[] RedirectUris { get; init; } = [];
    public string[] PostLogoutRedirectUris { get; init; } = [];
}

record CodeGrant(string ClientId, string RedirectUri, UserConfig User, string Sid, string Nonce, string Scope,
    string CodeChallenge, string CodeChallengeMethod, string? Db, DateTime Expires);
