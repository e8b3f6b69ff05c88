/*
 * Holds five const strings, each equal to its own member name, so nameof and the constant yield
 * the same text.
 */
namespace Ixletor.AppV.Services;

public class ConstantsFormatContext
{
    public const string FFKlientVerwaltung = "FFKlientVerwaltung";
    public const string FFPflegerVerwaltung = "FFPflegerVerwaltung";
    public const string FFBPersonVerwaltung = "FFBPersonVerwaltung";
    public const string FFBDatenmeldung = "FFBDatenmeldung";
    public const string FFDrucken = "FFDrucken";
}
