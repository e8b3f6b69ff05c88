/*
 * Collects the file names that an XSL text refers to, using three case-insensitive patterns. The
 * results come in pattern order, with duplicates kept.
 */
using System.Text.RegularExpressions;

namespace Ixletor.App.Legacy;

public class LinkParser
{
  public IEnumerable<string> GetXslReferences(string xsl)
  {
    List<string> references = new();
    // Matches comments such as "tdBlobRef: a.xml;b.jpg -->", with the spaces around the whole list
    // trimmed.
    string blobRefPattern = "(?<=tdBlobRef:) *(?<name>.*?) *-->";
    // Takes every double-quoted href value, whatever element it is on.
    string hrefPattern = "(?<=\\bhref=\")(?<name>.*?)\"";
    // Takes the quoted file of a SYSTEM entity declared as NDATA JPEG.
    string entityPattern = "(?<=SYSTEM) *\"(?<name>.*?)\" *NDATA JPEG";

    foreach (Match match in Regex.Matches(xsl, blobRefPattern, RegexOptions.IgnoreCase))
    {
      // Entries are not trimmed, so "a.xml; b.jpg" gives "a.xml" and " b.jpg".
      string[] names = match.Groups["name"].Value.Split(';');
      references.AddRange(names);
    }

    foreach (Match match in Regex.Matches(xsl, hrefPattern, RegexOptions.IgnoreCase))
    {
      references.Add(match.Groups["name"].Value);
    }

    foreach (Match match in Regex.Matches(xsl, entityPattern, RegexOptions.IgnoreCase))
    {
      references.Add(match.Groups["name"].Value);
    }

    return references;
  }
}
