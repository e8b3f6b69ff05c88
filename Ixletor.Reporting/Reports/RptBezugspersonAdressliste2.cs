/*
 * Builds a landscape A4 PDF address list for a set of reference persons and returns it as a
 * stream. GetReport loads the persons and their contacts through loadData and reads a header image
 * from the database. It then lays out each page with a header, a list body and a page counter;
 * ComposeList fills the body as a table sorted by surname and first name. The finished PDF is
 * rendered into memory once, after all data has been loaded.
 */
namespace Ixletor.Reporting.Reports;

using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Reporting.Queries;
using Ixletor.Db.Services;
using QuestPDF.Drawing;
using static QuestPDF.Helpers.Colors;
using Google.Protobuf.Collections;
using Dapper;

//https://github.com/QuestPDF/QuestPDF
//https://www.questpdf.com/


public static class RptBezugspersonAdressliste2
{
    /// <summary>
    /// Returns a MemoryStream over the generated PDF bytes, positioned at the start; the caller
    /// owns and must dispose it.
    /// </summary>
    public static async Task<Stream> GetReport(RptBezugspersonAdressliste2Query query, UnitOfWork uow)
    {
        var data_list = await loadData(query.PersonIds, uow);

        // The header image is loaded before Document.Create, so the layout lambdas only use data
        // already in memory.
        Stream stream_head_picture = await Services.DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        Image head_picture = Image.FromStream(stream_head_picture);


        var document = QuestPDF.Fluent.Document.Create(container =>
        {

            container.Page(page =>
            {
                page.Size(PageSizes.A4.Landscape());
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(8).FontFamily("Arial"));

                // Two relative columns split the header width 2:1, with the report description on
                // the left and the picture on the right, fitted to a 2 cm height.
                page.Header().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                    });
                    table.Cell().Text(query.Description);
                    table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                });

                page.Content().PaddingVertical(5, Unit.Millimetre)
                    .Column(x => x.Item().Element((c) => ComposeList(c, data_list)));

                // Renders for example "Seite 3 von 7", with both numbers filled in by QuestPDF at
                // render time.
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

        byte[] _Dokument = document.GeneratePdf();
        var s = new MemoryStream(_Dokument);

