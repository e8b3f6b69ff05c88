/*
 * Returns a JSON list of navigation items for the signed-in user at .well-known/frontend. The
 * user's "pvalue" claim is parsed as a long and checked with PermissionDefinition.IsInRole for two
 * roles, and each role adds its own group of entries. An absent or non-numeric claim gives an
 * empty list. URLs come from the RouteAttribute templates of the page component types, prefixed
 * with the configured virtual path.
 */
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ixletor.AppV.Pages.Adresse;
using Ixletor.AppV.Pages.Datenmeldung;
using Ixletor.AppV.Pages.Drucken;
using Ixletor.AppV.Pages.Senior;
using Ixletor.Shared.Models;
using Ixletor.App.Permissions;

namespace Ixletor.AppV.Controllers;

[ApiController]
[Route(".well-known/frontend")]
[Authorize]
public class WellKnownFrontendController: Controller
{
    private IConfiguration _config;

    public WellKnownFrontendController(IConfiguration configuration)
    {
        _config = configuration;
    }
    public Task<IActionResult> Index()
    {
        var items = new List<NavigationItem>();

        var user = HttpContext.User;
        var pvalueStr = user.Claims.Where(x => x.Type == "pvalue").Select(x => x.Value).FirstOrDefault();
        // pvalue holds the parse result flag and pValue the parsed number, and the two names
        // differ only in case.
        var pvalue = long.TryParse(pvalueStr, out var pValue);

        // A missing Hosting:VirtualPath setting gives an empty string, so no prefix is added.
        var virtualPath = _config.GetValue<string>("Hosting:VirtualPath") ?? string.Empty;

        if (pvalue)
        {
            // Items are serialized in insertion order, so the order of these calls is the order of
            // the returned array.
            if (PermissionDefinition.IsInRole("td230KlientZugang", pValue))
            {
                items.Add(new NavigationItem(
                    "Name & Stammdaten", 
                    "Klient", 
                    GetRouteUrl(typeof(SeniorVerwaltungName), virtualPath))
                );

                items.Add(new NavigationItem(
                    "Adressen / Bezugspersonen",
                    "Klient",
                    GetRouteUrl(typeof(SeniorVerwaltungAdresse), virtualPath),
                    "list-adresse")
                );
                
                items.Add(new NavigationItem(
                    "Belegung",
                    "Klient",
                    GetRouteUrl(typeof(SeniorVerwaltungBelegung), virtualPath))
                );
                
                items.Add(new NavigationItem(
                    "Abwesenheit",
                    "Klient",
                    GetRouteUrl(typeof(SeniorVerwaltungAbwesenheit), virtualPath))
                );
                
                items.Add(new NavigationItem(
                    "Einstufungen",
                    "Klient",
                    GetRouteUrl(typeof(SeniorVerwaltungEinstufung), virtualPath))
                );
                
                
                items.Add(new NavigationItem(
                    "Datenmeldung",
                    "Datenmeldung",
                    GetRouteUrl(typeof(DatenmeldungSenden), virtualPath))
                );

                items.Add(new NavigationItem(
                    "Daten bearbeiten",
                    "Datenmeldung",
                    GetRouteUrl(typeof(DatenmeldungBearbeiten), virtualPath))
                );

                
                // The trailing strings, such as "list-senior-multi", are passed as further
                // NavigationItem arguments.
                items.Add(new NavigationItem(
                    "Klientendaten",
                    "Drucken",
                    GetRouteUrl(typeof(DruckenSenior), virtualPath),
                    "list-senior-multi")
                );
                
                items.Add(new NavigationItem(
                    "Belegung",
                    "Drucken",
                    GetRouteUrl(typeof(DruckenStation), virtualPath))
                );

            }
            // The two roles are checked independently, so a user in both gets both groups.
            // "Belegung" then appears twice, once under Klient and once under Drucken.
            if (PermissionDefinition.IsInRole("td210AdresseZugang", pValue))
            {
                items.Add(new NavigationItem(
                    "Name", 
                    "Adresse", 
                    GetRouteUrl(typeof(AdresseName), virtualPath))
                );
                items.Add(new NavigationItem("Beziehung", "Adresse", GetRouteUrl(typeof(AdresseBeziehung), virtualPath)));
                items.Add(new NavigationItem("Duplikate zusammenführen", "Adresse", GetRouteUrl(typeof(AdresseDuplikate), virtualPath)));

                items.Add(new NavigationItem(
                    "Adressen",
                    "Drucken",
                    GetRouteUrl(typeof(DruckenBezugsperson), virtualPath),
                    "list-adresse-multi",
                    "list-senior-multi",
                    "send-address-selected",
                    "send-senior-selected"
                ));


            }
        }

        // Nothing is awaited, so the result is wrapped in a completed task.
        return Task.FromResult((IActionResult)(new JsonResult(items)));
    }
    private string? GetRouteUrl(Type type, string virtualPath)
    {
        
        // Passing true also includes route attributes inherited from base classes.
        var routes = type.GetCustomAttributes<Microsoft.AspNetCore.Components.RouteAttribute>(true).ToList();
        // The longest template wins when a page has several routes, so "/senior" and
        // "/senior/{id}" give "/senior/{id}". A type without a route yields only the prefix or an
        // empty string.
        return (string.IsNullOrEmpty(virtualPath)? "" : virtualPath + "/") + routes.MaxBy(x => x.Template.Length)?.Template;
    }
}
