/*
 * Loads occupancy rows for a set of senior IDs in a single query and attaches them to the matching
 * report seniors. The SQL is built first, then run inside the unit of work's GetTdLock2 callback,
 * where rows are split per senior by SeniorID. Only rows whose Status has bit 1 set are loaded.
 */
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Microsoft.AspNetCore.Http;
using Dapper;
using System.Dynamic;
using System.Security.Claims;
using Google.Protobuf.Collections;
using static System.Net.Mime.MediaTypeNames;
using Ixletor.Reporting.Reports.RptDatenblatt;

namespace Ixletor.Reporting.Reports
{
    public static partial class RptSeniorDatenblatt
    {

        private static async Task loadSeniorBelegung(RepeatedField<int> ids, UnitOfWork uow, List<RptDatenblatt.Senior> seniors)
        {
            // The IN list starts with 0 so it stays valid when ids is empty; ids {5, 7} gives "IN
            // (0, 5, 7)".
            string strSQL = "select BelegungID, SeniorID, PflegerID, Status, Zimmer, AufnahmeNr, vonDatum, bisDatum, AufnahmeArt, GrundEntlassung, Nummer from tblSeniorBelegung " +
                " WHERE tblSeniorBelegung.Status & 1 = 1 and SeniorID IN (0";
            foreach (var id in ids)
            {
                strSQL += $", {id}";
            }

            strSQL += ")";

            var lockTask = uow.GetTdLock2<bool>(async con =>
            {
                var result = await con.QueryAsync(strSQL);
                if (result != null)
                {
                    foreach (var senior in seniors)
                    {
                        // Every senior's Belegung is replaced by a new list, which is empty when
                        // no row matches its SeniorID.
                        senior.Belegung = result
                        .Where(x => x.SeniorID == senior.SeniorID)
                        .Select(x => new RptDatenblatt.Belegung()
                        {
                            Zimmer = x.Zimmer,
                            vonDatum = x.vonDatum,
                            AufnahmeArt = x.AufnahmeArt,
                            bisDatum = x.bisDatum,
                            GrundEntlassung = x.GrundEntlassung,
                            AufnahmeNr = x.AufnahmeNr
                        }).ToList();
                    }
                }

                return true;
            });
            // Awaiting here ensures the seniors' lists are filled before the caller continues.
            await lockTask;
        }

    }
}
