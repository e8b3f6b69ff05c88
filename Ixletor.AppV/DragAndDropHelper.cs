/*
 * Supports drag-and-drop keys made of a two-character prefix followed by an id. JavaScript calls
 * CanDrop to check whether a dragged key's prefix matches the allowed prefix, and KeyHelper builds
 * such keys and splits them apart.
 */
using System;
using System.Threading.Tasks;
using Ixletor;

namespace Ixletor.AppV;

public static class  DragAndDropHelper
{
    /// <summary>
    /// Callable from JavaScript as CanDrop. The comparison ignores case, so key "ab5" with allowed
    /// "AB" gives true.
    /// </summary>
    [Microsoft.JSInterop.JSInvokable("CanDrop")]
    public static Task<bool> CanDrop(string key,string allowed)
    {
        return Task.FromResult(string.Equals(allowed, KeyHelper.GetPrefix(key), StringComparison.OrdinalIgnoreCase));
    }
}


public static class KeyHelper
{
    public static string GetPrefix(string strKey)
    {
        // Keys shorter than two characters give an empty prefix, which matches only an empty
        // allowed value.
        if (string.IsNullOrEmpty(strKey) || (strKey.Length < 2))
        {
            return string.Empty;
        }
        else
        {
            return strKey[..2];
        }
    }

    public static string GetKey(string key, int id)
    {
        return $"{key}{id}";
    }

    public static T? GetId<T>(string strKey)
    {
        // At least one character must follow the prefix, otherwise the default value is returned.
        if ((string.IsNullOrEmpty(strKey)) || (strKey.Length <= 2)) return default;
        var strId =  strKey[2..];
        switch (typeof (T))
        {
            // If the rest of the key is not a whole int, the first run of digits is used instead:
            // "ab12" gives 12, "abx7y" gives 7, and "abxy" gives 0.
            case Type t when t == typeof(int) : return int.TryParse(strId, out var id) ? (T)(object)id : (int.TryParse(new System.Text.RegularExpressions.Regex(@"\d+").Match(strId).Value, out var idint) ? (T)(object)idint : default);
            case Type t when t == typeof(string): return (T)(object)strId;
        }
        // Any T other than int or string yields default.
        return default;
    }
}
