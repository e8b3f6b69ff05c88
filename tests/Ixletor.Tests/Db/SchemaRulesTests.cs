/*
 * Checks procedures and check views of the database schema directly with Dapper. Open runs the
 * schema upgrade, opens a connection and begins a transaction. Every insert and query in a test
 * then runs inside that transaction, which is never committed, and the connection is disposed when
 * the test ends.
 */
using Dapper;
using Ixletor.Db;
using Npgsql;
using Xunit;

namespace Ixletor.Tests.Db;

/// <summary>The rules of the schema's own procedures and check views, in PostgreSQL terms.</summary>
[Collection("ixletor_test")]
public class SchemaRulesTests
{
    /// <summary>
    /// The IXLETOR_TEST_DB environment variable overrides the default local connection string.
    /// </summary>
    private static readonly string Cs = Environment.GetEnvironmentVariable("IXLETOR_TEST_DB")
        ?? "Server=localhost,5432;Database=ixletor_test;User ID=postgres;Password=ixletor";

    private static async Task<(NpgsqlConnection, NpgsqlTransaction)> Open()
    {
        // The upgrade runs on every call to Open, so each test sees the current schema.
        global::DbUp.Worker.Upgrade(Cs);
        var con = new NpgsqlConnection(Microsoft.Data.SqlClient.SqlServerStandIn.ToNpgsql(Cs));
        await con.OpenAsync();
        return (con, await con.BeginTransactionAsync());
    }

    [Fact]
    public async Task LöscheEintrag_RefusesWhileReferenced_ElseDeletesWithOwnRows()
    {
        var (con, tx) = await Open();
        await using var _ = con;
        // This carer gets one Bezugspersonen row and one absence row. The absence is the reference
        // that blocks deletion; the Bezugspersonen row counts as the carer's own row.
        int id = await con.ExecuteScalarAsync<int>("INSERT INTO tblPfleger (Nachname) VALUES ('Weg') RETURNING PflegerID", transaction: tx);
        await con.ExecuteAsync("INSERT INTO tblPflegerBezugspersonen (PflegerID, BPersonID, Beziehung) VALUES (@id, 1, 'Adresse')", new { id }, tx);
        await con.ExecuteAsync("INSERT INTO tblSeniorAbwesenheit (SeniorID, PflegerID, vonDatum, bisDatum) VALUES (1, @id, now(), now())", new { id }, tx);

        // The procedure returns the name of a table that still references the row, or null once it
        // has deleted the row.
        string? Call() => con.QuerySingle<string?>("CALL procLöscheEintrag(@id, 'tblPfleger', 'PflegerID', NULL)", new { id }, tx);

        // PostgreSQL folds unquoted identifiers to lower case, so the blocking table is reported
        // as "tblseniorabwesenheit".
        Assert.Contains("tblseniorabwesenheit", Call());
        Assert.Equal(1, con.ExecuteScalar<int>("SELECT count(*) FROM tblPfleger WHERE PflegerID = @id", new { id }, tx));

        // Removing the absence removes the only blocking reference.
        await con.ExecuteAsync("DELETE FROM tblSeniorAbwesenheit WHERE PflegerID = @id", new { id }, tx);
        Assert.Null(Call());
        // Both counts are summed, so the assertion needs the carer and its Bezugspersonen row to
        // be gone together.
        Assert.Equal(0, con.ExecuteScalar<int>("SELECT count(*) FROM tblPfleger WHERE PflegerID = @id", new { id }, tx)
                       + con.ExecuteScalar<int>("SELECT count(*) FROM tblPflegerBezugspersonen WHERE PflegerID = @id", new { id }, tx));
    }

    [Fact]
    public async Task CheckViews_FlagSharedRoomAndBrokenAdmissionNumbers()
    {
        var (con, tx) = await Open();
        await using var _ = con;
        int a = await con.ExecuteScalarAsync<int>("INSERT INTO tblSenior (Nachname) VALUES ('A') RETURNING SeniorID", transaction: tx);
        int b = await con.ExecuteScalarAsync<int>("INSERT INTO tblSenior (Nachname) VALUES ('B') RETURNING SeniorID", transaction: tx);
        // a: moves from 101 to 102 on 10.01. keeping its number (one admission);
        // b: shares 101 with a from 05.01., then comes back after a gap under the same number.
        await con.ExecuteAsync("""
            INSERT INTO tblSeniorBelegung (SeniorID, Zimmer, AufnahmeNr, vonDatum, bisDatum) VALUES
              (@a, '101', '2400001001', '20240101', '20240110'), (@a, '102', '2400001001', '20240110', '20771231'),
              (@b, '101', '2400002001', '20240105', '20240120'), (@b, '101', '2400002001', '20240125', '20240130')
            """, new { a, b }, tx);

        // Only one pair comes back: a and b share room 101 from 05.01. to 10.01., and a appears in
        // the first column.
        var pair = Assert.Single(con.Query<(int, int)>(
            "SELECT SeniorID, SeniorID1 FROM qryCheckSeniorBelegungMehrfachbelegung WHERE SeniorID IN (@a, @b)", new { a, b }, tx));
        Assert.Equal((a, b), pair);
        // b reuses 2400002001 after the gap from 20.01. to 25.01., so it is flagged. a changes
        // rooms on 10.01. with no gap under one number, so it is not flagged.
        var flagged = Assert.Single(con.Query<(int, string)>(
            "SELECT SeniorID, AufnahmeNr FROM qryCheckSeniorBelegungAufnahmeNr WHERE SeniorID IN (@a, @b)", new { a, b }, tx));
        Assert.Equal((b, "2400002001"), flagged);
        var letzte = con.Query<(int, DateTime)>(
            "SELECT SeniorID, LetzteAufn FROM qrySeniorBelegungLetzteAufnahme WHERE SeniorID IN (@a, @b) ORDER BY SeniorID", new { a, b }, tx);
        // The move does not start a new admission for a, so its last admission stays 01.01.; b's
        // return after the gap counts as one, giving 25.01.
        Assert.Equal(new[] { (a, new DateTime(2024, 1, 1)), (b, new DateTime(2024, 1, 25)) }, letzte);
    }
}
