/*
 * Data holders for a linked person and the link itself: Bezug wraps a Bezugsperson together with
 * relation and note text, and Bezugsperson carries name and address fields plus a list of Kontakt
 * entries and a list of BPersonSeniorInfo entries, each of which also carries a BPersonID.
 */
namespace Ixletor.Reporting.Reports.RptDatenblatt;

public class Bezug
{
    /// <summary>
    /// Starts as null, so readers must check it before dereferencing.
    /// </summary>
    public Bezugsperson? BPerson { get; set; }
    public String Beziehung { get; set; } = String.Empty;
    public String Notiz { get; set; } = String.Empty;
}

public class BPersonSeniorInfo
{
    public Int32 BPersonID { get; set; }
    public String Senior { get; set; } = String.Empty;
    public String Beziehung { get; set; } = String.Empty;
    public String StationZimmer { get; set; } = String.Empty;
}

public class Kontakt
{
    public Int32 BPersonID { get; set; }
    public String Bezeichnung { get; set; } = String.Empty;
    public String Wert { get; set; } = String.Empty;
}

public class Bezugsperson
{
    public Int32 BPersonID { get; set; }
    public Int32 BezugsTyp { get; set; }
    public string Anrede { get; set; } = String.Empty;
    public string Titel { get; set; } = String.Empty;
    public string Nachname { get; set; } = String.Empty;
    public string Vorname { get; set; } = String.Empty;
    public string Feld1 { get; set; } = String.Empty;
    public string Feld2 { get; set; } = String.Empty;
    public string Anschrift { get; set; } = String.Empty;
    public string PLZ { get; set; } = String.Empty;
    public string Ort { get; set; } = String.Empty;
    public string Land { get; set; } = String.Empty;
    public string Notizen { get; set; } = String.Empty;
    public string BezLand { get; set; } = String.Empty;
    /// <summary>
    /// Both lists start empty rather than null, so they can be iterated without a null check unless
    /// a caller assigns null.
    /// </summary>
    public List<Kontakt> Kontakte { get; set; } = [];
    public List<BPersonSeniorInfo> Bezs { get; set; } = [];
}
