/*
 * Loads country code and name pairs once from an async delegate and translates between codes and
 * names by case-insensitive lookups. The constructor starts loading without awaiting it, so until
 * the delegate completes Countries is null and both lookups return an empty string.
 */
namespace Ixletor.AppV.Services;

public class CountryProvider
{
    private (string Code, string Name)[] _entries;
    private string[] _countryNames;
    private Func<Task<IEnumerable<(string Code, string Name)>>> _provider;

    public CountryProvider(Func<Task<IEnumerable<(string Code, string Name)>>> provider)
    {
        _provider = provider;
        _ = Init();
    }

    public string[] Countries => _countryNames;

    public string GetCountryName(string code)
    {
        if (string.IsNullOrEmpty(code))
            return string.Empty;
       
        if(code.Equals("A", StringComparison.OrdinalIgnoreCase))
            code = "AT";

        return (_entries ?? Array.Empty<(string Code, string Name)>()).Where(x =>
                string.Equals(code, x.Code, StringComparison.OrdinalIgnoreCase)).Select(x => x.Name)
                   .FirstOrDefault() ??
               string.Empty;
    }

    public string GetCountryCode(string name)
    {
        if (string.IsNullOrEmpty(name))
            return string.Empty;
        name = name.Trim();
        // Names are trimmed before matching, while codes are not.
        return (_entries ?? Array.Empty<(string Code, string Name)>()).Where(x =>
                   string.Equals(name, x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Code)
                   .FirstOrDefault() ??
               string.Empty;
    }

    private async Task Init()
    {
        var tmp = await _provider.Invoke();
        // A blank pair goes first, so Countries starts with an empty name; a provider giving 2
        // pairs yields 3 entries.
        _entries = new List<(string Code, string Name)>
        {
            ("","")
        }.Concat(tmp.ToList()).ToArray();
        _countryNames = _entries.Select(x => x.Name).ToArray();
        // The delegate is dropped once loaded.
        _provider = null;
    }
}
