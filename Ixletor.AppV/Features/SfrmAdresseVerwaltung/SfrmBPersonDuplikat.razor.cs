/*
 * Finds other reference-person records whose first and last names match the person given by
 * PersonId, lists them, and lets the user switch to one or merge two records into one.
 * OnInitializedAsync gets the unit of work first, and OnParametersSetAsync then runs LoadData with
 * it; the list is drawn by BuildRenderTree. JoinEntries chooses which record survives by checking
 * both ids against billing items, asks for confirmation, and runs one SQL batch. That batch moves
 * references from the removed id to the kept id, fills empty fields, and deletes the removed
 * record. It then updates the selection service and reloads or switches the view.
 */
using System.Data.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Dapper;
using Ixletor.AppV.Services;
using Ixletor.Db.Services;
using Ixletor.Shared.Interfaces;
using Microsoft.AspNetCore.Http;
using Ixletor.Shared.Messages;
using Ixletor.Shared.Models;

namespace Ixletor.AppV.Features.SfrmAdresseVerwaltung;

public class SfrmBPersonDuplikat : ComponentBase
{
    /// <summary>
    /// Shared opening tag for every icon; each markup constant that uses it supplies its own shapes
    /// and the closing svg tag.
    /// </summary>
    private const string SvgOpen = "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\">";

    private const string HeaderMarkup = "<div class=\"px-2 pt-2 pb-1 flex items-center gap-[11px]\"><div class=\"td-vcard__icon\">" + SvgOpen
        + "<rect x=\"9\" y=\"9\" width=\"13\" height=\"13\" rx=\"2\"></rect> <path d=\"M5 15H4a2 2 0 0 1-2-2V4a2 2 0 0 1 2-2h9a2 2 0 0 1 2 2v1\"></path></svg></div> "
        + "<span class=\"td-vcard__title\">Mögliche Übereinstimmungen</span></div>";

    private const string TableHeadMarkup = "<thead><tr><th>Nachname</th> <th>Vorname</th> <th>Anschrift</th> <th></th></tr></thead> ";

    private const string EmptyAddressMarkup = "<span class=\"text-[var(--empty)]\">—</span>";

    private const string SwitchButtonMarkup = SvgOpen
        + "<path d=\"M16 3h5v5\"></path><path d=\"M21 3l-7 7\"></path><path d=\"M8 21H3v-5\"></path><path d=\"M3 21l7-7\"></path></svg> Wechseln ";

    private const string JoinButtonMarkup = SvgOpen
        + "<path d=\"M6 3v6a6 6 0 0 0 6 6 6 6 0 0 0 6-6V3\"></path><path d=\"M12 15v6\"></path><path d=\"M9 18l3 3 3-3\"></path></svg> Zusammenführen ";

    /// <summary>
    /// Shown in place of the table when the query returns no other matching records.
    /// </summary>
    private const string EmptyMarkup = "<div class=\"td-empty\"><div class=\"td-empty__icon\">" + SvgOpen
        + "<path d=\"M9 17H7A5 5 0 0 1 7 7h2\"></path><path d=\"M15 7h2a5 5 0 0 1 0 10h-2\"></path><line x1=\"8\" y1=\"12\" x2=\"16\" y2=\"12\"></line></svg></div> "
        + "<p class=\"td-empty__title\">Keine Übereinstimmungen</p> "
        + "<p class=\"td-empty__hint\">Es wurden keine passenden Adressen gefunden.</p></div>";

    [Parameter] public int PersonId { get; set; }
    [Inject] private DataContext dataContext { get; set; }
    [Inject] public IDialogService DialogService { get; set; }
    [Inject] private ISelectionService SelectionService { get; set; }
    private List<Entry> Entries { get; set; } = [];

