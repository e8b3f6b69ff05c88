/*
 * Loads pairs of postcode and place from a supplied delegate and supports searching them with a
 * typed "postcode place" string. GetPlzAndLocationFromValue splits the input into its leading
 * digits and the rest. GetPlzLocationFromSearch then filters the loaded pairs by prefix on
 * whichever parts are present and returns them joined as "postcode place".
 */
using System.Text.RegularExpressions;

namespace Ixletor.App.Services;

public class PlzLocationProvider
{
    private (string, string)[] _entries = Array.Empty<(string, string)>();
    private string[] _plzLocationStrings = Array.Empty<string>();

    private Func<Task<IEnumerable<(string, string)>>>? _provider;

    public PlzLocationProvider(Func<Task<IEnumerable<(string, string)>>> provider)
    {
        _provider = provider;
        // Until Init finishes, the lookups and PlzLocationStrings see empty arrays.
        _ = Init();
    }

    public string[] PlzLocationStrings { get { return _plzLocationStrings; } }

    public string GetStringFromPlzLocation(string plz, string location)
    {
        if (!string.IsNullOrEmpty(plz) && !string.IsNullOrEmpty(location)) { return plz + " " + location; }
        if (string.IsNullOrEmpty(plz) && string.IsNullOrEmpty(location)) { return string.Empty; }
        if (string.IsNullOrEmpty(plz)) { return location; }
        return plz;
    }

    public (string Plz, string Location) GetPlzAndLocationFromValue(string value)
    {
        if (string.IsNullOrEmpty(value)) { return (string.Empty, string.Empty); }
        value = value.Trim() ?? string.Empty;
        string Plz = string.Empty;
        string Location = value;
        // The match cannot fail because both groups may be empty: "1010 Wien" gives ("1010",
        // "Wien"), and "Wien" gives ("", "Wien").
        var rx = Regex.Match(value, @"([0-9]*)\s*(.*)");

        if (rx.Success && rx.Groups.Count == 3)
        {
            Plz = rx.Groups[1].Value;
            Location = rx.Groups[2].Value;
        }

        return (Plz, Location);
    }

    public string[] GetPlzLocationFromSearch(string input)
    {
        var (Plz, Location) = GetPlzAndLocationFromValue(input);

        // With no postcode, the place is matched as a case-insensitive prefix, so empty input
        // returns every entry.
        if (string.IsNullOrEmpty(Plz))
            { return _entries.Where(x => x.Item2.ToLower().StartsWith(Location.ToLower())).Select(x => x.Item1 + " " + x.Item2).ToArray(); }
        if (string.IsNullOrEmpty(Location))
            { return _entries.Where(x => x.Item1.StartsWith(Plz.ToLower())).Select(x => x.Item1 + " " + x.Item2).ToArray(); }
        // When both parts are present, both prefixes are compared case-sensitively.
        return _entries.Where(x => x.Item1.StartsWith(Plz) && x.Item2.StartsWith(Location)).Select(x => x.Item1 + " " + x.Item2).ToArray();
    }

    private async Task Init()
    {
        var entries = await _provider!.Invoke();

        _entries = entries
            .ToArray();

        _plzLocationStrings = _entries
            .Select(x => x.Item1 + " " + x.Item2).ToArray();

        _provider = null;
    }
}
