/*
 * Names the form contexts that NavItemProvider.GetNavItems switches on to choose which content
 * sections to offer.
 */
namespace Ixletor.App.Services;

public class ConstantsFormatContext
{
    public const string FFKlientVerwaltung = "FFKlientVerwaltung";
    public const string FFPflegerVerwaltung = "FFPflegerVerwaltung";
    public const string FFBPersonVerwaltung = "FFBPersonVerwaltung";
    public const string FFBDatenmeldung = "FFBDatenmeldung";
    public const string FFDrucken = "FFDrucken";
}
