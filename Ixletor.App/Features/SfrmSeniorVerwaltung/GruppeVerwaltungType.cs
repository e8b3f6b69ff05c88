/*
 * Picks one of three group kinds to manage, numbered 0 to 2.
 */
namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public enum GruppeVerwaltungType
{
    SeniorGruppe = 0,
    PflegerTeam = 1,
    BezugspersonGruppe = 2,
}
