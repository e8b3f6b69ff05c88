/*
 * Adds and deletes tblSenior, tblPfleger and tblBezugspersonen records after checking the
 * logged-in user's permissions through the authentication state provider. Each operation opens a
 * unit of work from the data context and runs raw SQL through its GetTdLock2 helper, reading the
 * new identity right after each insert. Client addresses are the exception and are saved through
 * the unit of work's entity context. The add methods return the new id, or 0 when the permission
 * check fails. The methods that take a dialog service use it to report missing rights, to confirm
 * a deletion and to offer removal of orphaned addresses.
 */
using System.Threading.Tasks;
using System;
using Microsoft.AspNetCore.Components.Authorization;
using Ixletor.Db.Services;
using Ixletor.Shared;
using Ixletor.AppV.Services;
using Ixletor.AppV.Permissions;
using System.Data.Common;
using Dapper;
using Ixletor.Db.Models;
using System.Linq;
using Ixletor.AppV.Components;

namespace Ixletor.App.Legacy;

public class tdSQLBenutzer
{
    private readonly DataContext wf;
    private readonly AuthenticationStateProvider wg;
    private readonly Ixletor.Db.Services.ISettingService wh;

    public tdSQLBenutzer(DataContext dataContext, AuthenticationStateProvider authenticationStateProvider, Ixletor.Db.Services.ISettingService settingService)
    {
        this.wf = dataContext;
        this.wg = authenticationStateProvider;
        this.wh = settingService;
    }

    /// <summary>
    /// Inserts a tblSenior row and its tblSenior1 companion, plus a default address linked to it if
    /// the user may also edit addresses. It returns the new SeniorID, or 0 when the permission is
    /// missing, no identity comes back or the address gets no id.
    /// </summary>
    public async Task<int> tdAddKlient()
    {
        // check our login user has the permission
        if (!await wg.HasPermission("td231KlientÄndern")) return 0;
        // ExecuteAndGetId reads this variable when it is called, so it must hold the next
        // statement before each GetTdLock2 call that uses it.
        var strSQL = "";

        async Task<int?> ExecuteAndGetId(DbConnection con)
        {
            await con.ExecuteAsync(strSQL);
            // Falls back to @@Identity when SCOPE_IDENTITY() is null. An empty result gives null,
            // which the caller treats as failure.
            var res = await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID");
            return res.FirstOrDefault();
        }

        // create new senior, using the most common status as default
        using (var uow = await wf.GetUow())
        {
            // Picks the most frequent Status among rows without bit 2 and clears its two low bits.
            // For example, if Status 5 has the most rows, domStatus is 5 & ~3 = 4. Grouping uses
            // the full Status, so 4 and 5 are counted separately.
            strSQL = $"SELECT top 1 Status & ~3 as domStatus FROM tblSenior where Status & 2 = 0 GROUP BY STATUS ORDER BY count(SeniorID) desc";
            int? status = await uow.GetTdLock2<int?>(async (con) =>
            {
                var res = await con.QueryAsync(strSQL);
                return res.Select(x => (int?)x.domStatus).FirstOrDefault();
            });
            int statusDefault = status ?? 4; // no result --> use 4 = Vormerker


            strSQL = $"INSERT INTO tblSenior (Nachname, Vorname,Status) VALUES ('@Neu','@Neu',{statusDefault})";
            var senior_id = await uow.GetTdLock2<int?>(ExecuteAndGetId);

            // Stops before the tblSenior1 and address inserts when no identity was returned.
            if (!senior_id.HasValue) { return 0; }

            // tblSenior1 empty (except from seniorID)
            strSQL = $"INSERT INTO tblSenior1 (SeniorID) VALUES ({senior_id})";
            // The returned id is ignored here; the call only runs the insert.
            await uow.GetTdLock2<int?>(ExecuteAndGetId);


            // 2 insert address
            if (await wg.HasPermission("td211AdresseÄndern"))
            {
                // These tenant settings supply the default address fields for the new client.
                var db = await wh.EinstellungBasPar("EinstellungVerwaltungKlientenAdresse", tdcEinstellung.tdcTenant);

                var newBezPer = new TblBezugspersonen()
                {
                    Nachname = "@Neu",
                    Vorname = "@Neu",
                    BezugsTypId = 1
                };
                // Each of the six items is copied only when it is non-empty, so a missing item
                // leaves the entity's own value in place.
                string Anschrift = db.adhGetItem("Anschrift");
                if (!string.IsNullOrEmpty(Anschrift)) { newBezPer.Anschrift = Anschrift; }
                string Land = db.adhGetItem("Land");
                if (!string.IsNullOrEmpty(Land)) { newBezPer.Land = Land; }
                string Postleitzahl = db.adhGetItem("PLZ");
                if (!string.IsNullOrEmpty(Postleitzahl)) { newBezPer.Postleitzahl = Postleitzahl; }
                string Ort = db.adhGetItem("Ort");
                if (!string.IsNullOrEmpty(Ort)) { newBezPer.Ort = Ort; }
                string Feld1 = db.adhGetItem("Feld1");
                if (!string.IsNullOrEmpty(Feld1)) { newBezPer.Feld1 = Feld1; }
                string Feld2 = db.adhGetItem("Feld2");
                if (!string.IsNullOrEmpty(Feld2)) { newBezPer.Feld2 = Feld2; }
                uow.Context.TblBezugspersonens.Add(newBezPer);
                // Saving fills BpersonId. A value of 0 makes the method return 0 instead of the
                // SeniorID, even though the senior rows are already inserted.
                await uow.Context.SaveChangesAsync();
                int BPersonId = newBezPer.BpersonId;
                if (BPersonId == 0) { return 0; }

                // 3 add to senior - address connection
                strSQL = $"INSERT INTO tblSeniorBezugspersonen (SeniorID, BPersonID,Beziehung) VALUES ({senior_id},{BPersonId},'Adresse')";
                await uow.GetTdLock2<int?>(ExecuteAndGetId);

            }
            // Also reached when the address permission is missing, so the client is then created
            // without an address.
            return senior_id.GetValueOrDefault();
        }
    }

