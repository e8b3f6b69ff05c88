/*
 * Builds the navigation entries for a form context. GetNavItems takes one of the
 * ConstantsFormatContext keys and returns a dictionary from ConstantsFormatContent section keys to
 * German display labels. Each entry is gated by permission checks against the current
 * authentication state. A missing permission either empties the whole dictionary or drops only
 * that entry, and an unknown context key also yields an empty dictionary.
 */
using Microsoft.AspNetCore.Components.Authorization;

using Ixletor.App.Permissions;

namespace Ixletor.App.Services;

public class NavItemProvider
{
    private AuthenticationStateProvider _authenticationStateProvider;

    public NavItemProvider(AuthenticationStateProvider authenticationStateProvider)
    {
        _authenticationStateProvider = authenticationStateProvider;
    }

    public async Task<Dictionary<string, string>> GetNavItems(string formatKey)
    {
        switch (formatKey)
        {
            case ConstantsFormatContext.FFKlientVerwaltung:
                // The three management forms are all-or-nothing: one access permission unlocks
                // every section, and without it no sections are returned.
                if (!(await _authenticationStateProvider.HasPermission("td230KlientZugang"))) { return new Dictionary<string, string>(); }
                return new Dictionary<string, string>
                {
                    { ConstantsFormatContent.KlientName, "Name" },
                    { ConstantsFormatContent.KlientStammdaten, "Stammdaten" },
                    { ConstantsFormatContent.KlientAdressen, "Adressen / Bezugspersonen" },
                    { ConstantsFormatContent.KlientBelegung, "Belegung" },
                    { ConstantsFormatContent.KlientAbwesenheit, "Abwesenheiten" },
                    { ConstantsFormatContent.KlientEinstufung, "Einstufungen" },
                };
            case ConstantsFormatContext.FFPflegerVerwaltung:
                if (!(await _authenticationStateProvider.HasPermission("td220MitarbeitZugang"))) { return new Dictionary<string, string>(); }
                return new Dictionary<string, string>
                {
                    { ConstantsFormatContent.PflegerName, "Name" },
                    { ConstantsFormatContent.PflegerStammdaten, "Stammdaten" },
                    { ConstantsFormatContent.PflegerAdressen, "Adressen / Bezugspersonen" },
                };
            case ConstantsFormatContext.FFBPersonVerwaltung:
                if (!(await _authenticationStateProvider.HasPermission("td210AdresseZugang"))) { return new Dictionary<string, string>(); }
                return new Dictionary<string, string>
                {
                    { ConstantsFormatContent.BPersonName, "Name" },
                    { ConstantsFormatContent.BPersonGruppen, "Gruppen" },
                    { ConstantsFormatContent.BPersonBeziehung, "Beziehung" },
                    { ConstantsFormatContent.BPersonDuplikate, "Duplikate zusammenführen" },
                };
            // The print form is built entry by entry, so a user with only client access gets just
            // Klientendaten.
            case ConstantsFormatContext.FFDrucken:
                var result = new Dictionary<string, string>();

                if (await _authenticationStateProvider.HasPermission("td210AdresseZugang"))
                    { result.Add(ConstantsFormatContent.DruckenAdressen, "Adressen"); }
                if (await _authenticationStateProvider.HasPermission("td230KlientZugang"))
                    { result.Add(ConstantsFormatContent.DruckenKlientendaten, "Klientendaten"); }
                // Belegung needs either of two permissions. Because || short-circuits, the second
                // check runs only when the first one fails.
                if (await _authenticationStateProvider.HasPermission("td200Verwaltung") || await _authenticationStateProvider.HasPermission("td600Abrechnung"))
                    { result.Add(ConstantsFormatContent.DruckenBelegung, "Belegung"); }

                return result;
            case ConstantsFormatContext.FFBDatenmeldung:
                // The result variable declared in the FFDrucken section is in scope for the whole
                // switch, so it is reassigned here rather than declared again.
                result = new Dictionary<string, string>();

                // One client-access check controls both entries.
                if (await _authenticationStateProvider.HasPermission("td230KlientZugang"))
                    {
                        result.Add(ConstantsFormatContent.Datenmeldung, "Datenmeldung");
                        result.Add(ConstantsFormatContent.DatenmeldungBearbeiten, "Daten bearbeiten");
                    }

                return result;
            // Any other key, including null, falls through to an empty dictionary rather than an
            // exception.
            default:
                return new Dictionary<string, string>();
        }
    }
}
