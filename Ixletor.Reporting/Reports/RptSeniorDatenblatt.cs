/*
 * Builds a PDF data sheet for a set of seniors and returns it as a stream. GetReport first loads
 * the base senior rows, then runs one loader per section flag set on the query, handing each the
 * same list. The Einstufung loader also returns detail descriptions, which go to its composer.
 * After loading, it lays out an A4 QuestPDF document: a header with the query description and an
 * image read from the database, the selected sections for each senior, and a page-number footer.
 * The loaders must finish before Document.Create, because the composers read the loaded seniors
 * while the document is laid out.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Db.Tools;
using Ixletor.Db.XmlQueries;

using Ixletor.Reporting.Reports.RptDatenblatt;

namespace Ixletor.Reporting.Reports;

public static partial class RptSeniorDatenblatt
{
    public static async Task<Stream> GetReport(VerlegungQuery query, UnitOfWork uow)  
    {
        // Starts empty so the variable is defined when Einstufung is off; it is only read when
        // that flag is set.
        var einstufungenDetailDesc = new List<DetailEinstufungBez>();
        var seniors = await loadSenior(query.SeniorIds,uow);
        if (query.Stammdaten)
        {
            await loadSeniorStammdaten(query.SeniorIds, uow, seniors);
        }
        if (query.Zimmerbelegung)
        {
            await loadSeniorBelegung(query.SeniorIds, uow, seniors);
        }
        if (query.Abwesenheit)
        {
            await loadSeniorAbwesenheit(query.SeniorIds, uow, seniors);
        }
        if (query.AdressenBezugspers)
        {
            await loadSeniorAddress(query.SeniorIds, uow, seniors);
        }
        if (query.Einstufung)
        {
            einstufungenDetailDesc = await loadSeniorEinstufung(query, uow, seniors);
        }
        if (query.Hilfsmittel)
        {
            await loadSeniorHilfsmittel(query.SeniorIds, uow, seniors);
        }

        // The header image is read as a blob from the database by name, not from the file system.
        var headBlob  = await Services.DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        var headPicture = Image.FromStream(headBlob);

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
                        // Ratio 2:1 gives the description two thirds of the header width and the
                        // image one third.
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                    });
                    table.Cell().Text(query.Description);
                    // The cell is capped at 2 cm and the image is scaled to that height, so a
                    // large blob cannot enlarge the header.
                    table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(headPicture).FitHeight();
                });

                page.Content().PaddingVertical(5, Unit.Millimetre).Column(x =>
                {
                    foreach (var s in seniors)
                    {
                        // ShowIf skips the break for the first senior, which avoids a blank first
                        // page.
                        if (query.Settings.NeueSeite) x.Item().ShowIf(seniors.IndexOf(s) != 0).PageBreak();
                        if (query.Stammdaten)
                        {
                            // EnsureSpace moves the section to a new page when less than 50 points
                            // remain, so a heading is not stranded at a page bottom.
                            x.Item().EnsureSpace(50).Element(i => RptSeniorVerlegungComposer.ComposeStammdaten(i, s, query.Bild));
                            // An empty padded item acts as a 5 mm gap after each section.
                            x.Item().PaddingBottom(5, Unit.Millimetre);
                        }

                        if (query.Zimmerbelegung)
                        {
                            x.Item().EnsureSpace(50).Element(k => RptSeniorVerlegungComposer.ComposeBelegung(k, s));
                            x.Item().PaddingBottom(5, Unit.Millimetre);
                        }

                        if (query.Abwesenheit)
                        {
                            x.Item().EnsureSpace(50).Element(y => RptSeniorVerlegungComposer.ComposeAbwesenheit(y, s));
                            x.Item().PaddingBottom(5, Unit.Millimetre);

                        }

                        if (query.AdressenBezugspers)
                        {
                            x.Item().EnsureSpace(50).Element(z => RptSeniorVerlegungComposer.ComposeAddress(z, s));
                            x.Item().PaddingBottom(5, Unit.Millimetre);
                        }

                        if (query.Einstufung)
                        {
                            x.Item().EnsureSpace(50).Element(e => RptSeniorVerlegungComposer.ComposeEinstufung(e, s, query, einstufungenDetailDesc));
                            x.Item().PaddingBottom(5, Unit.Millimetre);

                        }

                        if (query.Hilfsmittel)
                        {
                            x.Item().EnsureSpace(50).Element(h => RptSeniorVerlegungComposer.ComposeHilfsmittel(h, s));
                            x.Item().PaddingBottom(5, Unit.Millimetre);
                        }
                    }
                });

                // Renders "Seite n von m" using QuestPDF's page counters.
                page.Footer().AlignRight().Text(x =>
                {
                    x.Span("Seite ");
                    x.CurrentPageNumber();
                    x.Span(" von ");
                    x.TotalPages();
                });
            });
        });


        // GeneratePdf renders the whole document into memory; the new MemoryStream starts at
        // position 0, ready for the caller to read.
        var pdfbytes = document.GeneratePdf();
        var stream = new MemoryStream(pdfbytes);
        return stream;
    }

    /// <summary>
    /// Returns only the basic identity fields; the section loaders in GetReport handle the other
    /// data.
    /// </summary>
    private static async Task<List<Senior>> loadSenior(Google.Protobuf.Collections.RepeatedField<int> ids, UnitOfWork uow)
    {
        // The left joins add the current room from qryAktuelleBelegung as SeniorIdentifikation,
        // and the row is kept when no occupancy exists.
        var strSQL = $@"select tblSenior.* ,coalesce(Zimmer,NULL) as SeniorIdentifikation ,coalesce(Nachname,'') + coalesce(Vorname,'') as Sort from tblSenior
                           left join qryAktuelleBelegung b ON tblSenior.SeniorID = b.SeniorID
                           left join tblSenior1 s1 ON tblSenior.SeniorID = s1.SeniorID 
                           Where tblSenior.SeniorID IN (0";
        // The leading 0 keeps the IN list valid when ids is empty; for ids 5 and 9 the clause
        // becomes IN (0, 5, 9).
        foreach (var id in ids)
        {
            strSQL += $", {id}";
        }

        strSQL += ")";
        // The query runs inside uow.GetTdLock2 on the connection that call provides.
        return await uow.GetTdLock2(async (con) =>
        {
            var result = await con.QueryAsync(strSQL);
            // Dapper returns dynamic rows here, so each column name must match a tblSenior column
            // or the query alias.
            return result.Select(x => new Senior
            {
                SeniorID = x.SeniorID,
                Nachname = x.Nachname,
                Vorname = x.Vorname,
                Rufname = x.Rufname,
                SeniorIdentifikation = x.SeniorIdentifikation

            }).ToList();
        });
    }
}
