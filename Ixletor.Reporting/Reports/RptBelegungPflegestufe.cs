/*
 * Builds a PDF that lists residents by care level for the requested stations on one day, grouped
 * under the care-level system named by query.PSS. GetReport loads the rows and the highest numeric
 * level of that system, fetches the header picture, lays out an A4 page with header, content and
 * page-numbered footer, and returns the PDF bytes as a stream. loadData first rewrites the helper
 * table qryhtblStation with the chosen stations and only then runs the select that joins on it, so
 * these two steps must keep their order. ComposeReport picks a one-column layout when remarks are
 * wanted and a two-column flow otherwise, and ComposeData draws the summary, the resident rows and
 * a per-level count grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;
using IContainer = QuestPDF.Infrastructure.IContainer;

namespace Ixletor.Reporting.Reports;

public class RptBelegungPflegestufe
{
    /// <summary>
    /// Data and maxPss are both awaited before any layout is built, so the page lambdas only read
    /// finished values. The returned MemoryStream is positioned at the start and belongs to the
    /// caller.
    /// </summary>
    public static async Task<System.IO.Stream> GetReport(RptBelegungPflegestufeQuery query, UnitOfWork uow)
    {
        var data = await loadData(query, uow);
        var maxPss = await loadMaxPS(uow, query);

        var head = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        // The picture is loaded once and reused by the header, which QuestPDF repeats on every
        // page.
        var head_picture = Image.FromStream(head);

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4.Portrait());
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                // The 2:1 relative columns split the usable width: A4 is 210 mm, minus two 1 cm
                // margins leaves 190 mm, so the description gets about 126.7 mm and the picture
                // about 63.3 mm.
                page.Header()
                    .Table(table =>
                    {
                        // describe width
                        table.ColumnsDefinition(columns =>
                        {
                        columns.RelativeColumn(2);
                        columns.RelativeColumn();
                        });

                        table.Cell().Text(query.Description);
                        // The picture is capped at 2 cm high, scaled to that height and pushed to
                        // the right edge of its cell.
                        table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                    });

                page.Content()
                    .PaddingVertical(5, Unit.Millimetre)
                    .Column(x =>
                    {
                        x.Item().Element(c => ComposeReport(c, data, query, maxPss));
                       });

                page.Footer()
                    .Row(x =>
                    {
                        // Gives "Seite n von m"; QuestPDF fills in the current and total page
                        // numbers while laying out the document.
                        x.RelativeItem(1).AlignLeft().Text(i =>
                        {
                            i.Span("Seite ");
                            i.CurrentPageNumber();
                            i.Span(" von ");
                            i.TotalPages();
                        });
                        // Format "D" uses the current culture's long date pattern.
                        x.RelativeItem(1).AlignRight().Text(DateTime.Today.ToString("D"));
                    });
            });
        });

        var pdf = document.GeneratePdf();
        var s = new System.IO.MemoryStream(pdf);
        return s;
    }

    private static async Task<List<BelegungPflegestufe>> loadData(RptBelegungPflegestufeQuery query, UnitOfWork uow)
    {
        // Empties qryhtblStation and inserts one row per requested station; the main select
        // inner-joins this table, so only these stations appear and an empty station list yields
        // no rows. A null entry is stored as an empty string.
        var del = uow.GetTdLock2<bool>(async con =>
        {
            var cmd = con.CreateCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = "DELETE qryhtblStation";
            await cmd.ExecuteNonQueryAsync();

            foreach (var s in query.Station)
            {
                // Each insert uses a fresh command carrying one @Station parameter, so parameters
                // do not pile up across iterations.
                cmd = con.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = "INSERT INTO qryhtblStation(Station) VALUES (@Station)";
                var p = cmd.CreateParameter();
                p.ParameterName = "@Station";
                p.Value = (object?)s ?? string.Empty;
                cmd.Parameters.Add(p);
                await cmd.ExecuteNonQueryAsync();
            }

            return true;
        });

        // Awaiting here guarantees the helper table is filled before the select below reads it.
        await del; // just to get warning 'CS4014' away.

        // Residents come from fnTdSeniorBelegung for the day Vom (converted to local time,
        // formatted yyyyMMdd), limited to stations in qryhtblStation, to rooms with imaginaer = 0,
        // to the care-level record whose vonDatum to bisDatum range contains that day, and to
        // system PSS. Punkte is the sum of that record's detail points, 0 when there are none, and
        // Name is surname then first name with missing parts as empty text.
        var strSQL = "SELECT aktPS.SeniorPflegeStufeID, aktBel.Station, aktBel.Zimmer, " +
                     "   COALESCE(s.Nachname, '') + ' ' + COALESCE(s.Vorname, '') AS Name, " +
                     "   aktPS.vom, aktPS.PflegeStufeID, ps.PS, dbo.fnTdChar2Dec(ps.PS,0) AS PSWert, " +
                     "   COALESCE((SELECT Sum(Punkte) as Punkte FROM tblSeniorPflegeStufeDetail spsd WHERE aktPS.SeniorPflegeStufeID = spsd.SeniorPflegeStufeID),0) as Punkte, " +
                     "   pss.PflegeStufeSystemID, pss.Bezeichnung, aktPS.Bemerkung " +
                     "FROM tblSenior s " +
                     "INNER JOIN dbo.fnTdSeniorBelegung('" + query.Vom.ToDateTime().ToLocalTime().ToString("yyyyMMdd") +
                     "') aktBel ON aktBel.SeniorID = s.SeniorID " +
                     "INNER JOIN dbo.qryhtblStation h ON h.Station = aktBel.Station " +
                     "INNER JOIN tblZimmer z ON aktBel.Zimmer = z.Zimmer " +
                     " INNER JOIN (SELECT SeniorPflegeStufeID, SeniorID, PflegeStufeID, vonDatum AS vom, bisDatum, Bemerkung FROM tblSeniorPflegeStufe sps " +
                     "               WHERE ('" + query.Vom.ToDateTime().ToLocalTime().ToString("yyyyMMdd") +
                     "' BETWEEN vonDatum AND bisDatum)) aktPS ON s.SeniorID = aktPS.SeniorID " +
                     "INNER JOIN tblPflegeStufe ps ON aktPS.PflegeStufeID = ps.PflegeStufeID " +
                     "INNER JOIN tblPflegeStufeSystem pss ON pss.PflegeStufeSystemID = ps.PflegeStufeSystemID " +
                     "WHERE (z.imaginaer = 0)  and ps.PflegeStufeSystemID = " + query.PSS;

        var raw = await uow.GetTdLock2(con => con.QueryAsync<dynamic>(strSQL));
        // Maps each dynamic row by its column alias; PSWert is cast to float so it can be averaged
        // and compared with level numbers.
        var x = raw.Select(x => new BelegungPflegestufe
        {
            SeniorPflegeStufeId = x.SeniorPflegeStufeID,
            Station = x.Station,
            Zimmer = x.Zimmer,
            Name = x.Name,
            Vom = x.vom,
            PflegeStufeId = x.PflegeStufeID,
            Ps = x.PS,
            PsWert = (float)x.PSWert,
            Punkte = x.Punkte,
            PflegeStufeSystemId = x.PflegeStufeSystemID,
            Bezeichnung = x.Bezeichnung,
            Bemerkung = x.Bemerkung,
        });

        // ToList runs the deferred Select once so later passes over data do not repeat the
        // mapping.
        return x.ToList();
    }

    /// <summary>
    /// Returns the highest level of the system as an integer via dbo.fnTdChar2Int; FirstOrDefault
    /// yields 0 if no row comes back, and then the count grid gets no cells.
    /// </summary>
    private static async Task<int> loadMaxPS(UnitOfWork uow, RptBelegungPflegestufeQuery query)
    {
        var strSQL = "select max(dbo.fnTdChar2Int(PS)) as MaxPS from tblPflegestufe where PflegeStufeSystemID = " + query.PSS;
        var maxPS = await uow.GetTdLock2(con => con.QueryAsync<int>(strSQL));
        return maxPS.FirstOrDefault();
    }

    /// <summary>
    /// Draws a grey "PFLEGESTUFE:" band, then the data. With remarks, the data gets the full width
    /// for the extra column; without, it flows into two columns 1 cm apart.
    /// </summary>
    private static void ComposeReport(IContainer container, List<BelegungPflegestufe> data, RptBelegungPflegestufeQuery query, int maxPss)
    {
        container.Column(x =>
        {
            x.Item()
                .Background(Colors.Grey.Lighten3)
                .Padding(1)
                .Table(table =>
                {
                table.ColumnsDefinition(coldef=> {coldef.RelativeColumn();});
                table.Cell()
                .Text("PFLEGESTUFE:").FontSize(12).Bold();
                });

            if (query.Bemerkung)
                x.Item().Element(y => ComposeData(y, data, query, maxPss));
            else
            x.Item()
            .MultiColumn(multiCol =>
            {
                multiCol.Columns(2);
                multiCol.Spacing(1, Unit.Centimetre);
                multiCol.Content()
                    .Column(col => col.Item().Element(y => ComposeData(y, data, query, maxPss)));
            });
        });
    }

    /// <summary>
    /// Stacks four parts: a summary line, column captions, one row per resident and the count grid.
    /// </summary>
    private static void ComposeData(IContainer container, List<BelegungPflegestufe> data, RptBelegungPflegestufeQuery query, int maxPss)
    {
        container.Column(col =>
        {
            col.Item()
                .Background(Colors.Grey.Lighten4)
                .Padding(1)
                .Table(table =>
                {
                    table.ColumnsDefinition(coldef =>
                    {
                        // These five widths add up to 91 mm, close to the 90 mm of the resident
                        // table below.
                        coldef.ConstantColumn(37, Unit.Millimetre);
                        coldef.ConstantColumn(22, Unit.Millimetre);
                        coldef.ConstantColumn(10, Unit.Millimetre);
                        coldef.ConstantColumn(14, Unit.Millimetre);
                        coldef.ConstantColumn(8, Unit.Millimetre);
                    });

                    // Every row shares system PSS, so the first row's Bezeichnung names the whole
                    // list; with no rows the label is empty.
                    table.Cell()
                    .Text(data.FirstOrDefault()?.Bezeichnung ?? string.Empty)
                    .Bold();
                    table.Cell()
                    .Text("Durchschnitt:");
                    // Average throws on an empty sequence, hence the 0 fallback. Example: PsWert
                    // 2, 3 and 3 give 2.67.
                    table.Cell()
                    .Text((data.Count > 0 ? data.Average(x => x.PsWert) : 0f).ToString("0.00"));
                    table.Cell()
                    .Text("Anzahl:");
                    table.Cell()
                    .Text(data.Count().ToString());
                });

                col.Item()
                .Background(Colors.Grey.Lighten4)
                .Padding(1)
                .PaddingLeft(7)
                .Table(table =>
                {
                    // Same widths as the row table (15+43+8+6+18 = 90 mm) so captions line up with
                    // values; the remark column takes the remaining width only when remarks are
                    // on.
                    table.ColumnsDefinition(coldef =>
                    {
                        coldef.ConstantColumn(15, Unit.Millimetre);
                        coldef.ConstantColumn(43, Unit.Millimetre);
                        coldef.ConstantColumn(8, Unit.Millimetre);
                        coldef.ConstantColumn(6, Unit.Millimetre);
                        coldef.ConstantColumn(18, Unit.Millimetre);
                        if (query.Bemerkung)
                            coldef.RelativeColumn();
                    });

                    table.Cell()
                    .Text("Zi. Nr.")
                    .FontSize(8);
                    // Empty caption over the name column.
                    table.Cell();
                    // One caption spans both the level (8 mm) and points (6 mm) columns.
                    table.Cell()
                    .ColumnSpan(2)
                    .Text("Stufe Pkte.")
                    .FontSize(8);
                    table.Cell()
                    .Text("Stufe vom")
                    .FontSize(8)
                    .AlignRight();

                    if (query.Bemerkung)
                        table.Cell()
                            .PaddingLeft(4, Unit.Millimetre)
                            .Text("Bemerkung")
                            .FontSize(8);
                });

                col.Item()
                .Padding(1)
                .PaddingLeft(7)
                .Table(table =>
                {
                    table.ColumnsDefinition(coldef =>
                    {
                        coldef.ConstantColumn(15, Unit.Millimetre);
                        coldef.ConstantColumn(43, Unit.Millimetre);
                        coldef.ConstantColumn(8, Unit.Millimetre);
                        coldef.ConstantColumn(6, Unit.Millimetre);
                        coldef.ConstantColumn(18, Unit.Millimetre);
                        if (query.Bemerkung)
                            coldef.RelativeColumn();
                    });

                    // Rooms sort as strings with the current culture's comparer, so "10" comes
                    // before "9".
                    foreach (BelegungPflegestufe b in data.OrderBy(x => x.Zimmer))
                    {
                        table.Cell().Text(b.Zimmer);
                        table.Cell().Text(b.Name);
                        table.Cell().Text(b.Ps);
                        // Punkte is nullable; an empty value prints as empty text.
                        table.Cell().Text(b.Punkte.ToString()).FontSize(8);
                        table.Cell().Text(b.Vom.ToString("dd.MM.yyyy")).AlignRight();

                        if (query.Bemerkung)
                            table.Cell()
                                .PaddingLeft(4, Unit.Millimetre)
                                .Text(b.Bemerkung);
                    }
                });

            // A 17 mm column holds the "Struktur:" label and the rest holds the count grid.
            col.Item()
            .Padding(1)
            .PaddingTop(4)
            .Table(outerTable =>
            {
                outerTable.ColumnsDefinition(coldef =>
                {
                    coldef.ConstantColumn(17, Unit.Millimetre);
                    coldef.RelativeColumn();
                });

                outerTable
                .Cell()
                .PaddingLeft(1, Unit.Millimetre)
                .PaddingTop(9)
                .Text("Struktur:");

                outerTable
                .Cell()
                .Table(table =>
                {
                    table.ColumnsDefinition(coldef =>
                    {
                        // Ten columns of 7.5 mm make a 75 mm grid, ten levels per band.
                        for (var i = 0; i < 10; i++)
                            coldef.ConstantColumn(7.5f, Unit.Millimetre);
                    });

                    // Each pass writes one label row and one count row. Example with maxPss 12:
                    // the first pass gives S1 to S10 and ten counts; the second gives S11, S12 and
                    // eight empty cells, then two counts.
                    for (var p1 = 0; p1 < maxPss; p1 += 10)
                    {
                        for (var i = p1 + 1; i <= p1 + 10; i++)
                        {
                            // Empty cells pad the label row to ten, so the counts always begin on
                            // a new row.
                            if (i <= maxPss)
                                table.Cell()
                                .Text($"S{i}")
                                .Italic()
                                .FontSize(8)
                                .AlignCenter();
                            else
                                table.Cell();
                        }

                        for (var i = p1 + 1; i <= Math.Min(p1 + 10, maxPss); i++)
                        {
                            // Counts rows whose PsWert equals level i exactly; a value with a
                            // fractional part matches no column.
                            var ps = data.Where(x => x.PsWert == i).Count();

                            table.Cell()
                            .Element(CellStyle)
                            .Text($"{ps}")
                            .AlignCenter();
                        }
                    }
                });
                });
        });
    }

    /// <summary>
    /// Thin 0.5 point black border around each count cell.
    /// </summary>
    static IContainer CellStyle(IContainer container)
    {
        return container.Border(0.5f).BorderColor(Colors.Black);
    }

    /// <summary>
    /// One resident row as read by loadData, with string fields defaulting to empty.
    /// </summary>
    private class BelegungPflegestufe
    {
        public int SeniorPflegeStufeId { get; set; }
        public string Station { get; set; } = string.Empty;
        public string Zimmer { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DateTime Vom { get; set; }
        public int PflegeStufeId { get; set; }
        public string Ps { get; set; } = string.Empty;
        public float PsWert { get; set; }
        /// <summary>
        /// Nullable because the value comes straight from the query row.
        /// </summary>
        public int? Punkte { get; set; }
        public int PflegeStufeSystemId { get; set; }
        public string Bezeichnung { get; set; } = string.Empty;
        public string? Bemerkung { get; set; }
    }
}
