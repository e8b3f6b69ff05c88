/*
 * Builds a PDF report of seniors whose care level changed within a date range under one care-level
 * system, and returns it as a stream. GetReport first loads the rows with loadData and fetches a
 * header image from the database, then lays out an A4 page whose header, footer and body are
 * filled by QuestPDF. ComposeReport draws the body from the loaded rows, grouping them by senior.
 * The rows carry no state beyond a single call.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;
using Ixletor.Db.Services;

namespace Ixletor.Reporting.Reports
{
    public class RptBelegungPflegestufeWechsel
    {
        public static async Task<Stream> GetReport(RptBelegungPflegestufeWechselQuery query, UnitOfWork uow)
        {

            // Data and header image are loaded before Document.Create, so the layout callbacks
            // only read values that are already in memory.
            var data = await loadData(query, uow);
            Stream s = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
            var head_picture = QuestPDF.Infrastructure.Image.FromStream(s);

            #region PDF

            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Portrait());
                    page.Margin(1, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                    // The 2:1 relative columns give the description two thirds of the header width
                    // and the image the remaining third.
                    page.Header().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                                {
                                    columns.RelativeColumn(2);
                                    columns.RelativeColumn(1);
                                });

                            table.Cell().Text(query.Description);

                            // The cell is fixed at 2 cm and FitHeight scales the image to that
                            // height, so an image of any size keeps the header height constant.
                            table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                        });

                    page.Content().PaddingVertical(5, Unit.Millimetre).Column(x =>
                        {
                            x.Item().Element(c => ComposeReport(c, data, query));
                        });

                    page.Footer().Row(x =>
                        {
                            // Page number and total pages are filled in by QuestPDF at render
                            // time, so each page shows, for example, "Seite 3 von 5".
                            x.RelativeItem(1).AlignLeft().Text(i =>
                                {
                                    i.Span("Seite ");
                                    i.CurrentPageNumber();
                                    i.Span(" von ");
                                    i.TotalPages();
                                });

                            // "D" is the long date pattern of the current culture, so the footer's
                            // wording follows the machine's regional settings.
                            x.RelativeItem(1).AlignRight().Text(DateTime.Today.ToString("D"));
                        });
                });
            });

            #endregion

            var pdf = document.GeneratePdf();
            // The stream wraps the finished byte array and starts at position 0, so the caller can
            // read it from the beginning without seeking.
            var ms = new MemoryStream(pdf);
            return ms;
        }

        #region internal structures

        /// <summary>
        /// One row of the query: a single care-level period of a senior, with its summed points,
        /// level data, system name and formatted names.
        /// </summary>
        private class BelegungPflegestufeWechsel
        {
            public int SeniorPflegeStufeId { get; set; }
            public DateTime VonDatum { get; set; }
            public int SeniorId { get; set; }
            /// <summary>
            /// Nullable because the points come from a LEFT JOIN and are null when the period has
            /// no detail rows.
            /// </summary>
            public int? Punkte { get; set; }
            public int BisPunkte { get; set; }
            public string Ps { get; set; } = string.Empty;
            public string Bezeichnung { get; set; } = string.Empty;
            public int PflegeStufeSystemId { get; set; }
            public string PName { get; set; } = string.Empty;
            public string KName { get; set; } = string.Empty;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Returns every period, overlapping the range, of each senior who held at least two
        /// different care levels of system query.PSS in that range.
        /// </summary>
        private static async Task<List<BelegungPflegestufeWechsel>> loadData(RptBelegungPflegestufeWechselQuery query, UnitOfWork uow)
        {

            // Both bounds are converted to local time before formatting, so the yyyyMMdd string is
            // the local calendar date.
            var bis = query.Bis.ToDateTime().ToLocalTime().ToString("yyyyMMdd");
            var von = query.Von.ToDateTime().ToLocalTime().ToString("yyyyMMdd");

            // Two periods overlap the range unless one starts after @Bis or ends before @Von. The
            // inner query keeps a senior only if the standard deviation of the level IDs is
            // nonzero. A single row gives NULL, which COALESCE turns into 0, and identical IDs
            // also give 0, so both are dropped. Levels 4 and 5 in range pass. The
            // missing-caregiver LEFT JOIN leaves PName as a single space.
            var strSQL = @"SELECT sps.SeniorPflegeStufeID, sps.vonDatum, sps.SeniorID, spsd.Punkte, ps.PS, ps.bisPunkte,pss.Bezeichnung,ps.PflegeStufeSystemID, COALESCE (p.Nachname, '') + ' ' + COALESCE (p.Vorname, '') AS PName, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS KName"
                         + " FROM tblSeniorPflegeStufe sps"
                         + " INNER JOIN tblPflegeStufe ps ON sps.PflegeStufeID = ps.PflegeStufeID"
                         + " INNER JOIN tblPflegeStufeSystem pss on ps.PflegeStufeSystemID = pss.PflegeStufeSystemID "
                         + " LEFT JOIN (SELECT SeniorPflegeStufeID,Sum(Punkte) as Punkte FROM tblSeniorPflegeStufeDetail GROUP BY SeniorPflegeStufeID) spsd ON sps.SeniorPflegeStufeID = spsd.SeniorPflegeStufeID"
                         + " INNER JOIN tblSenior s ON sps.SeniorID = s.SeniorID"
                         + " LEFT JOIN tblPfleger p ON sps.PflegerID = p.PflegerID"
                          + " INNER JOIN"
                          + " ("
                            + " SELECT sps0.SeniorID, ps0.PflegeStufeSystemID, min(sps0.vonDatum) as von, max(sps0.bisDatum) as bis"
                            + " FROM tblSeniorPflegeStufe sps0"
                            + " INNER JOIN tblPflegeStufe ps0 ON sps0.PflegeStufeID = ps0.PflegeStufeID"
                            + " WHERE not (sps0.vonDatum > @Bis or sps0.bisDatum < @Von) "
                            + " and ps0.PflegeStufeSystemID = @PSS "
                            + " GROUP BY sps0.SeniorID, ps0.PflegeStufeSystemID"
                            + " HAVING Not coalesce(STDEV(sps0.PflegeStufeID), 0) = 0"
                          + " ) spsDiff ON sps.SeniorID = spsDiff.SeniorID and ps.PflegeStufeSystemID = spsDiff.PflegeStufeSystemID"
                         + " WHERE not (sps.vonDatum > @Bis or sps.bisDatum < @Von) ";

            var res = uow.GetTdLock2(con =>
            con.QueryAsync(strSQL, new { Bis = bis, Von = von, PSS = query.PSS })
            );

            // The rows are dynamic, so each column is read by name and converted when it is
            // assigned to the typed property.
            var data = (await res).Select(x => new BelegungPflegestufeWechsel
            {
                SeniorPflegeStufeId = x.SeniorPflegeStufeID,
                VonDatum = x.vonDatum,
                SeniorId = x.SeniorID,
                Punkte = x.Punkte,
                BisPunkte = x.bisPunkte,
                Ps = x.PS,
                Bezeichnung = x.Bezeichnung,
                PflegeStufeSystemId = x.PflegeStufeSystemID,
                PName = x.PName,
                KName = x.KName
            }).ToList();

            return data;
        }

        /// <summary>
        /// Draws a grey title bar with the system name, then a two-column flowing table with one
        /// block per senior.
        /// </summary>
        private static void ComposeReport(IContainer container, List<BelegungPflegestufeWechsel> data, RptBelegungPflegestufeWechselQuery query)
        {

            // With no rows the content area stays empty and only the header and footer are
            // rendered.
            if (data.Count == 0)
            {
                return;
            }

            container.Column(x =>
            {
                x.Item().Background(Colors.Grey.Lighten3).Padding(1, Unit.Point).Table(table =>
                {
                    table.ColumnsDefinition(coldef => coldef.RelativeColumn());

                    // All rows share the system from query.PSS through the join, so the first
                    // row's name stands for the whole report.
                    table.Cell().Text(data.First().Bezeichnung).Bold().FontSize(12);
                });

                // MultiColumn flows the table into two side-by-side columns, filling the left
                // column before the right.
                x.Item().MultiColumn(multiCol =>
                {
                    multiCol.Columns(2);
                    multiCol.Spacing(2, Unit.Point);

                    multiCol.Content().Column(col =>
                    {
                        col.Item().Padding(1, Unit.Point).Table(table =>
                        {
                            table.ColumnsDefinition(coldef =>
                            {
                                // Widths are 42, 12 and 14 mm plus a remainder; the indented date
                                // of 20 mm padding fits inside the 42 mm first column.
                                coldef.ConstantColumn(42, Unit.Millimetre);
                                coldef.ConstantColumn(12, Unit.Millimetre);
                                coldef.ConstantColumn(14, Unit.Millimetre);
                                coldef.RelativeColumn();
                            });

                            // Distinct keeps first-appearance order, so seniors are listed in the
                            // order the query returns them.
                            var l1 = data.Select(by => by.SeniorId).Distinct().ToList();
                            foreach (int id in l1)
                            {
                                var l2 = data.Where(@do => @do.SeniorId == id).ToList();
                                // Each senior's block starts with a heading row: the name, then
                                // the labels for the three value columns.
                                table.Cell().Text(l2.First().KName);
                                table.Cell().Text("Stufe").FontSize(8).AlignCenter();
                                table.Cell().Text("Punkte").FontSize(8).AlignCenter();
                                table.Cell().Text("letzte Änderung").FontSize(8);

                                foreach (BelegungPflegestufeWechsel z in l2)
                                {
                                    table.Cell().PaddingLeft(20, Unit.Millimetre).Text(z.VonDatum.ToString("dd.MM.yyyy"));
                                    table.Cell().Text(z.Ps).AlignCenter();
                                    // A null Punkte prints as an empty string.
                                    table.Cell().Text(z.Punkte.ToString()).AlignCenter();
                                    table.Cell().Text(z.PName);
                                }
                            }
                        });
                    });
                });
            });
        }


        #endregion
    }
}
