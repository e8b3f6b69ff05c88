/*
 * Finds other reference-person records whose first and last names match the currently selected
 * person, lists them, and lets the user open one or merge it into the selected person. Loading
 * runs at initialization and again whenever the shared state container reports a PersonId change.
 * A merge first picks which id survives, checking that the record to be deleted has no invoice
 * items tied to a billing with Status bit 16 set. After confirmation, one SQL batch repoints all
 * references to the surviving id, copies data the survivor lacks and deletes the other row, after
 * which caches, the selection list and the shown state are refreshed.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using OneOf.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Legacy;
using Ixletor.App.Services;
using Ixletor.Db.Repositories;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmAdresseVerwaltung
{
    public partial class SfrmBPersonDuplikat : StateFullComponentBase
    {
        #region Fields, Properties

        /// <summary>
        /// Unit of work shared by every query here; obtained once during initialization and reused.
        /// </summary>
        UnitOfWork _uow;

        [Inject]
        DataContext dataContext { get; set; }

        [Inject]
        public frmPersonAuswahl frmPersonAuswahl { get; set; }

        [CascadingParameter]
        public IDialogManager DialogManager { get; set; }

        /// <summary>
        /// Duplicate candidates shown by the component; empty until the first load finishes.
        /// </summary>
        List<Entry> Entries { get; set; } = [];

        #endregion

        #region Lifecycle

        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The unit of work must exist before LoadData runs, since every query goes through it.
            _uow ??= await dataContext.GetUow();
            await LoadData();
        }

        #endregion

        #region StateContainerPropertyChanged

        protected override void stateContainerPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected person needs a new duplicate search; other state
            // changes just pass to the base handler.
            if (e.PropertyName == "PersonId")
            {
                LoadData();
            }
            base.stateContainerPropertyChanged(sender, e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reloads Entries for stateContainer.PersonId and asks the component to re-render.
        /// </summary>
        private async Task LoadData()
        {
            var personId = stateContainer.PersonId;
            // Self-join: b1 is the selected person and b every other row whose names match by
            // LIKE, so wildcard characters in a stored name act as patterns. Only b's columns are
            // projected into entries, so Id is the duplicate's id, not the selected one.
            var strSQL = @"SELECT b.*, b1.BPersonID AS BPersonID_1 FROM dbo.tblBezugspersonen b INNER JOIN
                                            dbo.tblBezugspersonen b1 ON b.Vorname LIKE b1.Vorname AND b.Nachname LIKE b1.Nachname AND 
                                            NOT (b.BPersonID = b1.BPersonID)
                                            Where b1.BPersonID = @PersonId";
            var entries = await _uow.GetTdLock2(async con =>
            {
                var entities = await con.QueryAsync(strSQL, new { PersonId = personId });
                return entities.Select(x => new Entry
                {
                    Nachname = x.Nachname,
                    Vorname = x.Vorname,
                    Anschrift = x.Anschrift,
                    Postleitzahl = x.Postleitzahl,
                    Ort = x.Ort,
                    Id = x.BPersonID
                }).ToList();
            });
            Entries = entries;

            // Marshals the render request onto the component's dispatcher, because this method is
            // also started from the property-changed handler.
            await InvokeAsync(() => { StateHasChanged(); });
        }

        /// <summary>
        /// Merges the selected person and the given duplicate into one record. It prefers keeping
        /// the smaller id. For example, with PersonId 40 and entry.Id 12, new_id is 12 and old_id
        /// is 40.
        /// </summary>
        private async Task JoinEntries(Entry entry)
        {
            var new_id = stateContainer.PersonId;
            var old_id = entry.Id;
            if (entry.Id < stateContainer.PersonId)
            {
                new_id = entry.Id;
                old_id = stateContainer.PersonId;
            }
            // Looks for any invoice item of old_id whose own invoice, or linked senior invoice
            // item, belongs to a billing with Status bit 16 set. Finding one blocks deleting that
            // id.
            var strSQL = @$"SELECT top 1 bRP.BPersonID FROM 
        tblBezugspersonRechnungsPosten bRP LEFT JOIN tblRechnung r ON bRP.RechnungID = r.RechnungID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) ar ON r.AbrechnungID = ar.AbrechnungID 
        LEFT JOIN tblSeniorRechnungsPosten sRP ON bRP.SenRechnungsPostenID = sRP.SenRechnungspostenID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) aSRP ON sRP.AbrechnungID = aSRP.AbrechnungID 
        WHERE bPersonID = @OldId AND not (aSRP.AbrechnungID is null and ar.AbrechnungID is null)";

            var result = await _uow.GetTdLock2(async con =>
            {
                var exists = await con.QueryAsync(strSQL, new { OldId = old_id });
                if (exists == null || !exists.Any())
                    return true;

                return false;
            });
            // The preferred deletion is blocked, so the roles are reversed and the other id is
            // checked. In the example, 12 <= 40 gives old_id 12 and new_id 40.
            if (!result)
            {
                if (entry.Id <= stateContainer.PersonId)
                {
                    old_id = entry.Id;
                    new_id = stateContainer.PersonId;
                }
                else
                {
                    new_id = entry.Id;
                    old_id = stateContainer.PersonId;
                }
                strSQL = @$"SELECT top 1 bRP.BPersonID FROM 
        tblBezugspersonRechnungsPosten bRP LEFT JOIN tblRechnung r ON bRP.RechnungID = r.RechnungID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) ar ON r.AbrechnungID = ar.AbrechnungID 
        LEFT JOIN tblSeniorRechnungsPosten sRP ON bRP.SenRechnungsPostenID = sRP.SenRechnungspostenID 
        LEFT JOIN (SELECT * FROM tblAbrechnung WHERE Status & 16=16) aSRP ON sRP.AbrechnungID = aSRP.AbrechnungID 
        WHERE bPersonID = @OldId AND not (aSRP.AbrechnungID is null and ar.AbrechnungID is null)";
                var result2 = await _uow.GetTdLock2(async con =>
                {
                    var exists = await con.QueryAsync(strSQL, new { OldId = old_id });
                    if (exists == null || !exists.Any())
                        return true;

                    return false;
                });

                // Both ids have such invoice items, so neither record may be deleted and the merge
                // stops before asking the user.
                if (!result2)
                {
                    await DialogManager.Show("Diese Datensätze können nicht zusammengeführt werden, weil für beide Rechnungsposten einer bereits abgeschlossenen Abrechnung vorhanden sind.", DialogResult.ok);
                    return;
                }
            }

            var res = await DialogManager.Show("Wollen Sie die beiden Datensätze wirklich zusammenführen? Ein Datensatz wird dadurch vollständig aus der Datenbank gelöscht!", DialogResult.noYes);
            if (res != DialogResult.yes)
            {
                return;
            }

            // XACT_ABORT makes any runtime error in the batch roll back the whole transaction, so
            // a failing statement cannot leave references half moved with the old row still
            // present.
            strSQL = @$"SET XACT_ABORT ON BEGIN TRANSACTION T1 ";

            strSQL += @$"UPDATE tblPflegerBezugspersonen SET BPersonID = @NewId WHERE BPersonID = @OldId ";
            strSQL += @$"UPDATE tblSeniorBezugspersonen SET BPersonID = @NewId WHERE BPersonID = @OldId ";

            strSQL += @$"UPDATE tblSeniorHilfsmittel SET BPersonID = @NewId WHERE BPersonID = @OldId ";
            strSQL += @$"UPDATE tblSeniorLeistungKTräger SET BPersonID = @NewId WHERE BPersonID = @OldId ";

            strSQL += @$"UPDATE tblBezugspersonRechnungsPosten SET BPersonID = @NewId WHERE BPersonID = @OldId ";

            // Copies group links of the old id that the new id does not already have, which avoids
            // duplicate group rows.
            strSQL += @$"INSERT INTO tblBezugspersonGruppe(BPersonID, GruppeBPersonID) select @NewId,bAlt.GruppeBPersonID from tblBezugspersonGruppe bAlt " +
                      @$"LEFT JOIN (SELECT * FROM tblBezugspersonGruppe WHERE BPersonID = @NewId) bNeu ON bAlt.GruppeBPersonID = bNeu.GruppeBPersonID WHERE bAlt.BPersonID = @OldId " +
                      @$"And bNeu.BPersonID Is Null ";

            // Copies contacts unless the new id already has a non-empty contact matching both
            // Bezeichnung and Kontakt by LIKE.
            strSQL += @$"INSERT INTO tblBezugspersonKontakt(BPersonID, Bezeichnung, Kontakt) select @NewId,bAlt.Bezeichnung, bAlt.Kontakt from tblBezugspersonKontakt bAlt " +
                      @$"LEFT JOIN (SELECT * FROM tblBezugspersonKontakt WHERE BPersonID = @NewId AND len(coalesce(Kontakt,'')) > 0) bNeu ON bAlt.Bezeichnung like bNeu.Bezeichnung AND bAlt.Kontakt like bNeu.Kontakt WHERE bAlt.BPersonID = @OldId " +
                      @$"And bNeu.BPersonID Is Null ";

            // Fills only the new record's NULL fields from the old one. The join also requires
            // matching names, so if they no longer match, no field is filled.
            strSQL += @$"UPDATE neu SET Anrede=COALESCE(neu.Anrede,alt.Anrede),Titel=COALESCE(neu.Titel,alt.Titel), Feld1=COALESCE(neu.Feld1,alt.Feld1),Feld2=COALESCE(neu.Feld2,alt.Feld2), " +
                      @$"Anschrift=COALESCE(neu.Anschrift,alt.Anschrift),Postleitzahl=COALESCE(neu.Postleitzahl,alt.Postleitzahl), Ort=COALESCE(neu.Ort,alt.Ort),Land=COALESCE(neu.Land,alt.Land), " +
                      @$"Notizen=COALESCE(neu.Notizen,alt.Notizen),BezugsTypID=COALESCE(neu.BezugsTypID,alt.BezugsTypID) " +
                      @$"FROM tblBezugspersonen neu INNER JOIN tblBezugspersonen alt ON neu.Nachname like alt.Nachname AND neu.Vorname like alt.Vorname " +
                      @$"WHERE neu.BPersonID = @NewId And alt.BPersonID = @OldId ";

            // Merges payer data column by column when the new id already has a row. Otherwise it
            // copies the old id's row or rows under the new id.
            strSQL += @$"IF exists(select * from tblBezugspersonKostenträgerInfo where bpersonid = @NewId)" +
                      @$"UPDATE neu SET KontoID=COALESCE(neu.KontoID,alt.KontoID),BLZ=COALESCE(neu.BLZ,alt.BLZ),Bank=COALESCE(neu.Bank,alt.Bank),KontoNr=COALESCE(neu.KontoNr,alt.KontoNr),KTNummer=COALESCE(neu.KTNummer,alt.KTNummer)," +
                      @$"[UID]=COALESCE(neu.[UID],alt.[UID]),Code1=COALESCE(neu.Code1,alt.Code1),IBAN=COALESCE(neu.IBAN,alt.IBAN),BIC=COALESCE(neu.BIC,alt.BIC)" +
                      @$"FROM tblBezugspersonKostenträgerInfo neu CROSS JOIN tblBezugspersonKostenträgerInfo alt WHERE neu.BPersonID = @NewId AND  alt.BpersonID = @OldId Else " +
                      @$"Insert tblBezugspersonKostenträgerInfo(BPersonID, KontoID, BLZ, Bank, KontoNr, KTNummer, [UID], Code1, IBAN, BIC) " +
                      @$"SELECT @NewId, KontoID, BLZ, Bank, KontoNr, KTNummer, [UID], Code1, IBAN, BIC " +
                      @$"FROM tblBezugspersonKostenträgerInfo WHERE BPersonID = @OldId ";

            // The old record is deleted last, after every reference to it has been moved.
            strSQL += @$"DELETE tblBezugspersonen where BpersonID = @OldId";

            strSQL += @$" COMMIT TRANSACTION T1";

            var result3 = await _uow.GetTdLock2(async con =>
            {
                var exists = await con.QueryAsync(strSQL, new { NewId = new_id, OldId = old_id });
                return true;
            });
            // Cached data may still hold the deleted id, so it is cleared before anything reloads.
            _uow.ClearCache();

            await frmPersonAuswahl.fillListView();

            // If the selected person was the deleted one, selecting new_id triggers the
            // property-changed handler, which reloads. Otherwise the list is reloaded directly.
            if (old_id == stateContainer.PersonId)
                await stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PersonId, new_id));
            else
                await LoadData();

            await DialogManager.Show("Die Datensätze wurden zusammengeführt! Überprüfen Sie die Korrektheit der Daten.");
        }

        /// <summary>
        /// Switches the view to the chosen duplicate. The content key is set before PersonId, so
        /// the PersonId change is reported after the view switch.
        /// </summary>
        private async Task ChangeToBPerson(Entry entry)
        {
            await stateContainer.Apply(SetPropertyAction.Create<string>(x => x.ContentKey, "bbear"));
            await stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PersonId, entry.Id));
        }
        #endregion

        #region Nested types

        /// <summary>
        /// Row shown for one duplicate candidate, filled from the dynamic Dapper rows in LoadData.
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

        #endregion
    }
}