    /// <summary>
    /// Inserts a placeholder tblPfleger row and returns its identity. Despite its name, senior_id
    /// holds the new PflegerID.
    /// </summary>
    public async Task<int> tdAddPfleger(IDialogService dialogService)
    {
        string strSQL;
        // check our login user has the permission
        if (!await wg.HasPermission("td221MitarbeitÄndern"))
        {
            await dialogService.Show("Sie haben nicht die nötige Berechtigung, einen Mitarbeiter anzulegen!", Shared.Messages.DialogResult.OK);
            return 0;
        }

        using (var uow = await wf.GetUow())
        {
            strSQL = $"INSERT INTO tblPfleger (Nachname, Vorname) VALUES ('@Neu','@Neu')";
            int senior_id = await uow.GetTdLock2<int>(async (con) =>
            {
                await con.ExecuteAsync(strSQL);
                var res = await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID");
                if (res is null)
                {
                    return 0;
                }
                else
                {
                    return res.FirstOrDefault()!.Value;
                }
            });
            return senior_id;
        }
    }

    /// <summary>
    /// Asks for confirmation, then collects the addresses linked only to this tblPfleger row and
    /// runs procLöscheEintrag. If the procedure reports no message, it opens a dialog offering to
    /// delete those addresses.
    /// </summary>
    public async Task tdDeletePfleger(IDialogService dialogService, int id)
    {
        string strSQL;
        // check our login user has the permission
        if (!await wg.HasPermission("td221MitarbeitÄndern"))
        {
            await dialogService.Show("Sie haben nicht die nötige Berechtigung, einen Mitarbeiter zu löschen!", Shared.Messages.DialogResult.OK);
            return;
        }

        var res = await dialogService.Show("Wollen Sie diesen Datensatz wirklich löschen?", Shared.Messages.DialogResult.Yes | Shared.Messages.DialogResult.No);
        // Any answer other than Yes cancels before the database is touched.
        if (res != Shared.Messages.DialogResult.Yes) return;

        using (var uow = await wf.GetUow())
        {
            // first: we need all adresses, that are only connected to the pfleger to be deleted,
            // so this recordset is used to delete it
            strSQL = $"""
            SELECT sb.BPersonID FROM 
            (SELECT BPersonID FROM tblPflegerBezugspersonen WHERE PflegerID = {id}) sb 
            LEFT JOIN tblSeniorBezugspersonen bp ON sb.BPersonID = bp.BPersonID
            LEFT JOIN (SELECT BPersonID FROM tblPflegerBezugspersonen WHERE NOT PflegerID = {id}) sb1 
            ON sb.BPersonID = sb1.BPersonID 
            WHERE sb1.BPersonID is NULL AND bp.BPersonID is NULL
            """;

            var bpersons = await uow.GetTdLock2<int[]>(async (con) =>
            {
                var dynRes = await con.QueryAsync(strSQL);
                if (!dynRes.Any())
                {
                    // none ist good
                    return [];
                }
                return dynRes.Select(x => (int)x.BPersonID).ToArray();
            });

            // now delete it
            strSQL = $"""
            declare @m varchar(8000)
            exec procLöscheEintrag {id},'tblPfleger','PflegerID',@m output
            select @m as Res
            """;

            var l_m = await uow.GetTdLock2<string>(async (con) =>
            {
                var res = await con.QueryAsync<string>(strSQL);
                return res.FirstOrDefault();
            });

            // A non-empty message is shown and ends the method, so the address dialog is skipped.
            if (!string.IsNullOrEmpty(l_m))
            {
                await dialogService.Show(l_m, Shared.Messages.DialogResult.OK);
                return;
            }

            if (bpersons.Length == 0)
            {
                return;
            }

            // ask to delete unused addresses
            var sendInfoBPersons = new DialogComponentContent<AdressDeleteComponent>();
            // The dialog task is started without awaiting, the id list is then assigned to its
            // Content, and only after that is the task awaited.
            var t = dialogService.Show(sendInfoBPersons,
                Shared.Messages.DialogResult.None);

            sendInfoBPersons.Content.BPersonsToDeleteID = bpersons.ToList();
            await t;
        }
    }

    /// <summary>
    /// Inserts a placeholder tblBezugspersonen row with BezugsTypID 3 (tdAddKlient uses 1) and
    /// returns its identity. It returns 0 when the address permission is missing.
    /// </summary>
    public async Task<int> tdAddBperson(IDialogService dialogService)
    {
        string strSQL;

        // check Berechtigung
        if (!await wg.HasPermission("td211AdresseÄndern"))
        {
            await dialogService.Show("Sie haben nicht die nötige Berechtigung, eine Adresse anzulegen!", Shared.Messages.DialogResult.OK);
            return 0;
        }

        using (var uow = await wf.GetUow())
        {
            strSQL = $"INSERT INTO tblBezugspersonen (Nachname, Vorname,BezugsTypID) VALUES ('@Neu','@Neu',3)";
            var id = await uow.GetTdLock2<int>(async (con) =>
            {
                await con.ExecuteAsync(strSQL);
                var res = await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID");
                if (res is null)
                {
                    return 0;
                }
                else
                {
                    return res.FirstOrDefault()!.Value;
                }
            });
            return id;
        }
    }

}
