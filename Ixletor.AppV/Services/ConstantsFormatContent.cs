/*
 * Gathers string constants in one class so code can refer to these keys by member name instead of
 * repeating the literals; the class has no state or methods.
 */
namespace Ixletor.AppV.Services;

public class ConstantsFormatContent
{
    /// <summary>
    /// All seventeen values differ; being const, each is copied into the code that uses it at build
    /// time.
    /// </summary>
    public const string KlientAbwesenheit = "kvAbwesenheiten";
    public const string KlientAdressen = "kvadresse";
    public const string KlientBelegung = "kvBelegung";
    public const string KlientEinstufung = "kvEinstufungen";
    public const string PflegerName = "pbear";
    public const string PflegerStammdaten = "pstamm";
    public const string PflegerAdressen = "padresse";
    public const string PflegerBerechtigung = "pBerechtigung";
    public const string BPersonName = "bbear";
    public const string BPersonGruppen = "bGruppen";
    public const string BPersonBeziehung = "bBeziehung";
    public const string BPersonDuplikate = "bDuplikate";
    public const string DruckenAdressen = "dAdressen";
    public const string DruckenKlientendaten = "dKlientendaten";
    public const string DruckenBelegung = "dBelegung";
    public const string Datenmeldung = "Datenmeldung";
    public const string DatenmeldungBearbeiten = "DatenmeldungBearbeiten";

}
