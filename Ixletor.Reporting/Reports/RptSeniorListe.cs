/*
 * Builds a PDF list of selected records and returns it as a stream. GetReport loads the rows by ID
 * with a SQL query run through the unit of work and reads a header image from the database. It
 * then lays out A4 pages, each with a header holding the query description and the image, a
 * content table and a "page X of Y" footer. ComposeListe fills the table and shades alternate rows
 * through a closure over a row counter. Block and CellStyle hold the cell styling shared by the
 * header and data cells.
 */
using Dapper;
using Google.Protobuf.Collections;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports;

public class RptSeniorListe
{
    public static async Task<Stream> GetReport(RptSeniorListeQuery query, UnitOfWork uow)
    {
        // Both awaits finish before layout starts, because the composition lambdas below are
        // synchronous and only read the loaded list and image.
        var dataList = await loadData(query.SeniorIds, uow);

        var headPicture = Image.FromStream(await DBHelper.GetBlobFromDB("Kopf.jpg", uow));
        var d = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                page.Header()
                    .Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            // The 2:1 split gives the description two thirds of the header width
                            // and the image the right third.
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(1);
                        });

                        table.Cell().Text(query.Description);
                        table.Cell().Height(2, Unit.Centimetre)
                        .AlignRight().Image(headPicture).FitHeight();
                    });

                page.Content()
                    .PaddingVertical(5, Unit.Millimetre)
                    .Column(x => x.Item().Element(c => ComposeListe(c, dataList)));

                page.Footer()
                    .AlignRight()
                    .Text(x =>
                    {
                        x.Span("Seite ");
                        x.CurrentPageNumber();
                        x.Span(" von ");
                        x.TotalPages();
                    });
            });
        });

        // The whole PDF is rendered into memory. The returned MemoryStream wraps that buffer and
        // starts at position 0, so the caller can read it directly.
        byte[] pdfData = d.GeneratePdf();
        MemoryStream ms = new MemoryStream(pdfData);
        return ms;
    }

    static async Task<List<Senior>> loadData(RepeatedField<int> ids, UnitOfWork uow)
    {
        // The IN list opens with 0 so each appended ", id" stays valid syntax. For example, ids 5
        // and 7 give "IN (0, 5, 7)", and no ids give "IN (0)".
        var strSQL = @"SELECT s.SeniorID, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS 
Senior, s.SeniorenNummer, s.SeniorenNummer1, qryAktuelleBelegung.Zimmer, qryAktuelleBelegung.AufnahmeNr FROM tblSenior s
LEFT OUTER JOIN qryAktuelleBelegung ON s.SeniorID = qryAktuelleBelegung.SeniorID Where s.SeniorID IN (0";
        foreach (var i in ids)
            strSQL = $"{strSQL}, {i}";
        strSQL = $"{strSQL})";
        // The non-generic Dapper query returns dynamic rows, so x.Senior reads the COALESCE alias
        // by name. The LEFT OUTER JOIN keeps records that have no match, and for those Zimmer and
        // AufnahmeNr come back null.
        var data = await uow.GetTdLock2(con => con.QueryAsync(strSQL));
        var list = data.Select(x => new Senior { Name = x.Senior, SeniorenNummer = x.SeniorenNummer, SeniorenNummer1 = x.SeniorenNummer1, Zimmer = x.Zimmer, AufnahmeNr = x.AufnahmeNr }).ToList();

        return list;
    }

    static void ComposeListe(IContainer container, List<Senior> data_list)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                table.ColumnsDefinition(colums =>
                {
                    // The four fixed columns take 12.5 cm. On A4 (21 cm, minus 2 cm of margins)
                    // that leaves about 6.5 cm for the name column.
                    colums.RelativeColumn(1);
                    colums.ConstantColumn(4, Unit.Centimetre);
                    colums.ConstantColumn(4, Unit.Centimetre);
                    colums.ConstantColumn(2, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                });

                table.Header(header =>
                {
                    // This header cell spans all five columns and shows the record count.
                    header.Cell()
                        .ColumnSpan(5)
                        .Element(CellStyle)
                        .Text($"Klientenliste ({data_list.Count()} Datensätze)")
                        .Bold();
                });

                var row = 0;

                // RowStyle reads row each time a cell is styled. Because row is only incremented
                // after all five cells of a record, the whole record shares one shade: record 0 is
                // white, record 1 is grey, and so on.
                IContainer RowStyle(IContainer container) =>
                    Block(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce();

                foreach (var p in data_list)
                {
                    table.Cell().Element(RowStyle).Text(p.Name);
                    table.Cell().Element(RowStyle).Text(p.SeniorenNummer);
                    table.Cell().Element(RowStyle).Text(p.SeniorenNummer1);
                    table.Cell().Element(RowStyle).Text(p.Zimmer);
                    table.Cell().Element(RowStyle).Text(p.AufnahmeNr);

                    row++;
                }
            });
        });
    }

    /// <summary>
    /// Padding is applied after Background, so the colour also fills the 4 pt left padding.
    /// </summary>
    static IContainer Block(IContainer container, string backgroundColor) =>
        container
            .Background(backgroundColor)
            .PaddingLeft(4, Unit.Point)
            .AlignCenter()
            .AlignLeft();

    static IContainer CellStyle(IContainer container) =>
        Block(container, Colors.Grey.Lighten2).ShowOnce();

    /// <summary>
    /// Holds one table row. All fields are strings that are written straight into the table cells.
    /// </summary>
    private class Senior
    {
        public string Name { get; set; } = string.Empty;
        public string Zimmer { get; set; } = string.Empty;
        public string SeniorenNummer { get; set; } = string.Empty;
        public string SeniorenNummer1 { get; set; } = string.Empty;
        public string AufnahmeNr { get; set; } = string.Empty;
    }
}
