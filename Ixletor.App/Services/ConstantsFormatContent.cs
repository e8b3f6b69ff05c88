/*
 * Holds the string keys for the content sections of each form. NavItemProvider uses them as
 * dictionary keys paired with display labels, so keys offered in the same form must stay distinct,
 * because a duplicate key in a dictionary initializer throws.
 */
namespace Ixletor.App.Services;

public class ConstantsFormatContent
{
    // Eingabeformular: Klient
    public const string KlientName = "kbear";
    public const string KlientAbwesenheit = "kvAbwesenheiten";
    public const string KlientStammdaten = "kvstamm";
    public const string KlientAdressen = "kvadresse";
    public const string KlientBelegung = "kvBelegung";
    public const string KlientEinstufung = "kvEinstufungen";

    // Eingabeformular: Mitarbeiter
    public const string PflegerName = "pbear";
    public const string PflegerStammdaten = "pstamm";
    public const string PflegerAdressen = "padresse";
    public const string PflegerBerechtigung = "pBerechtigung";

    // Formular: Adressen
    public const string BPersonName = "bbear";
    public const string BPersonGruppen = "bGruppen";
    public const string BPersonBeziehung = "bBeziehung";
    public const string BPersonDuplikate = "bDuplikate";

    // Formular: Drucken
    public const string DruckenAdressen = "dAdressen";
    public const string DruckenKlientendaten = "dKlientendaten";
    public const string DruckenBelegung = "dBelegung";

    // Formular: Datenmeldung
    public const string Datenmeldung = "Datenmeldung";
    /// <summary>
    /// NavItemProvider offers both Datenmeldung keys together, under the same client-access
    /// permission.
    /// </summary>
    public const string DatenmeldungBearbeiten = "DatenmeldungBearbeiten";
}
