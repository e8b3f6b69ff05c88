/*
 * Builds a PDF report listing reference persons and the seniors they are linked to, limited to the
 * requested person IDs and to seniors with a current occupancy. GetReport calls loadData, fetches
 * a header image from the database, lays out an A4 page and passes the loaded list to ComposeList
 * for the page body. The query's AdressField flag goes to both loadData and ComposeList: when it
 * is set, loadData also fills address and contact data and ComposeList prints them. The finished
 * PDF bytes are returned wrapped in a stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Entities.Enums;
using Ixletor.Db.Services;
using Ixletor.Reporting.Reports;
using Ixletor.Reporting.Reports.RptDatenblatt;
using Ixletor.Reporting.Services;
using QuestPDF.Helpers;
using static QuestPDF.Helpers.Colors;

namespace Ixletor.Reporting.Reports;

public class RptBezugspersonSenior
{

    public static async Task<Stream> GetReport(Queries.RptBezugspersonSeniorQuery query, UnitOfWork uow)
    {
        
        var data_list = await loadData(query.PersonIds, uow, query.AdressField);
        // The header picture is read before Document.Create because the page lambda uses the
        // decoded image.
        var head_bytes = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        var head_picture = Image.FromStream(head_bytes);

        var report = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1f, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                page.Header().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // The header splits its width 2:1, with the description text on the left
                        // and the picture in the right third, held to 2 cm high by FitHeight.
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                    });
                    table.Cell().Text(query.Description);
                    table.Cell().Height(2, Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                });

                page.Content().PaddingVertical(5, Unit.Millimetre).Column(x => {
                    x.Item().Element((c) => ComposeList(c, data_list, query.AdressField));
                });

                // The CurrentPageNumber and TotalPages placeholders are filled in when the PDF is
                // generated, giving "Seite 2 von 5" on page two of five.
                page.Footer().AlignRight().Text(x =>
                {
                    x.Span("Seite ");
                    x.CurrentPageNumber();
                    x.Span(" von ");
                    x.TotalPages();
                });
            });
        });
        var bytes = report.GeneratePdf();
        // A new MemoryStream over the byte array starts at position 0, so callers can read it from
        // the start.
        var memoryStream = new MemoryStream(bytes);
        return memoryStream;
    }

    /// <summary>
    /// Runs two queries, or four when with_address is set, then joins their rows in memory by
    /// BPersonID. Only persons returned by the first query appear in the result, and they appear in
    /// the order that query returns them.
    /// </summary>
    private static async Task<List<Bezugsperson>> loadData(Google.Protobuf.Collections.RepeatedField<int> ids, UnitOfWork uow, bool with_address)
    {
        // The WHERE clause drops rows whose outer join found no current occupancy. As a result, a
        // person is listed only when linked to at least one senior whose occupancy is either not
        // imaginaer or has Pflegeplanung set. DISTINCT collapses persons with several such seniors
        // into one row.
        var strSQL = 
        @"SELECT DISTINCT b.BPersonID, coalesce(b.Nachname,'') as Nachname, coalesce(b.Vorname,'') as Vorname, 
        coalesce(b.Nachname,'') + ' ' + coalesce(b.Vorname,'') AS Name
        FROM tblSenior s 
        LEFT OUTER JOIN qryAktuelleBelegung aktBel ON s.SeniorID = aktBel.SeniorID 
        RIGHT OUTER JOIN tblBezugspersonen b LEFT OUTER JOIN tblSeniorBezugspersonen sb 
        ON b.BPersonID = sb.BPersonID ON s.SeniorID = sb.SeniorID WHERE not aktBel.BelegungID is null and (aktBel.imaginaer = 0 or aktBel.Pflegeplanung=1)  and b.BPersonID IN (0";
        // The IN list opens with a literal 0, so empty ids still give valid SQL, "IN (0)". For ids
        // 5 and 9 the list becomes "IN (0, 5, 9)".
        foreach (var id in ids)
        {
            strSQL += $", {id}";
        }
        strSQL += ")";
        var bps = await uow.GetTdLock2(con => con.QueryAsync(strSQL));

        // Unlike the first query, this one is not DISTINCT, so it yields one row per person–senior
        // link. StationZimmer becomes "Station (Zimmer)", such as "A (12)", or an empty string
        // when Station has no length.
        strSQL = @"SELECT b.BPersonID, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS Senior, 
        sb.Beziehung, CASE WHEN Len(aktbel.Station) > 0 THEN aktbel.station + ' (' + aktBel.Zimmer + ')' ELSE '' END AS StationZimmer 
        FROM tblSenior s 
        LEFT OUTER JOIN qryAktuelleBelegung aktBel ON s.SeniorID = aktBel.SeniorID 
        RIGHT OUTER JOIN tblBezugspersonen b LEFT OUTER JOIN tblSeniorBezugspersonen sb 
        ON b.BPersonID = sb.BPersonID ON s.SeniorID = sb.SeniorID WHERE not aktBel.BelegungID is null and (aktBel.imaginaer = 0 or aktBel.Pflegeplanung=1) and b.BPersonID IN (0";
        foreach (var id in ids)
        {
            strSQL += $", {id}";
        }
        strSQL += ")";
        var bps2 = await uow.GetTdLock2(con => con.QueryAsync(strSQL));

        if (with_address)
        {
            // A person may have any number of contact rows, and every one of them is kept.
            strSQL = @"SELECT * FROM tblBezugspersonKontakt b WHERE b.BPersonID IN (0";
            foreach (var id in ids)
            {
                strSQL += $", {id}";
            }
            strSQL += ")";
            var kntkts = await uow.GetTdLock2(con => con.QueryAsync(strSQL));

            // The country join skips the codes CH and AT and takes MAX(bezeichnung) per code, so
            // each code matches at most one name.
            strSQL = @"SELECT b.*, l.BezLand 
            FROM dbo.tblBezugspersonen b 
            LEFT OUTER JOIN (SELECT land, MAX(bezeichnung) AS BezLand 
            FROM dbo.tblLand 
            WHERE NOT upper(Land) IN ('CH','AT')
            GROUP BY Land) l ON b.Land LIKE l.land Where b.BPersonID IN (0";
            foreach (var id in ids)
            {
                strSQL += $", {id}";
            }
            strSQL += ")";
            var adrs = await uow.GetTdLock2(con => con.QueryAsync(strSQL));

            // Each address field takes the first matching address row, and a missing row or a null
            // value becomes string.Empty. Kontakte and Bezs collect every matching row and stay
            // empty lists when nothing matches.
            return bps.Select(x => new Bezugsperson
            {
                BPersonID = x.BPersonID,
                Nachname = x.Nachname,
                Vorname = x.Vorname,
                Anrede = adrs.Where(y => y.BPersonID == x.BPersonID).Select(y => y.Anrede)
                    .FirstOrDefault() ?? string.Empty,
                Titel = adrs.Where(y => y.BPersonID == x.BPersonID).Select(y => y.Titel).FirstOrDefault() ??
                        string.Empty,
                Anschrift = adrs.Where(y => y.BPersonID == x.BPersonID).Select(y => y.Anschrift).FirstOrDefault() ??
                            string.Empty,
                Ort = adrs.Where(y => y.BPersonID == x.BPersonID).Select(y => y.Ort).FirstOrDefault() ?? string.Empty,
                Land = adrs.Where(y => y.BPersonID == x.BPersonID).Select(y => y.Land).FirstOrDefault() ?? string.Empty,
                PLZ = adrs.Where(y => y.BPersonID == x.BPersonID).Select(y => y.Postleitzahl).FirstOrDefault() ??
                      string.Empty,
                Kontakte = kntkts.Where(y => y.BPersonID == x.BPersonID).Select(y => new Kontakt()
                {
                    BPersonID = y.BPersonID,
                    Bezeichnung = y.Bezeichnung,
                    Wert = y.Kontakt
                }).ToList(),
                Bezs = bps2.Where(y => y.BPersonID == x.BPersonID).Select(y => new BPersonSeniorInfo
                {
                    BPersonID = y.BPersonID,
                    Beziehung = y.Beziehung,
                    StationZimmer = y.StationZimmer,
                    Senior = y.Senior
                }).ToList()
            }).ToList();
        }
        else
        {
            // Without addresses, only the ID, the names and the linked seniors are set.
            // ComposeList reads no other fields in this mode.
            return bps.Select(x => new Bezugsperson
            {
                BPersonID = x.BPersonID,
                Nachname = x.Nachname,
                Vorname = x.Vorname,
                Bezs = bps2.Where(y => y.BPersonID == x.BPersonID).Select(y => new BPersonSeniorInfo
                {
                    BPersonID = y.BPersonID,
                    Beziehung = y.Beziehung,
                    StationZimmer = y.StationZimmer,
                    Senior = y.Senior
                }).ToList()
            }).ToList();
        }
    }

    /// <summary>
    /// Lays out a two-column table with one block per person. With withAddress set, a block is an
    /// address cell plus a contact cell; otherwise it is one bold name cell spanning both columns.
    /// In both cases a grey full-width band listing the linked seniors follows.
    /// </summary>
    public static void ComposeList(IContainer container, List<Bezugsperson> dataList, bool withAddress)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                static IContainer DefaultCellStyle(IContainer container, string backgroundColor)
                {
                    return container.Background(backgroundColor).PaddingLeft(0).AlignCenter().AlignLeft();
                }

                static IContainer CellStyle(IContainer container)
                {
                    // Header cells get the light grey background and ShowOnce.
                    return DefaultCellStyle(container, Grey.Lighten2).ShowOnce();
                }
                
                table.ColumnsDefinition(cols =>
                {
                    cols.RelativeColumn(1);
                    cols.RelativeColumn(1);
                });

                // Define header row
                table.Header(header =>
                {
                    header.Cell().ColumnSpan(2).Element(CellStyle).Text("Bezugspersonen mit Beziehung zu Bewohner").FontSize(10).Bold();
                });

                // Sorting uses the default string comparison on Nachname, then on Vorname,
                // whatever order loadData returned.
                foreach (var entry in dataList.OrderBy(i => i.Nachname).ThenBy(k => k.Vorname))
                {
                    if (withAddress)
                    {
                        // The address cell and the contact cell each take one of the two columns,
                        // so together they fill a row. This keeps the spanning band below starting
                        // on a fresh row, just as the spanning name cell does in the other branch.
                        table.Cell().PaddingTop(4).Table(addressTable =>
                        {
                            addressTable.ColumnsDefinition(cols =>
                            {
                                cols.RelativeColumn(1);
                            });
                            // The salutation line is printed only when Anrede or Titel has text.
                            // For Anrede "Herr" with an empty Titel, it prints "Herr ".
                            if (!string.IsNullOrEmpty(entry.Anrede) || !string.IsNullOrEmpty(entry.Titel))
                            {
                                addressTable.Cell().Text(entry.Anrede + " " + entry.Titel);
                            }
                            addressTable.Cell().Text(entry.Nachname + " " + entry.Vorname);
                            addressTable.Cell().Text(entry.Anschrift);
                            // Land is not printed. An empty PLZ and an empty Ort still produce a
                            // line holding a single space.
                            addressTable.Cell().Text(entry.PLZ + " " + entry.Ort);
                        });

                        table.Cell().Table(kotaktTAble =>
                        {
                            kotaktTAble.ColumnsDefinition(cols =>
                            {
                                cols.RelativeColumn(1);
                                cols.RelativeColumn(1);
                            });
                            
                            // Each contact adds a label cell and a value cell, filling one row of
                            // this two-column table.
                            foreach (var k in entry.Kontakte)
                            {
                                kotaktTAble.Cell().Text(k.Bezeichnung);
                                kotaktTAble.Cell().Text(k.Wert);
                            }
                        });
                    }
                    else
                    {
                        table.Cell().ColumnSpan(2).Text(entry.Nachname + " " + entry.Vorname).Bold();
                    }

                    table.Cell().ColumnSpan(2).Background(Grey.Lighten3).PaddingLeft(4).PaddingBottom(4).Table(beztable =>
                    {
                            beztable.ColumnsDefinition(cols =>
                            {
                                cols.RelativeColumn(1);
                                cols.RelativeColumn(1);
                                cols.RelativeColumn(1);
                            });

                            // Each linked senior fills one three-cell row with name, relationship
                            // and station/room. A person without links gets an empty band.
                            foreach (var i in entry.Bezs)
                            {
                                beztable.Cell().Text(i.Senior);
                                beztable.Cell().Text(i.Beziehung);
                                beztable.Cell().Text(i.StationZimmer);
                            }
                        });
                }
            });



        });
    }
}