        return s;
    }

    /// <summary>
    /// Runs two queries, one for persons and one for their contacts, both filtered by the same ids,
    /// and joins them in memory by BPersonID.
    /// </summary>
    static async Task<List<RptDatenblatt.Bezugsperson>> loadData(RepeatedField<int> ids, UnitOfWork uow)
    {
        //---------------------------------------------
        //Bezugspersonen laden
        var strSQL = """
            SELECT b.* FROM tblBezugspersonen b
            WHERE b.BPersonID IN (0
            """;
        // For ids [5, 7] the SQL ends with "IN (0, @id0, @id1)". The leading 0 keeps the IN list
        // valid when ids is empty, and each id is bound as a parameter rather than pasted into the
        // text.
        var parameters = new DynamicParameters();
        var n = 0;
        foreach (var id in ids) { strSQL += $", @id{n}"; parameters.Add($"id{n}", id); n++; }
        strSQL += ")";

        var rBezugsperson = await uow.GetTdLock2<IEnumerable<dynamic>>((con) =>
            con.QueryAsync(strSQL, parameters));

        //---------------------------------------------
        //Kontakte laden
        strSQL = "SELECT * FROM tblBezugspersonKontakt b WHERE b.BPersonID IN (0";
        // The contact query needs its own DynamicParameters, but it uses the same names @id0,
        // @id1, … in the same order as the person query.
        var parametersKontakt = new DynamicParameters();
        n = 0;
        foreach (var id in ids) { strSQL += $", @id{n}"; parametersKontakt.Add($"id{n}", id); n++; }
        strSQL += ")";

        var rKontakte = await uow.GetTdLock2<IEnumerable<dynamic>>((con) =>
            con.QueryAsync(strSQL, parametersKontakt));

        // This Select is deferred, so each person's Where below enumerates all contact rows again
        // and builds new Kontakt objects for them.
        var kontakte = rKontakte.Select(x => new RptDatenblatt.Kontakt
        {
            BPersonID = x.BPersonID,
            Bezeichnung = x.Bezeichnung,
            Wert = x.Kontakt
        });

        // Persons with no contact rows get an empty Kontakte list, not null.
        var list = rBezugsperson.Select(x => new RptDatenblatt.Bezugsperson
        {
            BPersonID = x.BPersonID,
            Anrede = x.Anrede,
            Titel = x.Titel,
            Nachname = x.Nachname,
            Vorname = x.Vorname,
            Feld1 = x.Feld1,
            Feld2 = x.Feld2,
            Anschrift = x.Anschrift,
            PLZ = x.Postleitzahl,
            Ort = x.Ort,
            Land = x.Land,
            Notizen = x.Notizen,
            Kontakte = kontakte.Where(k => k.BPersonID == x.BPersonID).ToList()
        }).ToList();

        return list;
    }

    /// <summary>
    /// Fills the page body with one table: nine columns, a header band, and one row per person with
    /// a nested contact table in the last cell.
    /// </summary>
    static void ComposeList(IContainer container, List<RptDatenblatt.Bezugsperson> data_list)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                table.ColumnsDefinition(colums =>
                {
                    // The eight fixed columns add up to 15 cm. On A4 landscape with 1 cm margins,
                    // the usable width is 27.7 cm, so the relative Kontakt column gets about 12.7
                    // cm.
                    colums.ConstantColumn(0.75f, Unit.Centimetre);
                    colums.ConstantColumn(1.25f, Unit.Centimetre);
                    colums.ConstantColumn(1, Unit.Centimetre);
                    colums.ConstantColumn(3, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.ConstantColumn(3, Unit.Centimetre);
                    colums.ConstantColumn(1, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.RelativeColumn();
                });

                table.Header(header =>
                {
                    // The title cell spans all nine columns. The nine label cells after it then
                    // fill the next header row.
                    header.Cell().ColumnSpan(9).Element(HeaderCellStyle).Text("Adressenliste").Bold().FontSize(10);
                    header.Cell().Text("Nr.").Bold();
                    header.Cell().Text("Anrede").Bold();
                    header.Cell().Text("Titel").Bold();
                    header.Cell().Text("Nachname").Bold();
                    header.Cell().Text("Vorname").Bold();
                    header.Cell().Text("Anschrift").Bold();
                    header.Cell().Text("PLZ").Bold();
                    header.Cell().Text("Ort").Bold();
                    header.Cell().Text("Kontakt").Bold();

                    static IContainer HeaderCellStyle(IContainer container)
                        => DefaultCellStyle(container, Colors.Grey.Lighten2).ShowOnce();
                });

                // The row counter numbers persons by their sorted position, not by their ID.
                int row = 1;
                foreach (var entry in data_list.OrderBy(s => s.Nachname).ThenBy(y => y.Vorname))
                {
                    table.Cell().Element(CellStyle).Text($"{row}");
                    table.Cell().Element(CellStyle).Text(entry.Anrede);
                    table.Cell().Element(CellStyle).Text(entry.Titel);
                    table.Cell().Element(CellStyle).Text(entry.Nachname);
                    table.Cell().Element(CellStyle).Text(entry.Vorname);
                    table.Cell().Element(CellStyle).Text(entry.Anschrift);
                    table.Cell().Element(CellStyle).Text(entry.PLZ);
                    table.Cell().Element(CellStyle).Text(entry.Ort);
                    table.Cell().Element(CellStyle).Table(tableKontakt =>
                    {
                        // In each contact row, a 3 cm label column holds Bezeichnung and the value
                        // column takes the remaining width.
                        tableKontakt.ColumnsDefinition(cols =>
                        {
                            cols.ConstantColumn(3, Unit.Centimetre);
                            cols.RelativeColumn();
                        });
                        foreach (var y in entry.Kontakte)
                        {
                            tableKontakt.Cell().Text(y.Bezeichnung);
                            tableKontakt.Cell().Text(y.Wert);
                        }
                    });
                    row++;
                }

                // CellStyle reads the captured row when it is called, which happens before row++.
                // So row 1 gets Grey.Lighten3, row 2 gets White, and so on alternately.
                IContainer CellStyle(IContainer container)
                    => DefaultCellStyle(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce();
            });
        });

        static IContainer DefaultCellStyle(IContainer container, string backgroundColor)
        {
            return container
                .Background(backgroundColor)
                .PaddingLeft(0)
                .AlignCenter()
                .AlignLeft();
        }
    }
}
