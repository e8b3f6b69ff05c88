/*
 * Holds string constants shared by services and components, grouped in the nested Features class
 * as lowercase, hyphen-separated feature keys.
 */
namespace Ixletor.Shared.Models;

/// <summary>
/// Allgemeine Konstanten fuer geteilte Dienste/Komponenten.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Being const, these values are copied into every assembly that references them, so changing
    /// one requires rebuilding those assemblies.
    /// </summary>
    public static class Features
    {
        public const string ListSenior = "list-senior";
        public const string ListSeniorMulti = "list-senior-multi";
        public const string ShowSeniorName = "show-klient-name";
        public const string ListPfleger = "list-pfleger";
        public const string ListAdresse = "list-adresse";
        public const string ListAdresseMulti = "list-adresse-multi";
        public const string SendAddressSelected = "send-address-selected";
        public const string SendSeniorSelected = "send-senior-selected";
    }
}
