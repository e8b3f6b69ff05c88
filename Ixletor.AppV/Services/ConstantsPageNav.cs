/*
 * Four const strings; only KlientNavName holds a value that differs from its member name.
 */
namespace Ixletor.AppV.Services;

public class ConstantsPageNav
{
    public const string KlientNavName = "Klient";
    public const string Adresse = "Adresse";
    public const string DruckenNavName = "Drucken";
    public const string Datenmeldung = "Datenmeldung";
}
