/*
 * Holds fixed lists of control names for a data report, grouped into admission, change and
 * discharge fields, plus one combined list that joins them in that order. Some names are single
 * identifiers and others are dotted pairs such as "AmbulanteDienste.Tagesbetreuung", kept exactly
 * as written. The combined list relies on the three group arrays already existing when it is
 * built, so its place after them matters.
 */
using System.Linq;

namespace Ixletor.AppV.Features.Datenmeldung;

/// <summary>
/// Static field initializers run in textual order, so CtlNames must stay below the three group
/// arrays; if it were moved above them, Concat would receive null and type initialization would
/// fail. The combined array copies the entries once, in group order: 39 admission names, then 3
/// change names, then 5 discharge names, giving 47 entries, with "PflegegeldBezug" at index 39 and
/// "Sterbefall" at index 42.
/// </summary>
public static class DatenmeldungConstants
{
    // Aufnahme-relevante Felder
    public static readonly string[] CtlNamesAufnahme = new[]
    {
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
        "GruendeWohnSituation.KeineAngabe"
    };

    // Änderungs-relevante Felder
    public static readonly string[] CtlNamesAenderung = new[]
    {
        "PflegegeldBezug",
        "PflegegeldGesetzStufe",
        "Finanzierung"
    };

    // Entlassungs-relevante Felder
    public static readonly string[] CtlNamesEntlassung = new[]
    {
        "Sterbefall",
        "Entlassung.Wohin",
        "Abgang.WohinSonstige",
        "Entlassung.Grund",
        "Abgang.AndererGrund"
    };

    // Gesamtliste
    public static readonly string[] CtlNames = CtlNamesAufnahme
        .Concat(CtlNamesAenderung)
        .Concat(CtlNamesEntlassung)
        .ToArray();
}
