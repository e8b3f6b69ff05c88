/*
 * Renders every report kind to a PDF from a seeded PostgreSQL database and checks the text the PDF
 * shows. ReportData is an xUnit class fixture: it migrates the schema, inserts two Klienten into a
 * freshly named station with every date an offset from today, and keeps the generated ids in its
 * fields. ReportTests receives it, builds one ReportQueryContainer per QueryOneofCase from those
 * ids, registers it with a ReportContextRepository and fetches the PDF through the returned token.
 * PdfText extracts the shown text through the fonts' ToUnicode maps, and each report's Expected
 * strings are searched in it with all spaces removed. One more test drives ReportsController with
 * a registered token and an unknown one.
 */
using System.Globalization;
using System.IO.Compression;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using Dapper;
using Google.Protobuf.WellKnownTypes;
using Ixletor.Db;
using Ixletor.Db.RestApi;
using Ixletor.Db.Services;
using Ixletor.Db.XmlQueries;
using Ixletor.Reporting;
using Ixletor.Reporting.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Ixletor.Reporting.Queries;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Ixletor.Tests.Reporting;

/// <summary>
/// Two Klienten (Huber Anna, Mayer Josef) in a station of their own, with stays, an absence,
/// care levels (Pflegegeld and an ARGE system with ten detail items), contact persons and aids.
/// </summary>
public class ReportData
{
    public static readonly string Cs = Environment.GetEnvironmentVariable("IXLETOR_TEST_DB")
        ?? "Server=localhost,5432;Database=ixletor_test;User ID=postgres;Password=ixletor";

    /// <summary>
    /// Four hex digits of a new Guid make a station name of this fixture instance. Station-filtered
    /// reports therefore see only these two rooms, not rows that other runs left in the database.
    /// </summary>
    public readonly string Station = "St" + Guid.NewGuid().ToString("N")[..4];
    /// <summary>
    /// All seeded dates are offsets from this day, so stays, care levels and absences overlap the
    /// report windows in every run.
    /// </summary>
    public readonly DateTime Heute = DateTime.Today;
    /// <summary>
    /// The constructor fills these with the ids PostgreSQL generates; Container and the address
    /// reports read them.
    /// </summary>
    public int Huber, Mayer, KarlHuber, MariaMayer, Pflegegeld;

