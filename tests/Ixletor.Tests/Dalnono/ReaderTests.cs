/*
 * Runs the three Datenmeldung readers (StatLp, Mohi, Tb) against a PostgreSQL test database and
 * checks each report both directly and through Validate. The database is migrated and seeded once,
 * lazily, by whichever test first reads Db.Value. All four tests share that one seed and differ
 * only in the period they read and the activity settings they pass. Each reader gets the
 * connection string and a Settings object whose single ActivitySetting picks the Leistungsart and
 * how its amounts become hours.
 */
using Dapper;
using dalnono;
using Ixletor.Db;
using Npgsql;
using Vodamep;
using Vodamep.StatLp.Validation;
using Xunit;

namespace Ixletor.Tests.Dalnono;

/// <summary>
/// The three Datenmeldung readers against the test database, each followed by Validate: two Klienten with stays,
/// services and form entries in March 2023 (a third one with overlapping stays for the reader's error path).
/// </summary>
[Collection("ixletor_test")]
public class ReaderTests
{
    /// <summary>
    /// IXLETOR_TEST_DB overrides the local default; the same variable and default are used by the
    /// reporting tests, so both read one database.
    /// </summary>
    private static readonly string Cs = Environment.GetEnvironmentVariable("IXLETOR_TEST_DB")
        ?? "Server=localhost,5432;Database=ixletor_test;User ID=postgres;Password=ixletor";

    /// <summary>
    /// Seed for SeniorIDs 9101 to 9105. It starts by deleting any earlier rows of these ids, child
    /// tables before tblSenior, so it can run again on a database seeded before. 9103 has two stays
    /// that overlap in time, 9104 and 9105 have stays only in the later period, and 9105 gets no
    /// tblSenior1 row. The CROSS JOIN gives each of 9101, 9102 and 9104 the same six form entries
    /// from its admission day. 9102 is also in the group 'nicht melden' for the whole reported
    /// month.
    /// </summary>
    private const string TestData = """
        DELETE FROM tblSeniorBelegung WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblSenior2 WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblSeniorAbrechnung WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblSeniorGruppeZR WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblSeniorBezugspersonen WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblBezugspersonen WHERE BPersonID = 9101;
        DELETE FROM tblSeniorPflegeStufe WHERE SeniorID = 9104;
        DELETE FROM tblSenior1 WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblSenior WHERE SeniorID IN (9101, 9102, 9103, 9104, 9105);
        DELETE FROM tblGruppeSeniorZR WHERE GruppeSeniorZRID = 9101;
        INSERT INTO tblSenior (SeniorID, Nachname, Vorname) VALUES (9101, 'Testklient', 'Anna'), (9102, 'Testklient', 'Bruno'), (9103, 'Testklient', 'Carla'), (9104, 'Testklient', 'Doris'), (9105, 'Testklient', 'Elsa');
        INSERT INTO tblSenior1 (SeniorID, Geschlecht, Geburtsdatum, vorherPLZ, vorherOrt, vorherLand, Staatsangehörigkeit) VALUES
            (9101, 'weiblich', '1940-05-01', '6900', 'Bregenz', 'A', 'Österreich'),
            (9102, 'männlich', '1938-11-20', '6850', 'Dornbirn', 'A', 'Österreich'),
            (9103, 'weiblich', '1935-01-02', '6800', 'Feldkirch', 'A', 'Österreich'),
            (9104, 'weiblich', '1936-03-04', '6900', 'Bregenz', 'A', 'Österreich');
        INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, vonDatum, bisDatum, AufnahmeArt, GrundEntlassung) VALUES
            (9101, 1, '101', '2023-01-10', '2023-12-31', 'Dauerpflege', NULL),
            (9102, 1, '102', '2023-02-01', '2023-02-20', 'Dauerpflege', 'verstorben'),
            (9103, 1, '102', '2023-01-05', '2023-01-31', 'Dauerpflege', NULL),
            (9103, 1, '101', '2023-01-20', '2023-02-10', 'Urlaub', NULL),
            (9104, 1, '101', '2025-02-03', '2077-12-31', 'Dauerpflege', NULL),
            (9105, 1, '102', '2025-02-10', '2077-12-31', 'Dauerpflege', NULL);
        INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum)
            SELECT s.id, f.ctl, f.wert, s.von, '2077-12-31'
            FROM (VALUES (9101, timestamp '2023-01-10'), (9102, timestamp '2023-02-01'), (9104, timestamp '2025-02-03')) s(id, von)
            CROSS JOIN (VALUES ('Wohnform', 'ZuhauseAlleineLebend'), ('HauptbetreuungspersonBeziehung', 'Kind'),
                ('HauptbetreuungspersonWohnort', 'AnderesHausBis30'), ('GruendePersoenlich.EigenerWunsch', 'ja'),
                ('Finanzierung', 'Selbst'), ('PflegegeldGesetzStufe', 'Stufe3')) f(ctl, wert);
        INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum) VALUES (9102, 'Wohnform', 'PflegeheimNachGesetz', '2022-01-01', '2023-02-02');
        INSERT INTO tblSeniorPflegeStufe (SeniorID, PflegeStufeID, vonDatum, bisDatum)
            SELECT 9104, PflegeStufeID, '2025-02-03', '2077-12-31' FROM tblPflegeStufe WHERE PflegeStufeSystemID = 1 AND PS = '5';
        INSERT INTO tblSeniorAbrechnung (SeniorID, vonDatum, bisDatum, LeistungsartID, Anz, Tarif) VALUES
            (9101, '2023-03-05', '2023-03-05', 9101, 10, 0), (9101, '2023-03-20', '2023-03-20', 9101, 5, 0),
            (9102, '2023-03-06', '2023-03-06', 9101, 4, 0),
            (9101, '2023-03-07', '2023-03-07', 9102, 2, 45), (9102, '2023-03-08', '2023-03-08', 9102, 1, 60);
        INSERT INTO tblGruppeSeniorZR (GruppeSeniorZRID, Gruppierung, Bezeichnung) VALUES (9101, 'vodamep TB', 'nicht melden');
        INSERT INTO tblSeniorGruppeZR (SeniorID, GruppeSeniorZRID, vonDatum, bisDatum) VALUES (9102, 9101, '2023-03-01', '2023-03-31');
        INSERT INTO tblBezugspersonen (BPersonID, Nachname, Postleitzahl, Ort, Land) VALUES (9101, 'Testklient', '6900', 'Bregenz', 'A');
        INSERT INTO tblSeniorBezugspersonen (SeniorID, BPersonID, Beziehung) VALUES (9101, 9101, 'Adresse');
        """;

