/*
 * Turns a format context key into the navigation entries for that context, as a map from page key
 * to display label. Access is checked through the injected authentication state provider, anew on
 * every call, with nothing cached. Verwaltung contexts are gated by one permission each, while the
 * print and Datenmeldung contexts build their maps entry by entry.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Ixletor.App.Permissions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixletor.AppV.Services;

public class NavItemProvider
{
    /// <summary>
    /// Set once in the constructor and only read afterwards; each GetNavItems call awaits fresh
    /// permission checks through it.
    /// </summary>
    private AuthenticationStateProvider authenticationStateProvider;

    public NavItemProvider(AuthenticationStateProvider authenticationStateProvider)
    {
        this.authenticationStateProvider = authenticationStateProvider;
    }

    /// <summary>
    /// Returns page key to label for the given context. An unknown context, or a missing
    /// permission, yields an empty dictionary.
    /// </summary>
    public async Task<Dictionary<string, string>> GetNavItems(string? formatKey)
    {
        switch (formatKey)
        {
            case ConstantsFormatContext.FFKlientVerwaltung:
                // The permission is checked before the map is built, so a user without access gets
                // no entries at all rather than a partial list.
                if(!await authenticationStateProvider.HasPermission("td230KlientZugang"))
                    return new Dictionary<string, string>();
                return new Dictionary<string, string>
                {
                    {"Klient/name", "Name & Stammdaten"},
                    {"kvadresse", "Adressen / Bezugspersonen"}, // kvadresse
                    {"kvBelegung", "Belegung"}, // kvBelegung
                    {"kvAbwesenheiten", "Abwesenheiten"}, // kvAbwesenheiten
                    {"kvEinstufungen", "Einstufungen"}, //kvEinstufungen
                };
            case ConstantsFormatContext.FFPflegerVerwaltung:
                if(!await authenticationStateProvider.HasPermission("td220MitarbeitZugang"))
                    return new Dictionary<string, string>();
                return new Dictionary<string, string>
                {
                    {"pbear", "Name"}, // pbear,
                    {"pstamm", "Stammdaten"}, //pstamm
                    {"padresse", "Adressen / Bezugspersonen"}, // padresse
                };
            case ConstantsFormatContext.FFBPersonVerwaltung:
                if(!await authenticationStateProvider.HasPermission("td210AdresseZugang"))
                    return new Dictionary<string, string>();
                return new Dictionary<string, string>
                {
                    {"bbear", "Name"},
                    {"bGruppen", "Gruppen"}, // bGruppen
                    {"bBeziehung", "Beziehung"}, // bBeziehung
                    {"bDuplikate", "Duplikate zusammenführen"} //bDuplikate
                };
           
            // Each print entry is added only under its own permission; Belegung needs either
            // td200Verwaltung or td600Abrechnung.
            case ConstantsFormatContext.FFDrucken:
                // Switch sections share one scope, so this variable is reused by the
                // FFBDatenmeldung case, which must assign its own new instance.
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (await authenticationStateProvider.HasPermission("td210AdresseZugang"))
                    result.Add("dAdressen", "Adressen");
                if (await authenticationStateProvider.HasPermission("td230KlientZugang"))
                    result.Add("dKlientendaten", "Klientendaten");
                // The || short-circuits: td600Abrechnung is queried only when td200Verwaltung is
                // missing, and the entry is added once even if both are held.
                if (await authenticationStateProvider.HasPermission("td200Verwaltung") ||
                    await authenticationStateProvider.HasPermission("td600Abrechnung"))
                    result.Add("dBelegung", "Belegung");
                return result;
            case ConstantsFormatContext.FFBDatenmeldung:
                result = new Dictionary<string, string>();
                // Both Datenmeldung entries hang on the same permission, so they appear together
                // or not at all.
                if (await authenticationStateProvider.HasPermission("td230KlientZugang"))
                {
                    result.Add(ConstantsFormatContent.Datenmeldung, "Datenmeldung");
                    result.Add(ConstantsFormatContent.DatenmeldungBearbeiten, "Daten bearbeiten");
                }
                return result;
            // A null formatKey matches none of the constant cases and also ends up here.
            default:
                return new Dictionary<string, string>();
        }
    }
}