    public ReportData()
    {
        global::DbUp.Worker.Upgrade(Cs);
        // The raw connection of the TdContext is opened once and used through Dapper for the whole
        // constructor; it goes away when db is disposed at the end.
        using var db = new TdContext { ConnectionString = Cs };
        var con = db.Database.GetDbConnection();
        con.Open();
        // Runs an INSERT … RETURNING and reads back the generated key.
        int Id(string sql, object p) => con.ExecuteScalar<int>(sql, p);
        // Open end for Huber's stay and for the current care levels.
        var ende = new DateTime(2077, 12, 31);
        var t = Heute;

        // NormZimmer 2 matches the two rooms created next.
        con.Execute("INSERT INTO tblStation (Station, Mandant, NormZimmer) VALUES (@Station, 'Haus', 2)", new { Station });
        con.Execute("INSERT INTO tblZimmer (Zimmer, Station) VALUES (@Z1, @Station), (@Z2, @Station)", new { Z1 = Station + "-1", Z2 = Station + "-2", Station });

        // Status 4 and the SeniorenNummer K-1 are what RptSeniorListe is expected to show.
        Huber = Id("INSERT INTO tblSenior (Nachname, Vorname, Status, SeniorenNummer) VALUES ('Huber', 'Anna', 4, 'K-1') RETURNING SeniorID", new { });
        Mayer = Id("INSERT INTO tblSenior (Nachname, Vorname, Status, SeniorenNummer) VALUES ('Mayer', 'Josef', 4, 'K-2') RETURNING SeniorID", new { });
        // Both birthdays are in December, which RptSeniorGeburtstag (Month 12) selects, and they
        // feed the average-age check.
        con.Execute("""
            INSERT INTO tblSenior1 (SeniorID, Geschlecht, Geburtsdatum, Staatsangehörigkeit, Versicherung1, VNummer1)
            VALUES (@Huber, 'w', '1940-12-01', 'Österreich', 'ÖGK', '1234011240'), (@Mayer, 'm', '1935-12-31', 'Österreich', 'BVAEB', '5678311235')
            """, new { Huber, Mayer });
        // Huber stays from t−60 on with no end, as Dauerpflege; Mayer stays from t−40 to t+30, as
        // Urlaubspflege, leaving with 'Entlassung'. Both stays overlap the report window t−70 to
        // today and the single day t−1.
        con.Execute("""
            INSERT INTO tblSeniorBelegung (SeniorID, PflegerID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, AufnahmeArt, GrundEntlassung, Nummer, letzteÄnderung)
            VALUES (@Huber, 1, 1, @Z1, '1', @V1, @Ende, 'Dauerpflege', NULL, 1, @V1), (@Mayer, 1, 1, @Z2, '1', @V2, @B2, 'Urlaubspflege', 'Entlassung', 1, @V2)
            """, new { Huber, Mayer, Z1 = Station + "-1", Z2 = Station + "-2", V1 = t.AddDays(-60), V2 = t.AddDays(-40), B2 = t.AddDays(30), Ende = ende });
        // A two-day absence inside the window; its Beschreibung 'Krankenhaus' is what RptVerlegung
        // must show.
        con.Execute("INSERT INTO tblSeniorAbwesenheit (SeniorID, PflegerID, vonDatum, bisDatum, Beschreibung, Status) VALUES (@Huber, 1, @V, @B, 'Krankenhaus', 1)",
            new { Huber, V = t.AddDays(-10), B = t.AddDays(-8) });

        KarlHuber = Id("INSERT INTO tblBezugspersonen (Anrede, Nachname, Vorname, Anschrift, Postleitzahl, Ort, Land, Feld2, BezugsTypID) VALUES ('Herr', 'Huber', 'Karl', 'Dorfstraße 1', '6900', 'Bregenz', 'AT', 'Sohn von Anna', 1) RETURNING BPersonID", new { });
        MariaMayer = Id("INSERT INTO tblBezugspersonen (Anrede, Nachname, Vorname, Anschrift, Postleitzahl, Ort, Land, Feld2, BezugsTypID) VALUES ('Frau', 'Mayer', 'Maria', 'Seeweg 7', '6850', 'Dornbirn', 'AT', 'Tochter von Josef', 1) RETURNING BPersonID", new { });
        con.Execute("INSERT INTO tblSeniorBezugspersonen (SeniorID, BPersonID, Beziehung) VALUES (@Huber, @KarlHuber, 'Sohn'), (@Mayer, @MariaMayer, 'Tochter')", new { Huber, Mayer, KarlHuber, MariaMayer });
        // One contact per person. The expected contact-list entry is the telephone value without
        // its space, since the PDF text is compared with all spaces removed.
        con.Execute("INSERT INTO tblBezugspersonKontakt (BPersonID, Bezeichnung, Kontakt) VALUES (@KarlHuber, 'Telefon', '0664 1234567'), (@MariaMayer, 'mail', 'maria@example.org')", new { KarlHuber, MariaMayer });

        // Karl is linked to Huber's aid; Mayer's aid was returned three days ago.
        con.Execute("""
            INSERT INTO tblSeniorHilfsmittel (SeniorID, BPersonID, Bezeichnung, Bezeichnung2, erhaltenDatum, retourDatum)
            VALUES (@Huber, @KarlHuber, 'Rollator', 'faltbar', @E, NULL), (@Mayer, NULL, 'Gehstock', NULL, @E, @R)
            """, new { Huber, Mayer, KarlHuber, E = t.AddDays(-30), R = t.AddDays(-3) });

        // A Pflegegeld system with levels 1-7: Huber stays on 3, Mayer changes from 2 to 4.
        Pflegegeld = Id("INSERT INTO tblPflegeStufeSystem (Bezeichnung, BemerkungPunkt, Verwaltung) VALUES ('Pflegegeld', 0, 1) RETURNING PflegeStufeSystemID", new { });
        // generate_series makes levels PS '1' to '7' with bisPunkte 10, 20 … 70.
        con.Execute("INSERT INTO tblPflegeStufe (PflegeStufeSystemID, PS, Bezeichnung, bisPunkte) SELECT @Pflegegeld, n::varchar, 'Pflegegeldstufe ' || n, 10 * n FROM generate_series(1, 7) n", new { Pflegegeld });
        // Looks up a level's id by system and PS.
        int Ps(int system, string ps) => con.ExecuteScalar<int>("SELECT PflegeStufeID FROM tblPflegeStufe WHERE PflegeStufeSystemID = @system AND PS = @ps", new { system, ps });
        // Inserts one care level with EintragAm set to its start and returns its id, which the
        // ARGE detail rows below need.
        int Einstufung(int senior, int stufe, DateTime von, DateTime? bis) => Id(
            "INSERT INTO tblSeniorPflegeStufe (SeniorID, PflegeStufeID, vonDatum, bisDatum, PflegerID, EintragAm) VALUES (@senior, @stufe, @von, @bis, 1, @von) RETURNING SeniorPflegeStufeID",
            new { senior, stufe, von, bis });
        Einstufung(Huber, Ps(Pflegegeld, "3"), t.AddDays(-60), ende);
        // Mayer's change from 2 to 4 on t−19 lies in the PflegestufeWechsel window, and level 4 is
        // current on t−1, which gives the expected "MayerJosef4".
        Einstufung(Mayer, Ps(Pflegegeld, "2"), t.AddDays(-40), t.AddDays(-20));
        Einstufung(Mayer, Ps(Pflegegeld, "4"), t.AddDays(-19), ende);

        // ARGE: ten detail items, two assessments of Huber with points per item.
        int arge = Id("INSERT INTO tblPflegeStufeSystem (Bezeichnung, BemerkungPunkt, Verwaltung) VALUES ('ARGE', 0, 0) RETURNING PflegeStufeSystemID", new { });
        // The ARGE system has a single level, used for both of Huber's assessments.
        int argeStufe = Id("INSERT INTO tblPflegeStufe (PflegeStufeSystemID, PS, Bezeichnung, bisPunkte) VALUES (@arge, '3', 'ARGE Stufe 3', 30) RETURNING PflegeStufeID", new { arge });
        string[] punkte = ["Mobilität", "Körperpflege", "Ernährung", "Ausscheidung", "Kommunikation", "Orientierung", "Schlaf", "Sicherheit", "Beschäftigung", "Medizinische Pflege"];
        // Items get SortNr 1 to 10, maxPunkte 5 and a Bemerkung that BeschreibungDetaileinstufung
        // can print.
        var punktIds = punkte.Select((p, i) => Id("INSERT INTO tblPflegeStufePunkt (PflegeStufeSystemID, Bezeichnung, maxPunkte, SortNr, Bemerkung) VALUES (@arge, @p, 5, @nr, @bem) RETURNING PflegeStufePunktID",
            new { arge, p, nr = i + 1, bem = "Beschreibung " + p })).ToArray();
        // Two consecutive ARGE assessments of Huber, t−60 to t−30 and t−29 onwards, whose points
        // differ through basis.
        foreach (var (von, bis, basis) in new[] { (t.AddDays(-60), t.AddDays(-30), 1), (t.AddDays(-29), ende, 2) })
        {
            int sps = Einstufung(Huber, argeStufe, von, bis);
            for (int i = 0; i < punktIds.Length; i++)
                con.Execute("INSERT INTO tblSeniorPflegeStufeDetail (SeniorPflegeStufeID, PflegeStufePunktID, Punkte) VALUES (@sps, @p, @n)", new { sps, p = punktIds[i], n = (short)((basis + i) % 5 + 1) });
        }
    }