    /// <summary>
    /// Lazy runs migration and seeding once per test run and hands every test the connection
    /// string. Its default mode is thread-safe, so two tests starting together still seed once; if
    /// seeding throws, Lazy caches the exception and every later test fails with it.
    /// </summary>
    private static readonly Lazy<string> Db = new(() =>
    {
        // The schema must be current before the INSERTs, which name its tables and columns.
        global::DbUp.Worker.Upgrade(Cs);
        // Only this Npgsql connection gets the string passed through ToNpgsql; Upgrade and the
        // readers receive Cs unchanged.
        using var c = new NpgsqlConnection(Microsoft.Data.SqlClient.SqlServerStandIn.ToNpgsql(Cs));
        // Dapper sends the whole multi-statement script as one command.
        c.Execute(TestData);
        return Cs;
    });

    /// <summary>
    /// One ActivitySetting per test: leistungsart selects the tblSeniorAbrechnung rows, while
    /// faktorAnzahl and preisDivisor are the conversions the Mohi and Tb tests use. The StatLp
    /// tests pass zeros.
    /// </summary>
    private static Settings Settings(int leistungsart, double faktorAnzahl, double preisDivisor) => new()
    {
        EinrichtungsNummer = "9101",
        EinrichtungsName = "Testheim",
        FilterStationMandant = "Haus",
        ActivitySettings = [new ActivitySetting { LeistungsartId = leistungsart, FaktorAnzahl = faktorAnzahl, PreisDivisor = preisDivisor }],
    };

