extern alias appv;
using appv::Ixletor.AppV.Components;
using appv::Ixletor.AppV.Features.Datenmeldung;
using appv::Ixletor.AppV.Features.SfrmAdresseVerwaltung;
using appv::Ixletor.AppV.Features.SfrmDrucken;
using appv::Ixletor.AppV.Features.SfrmSeniorVerwaltung;
using appv::Ixletor.AppV.Features.SfrmSeniorVerwaltung.Abwesenheit;
using appv::Ixletor.AppV.Features.SfrmSeniorVerwaltung.Adresse;
using appv::Ixletor.AppV.Features.SfrmSeniorVerwaltung.Belegung;
using appv::Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name;
using appv::Ixletor.AppV.Features.SfrmSeniorVerwaltung.Pflegestufe;
using Bunit;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Shared.Messages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Ixletor.Tests.App.AppTestContext;

namespace Ixletor.Tests.AppV;

/// <summary>The jobs of Ixletor.AppV through its real screens on the test database.</summary>
[Collection("ixletor_test")]
public class AppVJobTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact] // a new client from the name dialog; the main app hears of it
    public async Task Klient_anlegen_im_Namensdialog()
    {
        using var ctx = new AppVTestContext();
        var cut = ctx.Render<SfrmSeniorVerwaltungNameEditDialog>(p => p.Add(x => x.SeniorId, 0));
        var name = "Huber" + Guid.NewGuid().ToString("N")[..6];
        cut.WaitForElement("input[placeholder='Nachname']", Wait);
        // Found and fired on the renderer's thread, so a validation render in between cannot drop the handler.
        await cut.InvokeAsync(() => cut.Find("input[placeholder='Nachname']").Change(name));
        await cut.InvokeAsync(() => cut.Find("input[placeholder='Vorname']").Change("Anna"));
        await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Erstellen").Click());
        cut.WaitForAssertion(() => Assert.NotEmpty(ctx.Sent.OfType<KlientCreatedMsg>()), Wait);
        var created = ctx.Last<KlientCreatedMsg>();
        Assert.Equal(name, await Scalar<string>("SELECT Nachname FROM tblSenior WHERE SeniorID = @Id", new { created.Id }));
    }

    [Fact] // a birth date in the future neither locks the edit dialog nor stops its save
    public async Task Klient_bearbeiten_Geburtsdatum_in_Zukunft()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Zukunft");
        var cut = ctx.Render<SfrmSeniorVerwaltungNameEditDialog>(p => p.Add(x => x.SeniorId, id));
        cut.WaitForElement("input[type=date]", Wait).Change("2099-01-01");
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Speichern").Click();
        cut.WaitForAssertion(() => Assert.Equal(DialogResult.OK, ctx.Last<DialogCloseSelfMsg>().Result), Wait);
        Assert.Equal(new DateTime(2099, 1, 1), await Scalar<DateTime>("SELECT Geburtsdatum FROM tblSenior1 WHERE SeniorID = @id", new { id }));
    }

    [Fact] // the pencil of the group assignment opens the group edit dialog at its route
    public void Gruppen_bearbeiten_oeffnet_Dialog()
    {
        using var ctx = new AppVTestContext();
        var cut = ctx.Render<SfrmSeniorVerwaltungGruppeAssignDialog>(p => p.Add(x => x.SeniorId, 1));
        cut.WaitForElement("button[title='Gruppen bearbeiten']", Wait).Click();
        cut.WaitForAssertion(() => Assert.Equal(ctx.Services.GetRequiredService<NavigationManager>().BaseUri + "Klient/edit/Gruppe", ctx.Last<ShowUrlDialogMsg>().DialogUrl), Wait);
        // the same for the groups of an address
        var adresse = ctx.Render<SfrmBPersonVerwaltungGruppeAssignDialog>(p => p.Add(x => x.BpersonId, 1));
        adresse.WaitForElement("button[title='Gruppen bearbeiten']", Wait).Click();
        adresse.WaitForAssertion(() => Assert.EndsWith("/Adresse/edit/Gruppe", ctx.Last<ShowUrlDialogMsg>().DialogUrl), Wait);
    }

    [Fact] // the client's addresses
    public async Task Adressen_des_Klienten()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Adressen");
        var bperson = await Scalar<int>("INSERT INTO tblBezugspersonen (Nachname, Vorname) VALUES ('Maier', 'Josef') RETURNING BPersonID");
        await Scalar<int>("INSERT INTO tblSeniorBezugspersonen (SeniorID, BPersonID, Beziehung) VALUES (@id, @bperson, 'Sohn') RETURNING SeniorID", new { id, bperson });
        var cut = ctx.Render<SfrmSeniorVerwaltungAdresseView>(p => p.Add(x => x.SeniorId, id));
        // The view loads twice (initialisation and parameters), emptying the list in between: one snapshot is checked.
        cut.WaitForAssertion(() => Assert.Matches("Maier.*Sohn", cut.Markup.ReplaceLineEndings(" ")), Wait);
    }

    [Fact] // the client's stays, with the admissions grouped by number
    public async Task Belegung_des_Klienten()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Belegung");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@id, 1, '101', '2000012001', '20200101', '20201231', 1) RETURNING SeniorID", new { id });
        var cut = ctx.Render<SfrmSeniorVerwaltungBelegung>(p => p.Add(x => x.SeniorId, id));
        cut.WaitForAssertion(() => Assert.Matches("101.*01.01.2020", cut.Markup.ReplaceLineEndings(" ")), Wait);
    }

    [Fact] // a new absence from the dialog
    public async Task Abwesenheit_anlegen()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Abwesenheit");
        var cut = ctx.Render<SfrmSeniorVerwaltungAbwesenheitEditDialog>(p => p.Add(x => x.SeniorId, id).Add(x => x.AbwesenheitId, 0));
        cut.WaitForElement("input[type=text]", Wait).Input("Urlaub");
        // The browser's time input sends hours and minutes without seconds.
        await cut.InvokeAsync(() => cut.Find("input[type=time]").Change("13:05"));
        await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Speichern").Click());
        cut.WaitForAssertion(() => Assert.Equal(DialogResult.OK, ctx.Last<DialogCloseSelfMsg>().Result), Wait);
        Assert.Equal(new TimeSpan(13, 5, 0), await Scalar<TimeSpan>("SELECT CAST(VonDatum AS time) FROM tblSeniorAbwesenheit WHERE SeniorID = @id AND Status = 1", new { id }));
    }

    [Fact] // the care levels; "Neuer Eintrag" opens the edit dialog through the main app
    public async Task Einstufung_neu_oeffnet_Dialog()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Einstufung");
        var cut = ctx.Render<SfrmSeniorVerwaltungPflegestufeView>(p => p.Add(x => x.SeniorId, id));
        cut.WaitForAssertion(() => Assert.Contains("Keine Einstufung bisher erfasst.", cut.Markup), Wait);
        cut.FindAll("button").First(b => b.TextContent.Contains("Neuer Eintrag")).Click();
        cut.WaitForAssertion(() => Assert.EndsWith($"Klient/edit/Pflegestufe/{id}/0", ctx.Last<ShowUrlDialogMsg>().DialogUrl), Wait);
    }

    [Fact] // addresses with the same name are offered for merging
    public async Task Duplikate_gefunden()
    {
        using var ctx = new AppVTestContext();
        var name = "Dup" + Guid.NewGuid().ToString("N")[..6];
        var a = await Scalar<int>("INSERT INTO tblBezugspersonen (Nachname, Vorname) VALUES (@name, 'Eva') RETURNING BPersonID", new { name });
        var b = await Scalar<int>("INSERT INTO tblBezugspersonen (Nachname, Vorname, Ort) VALUES (@name, 'Eva', 'Dornbirn') RETURNING BPersonID", new { name });
        var cut = ctx.Render<SfrmBPersonDuplikat>(p => p.Add(x => x.PersonId, a));
        cut.WaitForAssertion(() => Assert.Contains("Dornbirn", cut.Markup), Wait);
    }

    [Fact] // a BIC typed in the address detail dialog is stored with the dialog
    public async Task BIC_im_Adressdialog_gespeichert()
    {
        using var ctx = new AppVTestContext();
        var id = await Scalar<int>("INSERT INTO tblBezugspersonen (Nachname, Vorname) VALUES ('Bank', 'Kasse') RETURNING BPersonID");
        await Scalar<int>("INSERT INTO tblBezugspersonKostenträgerInfo (BPersonID) VALUES (@id) RETURNING BPersonID", new { id });
        var cut = ctx.Render<SfrmBPersonDetailEditDialog>(p => p.Add(x => x.PersonId, id));
        cut.WaitForAssertion(() => cut.Find("input[onkeypress*=Bic]").Change("bkau at-ww"), Wait);
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Speichern").Click();
        cut.WaitForAssertion(() => Assert.Equal(DialogResult.OK, ctx.Last<DialogCloseSelfMsg>().Result), Wait);
        Assert.Equal("BKAUATWW", await Scalar<string>("SELECT BIC FROM tblBezugspersonKostenträgerInfo WHERE BPersonID = @id", new { id }));
    }

    [Fact] // client report preview: selection from the main app, report registered, PDF view opened as dialog
    public void Klientenliste_Vorschau()
    {
        using var ctx = new AppVTestContext { SelectedSeniors = [1] };
        var cut = ctx.Render<SfrmDruckenSenior>();
        // The screen re-renders while its lists load: an element found before that is retried.
        cut.WaitForAssertion(() => cut.FindAll("label.report-list__item").First(l => l.TextContent.Trim() == "Klientenliste").QuerySelector("input")!.Change("on"), Wait);
        cut.WaitForAssertion(() => cut.FindAll("button.td-btn").First(b => b.TextContent.Contains("Vorschau")).Click(), Wait);
        cut.WaitForAssertion(() => Assert.Matches(@"/Drucken/pdfShow/Report/[^{]+$", ctx.Last<ShowUrlDialogMsg>().DialogUrl), Wait);
    }

    [Fact] // address reports list the selected seniors' addresses; "auswählen" with no client selects no address,
           // and a page that was left no longer follows the client selection
    public async Task Adressberichte()
    {
        using var ctx = new AppVTestContext { SelectedSeniors = [1] };
        var cut = ctx.Render<SfrmDruckenBezugsperson>();
        cut.WaitForAssertion(() => Assert.Contains(ctx.Sent.OfType<ReturnDataMsg>(), m => m.Type == nameof(GetSelectedSeniorsMsg)), Wait);
        Assert.Contains("Adressenliste", cut.Markup);

        using var none = new AppVTestContext();
        var empty = none.Render<SfrmDruckenBezugsperson>();
        empty.WaitForAssertion(() => empty.InvokeAsync(() => empty.FindAll("button").First(b => b.TextContent == "auswählen").Click()).GetAwaiter().GetResult(), Wait);
        empty.WaitForAssertion(() => Assert.Empty(none.Last<SelectedAddrChangedMsg>().AddressIds), Wait);

        await ctx.DisposeComponentsAsync();
        var sent = ctx.Sent.Count;
        var bridge = (appv::Ixletor.AppV.Services.MainAppMessageService)ctx.Services.GetRequiredService<appv::Ixletor.AppV.Services.IMainAppMessageService>();
        await ctx.Renderer.Dispatcher.InvokeAsync(() => AppVTestContext.Answer(bridge, nameof(SelectedSeniorChangedMsg), new SelectedSeniorChangedMsg([1])));
        await Task.Delay(1000);
        Assert.DoesNotContain(ctx.Sent.Skip(sent), m => m is SelectedAddrChangedMsg);
    }

    [Fact] // occupancy reports: Ixletor.App's screen inside its dialog manager, as the page renders it; the list
           // of the "ausgewählte" clients takes the main app's selection
    public void Belegungsliste_der_ausgewaehlten_Klienten()
    {
        using var ctx = new AppVTestContext { SelectedSeniors = [1, 2] };
        var cut = ctx.Render<appv::Ixletor.AppV.Pages.Drucken.DruckenStation>();
        // The screen's period is set once it has loaded; a report with a period shows it.
        cut.WaitForAssertion(() => cut.FindAll("fluent-option").First(o => o.TextContent.Contains("Zimmerbelegungstage")).Click(), Wait);
        cut.WaitForAssertion(() => Assert.Contains("Zeitraum: 01.01.", cut.Markup), Wait);
        cut.FindAll("fluent-option").First(o => o.TextContent.Contains("Liste der Belegungen")).Click();
        // The page asks the main app after its first render; nothing renders on the answer.
        Assert.True(SpinWait.SpinUntil(() => ctx.Services.GetRequiredService<Ixletor.App.Services.StateContainer>().SeniorIds.Length == 2, Wait));
        cut.WaitForAssertion(() => cut.Find("button.tdbtn1:not([disabled])"), Wait);
        // The preview's click waits for its dialog to close; found and clicked on the renderer's thread.
        _ = cut.InvokeAsync(() => cut.Find("button.tdbtn1:not([disabled])").Click());
        var reports = ctx.Services.GetRequiredService<Dictionary<string, (ReportQueryContainer, DataContext)>>();
        cut.WaitForAssertion(() => Assert.Equal(new[] { 1, 2 }, reports.Values.Single().Item1.RptBelegungListe.SeniorIds), Wait);
    }

    [Fact] // Daten bearbeiten with the one Vodamep name of the seed shows the stay's stored admission data;
           // its discharge dialog opens at its route
    public async Task Daten_bearbeiten_zeigt_Aufnahmedaten()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Meldung");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@id, 1, '101', '2000012001', '20200101', '20201231', 1) RETURNING SeniorID", new { id });
        await Scalar<int>("INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum) VALUES (@id, 'Wohnform', 'ZuhauseAlleineLebend', '20200101', '20200101') RETURNING SeniorID", new { id });
        var edit = ctx.Render<DatenBearbeiten>(p => p.Add(x => x.SeniorId, id));
        edit.WaitForAssertion(() => Assert.Contains("zu Hause alleine lebend", edit.Markup), Wait);
        edit.FindAll(".td-section__head").First(h => h.TextContent.Contains("Daten der Entlassung")).QuerySelector("button")!.Click();
        edit.WaitForAssertion(() => Assert.Equal(ctx.Services.GetRequiredService<NavigationManager>().BaseUri + "Datenmeldung/EntlassungDialog", ctx.Last<ShowUrlDialogMsg>().DialogUrl), Wait);
    }

    [Fact] // a stay the Belegung dialog stores without an end (31.12.2077 23:59) counts as open
    public async Task Daten_bearbeiten_offene_Belegung_ohne_Entlassung()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Offen");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@id, 1, '101', '2000012002', '20261201', '20771231 23:59', 1) RETURNING SeniorID", new { id });
        var edit = ctx.Render<DatenBearbeiten>(p => p.Add(x => x.SeniorId, id));
        edit.WaitForAssertion(() => Assert.Contains("Die Belegung ist noch nicht beendet.", edit.Markup), Wait);
        Assert.DoesNotContain("31.12.2077", edit.Markup);
        // Another client's stays replace the stay of the one before.
        var other = await NewSenior("Anderer");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@other, 1, '102', '2000012006', '20261105', '20261110', 1) RETURNING SeniorID", new { other });
        edit.Render(p => p.Add(x => x.SeniorId, other));
        edit.WaitForAssertion(() => Assert.Contains("05.11.2026", edit.Markup), Wait);
        Assert.DoesNotContain("01.12.2026", edit.Markup);
    }

    [Fact] // entries that match no stay are reassigned to an open stay or deleted, and the screen follows each step
    public async Task Daten_bearbeiten_Eintraege_neu_zuordnen()
    {
        using var ctx = new AppVTestContext { DialogAnswer = DialogResult.Yes };
        var id = await NewSenior("Zuordnen");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@id, 1, '101', '2000012003', '20261201', '20771231 23:59', 1) RETURNING SeniorID", new { id });
        await Scalar<int>("INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum) VALUES (@id, 'Wohnform', 'ZuhauseAlleineLebend', '20261205', '20771231'), (@id, 'Entlassung.Wohin', 'NachhauseAlleine', '20261210', '20261210') RETURNING SeniorID", new { id });
        var edit = ctx.Render<DatenBearbeiten>(p => p.Add(x => x.SeniorId, id));
        AngleSharp.Dom.IElement Row(string ctlName) => edit.FindAll(".bz-row").First(r => r.QuerySelector(".bz-fname")!.TextContent == ctlName);
        // The screen re-renders as its queries come in: each button is found and clicked in one step on the renderer.
        void Click(Func<AngleSharp.Dom.IElement?> find) => edit.WaitForAssertion(() => edit.InvokeAsync(() => find()!.Click()).GetAwaiter().GetResult(), Wait);
        Click(() => edit.Find(".bz-bel-btn"));
        Assert.Equal("01.12.2026 –", string.Join(' ', edit.Find(".bz-bel-btn").TextContent.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)));
        Click(() => edit.FindAll(".bz-entry-btn").First(b => b.TextContent == "05.12.2026"));
        Click(() => Row("Wohnform").QuerySelector("button[title=Zuordnen]"));
        edit.WaitForAssertion(() => Assert.Equal(new[] { "10.12.2026" }, edit.FindAll(".bz-entry-btn").Select(b => b.TextContent)), Wait);
        Assert.Equal(new DateTime(2026, 12, 1), await Scalar<DateTime>("SELECT vonDatum FROM tblSenior2 WHERE SeniorID = @id AND ctlName = 'Wohnform'", new { id }));
        Click(() => edit.Find(".bz-entry-btn"));
        edit.WaitForAssertion(() => Assert.Null(Row("Entlassung.Wohin").QuerySelector("button[title=Zuordnen]")), Wait);
        Click(() => Row("Entlassung.Wohin").QuerySelector("button[title=Löschen]"));
        Click(() => edit.FindAll("button").First(b => b.TextContent == "Zur Eingabe der Daten"));
        edit.WaitForAssertion(() => Assert.Contains("Die Belegung ist noch nicht beendet.", edit.Markup), Wait);
    }

    [Fact] // an entry that a later entry of its field would overlap is not moved onto a closed stay, and the screen stays usable
    public async Task Daten_bearbeiten_Zuordnen_bei_spaeterem_Eintrag()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Spaeter");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@id, 1, '101', '2000012004', '20261201', '20261220', 1) RETURNING SeniorID", new { id });
        await Scalar<int>("INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum) VALUES (@id, 'Wohnform', 'ZuhauseAlleineLebend', '20261205', '20261210'), (@id, 'Wohnform', 'AmbulantBetreut', '20270105', '20771231') RETURNING SeniorID", new { id });
        var edit = ctx.Render<DatenBearbeiten>(p => p.Add(x => x.SeniorId, id));
        void Click(Func<AngleSharp.Dom.IElement?> find) => edit.WaitForAssertion(() => edit.InvokeAsync(() => find()!.Click()).GetAwaiter().GetResult(), Wait);
        Click(() => edit.Find(".bz-bel-btn"));
        Click(() => edit.FindAll(".bz-entry-btn").First(b => b.TextContent == "05.12.2026"));
        Click(() => edit.Find(".bz-row button[title=Zuordnen]"));
        edit.WaitForAssertion(() => Assert.Equal(new[] { "05.12.2026", "05.01.2027" }, edit.FindAll(".bz-entry-btn").Select(b => b.TextContent)), Wait);
        Assert.Equal(new DateTime(2026, 12, 5), await Scalar<DateTime>("SELECT min(vonDatum) FROM tblSenior2 WHERE SeniorID = @id", new { id }));
    }

    [Fact] // a new change entry dated back in the dialog is compared with the value in force on that date
    public async Task Daten_bearbeiten_Aenderung_mit_anderem_Datum()
    {
        using var ctx = new AppVTestContext();
        var id = await NewSenior("Aenderung");
        await Scalar<int>("INSERT INTO tblSeniorBelegung (SeniorID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, Nummer) VALUES (@id, 1, '101', '2000012005', '20260101', '20771231 23:59', 1) RETURNING SeniorID", new { id });
        await Scalar<int>("INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum) VALUES (@id, 'PflegegeldBezug', 'Ja', '20260301', '20771231'), (@id, 'PflegegeldBezug', 'Nein', '20260501', '20771231') RETURNING SeniorID", new { id });
        var cache = ctx.Services.GetRequiredService<Microsoft.Extensions.Caching.Memory.IMemoryCache>();
        ctx.OnUrlDialog = url =>
        {
            Assert.True(cache.TryGetValue(url.DialogId, out var data));
            var entry = (DialogChangeNewEntryComponent.RegisterContent)data!;
            (entry.Date, entry.PflegegeldBezug) = (new DateTime(2026, 4, 15), "Nein");
        };
        var edit = ctx.Render<DatenBearbeiten>(p => p.Add(x => x.SeniorId, id));
        edit.WaitForAssertion(() => edit.InvokeAsync(() => edit.FindAll("button").First(b => b.TextContent.Contains("Neuer Eintrag")).Click()).GetAwaiter().GetResult(), Wait);
        // The entry is stored once the dialog has closed.
        Assert.True(SpinWait.SpinUntil(() => Scalar<string>("SELECT WertText FROM tblSenior2 WHERE SeniorID = @id AND ctlName = 'PflegegeldBezug' AND vonDatum = '20260415'", new { id }).GetAwaiter().GetResult() == "Nein", Wait));
    }

    [Fact] // the send screen offers the check
    public void Datenmeldung_senden()
    {
        using var ctx = new AppVTestContext();
        var send = ctx.Render<appv::Ixletor.AppV.Pages.Datenmeldung.DatenmeldungSenden>();
        send.WaitForAssertion(() => Assert.Contains("Prüfen", send.Markup), Wait);
    }
}
