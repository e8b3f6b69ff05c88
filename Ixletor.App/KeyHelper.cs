/*
 * Handles string keys made of a two-character prefix followed by an id: splits them into prefix
 * and id, or builds one from a prefix and a number.
 */
using System.Text.RegularExpressions;

namespace Ixletor.App;

public static class KeyHelper
{
	public static string GetPrefix(string strKey)
	{
		if (string.IsNullOrEmpty(strKey) || strKey.Length < 2)
			return string.Empty;

		return strKey.Substring(0, 2);
	}

	public static string GetKey(string key, int id)
		=> $"{key}{id}";

	public static T? GetId<T>(string strKey)
	{
		if (string.IsNullOrEmpty(strKey)) return default;
		if (strKey.Length <= 2) return default;
		string sub = strKey[2..];
		// For int: "KL12" gives 12, "KLx7y" gives 7 (first digit run), and "KLab" gives 0. Types
		// other than int and string give default.
		object? result = typeof(T) switch {
			Type t when t == typeof(int) => int.TryParse(sub, out int i) ? i :
				int.TryParse(new Regex("\\d+").Match(sub).Value, out int j) ? j : 0,
			Type t when t == typeof(string) => sub,
			_ => default
		};
		return (T?)result;
	}
}