    /// <summary>A DataContext as the programs build it, signed in as the administrator (PflegerID 1).</summary>
    public DataContext NewDataContext()
    {
        // The TdContext factory is registered as a singleton without options; DataContext gets the
        // connection string through getDbAsync.
        var sp = new ServiceCollection().AddDbContextFactory<TdContext>(_ => { }, ServiceLifetime.Singleton).BuildServiceProvider();
        // The subject claim carries PflegerID 1 together with the host and database names.
        var principal = new ClaimsPrincipal(new ClaimsIdentity([ClaimsHelper.GetSubjectClaim(1, "localhost", "ixletor_test")], "test"));
        return new DataContext(sp, sp.GetRequiredService<IDbContextFactory<TdContext>>(),
            getDbAsync: () => Task.FromResult(Cs), getPrincipal: () => Task.FromResult(principal), NullLogger<DataContext>.Instance);
    }

    /// <summary>
    /// Protobuf's Timestamp.FromDateTime accepts only UTC, so local dates are marked Local and
    /// converted first.
    /// </summary>
    public static Timestamp Ts(DateTime local) => Timestamp.FromDateTime(DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime());
}

/// <summary>Every report kind, registered as the print screens do it and rendered through GetPdf.</summary>
[Collection("ixletor_test")]
public class ReportTests(ReportData d) : IClassFixture<ReportData>
{
    /// <summary>
    /// One theory case per oneof case except None, passed as a string. A new case added to the
    /// message also needs an entry in Expected, or Expected[kind] throws KeyNotFoundException; the
    /// switch in Container would return an empty container.
    /// </summary>
    public static TheoryData<string> Kinds => new(System.Enum.GetValues<ReportQueryContainer.QueryOneofCase>()
        .Where(k => k != ReportQueryContainer.QueryOneofCase.None).Select(k => k.ToString()));

