/*
 * Reads absence rows for the given senior IDs in one query and attaches them to the matching
 * seniors in the report list. The query runs inside the callback passed to the unit of work's
 * GetTdLock2.
 */
namespace Ixletor.Reporting.Reports;
using Google.Protobuf.Collections;
using Ixletor.Db.Services;
using Dapper;

public static partial class RptSeniorDatenblatt
{
    static async Task loadSeniorAbwesenheit(RepeatedField<int> ids, UnitOfWork uow, List<RptDatenblatt.Senior> seniors)
    {
        // The IN list opens with 0 so the clause stays valid SQL when ids is empty. Only rows with
        // the lowest Status bit set are read.
        string strSQL = "select AbwesenheitID, SeniorID, PflegerID, vonDatum, bisDatum, Beschreibung, Bemerkung from tblSeniorAbwesenheit WHERE tblSeniorAbwesenheit.Status & 1 = 1 AND SeniorID IN (0";
        foreach (int i in ids)
            strSQL += $", {i}";
        strSQL += ")";
        var c = uow.GetTdLock2(async (System.Data.Common.DbConnection con) =>
        {
            var x = await Dapper.SqlMapper.QueryAsync(con, strSQL);
            if (x == null)
                return true;
            foreach (var senior in seniors)
            {
                // Each senior gets a new list, which is empty when no row matches and replaces any
                // earlier value.
                senior.Abwesenheit = x.Where(x => x.SeniorID == senior.SeniorID).Select(x =>
                {
                    return new RptDatenblatt.Abwesenheit()
                    {
                        vonDatum = x.vonDatum,
                        bisDatum = x.bisDatum,
                        Beschreibung = x.Beschreibung,
                        Bemerkung = x.Bemerkung
                        
                    };
                           
                }).ToList();
                
            }

            return true;
        });
        // Awaited so every senior's list is filled before the caller continues.
        await c;
    }

    
}
