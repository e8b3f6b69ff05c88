// Stand-in for the Vodamep receiving server: accepts the reports that Vodamep's Send posts and answers as the server would.
using System.Text;
using System.Text.Json;

var app = WebApplication.Create(args);
var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("VodamepServer");
var users = app.Configuration.GetSection("Vodamep:Users").Get<Dictionary<string, string>>() ?? new();
string[] types = ["StatLp", "Mohi", "Tb"];

app.MapGet("/", () => "Vodamep-Empfangsserver");

// POST /{type}/{year}/{month} with basic authentication and the report as JSON.
app.MapPost("/{type}/{year:int}/{month:int}", async (HttpRequest request, string type, int year, int month) =>
{
    var user = Authenticate(request.Headers.Authorization.ToString());
    if (user is null)
        return Results.Text("Benutzer oder Kennwort ist falsch.", statusCode: StatusCodes.Status401Unauthorized);
    if (!types.Contains(type, StringComparer.OrdinalIgnoreCase))
        return Results.Text($"Der Meldungstyp '{type}' wird nicht angenommen.", statusCode: StatusCodes.Status404NotFound);

    JsonElement report;
    try
    {
        report = (await JsonDocument.ParseAsync(request.Body)).RootElement;
    }
    catch (JsonException e)
    {
        return Results.Text("Die Meldung ist nicht lesbar: " + e.Message, statusCode: StatusCodes.Status400BadRequest);
    }

    var institution = report.TryGetProperty("institution", out var i) && i.TryGetProperty("id", out var id) ? id.GetString() : null;
    if (string.IsNullOrEmpty(institution))
        return Results.Text("Die Einrichtungsnummer fehlt.", statusCode: StatusCodes.Status400BadRequest);
    if (!report.TryGetProperty("persons", out var persons) || persons.ValueKind != JsonValueKind.Array)
        return Results.Text("Die Liste der Personen fehlt.", statusCode: StatusCodes.Status400BadRequest);
    if (!report.TryGetProperty("toD", out var to) || !to.TryGetDateTime(out var toD) || toD.Year != year || toD.Month != month)
        return Results.Text($"Der Meldezeitraum passt nicht zu {month:00}/{year}.", statusCode: StatusCodes.Status400BadRequest);

    log.LogInformation("{Type} {Month:00}/{Year} von {User}: Einrichtung {Institution}, {Count} Personen", type, month, year, user, institution, persons.GetArrayLength());
    return Results.Text($"Die Meldung {type} {month:00}/{year} der Einrichtung {institution} mit {persons.GetArrayLength()} Personen wurde angenommen.");
});

app.Run();

string? Authenticate(string header)
{
    if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        return null;
    string decoded;
    try
    {
        decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
    }
    catch (FormatException)
    {
        return null;
    }
    var parts = decoded.Split(':', 2);
    return parts.Length == 2 && users.TryGetValue(parts[0], out var password) && password == parts[1] ? parts[0] : null;
}
