/*
 * Drives the administration app's real screens through bUnit against the test database. Each fact
 * builds its own AppTestContext, renders a screen inside the app, fires change or click events
 * through AppTestContext.Fire, and then checks either the markup or the stored rows with SQL
 * through AppTestContext.Scalar. Most tests first create a resident with NewSenior and pass its id
 * to ctx.Select before rendering the screen that shows it. The Collection attribute puts the class
 * into the xUnit collection "ixletor_test", so these tests do not run in parallel with the other
 * tests of that collection.
 */
using Bunit;
using Ixletor.App;
using Ixletor.App.Components;
using Ixletor.App.Features.Datenmeldung;
using Ixletor.App.Features.SeniorAuswahl;
using Ixletor.App.Features.SfrmDrucken;
using Ixletor.App.Features.SfrmPflegerVerwaltung;
using Ixletor.App.Features.SfrmSeniorVerwaltung;
using Ixletor.App.Legacy;
using Ixletor.Db.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ixletor.Tests.App;

/// <summary>The jobs of the administration app through its real screens on the test database.</summary>
[Collection("ixletor_test")]
public class AppJobTests
{
    /// <summary>
    /// Creates a resident from the selection list, then checks its stored defaults, a list reload
    /// with the second column set, and a name change that is saved by Commit.
    /// </summary>
    [Fact]
    public async Task Klient_anlegen_und_Name_aendern()
    {
        using var ctx = new AppTestContext();
        var cut = ctx.RenderInApp<SeniorAuswahlComponent>();
        await AppTestContext.Fire(() => cut.Find("button[title='Neuer Klient']"), e => e.ClickAsync(new()));
        // The click selects the new record asynchronously, so the test waits until State.SeniorId
        // leaves 0 before it reads the id.
        cut.WaitForAssertion(() => Assert.NotEqual(0, ctx.State.SeniorId), AppTestContext.Wait);
        var id = ctx.State.SeniorId;
        Assert.Equal("@Neu", await AppTestContext.Scalar<string>("SELECT Nachname FROM tblSenior WHERE SeniorID = @id", new { id }));
        // tdAddKlient also gives the new resident its default address link.
        Assert.Equal(1, await AppTestContext.Scalar<int>("SELECT count(*) FROM tblSeniorBezugspersonen WHERE SeniorID = @id AND Beziehung = 'Adresse'", new { id }));
        // With the list's second column switched off ("0") the list still loads.
        var settings = ctx.Services.GetRequiredService<ISettingService>();
        // The setting is written before fillListView, so the reload reads "0" as the value of
        // Spalte2.
        await settings.SaveEinstellung("frmSeniorAuswahlSpalte2", tdcEinstellung.DatamodulAppSettings, "0");
        try
        {
            var list = ctx.Services.GetRequiredService<frmSeniorAuswahl>();
            // fillListView runs through cut.InvokeAsync, on the renderer's dispatcher, as it would
            // from the screen.
            await cut.InvokeAsync(list.fillListView);
            Assert.Contains(list.Entries, x => x.Id == id && x.Spalte2 == "0");
        }
        finally
        {
            // The setting is reset to an empty value in the finally block, so later tests see the
            // default list even when the Contains check fails.
            await settings.SaveEinstellung("frmSeniorAuswahlSpalte2", tdcEinstellung.DatamodulAppSettings, "");
        }

        var name = ctx.RenderInApp<SfrmSeniorVerwaltungName>();
        name.WaitForElement("input[placeholder='Nachname']", AppTestContext.Wait);
        await AppTestContext.Fire(() => name.Find("input[placeholder='Nachname']"), e => e.ChangeAsync(new() { Value = "Huber" }));
        // The check on tblSenior comes after Commit, the step that writes the changed name in this
        // test.
        await ctx.Commit();
        Assert.Equal("Huber", await AppTestContext.Scalar<string>("SELECT Nachname FROM tblSenior WHERE SeniorID = @id", new { id }));
    }

