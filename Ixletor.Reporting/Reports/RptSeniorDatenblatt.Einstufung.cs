/*
 * Builds the SQL for the care-level section of the resident data sheet and passes it to
 * AugmentSeniorPflegePunkte. sql1 first numbers each resident's assessments per rating system in
 * #tmpSPSPos and can trim them to the last X. It then selects the assessments, with summed detail
 * points and the carer's name, for the chosen resident ids. When detail scores are requested, sql3
 * copies the chosen assessments into #tmpSeniorPflegeStufe and lists the detail items of their
 * systems, and sql2 reads the detail scores through that table.
 */
using System.Text;
using Ixletor.Db.Services;
using Ixletor.Db.XmlQueries;
using Ixletor.Reporting.Reports.RptDatenblatt;

namespace Ixletor.Reporting.Reports
{
    public static partial class RptSeniorDatenblatt
    {
        /// <summary>
        /// Loads the care-level assessments of the chosen residents into Senior.Einstufung (with
        /// their detail scores when Detaileinstufung is set) and returns the descriptions of the
        /// detail items. The three batches moved here from the legacy port (RptSeniorDatenblatt.Legacy.cs,
        /// SeniorPflegeStufeGetOrd) and run on one connection under the lock, because sql3 creates
        /// the temp table that sql2 reads and drops.
        /// </summary>
        private static async Task<List<DetailEinstufungBez>> loadSeniorEinstufung(VerlegungQuery query, UnitOfWork uow, List<Senior> seniors)
        {
            var sql2 = string.Empty;
            StringBuilder sb0 = new();
            // Any #tmpSPSPos left in the session is dropped first, because SELECT INTO fails if
            // the table already exists. Rows are taken in resident, system and start-date order
            // because Pos is later derived from ID.
            sb0.AppendLine("if not object_id('tempdb..#tmpSPSPos') is null drop table #tmpSPSPos\n                select identity(int,1,1) as ID, coalesce(SeniorPflegeStufeID,null) as SeniorPflegeStufeID,sps.SeniorID,ps.PflegeStufeSystemID,convert(int,null) as Pos\n                into #tmpSPSPos\n                from tblSeniorPflegestufe sps\n                inner join tblPflegeStufe ps ON sps.PflegeStufeID = ps.PflegeStufeID\n                inner join qryhtblSeniorID h ON sps.SeniorID = h.SeniorID\n                order by sps.Seniorid, ps.PflegeStufeSystemID, sps.vonDatum");

            // Pos counts each resident's assessments per system from 1: IDs 7, 8 and 9 in one
            // group give Pos 1, 2 and 3. The optional delete after this keeps the last letzteX
            // rows of each group. With Pos 1 to 5 and letzteX 2, the row with exactly two higher
            // positions is Pos 3, so Pos 1 to 3 are deleted and 4 and 5 stay. A group with no more
            // than letzteX rows has no such row and keeps everything.
            sb0.AppendLine(@$"Update t 
                set Pos = ID-(select min(ID) from #tmpSPSPos t0 where t0.SeniorID = t.SeniorID and t0.PflegeStufeSystemID = t.PflegeStufeSystemID)+1
                FROM #tmpSPSPos t");

            // nur letzte Einstufung je Senior
            if (!string.IsNullOrEmpty(query.PflegeStufeLetzteX) && int.TryParse(query.PflegeStufeLetzteX, out var letzteX))
                sb0.AppendLine(@$"delete t from #tmpSPSPos t
                            where t.Pos <= (
                                select Pos
                                from #tmpSPSPos t0
                                where (select COUNT(*) from #tmpSPSPos t1 where t1.Pos > t0.Pos
                                        and t0.SeniorID = t1.SeniorID and t0.PflegeStufeSystemID = t1.PflegeStufeSystemID) = {letzteX} 
                                and t.SeniorID = t0.SeniorID and t.PflegeStufeSystemID = t0.PflegeStufeSystemID
                                )");


            // Grundsql
            sb0.AppendLine($@" SELECT  1 as Tag, 
        NULL as Parent, 
        sps.SeniorPflegeStufeID as SeniorPflegeStufeID, 
        sps.SeniorID as SeniorID, 
        sps.PflegerID as PflegerID, 
        sps.PflegeStufeID as PflegeStufeID, 
        sps.vonDatum as vonDatum, 
        sps.bisDatum as bisDatum, 
        sps.EintragAm as EintragAm, 
        {(query.EinstufungMitBemerkung ? "sps.Bemerkung as Bemerkung, \r\n" : "")}
        pos.Pos as Pos, 
        ps.PS as PS, 
        ps.Bezeichnung as PSBez, 
        pss.Bezeichnung as PflegeStufeSystem, 
        spsd.DetailPunkte as DetailPunkte, 
        coalesce(p.Vorname,'') + ' ' + coalesce(p.Nachname,'') as PName , 
        s.Nachname as SName, s.Vorname as SVorname, 
        pss.PflegeStufeSystemID as PflegeStufeSystemID");

            // vonPunkte is one above the highest bisPunkte below this level in the same system, or
            // 1 for the lowest level: levels up to 20 and 40 points give the second level the
            // range 21 to 40.
            if(query.BeschreibungDetaileinstufung)
                sb0.AppendLine(@",ps.bisPunkte as bisPunkte
                    ,convert(tinyint,coalesce((select max(bisPunkte) from tblPflegeStufe ps0 WHERE ps0.bisPunkte < ps.bisPunkte and ps0.PflegeStufeSystemID = ps.PflegeStufeSystemID),0) + 1) as vonPunkte ");
            

            // The EinstufungsSystem filter sits in the join condition, so assessments of other
            // systems drop out. DetailPunkte stays null for an assessment without detail rows. The
            // carer is matched on EintragVon, or on PflegerID when EintragVon is null.
            sb0.AppendLine($@"FROM tblSeniorPflegeStufe sps 
        LEFT JOIN #tmpSPSPos pos ON sps.SeniorPflegeStufeID = pos.SeniorPflegeStufeID 
        LEFT JOIN (SELECT spsd0.SeniorPflegeStufeID, sum(spsd0.Punkte) as DetailPunkte FROM tblSeniorPflegeStufeDetail spsd0 GROUP BY spsd0.SeniorPflegeStufeID) spsd ON sps.SeniorPflegeStufeID = spsd.SeniorPflegeStufeID 
        INNER JOIN tblPflegeStufe ps ON ps.PflegeStufeID = sps.PflegeStufeID 
        INNER JOIN tblPflegeStufeSystem pss on ps.PflegestufeSystemid = pss.PflegestufesystemID 
        {(query.EinstufungsSystem > 0 ? $"and pss.PflegeStufesystemID in ({query.EinstufungsSystem})" : "")} 
        INNER JOIN tblPfleger p on coalesce(sps.EintragVon,sps.PflegerID) = p.PflegerID 
        LEFT JOIN tblSenior s ON sps.SeniorID = s.SeniorID ");

            // A row has no position when the last-X delete removed it or when it never entered
            // #tmpSPSPos. The date range is not applied in this branch.
            if (query.PflegeStufeLetzteX.Length > 0) // beschränkung auf Einstufung X der Reihenfolge
            {
                sb0.AppendLine("WHERE pos.Pos is not null");
                sb0.Append(" AND sps.SeniorID ");
            } 
            else if (query.EinstufungDatumSelected) // beschränkung auf Zeitraum
            {
                // Keeps assessments whose span overlaps the chosen period, with both bounds
                // formatted as yyyyMMdd after conversion to local time. For a period from the 1st
                // to the 31st, an assessment ending on the 5th of that month stays, and one ending
                // the day before the 1st is dropped.
                sb0.AppendLine(@"WHERE not (sps.bisDatum < '" + query.EinstufungVonDatum.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
                    + "' OR sps.vonDatum > '" + query.EinstufungBisDatum.ToDateTime().ToLocalTime().ToString("yyyyMMdd") + "')");
                sb0.Append(" AND sps.SeniorID ");
            }
            else sb0.AppendLine("WHERE sps.SeniorID ");

            // The leading 0 keeps the IN list valid when SeniorIds is empty; the list then matches
            // only id 0.
            sb0.AppendLine("IN (0");
            foreach (var j in query.SeniorIds)
                sb0.Append($", {j}");
            sb0.Append(") ");
        

            var sql1 = sb0.ToString();

            // sql3 is read from this fresh builder at the end, so it stays empty when
            // Detaileinstufung is off.
            sb0 = new();

            // Detaileinstufung (werte)
            if (query.Detaileinstufung)
            {
                // Joining through #tmpSeniorPflegeStufe limits the detail scores to the
                // assessments that sql3 picked by system, period and resident. The last-X trim of
                // sql1 does not apply here.
                sb0.AppendLine($@"SELECT tblSeniorPflegeStufeDetail.SeniorPflegeStufeDetailID,
                                tblSeniorPflegeStufeDetail.SeniorPflegeStufeID,
                                tblSeniorPflegeStufeDetail.PflegeStufePunktID,
                                tblSeniorPflegeStufeDetail.Punkte,
                                {(query.EinstufungMitBemerkung ? "tblSeniorPflegeStufeDetail.Bemerkung, " : "")}                    
                                coalesce(t.SeniorID,null) as SeniorID
                                FROM tblSeniorPflegeStufeDetail
                                INNER JOIN #tmpSeniorPflegeStufe t ON tblSeniorPflegeStufeDetail.SeniorPflegeStufeID = t.SeniorPflegeStufeID
                                ");

                // Dropping here also removes the #tmpSPSPos that sql1 created in the same session.
                sb0.AppendLine(@"DROP TABLE #tmpSeniorPflegeStufe
                                if not object_id('tempdb..#tmpSPSPos') is null drop table #tmpSPSPos");


                sql2 = sb0.ToString();

                sb0 = new();
                sb0.AppendLine($@"SELECT sps.SeniorID, sps.SeniorPflegeStufeID, sps.PflegeStufeID, ps.PflegeStufeSystemID into #tmpSeniorPflegeStufe
            FROM tblSeniorPflegeStufe sps
            INNER JOIN tblPflegeStufe ps ON ps.PflegeStufeID = sps.PflegeStufeID
             {(query.EinstufungsSystem > 0 ? $" and ps.PflegeStufesystemID in ({query.EinstufungsSystem})" : "")} ");
                if (query.EinstufungDatumSelected) // beschränkung auf range
                {
                    sb0.AppendLine(@"WHERE not (sps.bisDatum < '" + query.EinstufungVonDatum.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
                            + "' OR sps.vonDatum > '" + query.EinstufungBisDatum.ToDateTime().ToLocalTime().ToString("yyyyMMdd") + "')");
                    sb0.Append(" AND sps.SeniorID ");
                }
                else sb0.AppendLine("WHERE sps.SeniorID "); // alle, auch mehrere Einstufungen eine Senior werden angezeigt
                sb0.AppendLine("IN (0");


                foreach (var j in query.SeniorIds)
                    sb0.Append($", {j}");
                sb0.AppendLine(") ");

                 // Grouping the temp table by system gives one join row per system, so each detail
                 // item is listed once however many assessments use it. Items are sorted by system
                 // and then by SortNr.
                 sb0.AppendLine($@"SELECT tblPflegeStufeSystem.*,
                                tblPflegeStufePunkt.PflegeStufePunktID, tblPflegeStufePunkt.PflegeStufeSystemID,
                                tblPflegeStufePunkt.Bezeichnung as PunktBez,tblPflegeStufePunkt.maxPunkte,tblPflegeStufePunkt.SortNr
                                {(query.BeschreibungDetaileinstufung ? ",tblPflegeStufePunkt.Bemerkung " : "")}
                                FROM tblPflegeStufePunkt
                                INNER JOIN tblPflegeStufeSystem ON tblPflegeStufePunkt.PflegeStufeSystemID = tblPflegeStufeSystem.PflegeStufeSystemID
                                INNER JOIN (SELECT PflegeStufeSystemID FROM #tmpSeniorPflegeStufe GROUP BY PflegeStufeSystemID) t ON tblPflegeStufeSystem.PflegeStufeSystemID = t.PflegeStufeSystemID
                                ORDER BY tblPflegeStufeSystem.PflegeStufeSystemID,tblPflegeStufePunkt.SortNr");
            }
            // When Detaileinstufung is off, sql2 and sql3 are both empty strings. In that case
            // only sql1 runs.
            var     sql3 = sb0.ToString();

            return await uow.GetTdLock2(con => AugmentSeniorPflegePunkte(con, sql1, sql2, sql3, seniors, query));
        }
    }
}
