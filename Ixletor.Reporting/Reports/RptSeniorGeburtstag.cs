/*
 * Renders two A4 PDF birthday reports for residents: one lists birthdays by month and one groups
 * residents into ten-year age bands. Both public methods call loadData with the query's month and
 * resident IDs, load the Kopf.jpg header image through DBHelper, and build the same page frame of
 * header, content and page-numbered footer. They differ only in the content composer: ComposeListe
 * or ComposeAlterGruppe. Both composers work on the same GeburtstagsQuery list, and each ends with
 * a summary of count, average age and an age breakdown.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;
using Ixletor.Db.Services;

namespace Ixletor.Reporting.Reports;

/// <summary>
/// All members are static, so nothing is shared between calls except what the UnitOfWork passed in
/// holds.
/// </summary>
public static class RptSeniorGeburtstag
{
    /// <summary>
    /// Builds the birthday list report: a single month when query.Month is 1 to 12, otherwise the
    /// whole year grouped by month.
    /// </summary>
    public static async Task<Stream> GetReportMonat(RptSeniorGeburtstagQuery query, UnitOfWork uow)
    {
        var data_list = await loadData(query.Month, uow, query.SeniorIds);
        // The image is read from a database blob rather than from disk, so a missing Kopf.jpg
        // surfaces as a failure in DBHelper or Image.FromStream before any page is built.
        var head_picture = Image.FromStream(await DBHelper.GetBlobFromDB("Kopf.jpg", uow));

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                // Two relative columns in a 2:1 ratio give the description two thirds of the page
                // width and the image one third.
                page.Header().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                    });

                    table.Cell().Text(query.Description);
                    // Here the image has no height limit, so its size comes from the one-third
                    // column width.
                    table.Cell().Image(head_picture);
                });

                page.Content()
                    .PaddingVertical(5, Unit.Millimetre)
                    .Column(x =>
                    {
                        // The month is passed on so ComposeListe can choose between the
                        // single-month and the whole-year layout.
                        x.Item().Element(c => ComposeListe(c, data_list, query.Month));
                    });

                // The footer renders as "Seite 3 von 7"; QuestPDF fills in the current page and
                // the total after layout.
                page.Footer().AlignRight().Text(x =>
                {
                    x.Span("Seite ");
                    x.CurrentPageNumber();
                    x.Span(" von ");
                    x.TotalPages();
                });
            });
        });

        // The whole PDF is produced in memory; the returned MemoryStream starts at position 0 and
        // belongs to the caller.
        var pdfBytes = document.GeneratePdf();
        return new MemoryStream(pdfBytes);

    }
    /// <summary>
    /// Builds the age group report with the same page frame as GetReportMonat. It also passes
    /// query.Month to loadData, so a month of 1 to 12 limits the age groups to residents born in
    /// that month.
    /// </summary>
    public static async Task<Stream> GetReportAlter(RptSeniorAlterGruppeQuery query, UnitOfWork uow)
    {
        var data_list = await loadData(query.Month, uow, query.SeniorIds);
        var head_picture = Image.FromStream(await DBHelper.GetBlobFromDB("Kopf.jpg", uow));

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
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                    });

                    table.Cell().Text(query.Description);
                    // Unlike the month report, the image is held to a 2 cm high, right-aligned
                    // cell and scaled by height, so a large image cannot push the header taller.
                    table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                });

                page.Content()
                    .PaddingVertical(5, Unit.Millimetre)
                    .Column(x =>
                    {
                        x.Item().Element(c => ComposeAlterGruppe(c, data_list));
                    });

                page.Footer().AlignRight().Text(x =>
                {
                    x.Span("Seite ");
                    x.CurrentPageNumber();
                    x.Span(" von ");
                    x.TotalPages();
                });
            });
        });

        var pdfBytes = document.GeneratePdf();
        return new MemoryStream(pdfBytes);

    }


    /// <summary>
    /// Loads the birthday rows for both reports. A month of 1 to 12 limits the rows to birthdays in
    /// that month; any other value, such as 0, returns the whole year. Only residents whose IDs are
    /// in `ids` are returned. Alter is the age today, one less before this year's birthday.
    /// </summary>
    private static async Task<List<GeburtstagsQuery>> loadData(int month, UnitOfWork uow, Google.Protobuf.Collections.RepeatedField<int> ids)
    {
        // The RIGHT OUTER JOIN keeps every resident even without a current occupancy row, and then
        // Station and Zimmer come back null. Alter is the number of year boundaries crossed, minus
        // 1 if adding that many years to the birth date lands after today. For example, born in
        // June with today in March, a difference of 74 gives 73. The rows have no ORDER BY, so
        // their order within a month is whatever the database returns.
        var strSQL = $"""
            SELECT aktBel.Station, COALESCE (s.Nachname, '') + ' ' + 
            COALESCE (s.Vorname, '') AS Name, s1.Geburtsdatum, aktBel.Zimmer, 
            DATEDIFF(year, s1.Geburtsdatum, GETDATE()) - CASE WHEN DATEADD(year, DATEDIFF(year, s1.Geburtsdatum, GETDATE()), s1.Geburtsdatum) > GETDATE() THEN 1 ELSE 0 END AS [Alter], 
            DATEPART(m, s1.Geburtsdatum) AS Monat, DATEPART(day, s1.Geburtsdatum) AS Sort2 
            FROM  qryAktuelleBelegung aktBel RIGHT OUTER JOIN 
            tblSenior s ON aktBel.SeniorID = s.SeniorID
            LEFT OUTER JOIN tblSenior1 s1 ON s.SeniorID = s1.SeniorID 
            WHERE (NOT (s1.Geburtsdatum IS NULL))
            {(month <= 12 && month > 0 ? ($"AND month(s1.Geburtsdatum) = {month}") : "")}
            AND s.SeniorID IN(0
            """;
        // The IN list already starts with 0, so each ID is appended with a leading comma. IDs 5
        // and 7 give "IN(0, 5, 7)", and an empty list still gives the valid "IN(0)".
        foreach (var item in ids)
        {
            strSQL += ($", {item}");
        }
        strSQL += ")";

        // 2) Connection öffnen
        var data = await uow.GetTdLock2(con =>
        {
            // 3) Dapper Query
            return con.QueryAsync(strSQL);
        });


        // Dapper returns dynamic rows, and each column is copied by name into a typed object. A
        // null Station or Zimmer from the outer join overwrites the string.Empty default with
        // null.
        var newList = data.Select(x => new GeburtstagsQuery
        {
            Name = x.Name,
            Station = x.Station,
            Geburtsdatum = x.Geburtsdatum,
            Zimmer = x.Zimmer,
            Alter = x.Alter,
            Monat = x.Monat,
            Sort2 = x.Sort2
        }).ToList();
        return newList;
    }

    /// <summary>
    /// Holds one result row per resident and is shared by both composers.
    /// </summary>
    class GeburtstagsQuery
    {
        public string Station { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Nullable, although the SQL only returns rows with a birth date, so the report cells
        /// still guard it with ?. when formatting.
        /// </summary>
        public DateTime? Geburtsdatum { get; set; }
        public int Alter { get; set; }
        public string Zimmer { get; set; } = string.Empty;
        public int Monat { get; set; }
        /// <summary>
        /// Holds the day of month of the birth date, taken from DATEPART(day).
        /// </summary>
        public int Sort2 { get; set; }
    }

    /// <summary>
    /// Lays out a five-column birthday table, then a rule, then a summary of count, average age and
    /// an eleven-band age structure computed over the whole list.
    /// </summary>
    static void ComposeListe(IContainer container, List<GeburtstagsQuery> data_list, int month)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                table.ColumnsDefinition(colums =>
                {
                    // The four fixed widths total 11.5 cm, and the relative fifth column takes the
                    // rest of the page width.
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.ConstantColumn(1.5f, Unit.Centimetre);
                    colums.ConstantColumn(5f, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.RelativeColumn();
                });

                table.Header(header =>
                {
                    header
                          .Cell()
                          .ColumnSpan(5)
                          .Element(CellStyle)
                          .Text("Geburtstagsliste:")
                          .Bold();



                    // This static local helper calls the class-level BorderCellStyle, which draws
                    // no border. ShowOnce keeps the title from being repeated when the table
                    // header is repeated on later pages.
                    static IContainer CellStyle(IContainer container) =>
                        BorderCellStyle(container, Colors.Grey.Lighten2).ShowOnce();
                });

                // Uses the same 1 to 12 test as loadData. The filter by Monat matches what the SQL
                // already selected.
                if (month <= 12 && month > 0)
                {
                    List<GeburtstagsQuery> gd = data_list.Where(x => x.Monat == month).ToList();
                    foreach (var item in gd)
                    {
                        table.Cell().Text(item.Geburtsdatum?.ToShortDateString());
                        table.Cell().Text(item.Alter.ToString());
                        table.Cell().Text(item.Name);
                        table.Cell().Text(item.Zimmer);
                        // QuestPDF fills table cells in order, so the empty fifth cell completes
                        // the row; without it the next resident would shift one column.
                        table.Cell();
                    }
                }
                else
                {
                    // In the whole-year layout, months with no birthdays are skipped. Each month
                    // that has birthdays gets a bold row spanning all five columns, for example
                    // "März (3)", followed by its residents indented by 8.
                    for (int mon = 1; mon <= 12; mon++)
                    {
                        List<GeburtstagsQuery> gd = data_list.Where(x => x.Monat == mon).ToList();
                        if (gd.Count != 0)
                        {
                            table.Cell().ColumnSpan(5).PaddingLeft(4).Text($"{IntMonthToString(mon)} ({gd.Count})").Bold();
                            foreach (var item in gd)
                            {
                                table.Cell().PaddingLeft(8).Text(item.Geburtsdatum?.ToShortDateString());
                                table.Cell().Text(item.Alter.ToString());
                                table.Cell().Text(item.Name);
                                table.Cell().Text(item.Zimmer);
                                table.Cell();
                            }
                        }
                    }
                }
            });

            // The padding of 10 is in points, the default unit, and puts space above and below the
            // black rule.
            x.Item().PaddingVertical(10).LineHorizontal(1).LineColor(Colors.Black);

            x.Item().PaddingLeft(4).Element(element =>
            {
                element.Table(tab_1 =>
                {
                    tab_1.ColumnsDefinition(cols =>
                    {
                        // The 5 cm first column matches the 3.3 + 1.7 cm of the nested count
                        // table, so the age structure starts right after it.
                        cols.ConstantColumn(5, Unit.Centimetre);
                        cols.RelativeColumn();
                    });

                    tab_1.Cell().Table(tab =>
                    {
                        tab.ColumnsDefinition(cols =>
                        {
                            cols.ConstantColumn((float)3.3, Unit.Centimetre);
                            cols.ConstantColumn((float)1.7, Unit.Centimetre);
                        });

                        tab.Cell().Text("Anzahl:");
                        tab.Cell().Text(data_list.Count.ToString());
                        tab.Cell().Text("Durchschnittsalter:");
                        // The average uses float division, so an empty list gives 0/0 = NaN rather
                        // than an exception. With ages 80, 85 and 90 it shows 85.00, using the
                        // current culture's decimal separator.
                        tab.Cell().Text(
                            ((float)(data_list.Sum(x => x.Alter)) / ((float)(data_list.Count))).ToString("0.00"));
                    });

                    tab_1.Cell().Table(table =>
                    {
                        table.ColumnsDefinition(col =>
                        {
                            col.ConstantColumn((float)2.5, Unit.Centimetre);
                            col.RelativeColumn();
                        });

                        table.Cell().Text("Altersstruktur:");

                        table.Cell().Table(tab =>
                        {
                            // This local function hides the class-level BorderCellStyle inside
                            // this lambda, so only the age structure cells get the 0.8 border.
                            IContainer BorderCellStyle(IContainer container, string backgroundColor)
                            {
                                return container
                                    .Background(backgroundColor)
                                    .Border((float)0.8)
                                    .PaddingLeft(4)
                                    .AlignCenter()
                                    .AlignLeft();
                            }

                            tab.ColumnsDefinition(col =>
                            {
                                // There are eleven 1 cm columns, one for each age band below.
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                                col.ConstantColumn(1, Unit.Centimetre);
                            });

                            tab.Cell().Element(CellStyle).AlignCenter().Text("<10");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<20");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<30");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<40");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<50");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<60");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<70");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<80");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<90");
                            tab.Cell().Element(CellStyle).AlignCenter().Text("<100");
                            tab.Cell().Element(CellStyle).AlignCenter().Text(">100");

                            // Each band is half-open, so 10 counts toward "<20" and not "<10". A
                            // negative Alter falls in no band.
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 10 and >= 0).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 20 and >= 10).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 30 and >= 20).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 40 and >= 30).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 50 and >= 40).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 60 and >= 50).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 70 and >= 60).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 80 and >= 70).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 90 and >= 80).Count().ToString());
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is < 100 and >= 90).Count().ToString());
                            // This band is labelled ">100" but uses >= 100, so a resident aged
                            // exactly 100 is counted here.
                            tab.Cell().Element(CellStyle).AlignCenter().Text(data_list.Where(x => x.Alter is >= 100).Count().ToString());

                            // This CellStyle resolves to the bordered local BorderCellStyle above,
                            // not the class-level one.
                            IContainer CellStyle(IContainer container) =>
                                BorderCellStyle(container, Colors.White).ShowOnce();

                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Lists residents in ten-year age bands, each with a bold count and share of the total, then a
    /// rule and the average age.
    /// </summary>
    static void ComposeAlterGruppe(IContainer container, List<GeburtstagsQuery> data_list)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                table.ColumnsDefinition(colums =>
                {
                    // The widths are 7 + 2.5 + 2.5 cm, and the relative last column takes the
                    // rest.
                    colums.ConstantColumn(7f, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.RelativeColumn();
                });

                table.Header(header =>
                {
                    header
                          .Cell()
                          .ColumnSpan(4)
                          .Element(CellStyle)
                          .Text($"Alter: ({data_list.Count} Datensätze)")
                          .Bold();



                    static IContainer CellStyle(IContainer container) =>
                        BorderCellStyle(container, Colors.Grey.Lighten2).ShowOnce();
                });

                // Steps 0, 10, …, 150 give sixteen bands, the last being 150 - 159. Empty bands
                // are left out, and a resident outside 0 to 159 appears in no band but is still
                // counted in the header total.
                for (int age = 0; age <= 150; age = age + 10)
                {
                    List<GeburtstagsQuery> ages = data_list.Where(c => c.Alter < age + 10 && c.Alter >= age).ToList();
                    if (ages.Count != 0)
                    {
                        table.Cell().PaddingLeft(4).Text($"{age} - {age + 9}").Bold();
                        // The share is relative to the whole list. For example, 4 of 25 residents
                        // shows "4 (16.00%)". The span of 2 plus the empty cell after it fill the
                        // four columns.
                        table.Cell().ColumnSpan(2).AlignRight().Text($"{ages.Count} ({((float)ages.Count / (float)data_list.Count * 100).ToString("0.00")}%)").Bold();
                        table.Cell();

                        foreach (var item in ages)
                        {
                            table.Cell().PaddingLeft(16).Text(item.Name);
                            table.Cell().Text(item.Geburtsdatum?.ToShortDateString());
                            table.Cell().AlignRight().Text(item.Alter.ToString());
                            // The trailing empty cell completes the four-cell row so the next row
                            // starts in the first column.
                            table.Cell();
                        }
                    }
                }
            });

            x.Item().PaddingVertical(1).LineHorizontal(1).LineColor(Colors.Black);

            x.Item().Table(table =>
            {
                table.ColumnsDefinition(colums =>
                {
                    colums.ConstantColumn(9.5f, Unit.Centimetre);
                    colums.ConstantColumn(2.5f, Unit.Centimetre);
                    colums.RelativeColumn();
                });

                table.Cell().AlignRight().Text("Durchschnittsalter:");
                // The average is computed as in ComposeListe: float division that gives NaN on an
                // empty list, with F2 formatting to two decimals.
                table.Cell().AlignRight().Text(((float)(data_list.Sum(s => s.Alter)) / ((float)(data_list.Count))).ToString("F2"));
            });
        });
    }


    /// <summary>
    /// Maps 1 to 12 to German month names for the group rows. Any other value gives an empty
    /// string, although ComposeListe only calls it with 1 to 12.
    /// </summary>
    private static string IntMonthToString(int month)
    {
        switch (month)
        {
            case 1:
                return "Januar";
            case 2:
                return "Februar";
            case 3:
                return "März";
            case 4:
                return "April";
            case 5:
                return "Mai";
            case 6:
                return "Juni";
            case 7:
                return "Juli";
            case 8:
                return "August";
            case 9:
                return "September";
            case 10:
                return "Oktober";
            case 11:
                return "November";
            case 12:
                return "Dezember";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Despite the name, it applies only a background, 4 points of left padding and alignment, and
    /// draws no border. The bordered variant is the local function in ComposeListe.
    /// </summary>
    static IContainer BorderCellStyle(IContainer container, string backgroundColor)
    {
        return container
            .Background(backgroundColor)
            .PaddingLeft(4)
            .AlignCenter()
            .AlignLeft();
    }
}
