/*
 * Tests DataContext, its unit of work, SettingService, the validators and the login token parsers
 * against the test database. NewDataContext creates a new carer with a random user name and builds
 * a DataContext the way the programs do, using a principal whose sub claim names that carer, the
 * test server and the test database. Tests change data through the unit of work or SettingService.
 * Stored then reads the result through a separate TdContext, so the assertions see what actually
 * reached the table. A second DataContext for another carer shows which settings are per user.
 */
using System.Security.Claims;
using Dapper;
using FluentValidation;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.RestApi;
using Ixletor.Db.Services;
using Ixletor.Db.Validators;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Ixletor.Tests.Db;

/// <summary>DataContext / UnitOfWork / SettingService against the test database (one collection with the
/// other database tests, so the schema upgrade does not run twice at once).</summary>
[Collection("ixletor_test")]
public class UnitOfWorkTests
{
    private static readonly string Cs = Environment.GetEnvironmentVariable("IXLETOR_TEST_DB")
        ?? "Server=localhost,5432;Database=ixletor_test;User ID=postgres;Password=ixletor";

    /// <summary>
    /// Lazy runs the schema upgrade once for the whole class, even though every test calls
    /// NewDataContext.
    /// </summary>
    private static readonly Lazy<bool> Upgraded = new(() => { global::DbUp.Worker.Upgrade(Cs); return true; });

    /// <summary>A DataContext as the programs build it, for a carer created here (sub "id&amp;server&amp;database").</summary>
    private static async Task<(DataContext Dc, int PflegerId)> NewDataContext()
    {
        _ = Upgraded.Value;
        // Eight hex digits from a new Guid keep user names apart between calls and between test
        // runs.
        var user = "test" + Guid.NewGuid().ToString("N")[..8];
        var pfleger = new TblPfleger { Nachname = "Test", Vorname = "Pfleger", Status = 0 };
        using (var db = new TdContext { ConnectionString = Cs })
        {
            db.TblPflegers.Add(pfleger);
            await db.SaveChangesAsync();
            // The user name is written with raw SQL after the save, using the PflegerId that the
            // insert generated.
            await db.Database.ExecuteSqlRawAsync("UPDATE tblPfleger SET Benutzername = {0} WHERE PflegerID = {1}", user, pfleger.PflegerId);
        }
        var sp = new ServiceCollection()
            .AddDbContextFactory<TdContext>(_ => { }, ServiceLifetime.Singleton)
            .AddTransient<IValidator<TblSeniorAbwesenheit>, TblSeniorAbwesenheitValidator>()
            .BuildServiceProvider();
        var principal = new ClaimsPrincipal(new ClaimsIdentity([ClaimsHelper.GetSubjectClaim(pfleger.PflegerId, "localhost", "ixletor_test")], "test"));
        // Both delegates return fixed values, so this DataContext always uses the test database
        // and the carer created above.
        var dc = new DataContext(sp, sp.GetRequiredService<IDbContextFactory<TdContext>>(),
            getDbAsync: () => Task.FromResult(Cs), getPrincipal: () => Task.FromResult(principal),
            NullLogger<DataContext>.Instance);
        return (dc, pfleger.PflegerId);
    }

    private static async Task<T?> Stored<T>(string sql, object param)
    {
        using var db = new TdContext { ConnectionString = Cs };
        // QueryFirstOrDefaultAsync returns default(T) when no row matches.
        return await db.Database.GetDbConnection().QueryFirstOrDefaultAsync<T>(sql, param);
    }

    [Fact]
    public async Task Delete_SoftDeletesFirst_ThenRemovesForGood()
    {
        var (dc, _) = await NewDataContext();
        using var __ = dc;
        using var uow = await dc.GetUow();
        int seniorId = await uow.CreateNewKlient("Moser", "Maria");
        var belegung = await uow.CreateSeniorBelegung(seniorId, "", DateTime.Today, new DateTime(2077, 12, 31));

        // The first delete returns the same object with Status set to 0 and leaves the context not
        // dirty, so the soft delete has already been saved.
        Assert.Same(belegung, await uow.DeleteSeniorBelegung(belegung));
        Assert.Equal(0, belegung.Status);
        Assert.False(dc.IsDirtyFlag.IsDirty);
        // Deleting a row that is already soft-deleted returns null and removes it from the table
        // for good.
        Assert.Null(await uow.DeleteSeniorBelegung(belegung));
        Assert.Equal(0, await Stored<int>("SELECT count(*) FROM tblSeniorBelegung WHERE BelegungID = @id", new { id = belegung.BelegungId }));
        // An absence for a senior id that does not exist, here -1, yields null rather than an
        // entity.
        Assert.Null(await uow.CreateSeniorAbwesenheit(-1));
    }

