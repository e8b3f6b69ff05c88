/*
 * Loads pairs of country code and name from a supplied delegate without blocking the constructor.
 * It then answers case-insensitive lookups in both directions, from code to name and from name to
 * code.
 */
namespace Ixletor.App.Services;

public class CountryProvider
{
    private (string, string)[] _entries = Array.Empty<(string, string)>();
    private string[] _countryNames = Array.Empty<string>();

    private Func<Task<IEnumerable<(string, string)>>>? _provider;

    public CountryProvider(Func<Task<IEnumerable<(string, string)>>> provider)
    {
        _provider = provider;
        // Init is started without being awaited, so until it completes Countries is empty and
        // every lookup returns an empty string.
        _ = Init();
    }

    public string[] Countries { get { return _countryNames; } }

    public string GetCountryName(string code)
    {
        if (string.IsNullOrEmpty(code)) { return string.Empty; }
        // For example, "a" becomes "AT" before the lookup.
        if (code.Equals("A", StringComparison.OrdinalIgnoreCase)) { code = "AT"; }
        var result = _entries.Where(x => string.Equals(code, x.Item1, StringComparison.OrdinalIgnoreCase))
            .Select(x => x.Item2).FirstOrDefault();

        return result ?? string.Empty;
    }

    public string GetCountryCode(string name)
    {
        if (string.IsNullOrEmpty(name)) { return string.Empty; }
        name = name.Trim();
        var result = _entries.Where(x => string.Equals(name, x.Item2, StringComparison.OrdinalIgnoreCase))
            .Select(x => x.Item1).FirstOrDefault();

        return result ?? string.Empty;
    }

    private async Task Init()
    {
        var entries = await _provider!.Invoke();

        // A blank pair goes first, so Countries begins with an empty name.
        var _entries1 = new List<(string, string)> { ("", "") };

        _entries1.AddRange(entries.ToList());

        _entries = _entries1
            .ToArray();

        _countryNames = _entries
            .Select(x => x.Item2).ToArray();

        // Dropping the delegate lets it be garbage collected once loading is done.
        _provider = null;
    }
}
