/*
 * Lists the two BPersonBezug kinds, Pfleger and Senior, with fixed values.
 */
namespace Ixletor.App.Features.SfrmAdresseVerwaltung;

public enum BPersonBezugType
{
    Pfleger = 0,
    Senior = 1,
}
