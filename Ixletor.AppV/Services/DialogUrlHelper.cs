/*
 * Builds absolute URLs from component route templates and the data- attribute dictionaries that
 * tell the main app to open a URL dialog or report changed addresses.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;

namespace Ixletor.AppV.Services;

public static class DialogUrlHelper
{
    public static Dictionary<string, object> GetDialogAttributes<TComponent>(NavigationManager nav, string width,
        string height, object routeValues = null, bool noPadding = true) where TComponent : ComponentBase
    {
        var dict = new Dictionary<string, object>
        {
            {"data-commandid", "ShowUrlDialog"},
            {"data-dialog-url", GetUrl<TComponent>(nav, routeValues)},
            {"data-dialog-width", width},
            {"data-dialog-height", height}
        };
        // noPadding defaults to true here, so the nopadding attribute is present unless a caller
        // passes false.
        if (noPadding)
        {
            dict.Add("data-dialog-nopadding", "true");
        }
        return dict;
    }

    public static Dictionary<string, object> GetAddrChangedAttributes(params int[] ids)
    {
        // Ids go out as a JSON array: 3 and 7 give [3,7], none gives [].
        return new Dictionary<string, object>()
        {
            {"data-commandid", "SelectedAddrChanged"},
            {"data-address-ids", JsonSerializer.Serialize(ids) },
        };
    }

    public static string GetUrl<TComponent>(NavigationManager nav, object? routeValues = null) where TComponent : ComponentBase
    {
        return GetUrl(nav.BaseUri, typeof(TComponent), routeValues);
    }

    public static string GetUrl(string baseUri, Type componentType, object routeValues = null)
    {
        // A component without RouteAttribute yields an empty string, not BaseUri.
        if (componentType.GetCustomAttributes(typeof(RouteAttribute), true).FirstOrDefault() is not RouteAttribute attr)
            return string.Empty;

        // Placeholders are filled from public properties of routeValues matched by name ignoring
        // case, DateTime as yyyy-MM-dd; a missing property or null value keeps the placeholder,
        // e.g. k/{id:int} with new { Id = 4 } gives k/4.
        var relativeUrl = RouteParamPattern.Replace(attr.Template, match =>
        {
            if (routeValues == null) return match.Value;

            var paramName = match.Groups["name"].Value;
            var prop = routeValues.GetType().GetProperty(paramName, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            var val = prop?.GetValue(routeValues);
            return val is DateTime date ? date.ToString("yyyy-MM-dd") : val?.ToString() ?? match.Value;
        });

        return baseUri + relativeUrl;
    }

    private static readonly Regex RouteParamPattern = new(@"\{(?<name>[^:}]+)(?::[^}]+)?\}", RegexOptions.Compiled);

}