    /// <summary>
    /// Set once in OnInitializedAsync and reused by every query and by the cache clear after a
    /// merge.
    /// </summary>
    private UnitOfWork _uow;
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Blazor runs OnInitializedAsync before the first OnParametersSetAsync, so the unit of
        // work exists before LoadData uses it; the null-coalescing assignment keeps an existing
        // instance.
        _uow ??= await dataContext.GetUow();
    }
    
    protected override async Task OnParametersSetAsync()
    {
        // Runs again whenever the parent passes a new PersonId, so the list always belongs to the
        // current person.
        await LoadData();
        await base.OnParametersSetAsync();
    }
    
    private async Task LoadData()
    {
        // A self-join pairs the given person (b1) with every other row (b) whose first and last
        // names LIKE-match, and excludes the person itself. Because LIKE is used, wildcard
        // characters stored in a name act as patterns.
        string strSQL = $"SELECT b.*, b1.BPersonID AS BPersonID_1 FROM dbo.tblBezugspersonen b INNER JOIN dbo.tblBezugspersonen b1 ON b.Vorname LIKE b1.Vorname AND b.Nachname LIKE b1.Nachname AND NOT (b.BPersonID = b1.BPersonID) Where b1.BPersonID = {PersonId}";
        Entries = await _uow.GetTdLock2<List<Entry>>(async con =>
        {
            var rows = await con.QueryAsync(strSQL);
            // Dapper returns dynamic rows, so each column is read by name and mapped into an
            // Entry; Id takes the matching record's own BPersonID.
            return rows.Select(x => new Entry
            {
                Nachname = x.Nachname,
                Vorname = x.Vorname,
                Anschrift = x.Anschrift,
                Postleitzahl = x.Postleitzahl,
                Ort = x.Ort,
                Id = x.BPersonID,
            }).ToList();
        });
        
        // LoadData is also called from the merge button's handler, and InvokeAsync makes sure the
        // re-render runs on the renderer's dispatcher.
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    private async Task JoinEntries(Entry entry)
    {
        var new_id = PersonId;
        var old_id = entry.Id;
        // The first attempt keeps the lower id and removes the higher. For example, PersonId 10
        // and entry 4 give new_id 4 and old_id 10.
        if (entry.Id < PersonId)
        {
            new_id = entry.Id;
            old_id = PersonId;
        }

        // Looks for any billing item of the record to be removed whose invoice or senior billing
        // item belongs to a settlement with the status bit of value 16 set. One such row is enough
        // to block removing that id.
        var strSQL = $@"SELECT top 1 bRP.BPersonID FROM 
        tblBezugspersonRechnungsPosten bRP LEFT JOIN tblRechnung r ON bRP.RechnungID = r.RechnungID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) ar ON r.AbrechnungID = ar.AbrechnungID 
        LEFT JOIN tblSeniorRechnungsPosten sRP ON bRP.SenRechnungsPostenID = sRP.SenRechnungspostenID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) aSRP ON sRP.AbrechnungID = aSRP.AbrechnungID 
        WHERE bPersonID = {old_id} AND not (aSRP.AbrechnungID is null and ar.AbrechnungID is null)";
        
        var   joinedEntriesOk = await _uow.GetTdLock2<bool>(
            async (DbConnection con) =>
            {
                var result = await con.QueryAsync(strSQL);
                // No row, or a null result, means old_id has no such items and may be removed.
                if (result == null || !result.Any())
                    return true;
                else 
                    return false;
            },null);

        if (!joinedEntriesOk)
        {
            // This is the reverse of the first choice, because the name query never returns the
            // same id twice. In the example above, the retry checks id 4 with the aim of keeping
            // 10.
            if (entry.Id <= PersonId)
            {
                old_id = entry.Id;
                new_id = PersonId;
            }
            else
            {
                new_id = entry.Id;
                old_id = PersonId;
            }
            strSQL = $@"SELECT top 1 bRP.BPersonID FROM 
        tblBezugspersonRechnungsPosten bRP LEFT JOIN tblRechnung r ON bRP.RechnungID = r.RechnungID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) ar ON r.AbrechnungID = ar.AbrechnungID 
        LEFT JOIN tblSeniorRechnungsPosten sRP ON bRP.SenRechnungsPostenID = sRP.SenRechnungspostenID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) aSRP ON sRP.AbrechnungID = aSRP.AbrechnungID 
        WHERE bPersonID = {old_id} AND not (aSRP.AbrechnungID is null and ar.AbrechnungID is null)";
            joinedEntriesOk = await _uow.GetTdLock2<bool>(
                async (DbConnection con) =>
                {
                    var result = await con.QueryAsync(strSQL);
                    if (result == null || !result.Any())
                        return true;
                    else 
                        return false;
                },null);
            
            // If both ids have such items, neither can be removed, so the merge stops with the
            // message shown.
            if (!joinedEntriesOk)
            {
                await DialogService.Show("Diese Datensätze können nicht zusammengeführt werden, weil für beide Rechnungsposten einer bereits abgeschlossenen Abrechnung vorhanden sind.",DialogResult.OK);
                return;
            }
        }

        // Deleting is permanent, so nothing is written unless the user answers Yes.
        var r = await DialogService.Show("Wollen Sie die beiden Datensätze wirklich zusammenführen? Ein Datensatz wird dadurch vollständig aus der Datenbank gelöscht!",
                DialogResult.Yes | DialogResult.No);

        if (r != DialogResult.Yes) return;

        // XACT_ABORT ON makes any runtime error roll back the whole named transaction, so the
        // batch applies either fully or not at all.
        strSQL = "SET XACT_ABORT ON BEGIN TRANSACTION T1 ";
        // These five updates point every reference to old_id in the related tables at new_id.
        strSQL = strSQL + "UPDATE tblPflegerBezugspersonen SET BPersonID = " + new_id + " WHERE BPersonID = " + old_id + " ";
        strSQL = strSQL + "UPDATE tblSeniorBezugspersonen SET BPersonID = " + new_id + " WHERE BPersonID = " + old_id + " ";
        strSQL = strSQL + "UPDATE tblSeniorHilfsmittel SET BPersonID = " + new_id + " WHERE BPersonID = " + old_id + " ";
        strSQL = strSQL + "UPDATE tblSeniorLeistungKTräger SET BPersonID = " + new_id + " WHERE BPersonID = " + old_id + " ";
        strSQL = strSQL + "UPDATE tblBezugspersonRechnungsPosten SET BPersonID = " + new_id + " WHERE BPersonID = " + old_id + " ";
        // The LEFT JOIN with the IS NULL test copies only group memberships that new_id does not
        // already have, so no duplicate pair is inserted.
        strSQL = strSQL + "INSERT INTO tblBezugspersonGruppe(BPersonID, GruppeBPersonID) select " + new_id + ",bAlt.GruppeBPersonID from tblBezugspersonGruppe bAlt LEFT JOIN (SELECT * FROM tblBezugspersonGruppe WHERE BPersonID = " + new_id + ") bNeu ON bAlt.GruppeBPersonID = bNeu.GruppeBPersonID WHERE bAlt.BPersonID = " + old_id + " And bNeu.BPersonID Is Null ";
        // Copies contacts of old_id unless new_id already has a non-empty contact whose label and
        // value LIKE-match.
        strSQL = strSQL + "INSERT INTO tblBezugspersonKontakt(BPersonID, Bezeichnung, Kontakt) select " + new_id + ",bAlt.Bezeichnung, bAlt.Kontakt from tblBezugspersonKontakt bAlt LEFT JOIN (SELECT * FROM tblBezugspersonKontakt WHERE BPersonID = " + new_id + " AND len(coalesce(Kontakt,'')) > 0) bNeu ON bAlt.Bezeichnung like bNeu.Bezeichnung AND bAlt.Kontakt like bNeu.Kontakt WHERE bAlt.BPersonID = " + old_id + " And bNeu.BPersonID Is Null ";
        // COALESCE keeps each value of the kept record and fills only its nulls from the removed
        // one. The join also requires matching names, so no fields are filled if the names no
        // longer match.
        strSQL = strSQL + "UPDATE neu SET Anrede=COALESCE(neu.Anrede,alt.Anrede),Titel=COALESCE(neu.Titel,alt.Titel), Feld1=COALESCE(neu.Feld1,alt.Feld1),Feld2=COALESCE(neu.Feld2,alt.Feld2), Anschrift=COALESCE(neu.Anschrift,alt.Anschrift),Postleitzahl=COALESCE(neu.Postleitzahl,alt.Postleitzahl), Ort=COALESCE(neu.Ort,alt.Ort),Land=COALESCE(neu.Land,alt.Land), Notizen=COALESCE(neu.Notizen,alt.Notizen),BezugsTypID=COALESCE(neu.BezugsTypID,alt.BezugsTypID) FROM tblBezugspersonen neu INNER JOIN tblBezugspersonen alt ON neu.Nachname like alt.Nachname AND neu.Vorname like alt.Vorname WHERE neu.BPersonID = " + new_id + " And alt.BPersonID = " + old_id + " ";
        // If the kept id already has cost-bearer info, its null columns are filled from the old
        // row; otherwise the old row's values are copied under new_id.
        strSQL = strSQL + "IF exists(select * from tblBezugspersonKostenträgerInfo where bpersonid = " + new_id + ")UPDATE neu SET KontoID=COALESCE(neu.KontoID,alt.KontoID),BLZ=COALESCE(neu.BLZ,alt.BLZ),Bank=COALESCE(neu.Bank,alt.Bank),KontoNr=COALESCE(neu.KontoNr,alt.KontoNr),KTNummer=COALESCE(neu.KTNummer,alt.KTNummer),[UID]=COALESCE(neu.[UID],alt.[UID]),Code1=COALESCE(neu.Code1,alt.Code1),IBAN=COALESCE(neu.IBAN,alt.IBAN),BIC=COALESCE(neu.BIC,alt.BIC)FROM tblBezugspersonKostenträgerInfo neu CROSS JOIN tblBezugspersonKostenträgerInfo alt WHERE neu.BPersonID = " + new_id + " AND  alt.BpersonID = " + old_id + " Else Insert tblBezugspersonKostenträgerInfo(BPersonID, KontoID, BLZ, Bank, KontoNr, KTNummer, [UID], Code1, IBAN, BIC) SELECT " + new_id + ", KontoID, BLZ, Bank, KontoNr, KTNummer, [UID], Code1, IBAN, BIC FROM tblBezugspersonKostenträgerInfo WHERE BPersonID = " + old_id;
        strSQL = strSQL + "DELETE tblBezugspersonen where BpersonID = " + old_id;
        strSQL = strSQL + " COMMIT TRANSACTION T1";
        
        await _uow.GetTdLock2<bool>(async (DbConnection con) =>
        {
            var result = await con.QueryAsync(strSQL);
            return true;
        },null);
        
        // Drops cached data from the unit of work so later reads do not show the removed record.
        _uow.ClearCache();

        // The removed id must leave the address selection because its record no longer exists.
        await SelectionService.RemoveEntryFromSelection(SelectionType.Address, old_id);

        // If the person on display was the one removed, the selection moves to the kept record.
        // Otherwise the current person stays, and reloading drops the merged entry from the list.
        if (old_id == PersonId)
        {
            await SelectionService.SetSelectedAddressIdsAsync([new_id]);
        } else
            await LoadData();
        
        await DialogService.Show("Die Datensätze wurden zusammengeführt! Überprüfen Sie die Korrektheit der Daten.",DialogResult.OK);
    }

    private async Task ChangeToBPerson(Entry entry)
    {
        // Switching is left entirely to the selection service; this component only passes the
        // chosen id.
        await SelectionService.ChangeToAddress(entry.Id);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The header is drawn in both cases, before the check for an empty list.
        builder.AddMarkupContent(0, HeaderMarkup);

        if (!Entries.Any())
        {
            // Sequence number 44 is unused elsewhere, so the diffing algorithm keeps this branch
            // apart from the table.
            builder.AddMarkupContent(44, EmptyMarkup);
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "overflow-auto");
        builder.OpenElement(3, "table");
        builder.AddAttribute(4, "class", "td-table");
        builder.AddMarkupContent(5, TableHeadMarkup);
        builder.OpenElement(6, "tbody");

        // Each row reuses the same sequence numbers, as Blazor expects for loop bodies. Each click
        // lambda captures that iteration's own entry, so every button acts on its own row.
        foreach (var entry in Entries)
        {
            var address = FormatAddress(entry);
            var initials = GetInitials(entry);

            builder.OpenElement(7, "tr");

            builder.OpenElement(8, "td");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "flex items-center gap-[11px]");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "td-avatar w-8 h-8 flex-none");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "text-xs");
            builder.AddContent(15, initials);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, " ");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "text-sm font-semibold");
            builder.AddContent(19, entry.Nachname);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(20, " ");
            builder.OpenElement(21, "td");
            builder.AddAttribute(22, "class", "text-sm");
            builder.AddContent(23, entry.Vorname);
            builder.CloseElement();

            builder.AddMarkupContent(24, " ");
            builder.OpenElement(25, "td");
            // Blank addresses show a dash placeholder instead of an empty cell.
            if (!string.IsNullOrWhiteSpace(address))
            {
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "class", "text-[13px] text-[var(--value)]");
                builder.AddContent(28, address);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(29, EmptyAddressMarkup);
            }
            builder.CloseElement();

            builder.AddMarkupContent(30, " ");
            builder.OpenElement(31, "td");
            builder.AddAttribute(32, "class", "actions");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "flex gap-2 justify-end flex-nowrap");

            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "class", "td-btn td-btn--ghost td-btn--sm");
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeToBPerson(entry)));
            builder.AddMarkupContent(38, SwitchButtonMarkup);
            builder.CloseElement();

            builder.AddMarkupContent(39, " ");
            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "class", "td-btn td-btn--soft td-btn--sm");
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => JoinEntries(entry)));
            builder.AddMarkupContent(43, JoinButtonMarkup);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private static string FormatAddress(Entry entry)
    {
        // Postcode and place are joined with a space, then joined to the street with " · ", and
        // blank parts are skipped at each step. For example, Anschrift "A", Postleitzahl "P" and
        // Ort "O" give "A · P O"; with only Ort "O" the result is "O".
        var place = string.Join(" ", new[] { entry.Postleitzahl, entry.Ort }.Where(s => !string.IsNullOrWhiteSpace(s)));
        return string.Join(" · ", new[] { entry.Anschrift, place }.Where(s => !string.IsNullOrWhiteSpace(s)));
    }

    private static string GetInitials(Entry entry)
    {
        // Last name comes first, then first name. A last name starting with "b" and a first name
        // starting with "a" give "BA"; null or empty names contribute nothing, so the result may
        // be empty.
        var first = entry.Nachname?.Length > 0 ? entry.Nachname.Substring(0, 1) : "";
        var second = entry.Vorname?.Length > 0 ? entry.Vorname.Substring(0, 1) : "";
        return (first + second).ToUpper();
    }

    /// <summary>
    /// Row model for the list, filled only from the columns that LoadData maps.
    /// </summary>
    private class Entry
    {
        public int Id { get; set; }
        public string Nachname { get; set; }
        public string Vorname { get; set; }
        public string Anschrift { get; set; }
        public string Postleitzahl { get; set; }
        public string Ort { get; set; }
    }
}