    [Fact]
    public async Task Name_leer_zeigt_Meldung_und_wird_nicht_gesichert()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Leer");
        await ctx.Select(id);
        var name = ctx.RenderInApp<SfrmSeniorVerwaltungName>();
        name.WaitForElement("input[placeholder='Nachname']", AppTestContext.Wait);
        await AppTestContext.Fire(() => name.Find("input[placeholder='Nachname']"), e => e.ChangeAsync(new() { Value = "" }));
        name.WaitForAssertion(() => Assert.Equal("'Nachname' darf nicht leer sein.", name.Find(".validation-message").TextContent), AppTestContext.Wait);
        // The form keeps its field open for the correction (not greyed out).
        name.WaitForAssertion(() => Assert.Empty(name.FindAll("[style*=pointer-events] input[placeholder='Nachname']")), AppTestContext.Wait);
        // A separate unit of work from DataContext tries to commit the pending invalid edit.
        using var uow = await ctx.Services.GetRequiredService<DataContext>().GetUow();
        // That commit must report false in its AsT0, and the select below confirms that the row
        // still holds "Leer".
        Assert.False((await uow.Commit()).AsT0);
        Assert.Equal("Leer", await AppTestContext.Scalar<string>("SELECT Nachname FROM tblSenior WHERE SeniorID = @id", new { id }));
    }

    [Fact]
    public async Task Verwerfen_zeigt_alten_Wert()
    {
        using var ctx = new AppTestContext();
        await ctx.Select(await AppTestContext.NewSenior("Alt"));
        var name = ctx.RenderInApp<SfrmSeniorVerwaltungName>();
        // The dirty indicator is rendered beside the form, because its button is what discards the
        // pending change.
        var bar = ctx.Render<IsDirtyIndicatorComponent>();
        name.WaitForElement("input[placeholder='Nachname']", AppTestContext.Wait);
        await AppTestContext.Fire(() => name.Find("input[placeholder='Nachname']"), e => e.ChangeAsync(new() { Value = "Bzz" }));
        await AppTestContext.Fire(() => bar.WaitForElement("btn.btn-xs", AppTestContext.Wait), e => e.ClickAsync(new()));
        // After the discard, the input's value attribute must show the stored "Alt" again instead
        // of the typed "Bzz".
        name.WaitForAssertion(() => Assert.Equal("Alt", name.Find("input[placeholder='Nachname']").GetAttribute("value")), AppTestContext.Wait);
    }

    [Fact]
    public async Task Belegung_anlegen_mit_Zimmer()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Belegung");
        // A past stay: its admission number is listed last by the first load, which then clears the selection.
        await AppTestContext.Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Zimmer, AufnahmeNr, Nummer, VonDatum, BisDatum) VALUES (@id, '102', '2000001000', 1, '2020-01-01', '2020-12-31')", new { id });
        await ctx.Select(id);
        var cut = ctx.RenderInApp<SfrmSeniorVerwaltungBelegung>();
        // The inserted AufnahmeNr 2000001000 is shown split as 20-00001-000, which proves that the
        // first load has finished before the new stay is added.
        cut.WaitForAssertion(() => Assert.Contains("20-00001-000", cut.Markup), AppTestContext.Wait);
        await AppTestContext.Fire(() => cut.Find("button[title='Neue Belegung']"), e => e.ClickAsync(new()));
        cut.WaitForElement("select", AppTestContext.Wait);
        // The value "101" picked in the room select is the room that the check after Commit
        // expects.
        await AppTestContext.Fire(() => cut.Find("select"), e => e.ChangeAsync(new() { Value = "101" }));
        await ctx.Commit();
        // The new stay carries the signed-in carer, whom the shared connection passes on as SESSION_CONTEXT.
        Assert.Equal($"101/{ctx.PflegerId}", await AppTestContext.Scalar<string>("SELECT Zimmer || '/' || PflegerID FROM tblSeniorBelegung WHERE SeniorID = @id AND Status = 1 AND BisDatum > now()", new { id }));
    }

    [Fact]
    public async Task Abwesenheit_anlegen()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Abwesend");
        await ctx.Select(id);
        var cut = ctx.RenderInApp<SfrmSeniorVerwaltungAbwesenheit>();
        cut.WaitForElement("button.tdbtnpm", AppTestContext.Wait);
        await AppTestContext.Fire(() => cut.Find("button.tdbtnpm"), e => e.ClickAsync(new()));
        // The click alone must lead to exactly one active absence row, without any call to Commit
        // in the test.
        cut.WaitForAssertion(async () => Assert.Equal(1, await AppTestContext.Scalar<int>(
            "SELECT count(*) FROM tblSeniorAbwesenheit WHERE SeniorID = @id AND Status = 1", new { id })), AppTestContext.Wait);
    }

    [Fact]
    public async Task Abwesenheit_Bis_vor_Von_wird_nicht_gesichert()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Bis");
        await ctx.Select(id);
        var cut = ctx.RenderInApp<SfrmSeniorVerwaltungAbwesenheit>();
        await AppTestContext.Fire(() => cut.WaitForElement("button.tdbtnpm", AppTestContext.Wait), e => e.ClickAsync(new()));
        // The second date input is the Bis date; setting it to 2000-01-01 puts it before the Von
        // date.
        await AppTestContext.Fire(() => cut.WaitForElements("input[type=date]", 2, AppTestContext.Wait)[1], e => e.ChangeAsync(new() { Value = "2000-01-01" }));
        cut.WaitForAssertion(() => Assert.Contains("Das Bis-Datum darf nicht vor dem Von-Datum liegen.", cut.Markup), AppTestContext.Wait);
        using var uow = await ctx.Services.GetRequiredService<DataContext>().GetUow();
        Assert.False((await uow.Commit()).AsT0);
        // No row with BisDatum before VonDatum may exist for the resident, whether or not the
        // screen created a row.
        Assert.Equal(0, await AppTestContext.Scalar<int>("SELECT count(*) FROM tblSeniorAbwesenheit WHERE SeniorID = @id AND BisDatum < VonDatum", new { id }));
    }

    [Fact]
    public async Task Adresse_neu_wird_mit_Klient_verknuepft()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Adresse");
        await ctx.Select(id);
        var cut = ctx.RenderInApp<SfrmSeniorVerwaltungAdresse>();
        cut.WaitForElement("#btnadbper", AppTestContext.Wait);
        await AppTestContext.Fire(() => cut.Find("#btnadbper"), e => e.ClickAsync(new()));
        // The button must add exactly one linked person with BezugsTypID 3 to the new resident.
        cut.WaitForAssertion(async () => Assert.Equal(1, await AppTestContext.Scalar<int>(
            "SELECT count(*) FROM tblSeniorBezugspersonen s JOIN tblBezugspersonen b ON b.BPersonID = s.BPersonID WHERE s.SeniorID = @id AND b.BezugsTypID = 3",
            new { id })), AppTestContext.Wait);
    }

    [Fact]
    public async Task Adressliste_Bezugsfilter_mit_Klient_bleibt_beim_Neuladen()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Bezugsfilter");
        var list = ctx.Services.GetRequiredService<frmPersonAuswahl>();
        await list.fillListView();
        // Each setter saves the filters without waiting, as a user's clicks are apart.
        list.FilterBezugActive = true;
        await Task.Delay(1000);
        list.FilterBezugValue = id.ToString();
        await Task.Delay(1000);

        // A new instance created from the same services reads the filters back, which shows they
        // were saved and not only held in the first instance.
        var reloaded = ActivatorUtilities.CreateInstance<frmPersonAuswahl>(ctx.Services);
        await reloaded.fillListView();
        Assert.True(reloaded.FilterBezugActive);
        Assert.Equal(id.ToString(), reloaded.FilterBezugValue);
    }

    [Fact]
    public async Task Kostentraeger_BIC_wird_gespeichert()
    {
        using var ctx = new AppTestContext();
        // The person is inserted directly, and RETURNING gives its generated BPersonID for the
        // rows and checks that follow.
        var id = await AppTestContext.Scalar<int>("INSERT INTO tblBezugspersonen (Nachname, Vorname) VALUES ('Bank', 'Kasse') RETURNING BPersonID");
        // The cost bearer's info row exists before the screen opens; the final check reads BIC
        // from this row.
        await AppTestContext.Scalar<int>("INSERT INTO tblBezugspersonKostenträgerInfo (BPersonID) VALUES (@id) RETURNING BPersonID", new { id });
        // Setting State.PersonId through SetPropertyAction is what makes SfrmBPersonKTInfo show
        // this person.
        await ctx.State.Apply(Ixletor.App.Services.SetPropertyAction.Create<int>(x => x.PersonId, id));
        var cut = ctx.RenderInApp<SfrmBPersonKTInfo>();
        cut.WaitForElement("input[onkeypress*=Bic]", AppTestContext.Wait);
        await AppTestContext.Fire(() => cut.Find("input[onkeypress*=Bic]"), e => e.ChangeAsync(new() { Value = "bkau at-ww" }));
        await ctx.Commit();
        // The typed "bkau at-ww" is stored as "BKAUATWW": the space and the hyphen are dropped and
        // the letters are upper-cased.
        Assert.Equal("BKAUATWW", await AppTestContext.Scalar<string>("SELECT BIC FROM tblBezugspersonKostenträgerInfo WHERE BPersonID = @id", new { id }));
    }

    [Fact]
    public async Task Pfleger_anlegen_und_Stammdaten()
    {
        using var ctx = new AppTestContext();
        var cut = ctx.RenderInApp<PflegerAuswahlComponent>();
        await AppTestContext.Fire(() => cut.Find("button[title='Neuer Mitarbeiter']"), e => e.ClickAsync(new()));
        // As with residents, the new carer's id is only known once State.PflegerId leaves 0.
        cut.WaitForAssertion(() => Assert.NotEqual(0, ctx.State.PflegerId), AppTestContext.Wait);
        var stamm = ctx.RenderInApp<SfrmPflegerStammdaten>();
        stamm.WaitForElement("input.tdinput", AppTestContext.Wait);
        // The first input.tdinput is the staff number field, as the check on Personalnummer below
        // shows.
        await AppTestContext.Fire(() => stamm.Find("input.tdinput"), e => e.ChangeAsync(new() { Value = "P-77" }));
        await ctx.Commit();
        Assert.Equal("P-77", await AppTestContext.Scalar<string>("SELECT Personalnummer FROM tblPfleger1 WHERE PflegerID = @id", new { id = ctx.State.PflegerId }));
    }

    [Fact]
    public async Task Drucken_Klientenliste_gibt_Berichtstoken()
    {
        using var ctx = new AppTestContext();
        var id = await AppTestContext.NewSenior("Druck");
        // FormatKey is set to "FFDrucken" before the resident is selected, so the print screen
        // opens with that key.
        await ctx.State.Apply(Ixletor.App.Services.SetPropertyAction.Create<string>(x => x.FormatKey, "FFDrucken"));
        await ctx.Select(id);
        var cut = ctx.RenderInApp<SfrmDruckenSenior>();
        cut.WaitForElement("fluent-option:not([disabled])", AppTestContext.Wait);
        // The first option that is not disabled chooses a report, which enables the print button.
        await AppTestContext.Fire(() => cut.Find("fluent-option:not([disabled])"), e => e.ClickAsync(new()));
        cut.WaitForElement("button.tdbtn1:not([disabled])", AppTestContext.Wait);
        // The preview's click waits for its dialog to close; found and clicked on the renderer's thread, no render comes between.
        await cut.InvokeAsync(() => cut.Find("button.tdbtn1:not([disabled])").Click());
        var embed = cut.WaitForElement("embed, iframe", AppTestContext.Wait);
        // The preview's src must contain "reports/" followed by 36 hexadecimal digits and hyphens,
        // the length of a GUID in 8-4-4-4-12 form.
        Assert.Matches("reports/[0-9a-f-]{36}", embed.GetAttribute("src"));
    }

    [Fact]
    public async Task Datenmeldung_pruefen_zeigt_Validierung()
    {
        using var ctx = new AppTestContext();
        // The component is given the name "StatLp", so it loads the settings that belong to that
        // report type.
        var cut = ctx.RenderInApp<DatenmeldungOfName>(p => p.Add(x => x.VodamepName, "StatLp"));
        // The year picker shows once the settings VodamepSettings:StatLp are loaded.
        cut.WaitForAssertion(() => Assert.Contains("Jahr:", cut.Markup), AppTestContext.Wait);
        // Buttons are matched by their trimmed text, and First throws if no button reads "Prüfen".
        await AppTestContext.Fire(() => cut.FindAll("fluent-button").First(b => b.TextContent.Trim() == "Prüfen"), e => e.ClickAsync(new()));
        cut.WaitForAssertion(() => Assert.Contains("Validierung Datenmeldung", cut.Markup), AppTestContext.Wait);
    }

    [Fact]
    public async Task DialogManager_gibt_gedrueckte_Taste_zurueck()
    {
        using var ctx = new AppTestContext();
        var cut = ctx.Render<DialogManager>();
        Task<DialogResult> result = null!;
        // Show is called on the renderer's thread; its task stays pending until one of the
        // dialog's buttons is clicked.
        await cut.InvokeAsync(() => { result = cut.Instance.Show("Wirklich?", DialogResult.noYes); });
        // noYes lists "Nein" before "Ja", so index 1 below is the Ja button.
        Assert.Equal(["Nein", "Ja"], cut.FindAll(".td-dialog-buttons button").Select(b => b.TextContent));
        cut.FindAll(".td-dialog-buttons button")[1].Click();
        // Clicking Ja completes the task with DialogResult.yes.
        Assert.Equal(DialogResult.yes, await result);
        // Answering the dialog also removes it from the markup.
        Assert.Empty(cut.FindAll(".td-dialog"));
    }
}
