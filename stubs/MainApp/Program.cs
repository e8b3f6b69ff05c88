// Stand-in for the main app that embeds Ixletor.AppV: serves its page and script, and hands the menu request on to
// Ixletor.AppV with the browser's own cookies (both run on localhost, and browsers send a host's cookies to every port).
var app = WebApplication.Create(args);
var appV = app.Configuration["AppV:BaseUrl"]!.TrimEnd('/') + "/";
var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

app.UseDefaultFiles();
app.UseStaticFiles();

app.MapGet("/config", () => new { appV });

// The menu: AppV's GET .well-known/frontend as the signed-in browser user. Not signed in, AppV answers with a
// redirect to the identity server, passed on as 401 so the page starts the sign-in in its frame.
app.MapGet("/frontend", async (HttpRequest request) =>
{
    using var message = new HttpRequestMessage(HttpMethod.Get, appV + ".well-known/frontend");
    message.Headers.TryAddWithoutValidation("Cookie", request.Headers.Cookie.ToString());
    try
    {
        using var response = await client.SendAsync(message);
        if (!response.IsSuccessStatusCode)
            return Results.StatusCode(StatusCodes.Status401Unauthorized);
        return Results.Content(await response.Content.ReadAsStringAsync(), "application/json");
    }
    catch (HttpRequestException e)
    {
        return Results.Problem("Ixletor.AppV ist nicht erreichbar: " + e.Message, statusCode: StatusCodes.Status502BadGateway);
    }
});

app.Run();
