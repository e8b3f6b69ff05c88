/*
 * Normalises a postcode and city pair. Postcodes not starting with 67, 68 or 69, or with a land
 * other than AT or A, collapse to ("0000", "Anderer"). Otherwise the city's Sankt or St prefix is
 * shortened to "St.", and a few names for specific postcodes are expanded to their full form.
 */
using System.Text.RegularExpressions;

namespace dalnono;

public class PostcodeCityHelper
{
    public (string postcode, string city) GetPostcodeCity(string? land, string postcode, string city)
    {
        // A null or empty postcode is returned as given, skipping both the region and the country
        // checks.
        if (string.IsNullOrEmpty(postcode)) return (postcode, city);

        var postcodeStartRegex = new Regex("^6[7-9]");
        var m = postcodeStartRegex.Match(postcode);
        if (!m.Success)
        {
            // Postcode outside the region
            return ("0000", "Anderer");
        }
        // A null or empty land is treated as Austria, so only an explicit other code rejects the
        // pair.
        if (!string.IsNullOrEmpty(land) && land != "AT" && land != "A")
        {
            // Not Austria
            return ("0000", "Anderer");
        }

        // Austria
        city = GetNormalisedCity(postcode, city);

        return (postcode, city);
    }

    private string GetNormalisedCity(string postcode, string city)
    {
        var result = city;
        var regexSt = new Regex("^Sankt ");
        var matchSt = regexSt.Match(city);
        if (matchSt.Success)
        {
            // Replace changes every "Sankt" in the name, not only the leading one the regex
            // checked.
            result = result.Replace("Sankt", "St.");
        }
        var regexStWithDot = new Regex("^St ");
        var matchStWithDot = regexStWithDot.Match(city);
        if (matchStWithDot.Success)
        {
            // Substring(2) keeps the space, so "St Anton" becomes "St. Anton".
            result = "St." + result.Substring(2);
        }

        // These case-insensitive checks see the already shortened name, so "Sankt Anton" at 6771
        // matches "st. anton".
        if (postcode == "6752" && result.ToLower().StartsWith("wald"))
        {
            result = "Wald am Arlberg";
        }
        if (postcode == "6754" && result.ToLower().StartsWith("langen"))
        {
            result = "Langen am Arlberg";
        }
        if (postcode == "6771" && result.ToLower().StartsWith("st. anton"))
        {
            result = "St. Anton im Montafon";
        }
        if (postcode == "6932" && result.ToLower().StartsWith("langen"))
        {
            result = "Langen bei Bregenz";
        }

        return result;
    }
}
