/*
 * Loads care-level assessments for a list of seniors and, when requested, the individual scoring
 * items behind them. Three SQL queries run in a fixed order. sql1 fills each senior's Einstufung
 * list. sql3 supplies the shared catalogue of scoring items, which is the return value. sql2 then
 * attaches scored items to each assessment. The seniors are changed in place.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Ixletor.Db;
using Ixletor.Reporting.Reports.RptDatenblatt;

namespace Ixletor.Reporting.Reports
{
    /// <summary>
    /// Erzeuget ein Werteblatt zur Pflegegradbegutachtung
    /// </summary>
    public static partial class RptSeniorDatenblatt
    {

        /// <summary>
        /// Returns an empty list when sql2 or sql3 is null or empty; in that case only the
        /// Einstufung lists are set.
        /// </summary>
        private static async Task<List<DetailEinstufungBez>> AugmentSeniorPflegePunkte(DbConnection con, string sql1, string sql2, string sql3, List<Senior> seniors, Ixletor.Db.XmlQueries.VerlegungQuery query)
        {
            List<DetailEinstufungBez> punkte = new();

            IEnumerable<dynamic> r = await con.QueryAsync(sql1);
            if (r != null)
            {
                foreach (Senior senior in seniors)
                {
                    // Replaces each senior's Einstufung, so a senior without matching rows gets an
                    // empty list. Bemerkung is blanked unless query.EinstufungMitBemerkung is set.
                    senior.Einstufung = r
                        .Where(x => x.SeniorID == senior.SeniorID)
                        .Select(x => new Einstufung
                        {
                            vonDatum = x.vonDatum,
                            bisDatum = x.bisDatum,
                            DetailPunkte = x.DetailPunkte,
                            Bemerkung = query.EinstufungMitBemerkung ? x.Bemerkung : string.Empty,

                            PS = x.PS,
                            PSBez = x.PSBez,
                            PflegeStufeSystemID = x.PflegeStufeSystemID,
                            PflegeStufeSystem = x.PflegeStufeSystem,
                            PName = x.PName,
                            PflegeStufeID = x.SeniorPflegeStufeID,
                            

                        })
                        .ToList();
                }
            }

            // Both queries are needed together; if either is missing, neither runs.
            if (string.IsNullOrEmpty(sql2) || string.IsNullOrEmpty(sql3) ) return punkte;

            r = await con.QueryAsync(sql3);
            if (r != null)
            {
                 punkte = r
                    .Select(x => new DetailEinstufungBez{
                        PflegeStufePunktID = x.PflegeStufePunktID,

                        Bezeichnung = x.PunktBez,
                        SortNr = x.SortNr,
                        System = x.Bezeichnung,
                        Bemerkung = x.Bemerkung
                    }
                    )
                    .ToList();

                // Must run after sql1, because rows are matched against the PflegeStufeID values
                // that sql1 set.
                r = await con.QueryAsync(sql2);
                if ( r != null)
                {
                    foreach (Senior senior1 in seniors)
                    {
                        foreach (Einstufung einstufung in senior1.Einstufung)
                        {
                            // For example, an assessment with PflegeStufeID 7 receives every sql2
                            // row whose SeniorPflegeStufeID is 7.
                            einstufung.EinstufungList = r.Where(x => x.SeniorPflegeStufeID == einstufung.PflegeStufeID).Select(x => new DetailEinstufung {
                                PflegeStufePunktID = x.PflegeStufePunktID,
                                Punkte = x.Punkte,
                                Bemerkung = x.Bemerkung
                            }).ToList();
                        }
                    }
                }
            }

            return punkte;

        }
    }

}
