/*
 * Builds an A4 portrait PDF for any report. It awaits the caller's data loader, loads the header
 * picture from the blob table, lays out a shared header and footer, and passes the body container,
 * the loaded data and the query to the caller's compose callback. The finished PDF is returned as
 * an in-memory stream.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System;
using System.IO;
using System.Threading.Tasks;
using Ixletor.Db.Services;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports
{
    public static class ReportHelper
    {
        public static async Task<Stream> GenerateReportA4Portrait<TQuery, TData>(
            UnitOfWork uow,
            string descriptions,
            TQuery query,
            Func<UnitOfWork, TQuery, Task<TData>> getDataFunction,
            Action<IContainer, TData, TQuery> composeReport)
        {
            // The data and the picture are awaited here, before any layout is defined, because the
            // page lambdas below are synchronous and only capture these values.
            TData data = await getDataFunction(uow, query);
            Stream headPictureStream = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);

            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Portrait());
                    page.Margin(1f, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10f).FontFamily("Arial"));
                    page.Header().Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            // Relative widths of 2 and 1 give the description two thirds of the
                            // header width and the picture one third.
                            columns.RelativeColumn(2.0f);
                            columns.RelativeColumn(1.0f);
                        });
                        table.Cell().Text(descriptions);
                        // A missing blob comes back as Stream.Null and an empty one as an empty
                        // stream, and both have Length 0. In that case the header holds only the
                        // description cell and its right third stays empty.
                        if (headPictureStream.Length > 0L)
                            table.Cell().Height(2f, Unit.Centimetre).AlignRight().Image(Image.FromStream(headPictureStream)).FitHeight();
                    });
                    page.Content().PaddingVertical(5f, Unit.Millimetre).Column(x => x.Item().Element(c => composeReport(c, data, query)));
                    page.Footer().Row(x =>
                    {
                        x.RelativeItem().AlignLeft().Text(i =>
                        {
                            i.Span("Seite ");
                            i.CurrentPageNumber();
                            i.Span(" von ");
                            i.TotalPages();
                        });
                        // The date is formatted with the long date pattern of the current culture.
                        x.RelativeItem().AlignRight().Text(DateTime.Today.ToString("D"));
                    });
                });
            });

            byte[] pdf = document.GeneratePdf();
            // The stream wraps the whole rendered byte array and starts at position 0, so callers
            // can read it without rewinding.
            var res = new MemoryStream(pdf);
            return res;
        }
    }
}
