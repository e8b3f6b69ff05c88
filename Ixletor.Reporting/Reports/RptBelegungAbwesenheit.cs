/*
 * Supplies the data loader and compose callback for a station occupancy and absence report, in the
 * shape GenerateReportA4Portrait takes. GetReportData loads the requested stations with their
 * rooms and occupancies, keeps each station's occupancies that overlap the query's date range, and
 * reads the absences of those seniors. ComposeReport writes a fixed notice text whatever data it
 * receives.
 */
using QuestPDF.Elements;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports
{
    public class RptBelegungAbwesenheit
    {
        public static async Task<List<TblSeniorAbwesenheit>> GetReportData(UnitOfWork uow, RptBelegungAbwesenheitQuery query)
        {

            // Rooms and their occupancies are loaded eagerly in this one query, so the per-station
            // filtering below runs in memory.
            var stations = await uow.GetTdLock(() => uow.Context.TblStations
                             .Where(x => query.Station.Contains(x.Station))
                             .Include(x => x.TblZimmers)
                             .ThenInclude(x => x.TblSeniorBelegungs)
                             .ToListAsync());

            foreach (TblStation station in stations)
            {
                var belegungZuStation = station.TblZimmers.SelectMany(x => x.TblSeniorBelegungs)
                .Where(y => y.VonDatum <= query.Bis.ToDateTime().ToLocalTime() && y.BisDatum >= query.Von.ToDateTime().ToLocalTime()).ToList();

                var seniorIds = belegungZuStation.Select(x => x.SeniorId).Distinct().ToList();

                var abwesenheiten = await uow.GetTdLock(() => uow.Context.TblSeniorAbwesenheits.Where(x => seniorIds.Contains(x.SeniorId)).ToListAsync());

            }



            return new List<TblSeniorAbwesenheit>();
        }

        public static void ComposeReport(IContainer container,
            List<TblSeniorAbwesenheit> data,
            RptBelegungAbwesenheitQuery query)
        {
            container.Column(x =>
            {
                x.Item().Text("Report noch nicht verfügbar!");
            });
        }
    }
}
