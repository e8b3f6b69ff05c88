/*
 * Renders a PDF of daily room occupancy for the chosen stations over a date period. loadData reads
 * the stations with their rooms through the EF context and the stays that overlap the period
 * through a raw SQL query, then clips each stay to the period, numbers it and counts its days.
 * ComposeReport derives every per-day count, total and percentage from those clipped ranges, and
 * GetReport wraps that content in a page with a header picture and a page footer. loadData and
 * ComposeReport each compute the period bounds from the query in the same way, so both
 * computations must stay in step.
 */
using Dapper;
using Microsoft.EntityFrameworkCore;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Reports.RptBelegungStatistik;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports.RptBelegungTag
{
    /// <summary>
    /// Daily occupancy of the chosen stations: for every day of the period the number of occupied
    /// rooms, the free rooms and the utilisation against the real and the normalised room count;
    /// with Detailtiefe above 0 also the stays of each station, clipped to the period.
    /// </summary>
    public static class RptBelegungTag
    {
        /// <summary>
        /// Loads all data first, then builds the PDF from the query and the loaded data and returns
        /// the finished bytes in a new MemoryStream positioned at the start.
        /// </summary>
        public static async Task<Stream> GetReport(RptBelegungTagQuery query, UnitOfWork uow)
        {
            var data = await loadData(query, uow);
            var headPicture = Image.FromStream(await DBHelper.GetBlobFromDB("Kopf.jpg", uow));

            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Portrait());
                    page.Margin(1, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                    page.Header().Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(1);
                        });
                        table.Cell().Text(query.Description);
                        table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(headPicture).FitHeight();
                    });

                    page.Content().PaddingVertical(5, Unit.Millimetre).Column(x => x.Item().Element(c => ComposeReport(c, data, query)));

                    page.Footer().Row(x =>
                    {
                        x.RelativeItem().AlignLeft().Text(i =>
                        {
                            i.Span("Seite ");
                            i.CurrentPageNumber();
                            i.Span(" von ");
                            i.TotalPages();
                        });
                        // Uses the long date pattern of the current culture.
                        x.RelativeItem().AlignRight().Text(DateTime.Today.ToString("D"));
                    });
                });
            });

            return new MemoryStream(document.GeneratePdf());
        }

        private static async Task<BelegungTag> loadData(RptBelegungTagQuery query, UnitOfWork uow)
        {
            // The names are copied to an array so that both the EF Contains filter and the Dapper
            // IN list can take them; only stations found in tblStations appear in the report.
            var stationNames = query.Station.ToArray();
            var stationList = await uow.GetTdLock(() => uow.Context.TblStations
                .Include(x => x.TblZimmers)
                .Where(x => stationNames.Contains(x.Station))
                .ToListAsync());

            // Both bounds are whole local days, and the period includes the last day.
            DateTime von = query.Von.ToDateTime().ToLocalTime().Date;
            DateTime bis = query.Bis.ToDateTime().ToLocalTime().Date;
            // Stays of real rooms in the chosen stations that touch the period.
            const string strSQL = @"SELECT sb.BelegungID, sb.SeniorID, sb.PflegerID, sb.Status, sb.Zimmer, sb.AufnahmeNr, sb.vonDatum, sb.bisDatum,
    sb.Abrechnung, sb.AufnahmeArt, sb.GrundEntlassung, z.Station, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS Senior
FROM tblSeniorBelegung sb
INNER JOIN tblZimmer z ON z.Zimmer = sb.Zimmer
INNER JOIN tblSenior s ON s.SeniorID = sb.SeniorID
WHERE z.imaginaer = 0 AND (sb.Status & 1) = 1 AND z.Station IN @Stations
    AND sb.vonDatum < @BisEnde AND sb.bisDatum >= @Von
ORDER BY z.Station, sb.vonDatum, s.Nachname, s.Vorname";
            // BisEnde is the day after bis, so a stay starting at any time on the last day still
            // matches vonDatum < BisEnde.
            var entries = (await uow.GetTdLock2(con => con.QueryAsync<BelegungTagEntry>(strSQL,
                new { Stations = stationNames, Von = von, BisEnde = bis.AddDays(1) }))).ToList();

            // Numbers follow the SQL order (station, start, name) and run across all stations, so
            // a station's detail list need not start at 1.
            int nummer = 0;
            foreach (var e in entries)
            {
                e.Nummer = ++nummer;
                // The stay is clipped to the period on whole days. For example, in the period
                // 01.03 to 31.03 a stay from 25.02 to 05.03 becomes 01.03 to 05.03, and the next
                // line gives it 5 days.
                e.von = e.vonDatum.Date < von ? von : e.vonDatum.Date;
                e.bis = e.bisDatum.Date > bis ? bis : e.bisDatum.Date;
                e.Tage = (int)(e.bis - e.von).TotalDays + 1;
            }

            // AnzNorm falls back to 0 when NormZimmer is null, which makes Prozent print "-" for
            // the norm utilisation. AnzZim counts only real rooms, which matches the room filter
            // in the query.
            return new BelegungTag
            {
                stations = stationList.OrderBy(x => x.Station).Select(x => new Station
                {
                    Name = x.Station,
                    AnzNorm = x.NormZimmer ?? 0,
                    AnzZim = x.TblZimmers.Count(y => !y.Imaginaer)
                }).ToArray(),
                entries = entries
            };
        }

        /// <summary>
        /// Returns the share with one decimal in the current culture's number format, or "-" when
        /// the whole is zero or less. For example, 7 of 20 gives 35.0 %.
        /// </summary>
        private static string Prozent(int teil, int ganz) => ganz > 0 ? (100f * teil / ganz).ToString("0.0") + " %" : "-";

        private static void ComposeReport(IContainer container, BelegungTag data, RptBelegungTagQuery query)
        {
            DateTime von = query.Von.ToDateTime().ToLocalTime().Date;
            DateTime bis = query.Bis.ToDateTime().ToLocalTime().Date;
            // If bis lies before von, tage is clamped to 0 and the day loop below produces no
            // rows.
            int tage = Math.Max(0, (int)(bis - von).TotalDays + 1);

            container.Column(x =>
            {
                x.Item().Background(Colors.Grey.Lighten3).Padding(1).Table(table =>
                {
                    table.ColumnsDefinition(coldef =>
                    {
                        coldef.ConstantColumn(50, Unit.Millimetre);
                        coldef.ConstantColumn(35, Unit.Millimetre);
                        coldef.RelativeColumn();
                    });
                    table.Cell().Text("BELEGUNG JE TAG:").Bold().FontSize(12);
                    table.Cell().Text("von: " + von.ToString("dd.MM.yyyy")).FontSize(12);
                    table.Cell().Text("bis: " + bis.ToString("dd.MM.yyyy")).FontSize(12);
                });

                foreach (var station in data.stations)
                {
                    // The entries are already clipped, so every count below refers only to days
                    // inside the period.
                    var belegungen = data.entries.Where(e => e.Station == station.Name).ToList();

                    // EnsureSpace keeps the station heading from being left alone at the bottom of
                    // a page.
                    x.Item().EnsureSpace(50).PaddingTop(4, Unit.Millimetre).Text($"Station {station.Name} ({station.AnzZim} Zimmer, {station.AnzNorm} Normzimmer)").Bold();
                    x.Item().Table(table =>
                    {
                        table.ColumnsDefinition(coldef =>
                        {
                            coldef.ConstantColumn(30, Unit.Millimetre);
                            coldef.ConstantColumn(25, Unit.Millimetre);
                            coldef.ConstantColumn(25, Unit.Millimetre);
                            coldef.ConstantColumn(30, Unit.Millimetre);
                            coldef.RelativeColumn();
                        });
                        table.Header(header =>
                        {
                            header.Cell().BorderBottom(0.5f).Text("Tag").Bold();
                            header.Cell().BorderBottom(0.5f).AlignRight().Text("belegt").Bold();
                            header.Cell().BorderBottom(0.5f).AlignRight().Text("frei").Bold();
                            header.Cell().BorderBottom(0.5f).AlignRight().Text("Auslastung").Bold();
                            header.Cell().BorderBottom(0.5f).AlignRight().Text("Auslastung Norm").Bold();
                        });
                        for (var tag = von; tag <= bis; tag = tag.AddDays(1))
                        {
                            // Each stay that covers the day counts once. Two stays in the same
                            // room on the same day, such as a discharge and an admission, both
                            // count, so belegt can exceed AnzZim.
                            int belegt = belegungen.Count(e => e.von <= tag && e.bis >= tag);
                            table.Cell().Text(tag.ToString("ddd dd.MM.yyyy"));
                            table.Cell().AlignRight().Text(belegt.ToString());
                            // Free rooms are clamped at zero for the case where belegt exceeds
                            // AnzZim.
                            table.Cell().AlignRight().Text(Math.Max(0, station.AnzZim - belegt).ToString());
                            table.Cell().AlignRight().Text(Prozent(belegt, station.AnzZim));
                            table.Cell().AlignRight().Text(Prozent(belegt, station.AnzNorm));
                        }
                    });

                    // The sum of the clipped Tage equals the sum of the daily belegt values above.
                    // For example, stays of 5, 10 and 31 days in a 31-day period give 46, an
                    // average of 1.48, and with 2 rooms a utilisation of 46 / 62 = 74.2 %.
                    int belegungstage = belegungen.Sum(e => e.Tage);
                    x.Item().BorderTop(0.5f).Text(t =>
                    {
                        t.Span($"Belegungstage: {belegungstage}   ");
                        t.Span($"Durchschnitt je Tag: {(tage > 0 ? (float)belegungstage / tage : 0):0.00}   ");
                        t.Span($"Auslastung: {Prozent(belegungstage, station.AnzZim * tage)}");
                    });

                    // The detail list appears only when Detailtiefe is above 0 and the station has
                    // at least one stay, so a station without stays shows just its day table and
                    // totals.
                    if (query.Detailtiefe > 0 && belegungen.Count > 0)
                    {
                        x.Item().PaddingTop(2, Unit.Millimetre).Table(table =>
                        {
                            table.ColumnsDefinition(coldef =>
                            {
                                coldef.ConstantColumn(10, Unit.Millimetre);
                                coldef.RelativeColumn();
                                coldef.ConstantColumn(20, Unit.Millimetre);
                                coldef.ConstantColumn(22, Unit.Millimetre);
                                coldef.ConstantColumn(22, Unit.Millimetre);
                                coldef.ConstantColumn(12, Unit.Millimetre);
                            });
                            table.Header(header =>
                            {
                                header.Cell().Text("Nr.").Bold();
                                header.Cell().Text("Klient").Bold();
                                header.Cell().Text("Zimmer").Bold();
                                header.Cell().Text("von").Bold();
                                header.Cell().Text("bis").Bold();
                                header.Cell().AlignRight().Text("Tage").Bold();
                            });
                            foreach (var e in belegungen)
                            {
                                table.Cell().Text(e.Nummer.ToString());
                                table.Cell().Text(e.Senior);
                                table.Cell().Text(e.Zimmer);
                                // The clipped dates are shown, not the stored stay dates.
                                table.Cell().Text(e.von.ToString("dd.MM.yyyy"));
                                table.Cell().Text(e.bis.ToString("dd.MM.yyyy"));
                                table.Cell().AlignRight().Text(e.Tage.ToString());
                            }
                        });
                    }
                }
            });
        }
    }
}