    [Fact]
    public async Task Datenmeldung_entry_is_dated_and_open_ended()
    {
        var (dc, _) = await NewDataContext();
        using var __ = dc;
        using var uow = await dc.GetUow();
        int seniorId = await uow.CreateNewKlient("Lang", "Eva");
        // The factory adds each new entry to the unit of work's context. Wohnform is set before
        // the model is disposed, and only after that is the entry committed.
        using (var model = new Ixletor.App.Features.Datenmeldung.DatenmeldungEditModel([], seniorId, DateTime.Today, null, x => uow.Context.Add(x).Entity, uow))
            model.Wohnform = "ZuhauseAlleineLebend";
        // The first case of the commit result must be true.
        Assert.True((await uow.Commit()).AsT0);
        // The entry must have the open end 2077-12-31 and an EintragAm stamp within the last hour.
        Assert.Equal(1, await Stored<int>("SELECT count(*) FROM tblSenior2 WHERE SeniorID = @seniorId AND bisDatum = '2077-12-31' AND EintragAm > now() - interval '1 hour'", new { seniorId }));
    }

    [Fact]
    public async Task Settings_TenantWideUnderEveryName_PerUserForItsUser()
    {
        var (dc, _) = await NewDataContext();
        using var __ = dc;
        var settings = new SettingService(dc);
        var name = "Test:" + Guid.NewGuid().ToString("N");

        var bag = new BasPar();
        bag.adhPutItem("BerichtTyp", "StatLp");
        bag.adhPutItem("FilterLeistungsart", "[{\"a\":1}]");
        // The value is saved once under GlobalVar; the next two reads check that other names reach
        // the same tenant-wide value.
        await settings.SaveEinstellung(name, tdcEinstellung.GlobalVar, bag.getStringForDb());
        Assert.Equal("StatLp", (await settings.EinstellungBasPar(name, tdcEinstellung.Wahr)).adhGetItem("BerichtTyp"));
        // Reading under User returns the whole bag, and it compares equal to the saved one.
        Assert.Equal(bag, await settings.EinstellungBasPar(name, tdcEinstellung.User));

        await settings.SaveEinstellung(name, tdcEinstellung.tdcBenutzer, "mine");
        Assert.Equal("mine", await settings.Einstellung<string>(name, tdcEinstellung.CurBenutzer));
        var (other, _) = await NewDataContext();
        using var ___ = other;
        // Another carer reading the per-user name gets an empty string, not the first carer's
        // value.
        Assert.Equal("", await new SettingService(other).Einstellung<string>(name, tdcEinstellung.DatamodulUserSettings));
        // A setting that this test never saves reads back as three semicolon-separated entries.
        Assert.Equal("Krankenhaus;Urlaub;Sonstiges", await settings.Einstellung<string>("ListenFeldAbwesenheit", tdcEinstellung.KlientenAbwesenheit));
    }

    [Fact]
    public void Validators_Rules()
    {
        // An absence that ends before it starts is invalid, while a single-day absence in the next
        // check is valid.
        Assert.False(new TblSeniorAbwesenheitValidator().Validate(new TblSeniorAbwesenheit { VonDatum = DateTime.Today, BisDatum = DateTime.Today.AddDays(-1) }).IsValid);
        Assert.True(new TblSeniorAbwesenheitValidator().Validate(new TblSeniorAbwesenheit { VonDatum = DateTime.Today, BisDatum = DateTime.Today }).IsValid);
        // A surname alone does not make a valid TblSenior.
        Assert.False(new TblSeniorValidator().Validate(new TblSenior { Nachname = "Huber" }).IsValid);
    }

    [Fact]
    public void LoginToken_OidOrDatabase()
    {
        var g = Guid.NewGuid();
        Assert.True(GuidWithOidParser.Parse($"{g}~1.2.40.0.34.99", out var g1, out var oid) && g1 == g && oid == "1.2.40.0.34.99");
        // The OID parser rejects a suffix that is not dotted numbers, and the database parser in
        // the next check accepts that same text.
        Assert.False(GuidWithOidParser.Parse($"{g}~ixletor", out _, out _));
        Assert.True(GuidWithDatabaseParser.Parse($"{g}~ixletor", out var g2, out var db) && g2 == g && db == "ixletor");
        // A Guid without a "~" suffix is rejected.
        Assert.False(GuidWithDatabaseParser.Parse(g.ToString(), out _, out _));
        var (id, server, database) = ClaimsHelper.SplitSubject(new ClaimsPrincipal(new ClaimsIdentity([new Claim("sub", "7&srv&a&b")])));
        // SplitSubject splits only at the first two ampersands, so "7&srv&a&b" gives the database
        // "a&b".
        Assert.Equal((7, "srv", "a&b"), (id, server, database));
    }
}