    ReportQueryContainer Container(ReportQueryContainer.QueryOneofCase kind)
    {
        int[] klienten = [d.Huber, d.Mayer], personen = [d.KarlHuber, d.MariaMayer];
        // von lies before both stays, bis is today, and vom is yesterday for the single-day
        // reports.
        Timestamp von = ReportData.Ts(d.Heute.AddDays(-70)), bis = ReportData.Ts(d.Heute), vom = ReportData.Ts(d.Heute.AddDays(-1));
        const string desc = "Testbericht";
        var c = new ReportQueryContainer();
        // There is no default branch: a kind not listed leaves the container empty.
        switch (kind)
        {
            case ReportQueryContainer.QueryOneofCase.RptBezugspersonAdressliste:
                c.RptBezugspersonAdressliste = new() { Description = desc, Field2 = true, PersonIds = { personen } }; break;
            case ReportQueryContainer.QueryOneofCase.RptBezugspersonAdressliste2:
                c.RptBezugspersonAdressliste2 = new() { Description = desc, PersonIds = { personen } }; break;
            case ReportQueryContainer.QueryOneofCase.RptBezugspersonSenior:
                c.RptBezugspersonSenior = new() { Description = desc, AdressField = true, PersonIds = { personen } }; break;
            case ReportQueryContainer.QueryOneofCase.RptBezugspersonKontaktliste:
                c.RptBezugspersonKontaktliste = new() { Description = desc, PersonIds = { personen } }; break;
            case ReportQueryContainer.QueryOneofCase.RptSeniorListe:
                c.RptSeniorListe = new() { Description = desc, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptSeniorGeburtstag:
                // Month 12 selects both December birthdays.
                c.RptSeniorGeburtstag = new() { Description = desc, Month = 12, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptSeniorAlterGruppe:
                c.RptSeniorAlterGruppe = new() { Description = desc, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptSeniorVersicherungListe:
                c.RptSeniorVersicherungListe = new() { Description = desc, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptSeniorVersicherung:
                c.RptSeniorVersicherung = new() { Description = desc, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptSeniorHilfsmittelListe:
                c.RptSeniorHilfsmittelListe = new() { Description = desc, Sorting = 1, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptVerlegung:
                // Every section is switched on, so Expected checks one word each from the master
                // data, the ARGE items, the aids and the absence.
                c.RptVerlegung = new()
                {
                    Query = new VerlegungQuery
                    {
                        Description = desc, SeniorIds = { klienten }, Stammdaten = true, Zimmerbelegung = true, Abwesenheit = true,
                        AdressenBezugspers = true, Einstufung = true, Detaileinstufung = true, BeschreibungDetaileinstufung = true,
                        Graph = true, Hilfsmittel = true, Settings = new VerlegungSettings { NeueSeite = true },
                    }
                };
                break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungStatistik:
                // Uses the Pflegegeld system, weights absences with 0.5 and groups by Aufnahmeart;
                // detail level 2 lists the names next to 'Dauerpflege'.
                c.RptBelegungStatistik = new() { Description = desc, Station = { d.Station }, Von = von, Bis = bis, PflegestufeSystem = d.Pflegegeld, AbwGew = 0.5f, FraGruppierung2 = 2, CboGruppierung2Sonst = "Aufnahmeart", Detailtiefe = 2 }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungTag:
                c.RptBelegungTag = new() { Description = desc, Station = { d.Station }, Von = von, Bis = bis, Detailtiefe = 1 }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungZuAbgang:
                c.RptBelegungZuAbgang = new() { Description = desc, Station = { d.Station }, Von = von, Bis = bis }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungListe:
                c.RptBelegungListe = new() { Description = desc, Belegungsliste = 1, Anzeige = 2, Von = von, Bis = bis, SeniorIds = { klienten } }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungStation:
                c.RptBelegungStation = new() { Description = desc, Station = { d.Station }, Vom = vom, Abwesenheit = true }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungPflegestufe:
                c.RptBelegungPflegestufe = new() { Description = desc, Station = { d.Station }, Vom = vom, PSS = d.Pflegegeld }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungPflegestufeWechsel:
                c.RptBelegungPflegestufeWechsel = new() { Description = desc, Von = von, Bis = bis, PSS = d.Pflegegeld }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungStationZeitraum:
                // ZusatzInfo names the Versicherung1 column, whose value the expectation looks
                // for.
                c.RptBelegungStationZeitraum = new() { Description = desc, Station = { d.Station }, Von = von, Bis = bis, ZusatzInfo = "Versicherung1", Filter = "%" }; break;
            case ReportQueryContainer.QueryOneofCase.RptBelegungAbwesenheit:
                c.RptBelegungAbwesenheit = new() { Description = desc, Station = { d.Station }, Von = von, Bis = bis }; break;
        }
        return c;
    }

    /// <summary>What each report must show of the two Klienten (or, for the Abwesenheit placeholder, its notice).</summary>
    static readonly Dictionary<string, string[]> Expected = new()
    {
        ["RptBezugspersonAdressliste"] = ["Karl", "Maria", "Bregenz"],
        ["RptBezugspersonAdressliste2"] = ["Karl", "Maria", "maria@example.org"],
        ["RptBezugspersonSenior"] = ["Karl", "Maria", "Huber"],
        ["RptBezugspersonKontaktliste"] = ["Karl", "Maria", "06641234567"],
        ["RptSeniorListe"] = ["Huber", "Mayer", "K-1"],
        ["RptSeniorGeburtstag"] = ["Huber", "Mayer"],
        ["RptSeniorAlterGruppe"] = ["Alter"],
        ["RptSeniorVersicherungListe"] = ["ÖGK", "BVAEB"],
        ["RptSeniorVersicherung"] = ["ÖGK", "BVAEB"],
        ["RptSeniorHilfsmittelListe"] = ["Rollator", "Gehstock", "Huber", "Mayer"],
        ["RptVerlegung"] = ["STAMMDATEN", "Huber", "Mayer", "ARGE", "Mobilität", "Rollator", "Krankenhaus"],
        ["RptBelegungStatistik"] = ["Huber", "Mayer", "Dauerpflege"],
        ["RptBelegungTag"] = ["Huber", "Mayer"],
        ["RptBelegungZuAbgang"] = ["Huber", "Mayer"],
        ["RptBelegungListe"] = ["Huber", "Mayer"],
        ["RptBelegungStation"] = ["Huber", "Mayer"],
        ["RptBelegungPflegestufe"] = ["Huber", "Mayer", "MayerJosef4"],
        ["RptBelegungPflegestufeWechsel"] = ["Mayer"],
        ["RptBelegungStationZeitraum"] = ["Huber", "Mayer", "ÖGK"],
        ["RptBelegungAbwesenheit"] = ["noch nicht verfügbar"],
    };

    [Theory]
    [MemberData(nameof(Kinds))]
    public async Task Report_RendersThePdfWithTheRowsOfBothKlienten(string kind)
    {
        // de-DE for both the report and the expected average, so both format the decimal with the
        // same separator.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
        using var dc = d.NewDataContext();
        // ErrorLog keeps the first exception the repository logs, for the failure message below.
        var log = new ErrorLog();
        var repository = new ReportContextRepository(new(), log);
        // Register stores the query with the DataContext and returns the token GetPdf takes.
        var token = repository.Register(Container(System.Enum.Parse<ReportQueryContainer.QueryOneofCase>(kind)), dc);

        using var pdf = await repository.GetPdf(token);

        // An empty PDF fails with the logged exception in the message.
        Assert.True(pdf.Length > 0, $"{kind}: no PDF: {log.Error}");
        // The cast expects GetPdf to return a MemoryStream.
        var bytes = ((MemoryStream)pdf).ToArray();
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(bytes, 0, 4));
        // Spaces are removed because the text runs of a PDF can split and space words in any way.
        var text = PdfText(bytes).Replace(" ", "");
        foreach (var expected in Expected[kind])
            Assert.Contains(expected.Replace(" ", ""), text);
        // The ages are today's: before the birthday in December one year less.
        int Alter(DateTime born) => d.Heute.Year - born.Year - (d.Heute < born.AddYears(d.Heute.Year - born.Year) ? 1 : 0);
        if (kind == "RptSeniorAlterGruppe")
            Assert.Contains($"Durchschnittsalter:{(Alter(new(1940, 12, 1)) + Alter(new(1935, 12, 31))) / 2f:0.00}", text);
    }

    [Fact]
    public async Task ReportsController_ServesARegisteredReportInline_AndAnUnknownTokenAs404()
    {
        using var dc = d.NewDataContext();
        var repository = new ReportContextRepository(new(), NullLogger<ReportContextRepository>.Instance);
        var token = repository.Register(Container(ReportQueryContainer.QueryOneofCase.RptSeniorListe), dc);
        // A DefaultHttpContext gives the controller a Response whose headers the last assertion
        // reads.
        var controller = new ReportsController(repository) { ControllerContext = new() { HttpContext = new DefaultHttpContext() } };

        // An unregistered token gets NotFound.
        Assert.IsType<NotFoundResult>(await controller.GetReport("kein-token"));
        var file = Assert.IsType<FileStreamResult>(await controller.GetReport(token));
        Assert.Equal("application/pdf", file.ContentType);
        // The PDF is sent inline with a file name starting IxletorReport_.
        Assert.StartsWith("inline; filename=IxletorReport_", controller.Response.Headers.ContentDisposition.ToString());
    }

    /// <summary>Keeps the error GetPdf logs, for the failure message.</summary>
    sealed class ErrorLog : Microsoft.Extensions.Logging.ILogger<ReportContextRepository>
    {
        /// <summary>
        /// Only the first exception is kept, because of ??=; log entries without an exception leave
        /// it null.
        /// </summary>
        public Exception? Error;
        /// <summary>
        /// Scopes are not recorded.
        /// </summary>
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        /// <summary>
        /// Every level is enabled, so no error is filtered out.
        /// </summary>
        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => true;
        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) => Error ??= exception;
    }

    /// <summary>
    /// The text a PDF shows, for the PDFs SkiaSharp writes: glyph codes of the content streams
    /// mapped through the ToUnicode table of the font in use.
    /// </summary>
    static string PdfText(byte[] pdf)
    {
        // Latin1 maps each byte to one char, so binary stream data survives the round trip through
        // a string unchanged.
        var raw = Encoding.Latin1.GetString(pdf);
        // Objects are keyed by number, generation 0 only; the lazy .*? ends each object at its
        // first endobj.
        var objects = Regex.Matches(raw, @"(\d+) 0 obj(.*?)endobj", RegexOptions.Singleline).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        string Stream(string obj)
        {
            // The greedy (.*) runs to the last endstream inside the object.
            var m = Regex.Match(obj, @"stream\r?\n(.*)\r?\nendstream", RegexOptions.Singleline);
            if (!m.Success) return "";
            var data = Encoding.Latin1.GetBytes(m.Groups[1].Value);
            // Streams without FlateDecode are returned as stored.
            if (!obj.Contains("/FlateDecode")) return m.Groups[1].Value;
            // ZLibStream reads the zlib header and checksum that FlateDecode data carries.
            using var z = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress);
            using var r = new StreamReader(z, Encoding.Latin1);
            return r.ReadToEnd();
        }
        var maps = new Dictionary<string, Dictionary<int, string>>();
        // Each font resource entry such as "/F1 12 0 R" names an object; the first ToUnicode map
        // found per font name is kept.
        foreach (Match f in Regex.Matches(raw, @"/(F\d+) (\d+) 0 R"))
        {
            var cmap = Regex.Match(objects[f.Groups[2].Value], @"/ToUnicode (\d+) 0 R");
            if (!cmap.Success || maps.ContainsKey(f.Groups[1].Value)) continue;
            var map = maps[f.Groups[1].Value] = new();
            var text = Stream(objects[cmap.Groups[1].Value]);
            int Hex(string h) => Convert.ToInt32(h, 16);
            // bfrange entries: codes start to end map to consecutive characters, so "<0003> <0005>
            // <0041>" maps 3, 4 and 5 to A, B and C.
            foreach (Match m in Regex.Matches(text, @"<([0-9A-Fa-f]+)> *<([0-9A-Fa-f]+)> *<([0-9A-Fa-f]+)>"))
                for (int g = Hex(m.Groups[1].Value); g <= Hex(m.Groups[2].Value); g++)
                    map[g] = char.ConvertFromUtf32(Hex(m.Groups[3].Value) + g - Hex(m.Groups[1].Value));
            // bfchar entries, one pair per line; the anchors keep the three-value range lines out
            // of this match.
            foreach (Match m in Regex.Matches(text, @"^<([0-9A-Fa-f]+)> *<([0-9A-Fa-f]+)>\r?$", RegexOptions.Multiline))
                map[Hex(m.Groups[1].Value)] = char.ConvertFromUtf32(Hex(m.Groups[2].Value));
        }
        var sb = new StringBuilder();
        // Skips objects with /Length1 or /Subtype, such as embedded font programs and font
        // dictionaries, and scans the remaining ones for text.
        foreach (var obj in objects.Values.Where(o => !o.Contains("/Length1") && !o.Contains("/Subtype")))
        {
            Dictionary<int, string>? font = null;
            // Tf switches the current font; a hex string shown with Tj is decoded with that font's
            // map.
            foreach (Match m in Regex.Matches(Stream(obj), @"/(F\d+) [\d.]+ Tf|<([0-9A-Fa-f]+)> Tj"))
            {
                if (m.Groups[1].Success) { maps.TryGetValue(m.Groups[1].Value, out font); continue; }
                var hex = m.Groups[2].Value;
                // Each glyph is four hex digits; codes without a map entry, or text before any
                // mapped font, become "?", and a shorter trailing group is dropped.
                for (int i = 0; i + 4 <= hex.Length; i += 4)
                    sb.Append(font != null && font.TryGetValue(Convert.ToInt32(hex.Substring(i, 4), 16), out var s) ? s : "?");
            }
        }
        return sb.ToString();
    }
}
