// Stand-in for the Vodamep library: only the members dalnono, Ixletor.AppV and Ixletor.App use.
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using FluentValidation.Results;
using Google.Protobuf.Collections;
using Vodamep.ReportBase;

namespace Vodamep;

public class SendResult
{
    public bool IsValid { get; set; }
    public string Message { get; set; } = "";
    public string ErrorMessage { get; set; } = "";
}

public static class ReportExtensions
{
    internal static JsonSerializerOptions Json(bool indented = false) => new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
        WriteIndented = indented,
    };

    public static ValidationResult Validate(this StatLp.Model.StatLpReport report) => new StatLp.Validation.StatLpReportValidator().Validate(report);
    public static ValidationResult Validate(this Mohi.Model.MohiReport report) => new Mohi.Validation.MohiReportValidator().Validate(report);
    public static ValidationResult Validate(this Tb.Model.TbReport report) => new Tb.Validation.TbReportValidator().Validate(report);

    /// <summary>
    /// Posts the report as JSON with basic authentication to {address}/{ReportType}/{year}/{month}.
    /// Every answer, also a refusal or an unreachable server, comes back as a SendResult.
    /// </summary>
    public static async Task<SendResult> Send(this IReport report, Uri address, string user, string password)
    {
        var baseUri = address.AbsoluteUri.EndsWith('/') ? address : new Uri(address.AbsoluteUri + "/");
        var target = new Uri(baseUri, $"{report.ReportType}/{report.ToD.Year}/{report.ToD.Month}");
        using var client = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, target)
        {
            Content = new StringContent(JsonSerializer.Serialize(report, report.GetType(), Json()), Encoding.UTF8, "application/json"),
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}")));
        try
        {
            using var response = await client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            return response.IsSuccessStatusCode
                ? new SendResult { IsValid = true, Message = text }
                : new SendResult { IsValid = false, ErrorMessage = $"{(int)response.StatusCode} {response.ReasonPhrase}: {text}" };
        }
        catch (HttpRequestException e)
        {
            return new SendResult { IsValid = false, ErrorMessage = $"Senden an {target} fehlgeschlagen: {e.Message}" };
        }
    }

    /// <summary>
    /// A copy whose lists are in a fixed order (persons by id, the rest by person and date), so that two runs compare line by line.
    /// </summary>
    public static StatLp.Model.StatLpReport AsSorted(this StatLp.Model.StatLpReport report)
    {
        var r = Copy(report);
        Sort(r.Persons, x => x.Id);
        Sort(r.Stays, x => (x.PersonId, x.FromD));
        Sort(r.Admissions, x => (x.PersonId, x.AdmissionDateD));
        Sort(r.Leavings, x => (x.PersonId, x.LeavingDateD));
        Sort(r.Attributes, x => (x.PersonId, x.FromD));
        return r;
    }

    public static Mohi.Model.MohiReport AsSorted(this Mohi.Model.MohiReport report)
    {
        var r = Copy(report);
        Sort(r.Persons, x => x.Id);
        foreach (var p in r.Persons) Sort(p.Services, x => x);
        Sort(r.Activities, x => x.PersonId);
        return r;
    }

    public static Tb.Model.TbReport AsSorted(this Tb.Model.TbReport report)
    {
        var r = Copy(report);
        Sort(r.Persons, x => x.Id);
        Sort(r.Activities, x => x.PersonId);
        return r;
    }

    /// <summary>
    /// Writes the report as JSON into the folder and returns the file's path.
    /// </summary>
    public static string WriteToPath(this IReport report, string path, bool indented = false)
    {
        Directory.CreateDirectory(path);
        var file = Path.Combine(path, $"{report.ReportType}_{report.Institution.Id}_{report.ToD:yyyy-MM}.json");
        File.WriteAllText(file, JsonSerializer.Serialize(report, report.GetType(), Json(indented)));
        return file;
    }

    private static T Copy<T>(T report) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(report, Json()), Json())!;

    private static void Sort<T, TKey>(RepeatedField<T> list, Func<T, TKey> key)
    {
        var sorted = list.OrderBy(key).ToArray();
        list.Clear();
        list.AddRange(sorted);
    }
}
