/*
 * Creates and deletes client, employee and address records, and each action first checks a named
 * permission through the authentication state provider. Each method opens one unit of work from
 * the data context and runs its SQL through that unit's GetTdLock2 callback, where Dapper executes
 * on the supplied connection. New rows start with the literal name '@Neu'. The add methods return
 * the new key, or 0 when the permission is missing or no key comes back. Deleting an employee can
 * end in a dialog that offers to remove addresses that nothing else references.
 */
using System.Data;
using Dapper;
using Microsoft.AspNetCore.Components.Authorization;
using Ixletor.App.Components;
using Ixletor.App.Permissions;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Legacy
{

    public class tdSQLBenutzer
    {

        private DataContext dataContext;

        AuthenticationStateProvider authenticationStateProvider;
        private readonly ISettingService settingService;

        public tdSQLBenutzer(
            DataContext dataContext,
            AuthenticationStateProvider authenticationStateProvider, ISettingService settingService)
        {
            this.dataContext = dataContext;
            this.authenticationStateProvider = authenticationStateProvider;
            this.settingService = settingService;
        }

        /// <summary>
        /// Returns the new SeniorID. It returns 0, without showing any dialog, when the client
        /// permission is missing, when no identity comes back or when the address row gets no key.
        /// </summary>
        public async Task<int> tdAddKlient()
        {
            if (!await authenticationStateProvider.HasPermission("td231KlientÄndern"))
            {
                return 0;
            }


            using var uow = await dataContext.GetUow();

            //falls es ein Kinder-Transdok ist nehmen wir als Default-Status Kinderbetreuung sonst 'noch nicht Betreut'
            string strSQL = "SELECT top 1 Status & ~3 as domStatus FROM tblSenior where Status & 2 = 0 GROUP BY STATUS ORDER BY count(SeniorID) desc";
            // The query picks the most frequent Status among seniors with bit 2 clear and then
            // clears bits 1 and 2. For example, a most common Status of 5 yields 5 & ~3 = 4. When
            // no such senior exists, the default 4 stays.
            var dbStatus = await uow.GetTdLock2<int?>(async con =>
            {
                var res = await con.QueryAsync(strSQL);
                return res.Select(x => (int?)x.domStatus).FirstOrDefault();
            });
            int status = 4;
            if (dbStatus.HasValue) status = dbStatus.Value;

			// The quoted '@Neu' values are literal text, not parameters; only @status is bound
			// from the anonymous object.
			strSQL = "INSERT INTO tblSenior (Nachname, Vorname,Status) VALUES ('@Neu','@Neu',@status)";

			// The insert and the identity query share one callback on the same connection, so
			// SCOPE_IDENTITY refers to this insert, with @@Identity as the fallback when it is
			// null.
			var senior_id = await uow.GetTdLock2<int?>(async con =>
				{
					_ = await con.ExecuteAsync(strSQL, new { status });
					var senior_id = (await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID")).FirstOrDefault();
					return senior_id;
				});

			if (!senior_id.HasValue) return 0;

			// A companion tblSenior1 row is keyed by the same SeniorID; the identity returned for
			// it is discarded.
			strSQL = "INSERT INTO tblSenior1 (SeniorID) VALUES (@seniorId)";
			_ = await uow.GetTdLock2<int?>(async con =>
			{
				_ = await con.ExecuteAsync(strSQL, new { seniorId = senior_id });
				return (await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID")).FirstOrDefault();
			});

			//Adress-Eintrag kann abgestellt werden
			if (await authenticationStateProvider.HasPermission("td211AdresseÄndern"))
			{
				// Default address values come from the administration setting. Each one is copied
				// only when it is non-empty; otherwise the entity keeps its own value.
				var einstellung = await settingService.EinstellungBasPar("EinstellungVerwaltungKlientenAdresse", tdcEinstellung.basParType);
				var newBezPer = new TblBezugspersonen { };
				newBezPer.Nachname = "@Neu";
				newBezPer.Vorname = "@Neu";
				newBezPer.BezugsTypId = 1; //Adressentyp "Adresse"
				var anschrift = einstellung.adhGetItem("Anschrift");
				if (!string.IsNullOrEmpty(anschrift))
				{
					newBezPer.Anschrift = anschrift;
				}
				var land = einstellung.adhGetItem("Land");
				if (!string.IsNullOrEmpty(land))
				{
					newBezPer.Land = land;
				}
				var pln = einstellung.adhGetItem("PLZ");
				if (!string.IsNullOrEmpty(pln))
				{
					newBezPer.Postleitzahl = pln;
				}
				var ort = einstellung.adhGetItem("Ort");
				if (!string.IsNullOrEmpty(ort))
				{
					newBezPer.Ort = ort;
				}
				var feld1 = einstellung.adhGetItem("Feld1");
				if (!string.IsNullOrEmpty(feld1))
				{
					newBezPer.Feld1 = feld1;
				}
				var feld2 = einstellung.adhGetItem("Feld2");
				if (!string.IsNullOrEmpty(feld2))
				{
					newBezPer.Feld2 = feld2;
				}

				// The address is saved through the EF context rather than Dapper, and
				// SaveChangesAsync fills BpersonId with the generated key. If it is still 0
				// afterwards, the method returns 0.
				uow.Context.TblBezugspersonens.Add(newBezPer);
				await uow.Context.SaveChangesAsync();

				var bpersonID = newBezPer.BpersonId;

				if (bpersonID == 0) { return 0; }
				// Links the new address to the client with the relation 'Adresse'.
				strSQL = "INSERT INTO tblSeniorBezugspersonen (SeniorID, BPersonID,Beziehung) VALUES (@seniorId,@bpersonID,'Adresse')";
				_ = await uow.GetTdLock2<int?>(async con =>
					{
						_ = await con.ExecuteAsync(strSQL, new { seniorId = senior_id, bpersonID });
						return (await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID")).FirstOrDefault();
					});
			}
			return senior_id.GetValueOrDefault();

		}

		/// <summary>
		/// Unlike tdAddKlient, this method reports a missing permission in a dialog before
		/// returning 0.
		/// </summary>
		public async Task<int> tdAddPfleger(IDialogManager dialogManager)
		{
			string strSQL;


			if (!await authenticationStateProvider.HasPermission("td221MitarbeitÄndern"))
			{
				await dialogManager.Show("Sie haben nicht die nötige Berechtigung, einen Mitarbeiter anzulegen!", DialogResult.ok);
				return 0;
			}


			using var uow = await dataContext.GetUow();
			strSQL = "INSERT INTO tblPfleger (Nachname, Vorname) VALUES ('@Neu','@Neu')";


			// The insert and the identity query run in one callback, so SCOPE_IDENTITY refers to
			// the new tblPfleger row.
			var returnValue = await uow.GetTdLock2<int>(async con =>
			{
				_ = await con.ExecuteAsync(strSQL);
				var res = await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID");
				if (res == null) return 0;
				return res.FirstOrDefault()!.Value;
			});
			return returnValue;
		}

		/// <summary>
		/// Deletion needs the employee permission and a yes in the confirmation; any other answer
		/// to the noYes dialog leaves the data untouched.
		/// </summary>
		public async Task tdDeletePfleger(IDialogManager dialogManager, int id)
		{
			string strSQL;

			if (!await authenticationStateProvider.HasPermission("td221MitarbeitÄndern"))
			{
				await dialogManager.Show("Sie haben nicht die nötige Berechtigung, einen Mitarbeiter zu löschen!", DialogResult.ok);
				return;
			}

			var dr = await dialogManager.Show("Wollen Sie diesen Datensatz wirklich löschen?", DialogResult.noYes);
			if (dr != DialogResult.yes) return;

			using var uow = await dataContext.GetUow();
			// Collects the addresses linked to this employee that no senior and no other employee
			// references, because the two LEFT JOINs keep only rows where both sides are missing.
			// An address also linked to another PflegerID drops out. This runs before the delete
			// call, so it sees the links as they stood before it.
			strSQL = @"SELECT sb.BPersonID FROM 
            (SELECT BPersonID FROM tblPflegerBezugspersonen WHERE PflegerID = @id) sb 
            LEFT JOIN tblSeniorBezugspersonen bp ON sb.BPersonID = bp.BPersonID
            LEFT JOIN (SELECT BPersonID FROM tblPflegerBezugspersonen WHERE NOT PflegerID = @id) sb1 
            ON sb.BPersonID = sb1.BPersonID 
            WHERE sb1.BPersonID is NULL AND bp.BPersonID is NULL";

			var bpersons = await uow.GetTdLock2<int[]>(async con =>
				{
					var res = await con.QueryAsync(strSQL, new { id });
					if (!res.Any())
					{
						return [];
					}
					var ret = res.Select(x => (int)x.BPersonID).ToArray();
					return ret;
				});

			// procLöscheEintrag receives the key, table name and key column and reports a message
			// through @m, which the final SELECT returns as the single result.
			strSQL = @"declare @m varchar(8000)
            exec procLöscheEintrag @id,'tblPfleger','PflegerID',@m output
            select @m as Res";

			var ret = await uow.GetTdLock2<string>(async con =>
				{
					var res = await con.QueryAsync<string>(strSQL, new { id });
					return res.FirstOrDefault();
				});

			// A non-empty message is shown and the method stops there, so no address cleanup is
			// offered.
			if (!string.IsNullOrEmpty(ret))
			{
				await dialogManager.Show(ret, DialogResult.ok);
				return;
			}
			// With no unreferenced addresses there is nothing to offer.
			if (bpersons.Length == 0)
				return;

			// The dialog is started without being awaited. The address ids are set on its content,
			// and only then is the dialog awaited.
			DialogComponentContent<AdressDeleteComponent> dialogComponentContent = new();
			var dialogResult = dialogManager.Show(dialogComponentContent, DialogResult.none, false);
			dialogComponentContent.Content.BPersonsToDeleteID = bpersons.ToList();
			await dialogResult;
		}


		/// <summary>
		/// Creates an address with BezugsTypID 3, not the type 1 used for a client's address. It
		/// returns the new key, or 0 when the address permission is missing.
		/// </summary>
		public async Task<int> tdAddBperson(IDialogManager dialogManager)
		{
			string strSQL;
			int pflegerId;

			if (!await authenticationStateProvider.HasPermission("td211AdresseÄndern"))
			{
				await dialogManager.Show("Sie haben nicht die nötige Berechtigung, eine Adresse anzulegen!", DialogResult.ok);
				return 0;
			}


			using var uow = await dataContext.GetUow();
			// As in the other inserts, '@Neu' is literal text that marks the new row.
			strSQL = "INSERT INTO tblBezugspersonen (Nachname, Vorname,BezugsTypID) VALUES ('@Neu','@Neu',3)";


			var returnValue = await uow.GetTdLock2<int>(async con =>
				{
					_ = await con.ExecuteAsync(strSQL);
					var res = await con.QueryAsync<int?>("SELECT coalesce(SCOPE_IDENTITY(),@@Identity) as ID");
					if (res == null)
					{
						return 0;
					}
					return res.FirstOrDefault()!.Value;
				});
			pflegerId = returnValue;
			return pflegerId;
		}
	}
}
