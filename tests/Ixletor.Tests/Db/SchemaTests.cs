using Dapper;
using Ixletor.Db;
using Ixletor.Db.Models;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Xunit;

namespace Ixletor.Tests.Db;

/// <summary>The worker builds the test database; EF and the views/functions work on it.</summary>
[Collection("ixletor_test")]
public class SchemaTests
{
    private static readonly string Cs = Environment.GetEnvironmentVariable("IXLETOR_TEST_DB")
        ?? "Server=localhost,5432;Database=ixletor_test;User ID=postgres;Password=ixletor";

    private static readonly Lazy<bool> Upgraded = new(() => { global::DbUp.Worker.Upgrade(Cs); return true; });

    private static TdContext NewContext()
    {
        _ = Upgraded.Value;
        // As the programs do it: placeholder options, the tenant connection string set afterwards.
        var options = new DbContextOptionsBuilder<TdContext>().UseNpgsql("Host=none").Options;
        return new TdContext(options) { ConnectionString = Cs };
    }

    [Fact]
    public async Task KlientAndBelegung_RoundTrip_ThroughEf_AndShowInViewAndFunction()
    {
        var von = DateTime.Today.AddDays(-2);
        int seniorId;
        using (var db = NewContext())
        {
            var senior = new TblSenior { Nachname = "Huber", Vorname = "Anna", Status = (short)SeniorStatus.Klient,
                TblSenior1 = new TblSenior1 { Geburtsdatum = new DateTime(1940, 5, 1), Staatsangehörigkeit = "Österreich" } };
            db.TblSeniors.Add(senior);
            await db.SaveChangesAsync();
            seniorId = senior.SeniorId;
            db.TblSeniorBelegungs.Add(new TblSeniorBelegung { SeniorId = seniorId, Zimmer = "101", Status = (int)Defines.TblSeniorBelegungStatus.Vorhanden,
                VonDatum = von, BisDatum = new DateTime(2077, 12, 31), LetzteÄnderung = DateTime.Now });
            await db.SaveChangesAsync();
        }

        using (var db = NewContext())
        {
            var s = await db.TblSeniors.Include(x => x.TblSenior1)
                .Include(x => x.TblSeniorBelegungs).ThenInclude(x => x.ZimmerNavigation!).ThenInclude(x => x.StationNavigation)
                .SingleAsync(x => x.SeniorId == seniorId);
            Assert.Equal("Österreich", s.TblSenior1!.Staatsangehörigkeit);
            Assert.Equal(new DateTime(1940, 5, 1), s.TblSenior1.Geburtsdatum);
            var b = Assert.Single(s.TblSeniorBelegungs);
            Assert.Equal(von, b.VonDatum);
            Assert.False(b.ZimmerNavigation!.Imaginaer);
            Assert.Equal("Haus", b.ZimmerNavigation.StationNavigation!.Mandant);
            Assert.Single(await db.TblSeniorBelegungs.Where(x => x.SeniorId == seniorId && !x.Abrechnung && !x.ZimmerNavigation!.Imaginaer).ToListAsync());

            var con = db.Database.GetDbConnection();
            var akt = (await con.QueryAsync<(int SeniorId, string Zimmer, string Station)>(
                "SELECT SeniorID, Zimmer, Station FROM qryAktuelleBelegung WHERE SeniorID = @seniorId", new { seniorId })).Single();
            Assert.Equal(("101", "Station 1"), (akt.Zimmer, akt.Station));
            int n = await con.ExecuteScalarAsync<int>(
                $"SELECT count(*) FROM fnTdSeniorBelegung('{von.AddDays(-1):yyyyMMdd}') WHERE SeniorID = @seniorId", new { seniorId });
            Assert.Equal(0, n);
            n = await con.ExecuteScalarAsync<int>(
                $"SELECT count(*) FROM fnTdSeniorBelegung('{von:yyyyMMdd}') WHERE SeniorID = @seniorId", new { seniorId });
            Assert.Equal(1, n);
        }
    }
}