    [Fact]
    public async Task StatLp_ReadsStaysAdmissionsAndLeaving_AndMissingDeathLocationIsAnError()
    {
        // The reader reports each problem through this callback as a pair whose Item1 is the
        // person's name, as the assertion below shows.
        var errors = new List<Tuple<string, string>>();
        var report = await new StatLpReader(Db.Value, Settings(0, 0, 0), errors.Add).Read(2023, 3);

        // Carla's stays overlap: the reader reports her and leaves her out.
        Assert.Equal("Testklient Carla", Assert.Single(errors).Item1);
        // 9103 is missing here because of the error above; Order makes the comparison independent
        // of the reader's row order.
        Assert.Equal(["Testklient Anna", "Testklient Bruno"], report.Persons.Select(x => x.ToString()).Order());
        // Both admissions lie before the reported month, yet they are part of its report.
        Assert.Equal([new DateTime(2023, 1, 10), new DateTime(2023, 2, 1)], report.Admissions.Select(x => x.AdmissionDateD).Order());
        // Of Bruno's two Wohnform rows around his admission, the later-starting one is reported.
        Assert.Equal(Vodamep.StatLp.Model.AdmissionLocation.HomeAlone, report.Admissions.Single(x => x.PersonId == "9102").HousingTypeBeforeAdmission);
        // Only 9102's stay has a GrundEntlassung, 'verstorben', and it comes out as
        // LeavingReason.Died.
        var leaving = Assert.Single(report.Leavings);
        Assert.Equal(("9102", Vodamep.StatLp.Model.LeavingReason.Died), (leaving.PersonId, leaving.LeavingReason));

        // The seed has no death location, so validation yields exactly one error.
        var result = report.Validate();
        var failure = Assert.Single(result.Errors);
        Assert.Equal("Der Sterbeort fehlt.", failure.ErrorMessage);
        // GetInfo turns the failure's PropertyName back into the person it refers to.
        Assert.Equal("Person: Testklient Bruno", new StatLpReportValidationResultFormatter(ResultFormatterTemplate.Text).GetInfo(report, failure.PropertyName));
    }

    [Fact]
    public async Task StatLp_From2025_TakesTheCareAllowanceFromTheCareLevelsNotTheForm()
    {
        // In the later period only 9104 and 9105 have stays; the callback ignores reader errors
        // here.
        var report = await new StatLpReader(Db.Value, Settings(0, 0, 0), _ => { }).Read(2025, 3);

        // The form says Stufe3; from 2025 on the stored care level (5) counts.
        var attribute = Assert.Single(report.Attributes, x => x.PersonId == "9104" && x.CareAllowance != Vodamep.StatLp.Model.CareAllowance.None);
        Assert.Equal(Vodamep.StatLp.Model.CareAllowance.StufeFive, attribute.CareAllowance);
        // Elsa has no tblSenior1 row: she is read with her gender missing, and Doris is read too.
        Assert.Equal(Vodamep.StatLp.Model.Gender.None, report.Admissions.Single(x => x.PersonId == "9105").Gender);
    }

    [Fact]
    public async Task Mohi_SumsHoursPerPerson_AndMissingAddressIsAnError()
    {
        // Leistungsart 9101 with FaktorAnzahl 1, so hours equal the summed Anz.
        var report = await new MohiReader(Db.Value, Settings(9101, 1, 0)).Read(2023, 3);

        // 9101 has Anz 10 and 5, giving 15 × 1 = 15; 9102 has 4. The Leistungsart 9102 rows are
        // not counted.
        Assert.Equal([("9101", 15.0), ("9102", 4.0)], report.Activities.Select(x => (x.PersonId, x.HoursPerMonth)).Order());
        var anna = report.Persons.Single(x => x.Id == "9101");
        // Only 9101 is linked to a tblBezugspersonen row with Beziehung 'Adresse'; that row's Land
        // is 'A', and the person's Nationality comes out as "AT".
        Assert.Equal(("6900", "Bregenz", "AT"), (anna.Postcode, anna.City, anna.Nationality));

        var result = report.Validate();
        var formatter = new Vodamep.Mohi.Validation.MohiReportValidationResultFormatter(Vodamep.Mohi.Validation.ResultFormatterTemplate.Text);
        // 9102 has no such address row, so both its city and its postcode are reported missing.
        Assert.Equal(["Der Ort fehlt.", "Die Postleitzahl fehlt."], result.Errors.Select(x => x.ErrorMessage).Order());
        Assert.All(result.Errors, x => Assert.Equal("Person: Testklient Bruno", formatter.GetInfo(report, x.PropertyName)));
    }

    [Fact]
    public async Task Tb_HoursFromAmount_LeavesOutPersonsNotToBeReported_AndIsValid()
    {
        // Leistungsart 9102 with PreisDivisor 30: hours come from the amount, not the count.
        var report = await new TbReader(Db.Value, Settings(9102, 0, 30)).Read(2023, 3);

        // 9101's row has Anz 2 at Tarif 45, and the expected 3 hours equal 2 × 45 / 30. 9102's row
        // is left out because 9102 is in the 'nicht melden' group for the month.
        var activity = Assert.Single(report.Activities);
        Assert.Equal(("9101", 3.0), (activity.PersonId, activity.HoursPerMonth));
        // 9101's form entry PflegegeldGesetzStufe 'Stufe3' becomes LevelIII; 9102 is not among the
        // persons either.
        Assert.Equal(Vodamep.Tb.Model.CareAllowance.LevelIII, Assert.Single(report.Persons).CareAllowance);
        Assert.True(report.Validate().IsValid);
    }
}
