using System.Linq;

namespace Ixletor.App.Features.Datenmeldung;

/// <summary>
/// Konstanten mit den Feldnamen der Datenmeldung
/// (getrennt nach Aufnahme, Änderung und Entlassung/Abgang).
/// </summary>
public static class DatenmeldungConstants
{
    /// <summary>Eingabefelder für eine Aufnahme-Meldung.</summary>
    public static readonly string[] CtlNamesAufnahme =
    [
        "Wohnform",
        "WohnformAndere",
        "GruendeFamilieSozial",
        "NachsorgeeinrichtungVorAufnahme",
        "RehaVorAufnahme",
        "KrankenhausVorAufnahme",
        "HauptbetreuungspersonBeziehung",
        "HauptbetreuungspersonWohnort",
        "Eigenleistung",
        "AmbulanteDienste.Hauskrankenpflege",
        "AmbulanteDienste.Tagesbetreuung",
        "AmbulanteDienste.Sozialpsychiatrie",
        "AmbulanteDienste.Suchthilfe",
        "AmbulanteDienste.Behindertenhilfe",
        "AmbulanteDienste.Wohnungslosenhilfe",
        "AmbulanteDienste.MobilerHilfsdienst",
        "AmbulanteDienste.Mahlzeitendienst",
        "AmbulanteDienste.TherapeutischeDienste",
        "AmbulanteDienste.PrivatBezahltePflege",
        "AmbulanteDienste.PrivatBezahltePflegeStunden",
        "GruendePersoenlich.EigenerWunsch",
        "GruendePersoenlich.AusfallHauptbetreuungsperson",
        "GruendePersoenlich.ErhoehterBetreuungsbedarf",
        "GruendePersoenlich.GestiegenerPflegebedarfKoerperlich",
        "GruendePersoenlich.GestiegenerPflegebedarfPsychisch",
        "GruendePersoenlich.GestiegenerPflegebedarfSucht",
        "GruendePersoenlich.Verwahrlosungsgefahr",
        "GruendePersoenlich.AnderePersoenlicheGruende",
        "GruendeFamilie.KeineAngehoerigePflegeperson",
        "GruendeFamilie.FehlendeMahlzeiten",
        "GruendeFamilie.KeineBeaufsichtigung",
        "GruendeFamilie.KeineHauskrankenpflege",
        "GruendeFamilieSozial.AndereSozialeGruende",
        "GruendeWohnSituation.HindernisseZugang",
        "GruendeWohnSituation.HindernisseWohnung",
        "GruendeWohnSituation.BadWcNichtPflegegerecht",
        "GruendeWohnSituation.HeizungUnterstuetzungsbedarf",
        "GruendeWohnSituation.AndereErschwernisse",
        "GruendeWohnSituation.KeineAngabe",
    ];

    /// <summary>Eingabefelder für eine Änderungs-Meldung.</summary>
    public static readonly string[] CtlNamesAenderung =
    [
        "PflegegeldBezug",
        "PflegegeldGesetzStufe",
        "Finanzierung",
    ];

    /// <summary>Eingabefelder für eine Entlassungs-/Abgangs-Meldung.</summary>
    public static readonly string[] CtlNamesEntlassung =
    [
        "Sterbefall",
        "Entlassung.Wohin",
        "Abgang.WohinSonstige",
        "Entlassung.Grund",
        "Abgang.AndererGrund",
    ];

    /// <summary>
    /// Alle CtlName-Felder über alle drei Meldungsarten hinweg.
    /// </summary>
    public static readonly string[] CtlNames =
        CtlNamesAufnahme.Concat(CtlNamesAenderung).Concat(CtlNamesEntlassung).ToArray();
}
