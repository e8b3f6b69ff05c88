/*
 * Builds a PDF that lists the aids recorded for a chosen set of residents, grouped by resident.
 * loadData queries the aid rows with optional filters and sorts them so that each resident's rows
 * stay together. ComposeListe turns those rows into a striped table, and GetReport puts it on A4
 * pages with a header image, page numbers and today's date. The finished PDF is returned as an
 * in-memory stream.
 */
using Dapper;
using Ixletor.Db;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;
using Ixletor.Db.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
namespace Ixletor.Reporting.Reports;
/// <summary>
/// List of the aids (tblSeniorHilfsmittel) of the chosen residents, grouped by resident: optionally
/// only one Bezeichnung and only aids not yet returned, sorted by return date (0), Bezeichnung (1)
/// or Bezeichnung and Bezeichnung2 (2).
/// </summary>
public static class RptSeniorHilfsmittelListe
{
    /// <summary>
    /// Dapper fills these properties by column name; Senior and BName are the computed aliases from
    /// the SQL.
    /// </summary>
    private class Hilfsmittel
    {
        public int SeniorID { get; set; }
        public string Senior { get; set; } = string.Empty;
        public string? Bezeichnung { get; set; }
        public string? Bezeichnung2 { get; set; }
        public DateTime? erhaltenDatum { get; set; }
        public DateTime? retourDatum { get; set; }
        public string? BName { get; set; }
        public string? Bemerkung { get; set; }
    }

    public static async Task<Stream> GetReport(RptSeniorHilfsmittelListeQuery query, UnitOfWork uow)
    {
        var data = await loadData(query, uow);
        // The header image is read once and reused on every page.
        var headPicture = Image.FromStream(await DBHelper.GetBlobFromDB("Kopf.jpg", uow));

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4.Portrait());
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
                    table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(headPicture).FitHeight();
                });

                page.Content().PaddingVertical(5, Unit.Millimetre).Column(x => x.Item().Element(c => ComposeListe(c, data)));

                page.Footer().Row(x =>
                {
                    x.RelativeItem().AlignLeft().Text(i =>
                    {
                        i.Span("Seite ");
                        i.CurrentPageNumber();
                        i.Span(" von ");
                        i.TotalPages();
                    });
                    // "D" is the long date pattern of the current culture.
                    x.RelativeItem().AlignRight().Text(DateTime.Today.ToString("D"));
                });
            });
        });

        // A stream built over a byte array starts at position 0, so callers can read it directly.
        return new MemoryStream(document.GeneratePdf());
    }

    private static async Task<List<Hilfsmittel>> loadData(RptSeniorHilfsmittelListeQuery query, UnitOfWork uow)
    {
        var strSQL = @"SELECT h.SeniorID, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS Senior, h.Bezeichnung, h.Bezeichnung2,
    h.erhaltenDatum, h.retourDatum, h.Bemerkung, COALESCE (b.Nachname, '') + ' ' + COALESCE (b.Vorname, '') AS BName
FROM tblSeniorHilfsmittel h
INNER JOIN tblSenior s ON s.SeniorID = h.SeniorID
LEFT JOIN tblBezugspersonen b ON h.BPersonID = b.BPersonID
WHERE h.SeniorID IN @SeniorIds";
        // The Bezeichnung filter is added only for a non-empty value, so an empty value lists
        // every Bezeichnung.
        if (!string.IsNullOrEmpty(query.Bezeichnung))
            strSQL += " AND h.Bezeichnung = @Bezeichnung";
        // A row counts as not returned only when its return date is NULL.
        if (query.OnlyNotReturned)
            strSQL += " AND h.retourDatum IS NULL";
        // Dapper expands the SeniorIds array into the IN list.
        var rows = await uow.GetTdLock2(con => con.QueryAsync<Hilfsmittel>(strSQL, new { SeniorIds = query.SeniorIds.ToArray(), query.Bezeichnung }));

        // Sorting by SeniorID after the name keeps the rows of two residents with the same name
        // apart, and ComposeListe relies on that grouping.
        var byResident = rows.OrderBy(x => x.Senior).ThenBy(x => x.SeniorID);
        // Any Sorting value other than 0 or 1, for example 2 or 7, falls to the last case. In case
        // 0, MaxValue places rows with no return date after every returned row.
        return (query.Sorting switch
        {
            0 => byResident.ThenBy(x => x.retourDatum ?? DateTime.MaxValue).ThenBy(x => x.Bezeichnung),
            1 => byResident.ThenBy(x => x.Bezeichnung),
            _ => byResident.ThenBy(x => x.Bezeichnung).ThenBy(x => x.Bezeichnung2),
        }).ToList();
    }

    private static void ComposeListe(IContainer container, List<Hilfsmittel> data)
    {
        container.Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(3.5f, Unit.Centimetre);
                columns.RelativeColumn();
                columns.ConstantColumn(3, Unit.Centimetre);
                columns.ConstantColumn(2, Unit.Centimetre);
                columns.ConstantColumn(2, Unit.Centimetre);
                columns.ConstantColumn(3, Unit.Centimetre);
                columns.RelativeColumn();
            });

            table.Header(header =>
            {
                // The table header repeats on each page and shows the total row count.
                header.Cell().ColumnSpan(7).Element(c => Block(c, Colors.Grey.Lighten2)).Text($"Hilfsmittelliste ({data.Count} Datensätze)").Bold();
                foreach (var title in new[] { "Klient", "Bezeichnung", "Bezeichnung2", "erhalten", "zurück am", "von/an", "Bemerkung" })
                    header.Cell().Element(c => Block(c, Colors.Grey.Lighten3)).Text(title).Bold();
            });

            // senior starts at -1, so the first record counts as a new resident and moves row to
            // 1.
            int row = 0, senior = -1;
            foreach (var h in data)
            {
                // the resident's name is printed on the first of their rows only; the stripe
                // changes with every resident
                if (h.SeniorID != senior) row++;
                // The first resident has row 1, which is odd, so white. The second has row 2, so
                // grey, and a resident's rows all share one shade.
                var color = row % 2 == 0 ? Colors.Grey.Lighten4 : Colors.White;
                table.Cell().Element(c => Block(c, color)).Text(h.SeniorID != senior ? h.Senior : "");
                table.Cell().Element(c => Block(c, color)).Text(h.Bezeichnung);
                table.Cell().Element(c => Block(c, color)).Text(h.Bezeichnung2);
                table.Cell().Element(c => Block(c, color)).Text($"{h.erhaltenDatum?.ToShortDateString()}");
                table.Cell().Element(c => Block(c, color)).Text($"{h.retourDatum?.ToShortDateString()}");
                // When both name parts are empty the SQL yields a single space, and Trim turns it
                // into an empty string. It also strips the space left when only one part exists.
                table.Cell().Element(c => Block(c, color)).Text(h.BName?.Trim());
                table.Cell().Element(c => Block(c, color)).Text(h.Bemerkung);
                // senior is updated after the cells, so the check above compares against the
                // previous record.
                senior = h.SeniorID;
            }
        });
    }

    /// <summary>
    /// ShowOnce keeps a cell's content from repeating when the table breaks across pages.
    /// </summary>
    private static IContainer Block(IContainer container, string backgroundColor) =>
        container.Background(backgroundColor).PaddingLeft(2).PaddingVertical(1).ShowOnce();
}
