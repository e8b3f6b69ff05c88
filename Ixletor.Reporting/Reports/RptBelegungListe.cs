/*
 * Builds a PDF list of residents' room stays and returns it as a stream. GetReport loads the rows
 * with loadData, reads a header image from the database, and lays out pages with a header, a
 * footer and a table body. ComposeReport fills that table from the loaded list, which has to be
 * loaded before the layout is defined. The table keeps a running per-resident stay counter, so it
 * relies on the ORDER BY built in loadData to place each resident's stays together in start order.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports
{
    public class RptBelegungListe
    {
        /// <summary>
        /// Returns a MemoryStream over the finished PDF bytes, positioned at the start, and the
        /// caller owns it.
        /// </summary>
        public static async Task<Stream>  GetReport(RptBelegungListeQuery query, UnitOfWork uow)
        {
            // Abfrage
            List<BelegungListe> data = await loadData(query, uow);

            Stream sqlImageStream = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
            // The picture is loaded once and used in the page header, so it appears on every page.
            Image head_picture = Image.FromStream(sqlImageStream);



            // QuestPDF document definition
            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Portrait());
                    page.Margin(1, Unit.Centimetre); // Seitenränder
                    page.PageColor(Colors.White);  // Page backgroundcolor
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                    // header image
                    page.Header().Table(table =>

                    {
                        table.ColumnsDefinition(columns =>
                        {
                            // The 2:1 relative widths give the description text two thirds of the
                            // header width and the image one third.
                            columns.RelativeColumn(2);
                            columns.RelativeColumn();

                        });

                        table.Cell().Text(query.Description);
                        // right image
                        table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                    });

                    // content
                    page.Content().PaddingVertical(5, Unit.Millimetre).Column(x =>
                    {
                        // The rows are already loaded at this point because ComposeReport only
                        // lays out data and does no database work.
                        x.Item().Element((c) => ComposeReport(c, data, query));
                   });

                    // footer
                    page.Footer().Row(x =>
                    {
                        x.RelativeItem(1).AlignLeft().Text(i =>
                        {
                            i.Span("Seite ");
                            i.CurrentPageNumber();
                            i.Span(" von ");
                            i.TotalPages();
                        });
                        // Today's date in the current culture's long date format, not the time the
                        // data was queried.
                        x.RelativeItem(1).AlignRight().Text(DateTime.Today.ToString("D"));
                    });
                });
            });

            // Dokument generieren
            var pdfBytes = document.GeneratePdf();
            var memoryStream = new MemoryStream(pdfBytes);
            return memoryStream;
        }

        private static async Task<List<BelegungListe>> loadData(RptBelegungListeQuery query, UnitOfWork uow)
        {
            var parameters = new DynamicParameters();

            // LetzteAufn and the resident's name are computed per stay row, so every row of one
            // resident carries the same last-admission value and sorts next to the others.
            string strSQL = "SELECT (Select TOP 1 LetzteAufn from qrySeniorBelegungLetzteAufnahme WHERE SeniorID = sb.SeniorID) AS LetzteAufn, s.SeniorID, (s.Nachname + ' ' + s.Vorname) Senior, z.Station, sb.Zimmer, ";

            // Anzeige 2 shows the admission number, and any other value shows the admission type,
            // both under the alias Aufnahme that ComposeReport prints.
            if (query.Anzeige == 2)
            {
                strSQL += "sb.AufnahmeNr As Aufnahme, ";
            }
            else
            {
                strSQL += "sb.AufnahmeArt As Aufnahme, ";
            }

            // vorherBis is the latest end date among the same resident's stays that have status
            // bit 1 set, lie in a room with imaginaer 0 and end on or before this stay's start. It
            // is null for the first such stay, and ComposeReport uses that to reset its counter.
            strSQL += "1 AS AnzAufn, sb.vonDatum, sb.bisDatum, s.Status, (Select max(sbu.bisDatum) FROM tblSeniorBelegung sbu INNER Join tblZimmer z ON z.Zimmer = sbu.Zimmer WHERE (sbu.Status & 1 = 1) And (z.imaginaer = 0) AND sbu.SeniorID = sb.SeniorID AND sbu.bisDatum <= sb.vonDatum) as vorherBis FROM tblSeniorBelegung sb INNER JOIN tblZimmer z ON z.Zimmer = sb.Zimmer INNER JOIN tblSenior s ON sb.SeniorID = s.SeniorID ";

            if (query.Belegungsliste == 1)
            {
                // The leading 0 keeps the IN list valid SQL when SeniorIds is empty, in which case
                // no rows match unless a resident has ID 0.
                strSQL += "Where s.SeniorID IN(0 ";

                foreach (int id in query.SeniorIds)
                {
                    strSQL += $", {id}";
                }
                // Sorting by last admission first, resident second and start date third keeps each
                // resident's stays together and in time order, which the stay counter in ComposeReport needs.
                strSQL += ") AND (z.imaginaer = 0) And (sb.Status & 1 = 1) ORDER BY LetzteAufn, sb.SeniorID, sb.vonDatum";
            }
            else
            {
                // Both bounds are converted to local time and passed as yyyyMMdd strings, so only
                // the calendar day matters.
                parameters.Add("von", query.Von.ToDateTime().ToLocalTime().ToString("yyyyMMdd"));
                parameters.Add("bis", query.Bis.ToDateTime().ToLocalTime().ToString("yyyyMMdd"));
                // qjahr selects residents with at least one counted stay that overlaps the von to
                // bis range. GROUP BY yields one row per resident, so the join does not duplicate
                // stays. All counted stays of those residents are then listed, including stays
                // outside the range.
                strSQL += "INNER JOIN (SELECT sbjahr.SeniorID from tblSeniorBelegung sbjahr INNER JOIN tblZimmer ON tblZimmer.Zimmer = sbjahr.Zimmer WHERE (sbjahr.Status & 1 = 1) And (tblZimmer.imaginaer = 0)  AND NOT (sbjahr.bisDatum < @von OR sbjahr.vonDatum > @bis)  GROUP BY sbjahr.SeniorID) qjahr ON sb.SeniorID = qjahr.SeniorID ";
                strSQL += "WHERE (z.imaginaer = 0) And (sb.Status & 1 = 1) ORDER BY LetzteAufn, sb.SeniorID, sb.vonDatum";
            }

            // The query runs through uow.GetTdLock2 with the same parameters object in both
            // branches, and it stays empty in the ID-list branch.
            var result = await uow.GetTdLock2(con => con.QueryAsync(strSQL, parameters));

            var dlist = result.Select(x => new BelegungListe()
            {
                LetzteAufn = x.LetzteAufn,
                SeniorId = x.SeniorID,
                Senior = x.Senior,
                Station = x.Station,
                Zimmer = x.Zimmer,
                Aufnahme = x.Aufnahme,
                AnzAufn = x.AnzAufn,
                VonDatum = x.vonDatum,
                BisDatum = x.bisDatum,
                Status = x.Status,
                VorherBis = x.vorherBis
            });

            return dlist.ToList();
        }

        // -------------------------------
        // design the report pages
        // -------------------------------
        private static void ComposeReport(IContainer container, List<BelegungListe> data, RptBelegungListeQuery query)
        {
            container.Column(x =>
            {
                x.Item().Table(table =>
                {
                    table.ColumnsDefinition(coldef =>
                    {
                        // The eight columns match the eight header cells and the eight cells per
                        // row. The fixed widths add up to 184 mm, and the page is 190 mm wide
                        // inside the 1 cm margins, so the relative counter column gets about 6 mm.
                        coldef.ConstantColumn(25, Unit.Millimetre);
                        coldef.ConstantColumn(48, Unit.Millimetre);
                        coldef.ConstantColumn(20, Unit.Millimetre);
                        coldef.ConstantColumn(20, Unit.Millimetre);
                        coldef.ConstantColumn(25, Unit.Millimetre);
                        coldef.RelativeColumn();
                        coldef.ConstantColumn(23, Unit.Millimetre);
                        coldef.ConstantColumn(23, Unit.Millimetre);
                    });

                    table.Header(header =>
                    {
                        header.Cell().Element(HeaderStyle).Text("letzte Aufn.").Bold();
                        header.Cell().Element(HeaderStyle).Text("Name") .Bold();
                        header.Cell().Element(HeaderStyle).Text("Station") .Bold();
                        header.Cell().Element(HeaderStyle).Text("Zimmer") .Bold();
                        header.Cell().Element(HeaderStyle).Text("Aufnahme") .Bold();
                        // This blank header sits over the stay counter column.
                        header.Cell().Element(HeaderStyle);
                        header.Cell().Element(HeaderStyle).Text("von Datum") .Bold();
                        header.Cell().Element(HeaderStyle).Text("bis Datum") .Bold();

                        static IContainer HeaderStyle(IContainer container)
                        {
                            return container.BorderBottom(1);
                        }
                    });

                    // The counter lives outside the loop because it carries over from row to row.
                    int count = 1;

                    foreach (var item in data)
                    {
                        Func<IContainer, IContainer> cellStyle = container => container.BorderTop(0.5f).PaddingTop(1).BorderColor(Colors.Black);

                        // A null VorherBis marks a resident's first counted stay, so numbering
                        // restarts at 1.
                        if (item.VorherBis == null)
                        {
                            count = 1;
                        }
                        else
                        {
                            // If a stay ends on day 10 and the next starts on day 15, the gap is 5
                            // days and it counts as a new stay. If the next starts on day 11, the
                            // gap is 1 day, which is not over 1, so the row continues the previous
                            // stay with the same number and a light grey border.
                            if ((item.VonDatum - (DateTime)item.VorherBis).TotalDays > 1) 
                            {
                                count++;
                            }
                            else
                            {
                                cellStyle = container => container.BorderTop(0.5f).BorderColor(Colors.Grey.Lighten1);
                            }
                        }

                        // Each row writes exactly eight cells, in the same order as the column
                        // definitions.
                        table.Cell().Element(cellStyle).Text(item.LetzteAufn.ToString("dd.MM.yyyy"));
                        table.Cell().Element(cellStyle).Text(item.Senior);
                        table.Cell().Element(cellStyle).Text(item.Station);
                        table.Cell().Element(cellStyle).Text(item.Zimmer);
                        table.Cell().Element(cellStyle).Text(item.Aufnahme);
                        table.Cell().Element(cellStyle).Text(count.ToString());
                        table.Cell().Element(cellStyle).Text(item.VonDatum.ToString("dd.MM.yyyy"));
                        // The cell stays empty when the truncated day difference to that fixed end
                        // date is zero, which means the end date is less than one day from its
                        // midnight in either direction.
                        if ((int)(new DateTime(2077, 12, 31) - item.BisDatum).TotalDays == 0)
                            table.Cell().Element(cellStyle);
                        else
                            table.Cell().Element(cellStyle).Text(item.BisDatum.ToString("dd.MM.yyyy"));
                    }
                });
            });
        }

        // calss Data
        private class BelegungListe
        {
            public DateTime LetzteAufn { get; set; }

            public  int SeniorId { get; set; }

            public  string Senior { get; set; } = string.Empty;

            public string Station { get; set; } = string.Empty;

            public string Zimmer { get; set; } = string.Empty;

            public string Aufnahme { get; set; } = string.Empty;

            public int AnzAufn { get; set; }

            public DateTime VonDatum { get; set; }

            public DateTime BisDatum { get; set; }

            public int Status { get; set; }

            /// <summary>
            /// Stays null when loadData finds no earlier counted stay for the same resident.
            /// </summary>
            public DateTime? VorherBis { get; set; }
        }
    }

}
