/*
 * Builds an A4 PDF that lists seniors with their insurance entry and returns it as an in-memory
 * stream. Both public GetReport overloads pass the query's senior IDs and description to one
 * private GetReport, differing only in the layout flag. That method loads rows through loadData,
 * fetches a header image from the database, then lays out a header, the content and a
 * page-numbered footer with QuestPDF. The flag picks either ComposeListSenior, a striped
 * three-column table, or ComposeListVer, which groups seniors under each distinct insurance value.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports;

public static class RptSeniorVersicherung
{
    /// <summary>
    /// List queries get the per-senior striped table layout.
    /// </summary>
    public static async Task<Stream> GetReport(RptSeniorVersicherungListeQuery query, UnitOfWork uow)
    {
        Stream stream = await GetReport(query.SeniorIds, query.Description, uow, true);
        return stream;
    }

    /// <summary>
    /// This query type gets the layout grouped by insurance value.
    /// </summary>
    public static async Task<Stream> GetReport(RptSeniorVersicherungQuery query, UnitOfWork uow)
    {
        Stream stream = await GetReport(query.SeniorIds, query.Description, uow, false);
        return stream;
    }

    private static async Task<Stream> GetReport(Google.Protobuf.Collections.RepeatedField<int> SeniorIds, string description, UnitOfWork uow, Boolean senior_list)
    {
        List<SeniorVer> data_list = await loadData(SeniorIds, uow);

        // The header image is read as a database blob by name and decoded once, then reused in the
        // header of every page.
        Stream kopfbild = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        var head_picture = Image.FromStream(kopfbild);

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                page.Header().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // The 2:1 split gives the description two thirds of the width and the
                        // image the right-hand third, scaled to a 2 cm height.
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                    });

                    table.Cell().Text(description);
                    table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                });

                page.Content().PaddingVertical(5, Unit.Millimetre).Column(x =>
                {
                    if (senior_list)
                        x.Item().Element(c => ComposeListSenior(c, data_list));
                    else
                        x.Item().Element(i => ComposeListVer(i, data_list));
                });

                page.Footer().AlignRight().Text(x =>
                {
                    x.Span("Seite ");
                    x.CurrentPageNumber();
                    x.Span(" von ");
                    x.TotalPages();
                });
            });
        })
        .WithMetadata(new DocumentMetadata
        {
            Title = "Report Versicherungen",
            Author = "Ixletor",
            Subject = description,
            Keywords = "Versicherung",
            Language = "de-AT",
            CreationDate = DateTimeOffset.Now,
            ModifiedDate = DateTimeOffset.Now
        });

        // GeneratePdf renders the whole document into a byte array; the new MemoryStream starts at
        // position 0, so callers can read it directly.
        return new MemoryStream(document.GeneratePdf());
    }

    private static async Task<List<SeniorVer>> loadData(Google.Protobuf.Collections.RepeatedField<int> ids, UnitOfWork uow)
    {
        // COALESCE turns missing names into empty strings, so a senior without a first name shows
        // as the surname plus a trailing space, and a missing insurance becomes 'keine Angabe';
        // the LEFT JOIN keeps seniors with no tblSenior1 row.
        String strSQL = "SELECT s.SeniorID, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') \n" +
            "AS Senior, COALESCE (s1.Versicherung1, 'keine Angabe') AS Vers FROM tblSenior s \n" +
            "LEFT OUTER JOIN tblSenior1 s1 ON s.SeniorID = s1.SeniorID WHERE s.SeniorID IN (0";
        // The IN list starts with 0 so it is never empty: no IDs give "IN (0)", while IDs 5 and 7
        // give "IN (0, 5, 7)".
        foreach (int id in ids)
        {
            strSQL += $", {id}";
        }
        strSQL += ")";

        // Dapper's non-generic QueryAsync yields dynamic rows, so the aliases Senior, SeniorID and
        // Vers must match the member names read in the projection below.
        var query = await uow.GetTdLock2(con =>
        {
            return con.QueryAsync(strSQL);
        });

        // The SQL has no ORDER BY, so the list order, and with it the report order, is whatever
        // the database returns.
        var resultVar = query.Select(x => new SeniorVer() { Name = x.Senior, SeniorID = x.SeniorID, Versicherung = x.Vers }).ToList();

        return resultVar;
    }

    class SeniorVer
    {
        public int SeniorID { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Versicherung { get; set; } = String.Empty;
    }

    /// <summary>
    /// Three columns of 6 cm, 6 cm and the remaining width; the third cell of every row is left
    /// empty.
    /// </summary>
    private static void ComposeListSenior(IContainer container, List<SeniorVer> data_list)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                IContainer CellStyle(IContainer container, string backgroundColor)
                {
                    return container.Background(backgroundColor).PaddingLeft(4, Unit.Point).AlignCenter().AlignLeft();
                }

                table.ColumnsDefinition(colums =>
                {
                    colums.ConstantColumn(6, Unit.Centimetre);
                    colums.ConstantColumn(6, Unit.Centimetre);
                    colums.RelativeColumn();
                });

                table.Header(header =>
                {
                    IContainer headerStyle(IContainer container)
                    {
                        return CellStyle(container, QuestPDF.Helpers.Colors.Grey.Lighten2).ShowOnce();
                    }

                    header.Cell().ColumnSpan(3).Element(headerStyle).Text($"Versicherung ({data_list.Count()} Datensätze)").Bold();
                });

                // The row counter drives the striping: even rows are white and odd rows light
                // grey, so rows 0, 1 and 2 come out white, grey, white.
                int row = 0;
                foreach (var senior in data_list)
                {
                    table.Cell().Element(container => CellStyle(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce()).Text(senior.Name);
                    table.Cell().Element(container => CellStyle(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce()).Text(senior.Versicherung);
                    table.Cell().Element(container => CellStyle(container, row % 2 == 0 ? Colors.White : Colors.Grey.Lighten3).ShowOnce()).Text(String.Empty);

                    row++;
                }

            });
        });
    }

    /// <summary>
    /// Groups seniors under each distinct insurance value in a single column, writing a bold
    /// summary line for each value followed by the indented names.
    /// </summary>
    private static void ComposeListVer(IContainer container, List<SeniorVer> data_list)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                IContainer CellStyle(IContainer container, string backgroundColor)
                {
                    return container.Background(backgroundColor).PaddingLeft(4, Unit.Point).AlignCenter().AlignLeft();
                }

                table.ColumnsDefinition(colums =>
                {
                    colums.RelativeColumn();
                });

                table.Header(header =>
                {
                    IContainer headerStyle(IContainer container)
                    {
                        return CellStyle(container, QuestPDF.Helpers.Colors.Grey.Lighten2).ShowOnce();
                    }

                    header.Cell().Element(headerStyle).Text($"Versicherung ({data_list.Count()} Datensätze)").Bold();
                });

                List<String> orte = data_list.Select(s => s.Versicherung).Distinct().ToList();
                foreach (String ver in orte)
                {
                    List<SeniorVer> vers_seniors = data_list.Where(y => y.Versicherung == ver).ToList();
                    if (vers_seniors.Count() > 0)
                    {
                        // The share is computed as a float and formatted with two decimals: 3 of 8
                        // seniors gives 37.5, printed as "37.50" with the current culture's
                        // decimal separator. data_list is non-empty here, so the divisor is never
                        // zero.
                        table.Cell().PaddingLeft(4, Unit.Point).Text($"{ver}: {vers_seniors.Count()} ({((float)vers_seniors.Count() / (float)data_list.Count() * 100f).ToString("0.00")}%)").Bold();

                        foreach (var item in vers_seniors)
                        {
                            table.Cell().PaddingLeft(16, Unit.Point).Text(item.Name);
                        }
                    }
                }
            });
        });
    }
}
