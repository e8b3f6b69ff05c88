/*
 * Builds a landscape A4 PDF address list for the reference persons whose ids are in the query, and
 * returns it as a stream. GetReport loads the rows through loadData, reads a header image from the
 * database, and lays out the header, the table and the page footer with QuestPDF. loadData maps
 * each SQL row to a Bezugsperson and stores one phone value and one mail value as two Kontakt
 * entries. ComposeList finds those entries again by their Bezeichnung labels. The query.Field2
 * flag decides whether the last column shows Feld2 or Notizen.
 */
#pragma warning disable IDE0060

using Dapper;
using Google.Protobuf.Collections;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Data;
using System.Threading.Tasks;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Reports.RptDatenblatt;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports;

public static class RptBezugspersonAdressliste
{
    /// <summary>
    /// The returned MemoryStream wraps the finished PDF bytes and starts at position 0. The caller
    /// owns it and should dispose it.
    /// </summary>
    public async static Task<Stream> GetReport(RptBezugspersonAdresslisteQuery query, UnitOfWork uow)
    {
        // An empty result still produces a valid PDF, with the title row and column headings but
        // no data rows.
        var data_list = await loadData(query.PersonIds, uow);

        var stream = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        var head_picture = Image.FromStream(stream);

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4.Landscape());
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(8).FontFamily("Arial"));

                // The 2:1 relative columns give the description two thirds of the header width.
                // The image gets the remaining third, right-aligned and scaled to fit a 2 cm
                // height.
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

                page.Content().PaddingVertical(5, Unit.Millimetre).Column(x =>
                {
                    x.Item().Element(c => ComposeList(c, data_list, query.Field2));
                });

                // Renders as "Seite 3 von 5", with both numbers filled in by QuestPDF at render
                // time.
                page.Footer().AlignRight().Text(x =>
                {
                    x.Span("Seite ");
                    x.CurrentPageNumber();
                    x.Span(" von ");
                    x.TotalPages();
                });
            });
        });

        var content = document.GeneratePdf();
        var report = new MemoryStream(content);

        return report;
    }

    /// <summary>
    /// The Telefon subquery takes one contact whose label contains a phone-like word. An exact
    /// "Telefon" ranks 0, any label containing "Telefon" ranks 1 and the rest rank 2, with ties
    /// broken by label and then by value. For example, if a person has "Mobil" and "Telefon
    /// privat", the query picks "Telefon privat".
    /// </summary>
    private static async Task<List<Bezugsperson>> loadData(RepeatedField<int> ids, UnitOfWork uow)
    {
        var strSQL = @"SELECT b.*, l.Bezeichnung AS LBez,
(SELECT top 1 bkt.Kontakt FROM tblBezugspersonkontakt bkt
WHERE bkt.BPersonID = b.BPersonID AND (bkt.Bezeichnung LIKE '%Telefon%'
OR bkt.Bezeichnung LIKE '%mobil%' OR bkt.Bezeichnung LIKE '%handy%' OR bkt.Bezeichnung LIKE '%natel%')
ORDER BY CASE WHEN bkt.Bezeichnung LIKE 'Telefon' THEN 0
WHEN bkt.Bezeichnung LIKE '%Telefon%' THEN 1 ELSE 2 END, Bezeichnung, Kontakt)
AS Telefon,  	(SELECT top 1 bkt.Kontakt FROM tblBezugspersonkontakt bkt
WHERE bkt.BPersonID = b.BPersonID AND bkt.Bezeichnung LIKE '%mail%' 		)
AS mail,  CASE WHEN Len(b.Anrede) > 0 THEN b.Anrede + ' ' ELSE '' END  	+ COALESCE (b.Nachname, '') + ' ' + COALESCE (b.Vorname, '')
AS Name,  	CASE WHEN Len(b.Land) > 0 THEN b.Land + ' ' ELSE '' END + b.Postleitzahl + ' ' + b.ort AS WOrt  FROM tblBezugspersonen b
LEFT OUTER JOIN tblLand l ON b.Land = l.Land  WHERE b.BPersonID IN (0";

        // The IN list starts with a literal 0, so it is never empty. For ids [5, 7] the clause
        // becomes "IN (0, 5, 7)", and for no ids it becomes "IN (0)".
        string ids_str = "";

        foreach(var i in ids)
        {
            ids_str += $", {i}";
        }

        strSQL += $"{ids_str})";

        // Untyped QueryAsync returns dynamic rows, so each x.Name below is looked up at run time
        // by column name or alias (LBez, Telefon, mail).
        var enu = await uow.GetTdLock2((con) => con.QueryAsync(strSQL));

        try
        {
            // Each person always gets exactly two Kontakt entries, labelled "Telefon" and "Mail".
            // Wert is null when the matching subquery found nothing. A null BezugsTypID becomes 0.
            var result = enu.Select(x => new Bezugsperson 
            { 
                BPersonID = x.BPersonID, Anrede = x.Anrede, Titel = x.Titel, Nachname = x.Nachname, Vorname = x.Vorname, Feld1 = x.Feld1, Feld2 = x.Feld2, Anschrift = x.Anschrift,
                PLZ = x.Postleitzahl, Ort = x.Ort, Land = x.Land, Notizen = x.Notizen, BezugsTyp = x.BezugsTypID ?? 0, BezLand = x.LBez,
                Kontakte = new() 
                { 
                    new Kontakt() { Bezeichnung = "Telefon", Wert = x.Telefon}, 
                    new Kontakt() { Bezeichnung = "Mail", Wert = x.mail} 
                }
            }).ToList();
            return result;
        }
        catch (Exception e)
        {
            // If mapping throws, the exception is caught here and control falls through to the
            // empty list below, so the report shows no data rows.
            var h = e.Message;
        }

        return new List<Bezugsperson>();
    }
    
    /// <summary>
    /// The eleven fixed columns add up to 24 cm. A4 landscape is 29.7 cm wide, minus the 1 cm
    /// margins on each side, which leaves about 3.7 cm for the relative last column.
    /// </summary>
    private static void ComposeList(IContainer container, List<Bezugsperson> data_list, bool fled2)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                table.ColumnsDefinition(colums =>
                {
                    colums.ConstantColumn(0.75f, Unit.Centimetre);
                    colums.ConstantColumn(1.25f, Unit.Centimetre);
                    colums.ConstantColumn(1, Unit.Centimetre);
                    colums.ConstantColumn(3, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.ConstantColumn(3, Unit.Centimetre);
                    colums.ConstantColumn(1, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.ConstantColumn(4, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.RelativeColumn();
                });

                table.Header(header =>
                {
                    // The title spans all 12 columns. The next 12 cells fill exactly one heading
                    // row, and QuestPDF repeats table headers on every page.
                    header.Cell().ColumnSpan(12).Element(HeaderCellStyle).Text("Adressenliste").FontSize(10).Bold();

                    header.Cell().Text("Nr.").Bold();
                    header.Cell().Text("Anrede").Bold();
                    header.Cell().Text("Titel").Bold();
                    header.Cell().Text("Nachname").Bold();
                    header.Cell().Text("Vorname").Bold();
                    header.Cell().Text("Anschrift").Bold();
                    header.Cell().Text("PLZ").Bold();
                    header.Cell().Text("Ort").Bold();
                    header.Cell().Text("Telefon").Bold();
                    header.Cell().Text("mail").Bold();
                    header.Cell().Text("Feld1").Bold();

                    if (fled2) { header.Cell().Text("Feld2").Bold(); } else { header.Cell().Text("Notizen").Bold(); }
                });

                int row = 1;

                // Cells fill the table left to right, so each loop pass must add exactly 12 cells
                // or later rows shift. Rows are sorted by Nachname, then Vorname, and numbered in
                // that order.
                foreach (var lst in data_list.OrderBy(i => i.Nachname).ThenBy(z => z.Vorname))
                {
                    table.Cell().Element(CellStyle).Text($"{row}");

                    table.Cell().Element(CellStyle).Text(lst.Anrede);
                    table.Cell().Element(CellStyle).Text(lst.Titel);
                    table.Cell().Element(CellStyle).Text(lst.Nachname);
                    table.Cell().Element(CellStyle).Text(lst.Vorname);
                    table.Cell().Element(CellStyle).Text(lst.Anschrift);
                    table.Cell().Element(CellStyle).Text(lst.PLZ);
                    table.Cell().Element(CellStyle).Text(lst.Ort);
                    // These lookups depend on the "Telefon" and "Mail" labels set in loadData. A
                    // missing entry or a null value prints as an empty cell.
                    table.Cell().Element(CellStyle).Text(lst.Kontakte.FirstOrDefault(x => x.Bezeichnung == "Telefon")?.Wert ?? string.Empty);
                    table.Cell().Element(CellStyle).Text(lst.Kontakte.FirstOrDefault(by => by.Bezeichnung == "Mail")?.Wert ?? string.Empty);
                    table.Cell().Element(CellStyle).Text(lst.Feld1);

                    if (fled2)
                    {
                        table.Cell().Element(CellStyle).Text(lst.Feld2);
                    }
                    else
                    {
                        table.Cell().Element(CellStyle).Text(lst.Notizen);
                    }

                    row++;
                }

                // Element calls this local function while the cell is being built, before row++,
                // so it reads the current row number. Odd rows (1, 3, ...) get Grey.Lighten3 and
                // even rows get white. ShowOnce keeps a cell from being drawn again after a page
                // break.
                IContainer CellStyle(IContainer container)
                {
                    return DefaultCellStyle(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce();
                }
            });
        });

        static IContainer HeaderCellStyle(IContainer container)
        {
            return DefaultCellStyle(container, Colors.Grey.Lighten2).ShowOnce();
        }

        // Shared by the header style and the row style; the two differ only in background colour.
        static IContainer DefaultCellStyle(IContainer container, string backgroundColor)
        {
            return container.Background(backgroundColor).PaddingLeft(0).AlignCenter().AlignLeft();
        }
    }
}


#pragma warning restore IDE0060
