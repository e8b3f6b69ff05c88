using System.Globalization;
using System.Text.Json;

namespace Ixletor.Db;

/// <summary>
/// A bag of named values kept as one settings text (tblEinstellungText.Wert) as a JSON object of
/// strings. Two bags are equal when they hold the same items.
/// </summary>
public class BasPar : IEquatable<BasPar>
{
    private readonly SortedDictionary<string, string> _items = new(StringComparer.OrdinalIgnoreCase);

    public BasPar()
    {
    }

    /// <summary>Reads a text made by <see cref="getStringForDb"/>; an empty text gives an empty bag.</summary>
    public BasPar(string? serialized)
    {
        if (string.IsNullOrWhiteSpace(serialized))
            return;
        foreach (var (key, value) in JsonSerializer.Deserialize<Dictionary<string, string>>(serialized) ?? [])
            _items[key] = value;
    }

    /// <summary>The item's text, null when the bag lacks it.</summary>
    public string adhGetItem(string key) => _items.TryGetValue(key, out var v) ? v : null!;

    public T adhGetItem<T>(string key)
    {
        var v = adhGetItem(key);
        if (v is null)
            return default!;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
    }

    public void adhPutItem(string key, object value)
        => _items[key] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;

    public string getStringForDb() => JsonSerializer.Serialize(_items);

    public bool Equals(BasPar? other) => other is not null && _items.Count == other._items.Count
        && _items.All(x => other._items.TryGetValue(x.Key, out var v) && v == x.Value);

    public override bool Equals(object? obj) => Equals(obj as BasPar);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var (key, value) in _items)
        {
            hash.Add(key, StringComparer.OrdinalIgnoreCase);
            hash.Add(value);
        }
        return hash.ToHashCode();
    }
}
