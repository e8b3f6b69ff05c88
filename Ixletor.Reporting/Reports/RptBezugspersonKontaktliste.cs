/*
 * Loads the persons whose BpersonId is in query.PersonIds, along with their contact rows, and
 * renders them as an A4 PDF returned as a stream. GetReport first reads the data through uow, then
 * the "Kopf.jpg" blob for the page header, and then declares the document. The local functions
 * ComposeList, BaseCellStyle and CellStyle lay out the person table. Rows are sorted by last name,
 * then first name, and numbered from 1 with alternating backgrounds. Each person's contacts sit in
 * a nested two-column table inside the last cell.
 */
using System.Threading.Tasks;
using Ixletor.Db.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Google.Protobuf;
using System.IO;
using Ixletor.Reporting.Services;
using System;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using Ixletor.Db.Models;
using Ixletor.Reporting.Queries;

namespace Ixletor.Reporting.Reports
{
    public class RptBezugspersonKontaktliste
    {
        public static async Task<Stream> GetReport(RptBezugspersonKontaktlisteQuery query, UnitOfWork uow)
        {
            // The query runs inside the lock and is fully materialized before the lock result is
            // used.
            var data_list = await uow.GetTdLock(async () =>
            {
               // Include loads each person's contact collection in the same query, so ComposeList
               // can enumerate TblBezugspersonKontakts without further database access.
               return await uow.Context.TblBezugspersonens
                    .Where(x => query.PersonIds.Contains(x.BpersonId))
                    .Include(x => x.TblBezugspersonKontakts)
                    .ToListAsync();
            });

            var bytes = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);

            // The blob stream becomes a QuestPDF image, which is reused for the header of every
            // page.
            var head_picture = Image.FromStream(bytes);

            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(1, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(8).FontFamily("Arial"));

                    // The header spans two relative columns in a 2:1 ratio, with the description
                    // on the left and the image on the right.
                    page.Header().Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(2);
                            columns.RelativeColumn();
                        });

                        table.Cell().Text(query.Description);
                        // FitHeight scales the image to the fixed 2 cm cell height.
                        table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();

                    });

                    page.Content().PaddingVertical(5, Unit.Millimetre).Column(x =>
                    {
                        x.Item().Element(x => ComposeList(x, data_list));
                    });

                    // Renders, for example, "Seite 2 von 5" at the bottom right of each page.
                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span("Seite ");
                        text.CurrentPageNumber();
                        text.Span(" von ");
                        text.TotalPages();
                    });
                });
            });

            // Builds one table whose rows follow the sorted order of data_list. An empty list
            // yields only the header rows.
            static void ComposeList(IContainer container, List<TblBezugspersonen> data_list)
            {
                container.Column(x =>
                {

                    x.Item().Table(table =>
                    {
                        table.ColumnsDefinition(cols =>
                        {
                            // The five constant widths total 11 cm, and the relative column takes
                            // the remainder of the page width for the contacts.
                            cols.ConstantColumn(0.75f, Unit.Centimetre);
                            cols.ConstantColumn(1.25f, Unit.Centimetre);
                            cols.ConstantColumn(3, Unit.Centimetre);
                            cols.ConstantColumn(3, Unit.Centimetre);
                            cols.ConstantColumn(3, Unit.Centimetre);
                            cols.RelativeColumn();
                        });

                        table.Header(header =>
                        {
                            // This title cell spans all six columns. Because it is outside the
                            // loop, CellStyle here is the static version with the Lighten2
                            // background.
                            header.Cell().ColumnSpan(6).Element(CellStyle).Text("Adressenliste:");
                            header.Cell().Text("Nr.").Bold();
                            header.Cell().Text("Titel").Bold();
                            header.Cell().Text("Nachname").Bold();
                            header.Cell().Text("Vorname").Bold();
                            header.Cell().Text("Feld 2").Bold();
                            header.Cell().Text("Kontakt").Bold();
                        });

                        // The row counter drives both the displayed number and the background
                        // colour of each row.
                        int row = 1;

                        foreach (var entry in data_list.OrderBy(s => s.Nachname).ThenBy(y => y.Vorname))
                        {
                            // This local function shadows the static CellStyle inside the loop and
                            // reads row. Row 1 is odd and gets Grey Lighten3, row 2 gets White,
                            // and so on.
                            IContainer CellStyle(IContainer container)
                            {
                                return BaseCellStyle(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce();
                            }

                            table.Cell().Element(CellStyle).Text($"{row}");
                            table.Cell().Element(CellStyle).Text(entry.Titel);
                            table.Cell().Element(CellStyle).Text(entry.Nachname);
                            table.Cell().Element(CellStyle).Text(entry.Vorname);
                            table.Cell().Element(CellStyle).Text(entry.Feld2);
                            // The nested table gives each contact a 2 cm label column and a
                            // relative column for the value. A person without contacts gets an
                            // empty nested table.
                            table.Cell().Element(CellStyle).Table(kontaktTable =>
                            {
                                kontaktTable.ColumnsDefinition(cols =>
                                {
                                    cols.ConstantColumn(2, Unit.Centimetre);
                                    cols.RelativeColumn();
                                });

                                foreach (var k in entry.TblBezugspersonKontakts)
                                {
                                    kontaktTable.Cell().Text(k.Bezeichnung);
                                    kontaktTable.Cell().Text(k.Kontakt);

                                }
                            });

                            // The increment comes after all six cells of the row, so each cell in
                            // a row shares the same number and colour.
                            ++row;
                        }
                    });

                });
            }


            // Both cell styles go through this helper, which applies the background, zero left
            // padding and alignment in one place.
            static IContainer BaseCellStyle(IContainer container, string backgroundColor)
            {
                return container.Background(backgroundColor)
                                .PaddingLeft(0, Unit.Point)
                                .AlignCenter()
                                .AlignLeft();
            }

            static IContainer CellStyle(IContainer container)
            {
                return BaseCellStyle(container, Colors.Grey.Lighten2).ShowOnce();
            }


            // GeneratePdf produces the whole document in memory. The MemoryStream wraps those
            // bytes and is positioned at the start.
            var pdf_bytes = document.GeneratePdf();

            return new MemoryStream(pdf_bytes);

        }

    }
}
