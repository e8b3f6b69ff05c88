/*
 * Joins a form key and name into one text, and splits such a text at the first separator.
 */
namespace Ixletor.Db.XmlQueries;

/// <summary>A selected form travels in VerlegungQuery.Formulare as one text "key|name".</summary>
public static class FormulareHelper
{
    public const char Separator = '|';

    public static string Merge((string FormularKey, string FormularName) formular)
        => $"{formular.FormularKey}{Separator}{formular.FormularName}";

    public static (string FormularKey, string FormularName) Split(string merged)
    {
        var i = merged.IndexOf(Separator);
        // Only the first '|' splits the text, so "a|b|c" gives ("a", "b|c"). Text without a
        // separator becomes the key with an empty name.
        return i < 0 ? (merged, string.Empty) : (merged[..i], merged[(i + 1)..]);
    }
}
