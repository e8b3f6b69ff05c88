/*
 * Builds a PDF report of room occupancy for the chosen stations over a date range, with one table
 * row per booking. GetReport calls loadData first. loadData writes the selected stations into the
 * qryhtblStation table and then runs a query that joins against it, so the station list must be
 * written before the select runs. The mapped rows, sorted by senior name, go to ComposeReport.
 * ComposeReport draws a summary line and a grouped table. GetReport wraps all of this in a page
 * with a header image and page-numbered footer and returns the rendered PDF as a stream.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports;

/// <summary>
/// Static report builder; GetReport is its only public entry point and holds no state between
/// calls.
/// </summary>
public class RptBelegungStationZeitraum
{
    // Modell für ein sortierbares DTO
    private class BelegungStationZeitraum
    {
        /// <summary>
        /// One booking row from the query; the nullable-looking text fields without initializers
        /// stay null when the database column is null, while Zusatz is always set by the mapping in
        /// loadData.
        /// </summary>
        public int SeniorId { get; set; }
        public int BelegungId { get; set; }
        public string Station { get; set; } = string.Empty;
        public string Senior { get; set; } = string.Empty;
        public string Zimmer { get; set; } = string.Empty;
        public string AufnameNr { get; set; }
        public DateTime VonDatum { get; set; }
        public DateTime BisDatum { get; set; }
        public string GrundEntlassung { get; set; }
        public string AufnameArt { get; set; }
        public string Zusatz { get; set; } = string.Empty;
    }

    /// <summary>
    /// Returns a MemoryStream over the finished PDF bytes, so the caller reads from position 0 and
    /// owns disposal of the stream.
    /// </summary>
    public static async Task<Stream> GetReport(
        RptBelegungStationZeitraumQuery query,
        UnitOfWork uow
    )
    {
        // Data is loaded before any layout because ComposeReport and the client count need the
        // complete list.
        var data = await loadData(query, uow);

        // Bild laden
        Stream iconstream = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        // The header image comes from a blob stored under the name Kopf.jpg, fetched through the
        // same unit of work as the report data.
        var head_picture = Image.FromStream(iconstream);

        // Document erstellen
        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4.Portrait());
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);

                // Every text element below inherits 10 pt Arial unless it sets its own size, as
                // most table cells do with 8 pt.
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                // The two header columns split the width 2:1, so the description takes two thirds
                // and the image is right-aligned in the last third.
                page.Header()
                    .Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(1);
                        });

                        table.Cell().Text(query.Description);
                        // The image cell is fixed at 2 cm high and FitHeight scales the picture to
                        // that height, whatever its original size.
                        table.Cell()
                            .Height(2, Unit.Centimetre)
                            .AlignRight()
                            .Image(head_picture)
                            .FitHeight();
                    });

                // A single column item hosts the whole report so that QuestPDF can break the data
                // table across pages under the repeating header and footer.
                page.Content()
                    .PaddingVertical(5, Unit.Millimetre)
                    .Column(x => x.Item().Element(c => ComposeReport(c, data, query)));

                page.Footer()
                    .Row(x =>
                    {
                        x.RelativeItem(1)
                            .AlignLeft()
                            .Text(t =>
                            {
                                t.Span("Seite ");
                                t.CurrentPageNumber();
                                t.Span(" von ");
                                t.TotalPages();
                            });

                        // "D" is the long date pattern of the current culture, so the printed date
                        // text depends on the server's culture settings.
                        x.RelativeItem(1).AlignRight().Text(DateTime.Today.ToString("D"));
                    });
            });
        });
        // GeneratePdf renders the whole document into a byte array in memory; the stream built
        // next just wraps those bytes.
        var temp = document.GeneratePdf();
        MemoryStream o = new MemoryStream(temp);
        return o;
    }

    /// <summary>
    /// Fills the station helper table, builds the SQL for the chosen extra column, period and
    /// filter, and maps the results into DTOs sorted by senior name.
    /// </summary>
    private static async Task<List<BelegungStationZeitraum>> loadData(
        RptBelegungStationZeitraumQuery query,
        UnitOfWork uow
    )
    {
        // The helper-table writes run in their own callback before the select. That select
        // inner-joins qryhtblStation, so only stations inserted here appear. An empty Station list
        // yields an empty report.
        await uow.GetTdLock2<bool>(async con =>
        {
            var cmd1 = con.CreateCommand();
            cmd1.CommandType = System.Data.CommandType.Text;
            // Clears every row left from an earlier run before inserting the current selection;
            // without it, earlier stations would leak into this report.
            cmd1.CommandText = "DELETE qryhtblStation";
            await cmd1.ExecuteNonQueryAsync();
            foreach (var station in query.Station)
            {
                cmd1 = con.CreateCommand();
                cmd1.CommandType = System.Data.CommandType.Text;
                cmd1.CommandText = "INSERT INTO qryhtblStation(Station) VALUES (@Station)";
                var stationParam = cmd1.CreateParameter();
                stationParam.ParameterName = "@Station";
                // A null station entry is written as DBNull, and a NULL station cannot match
                // z.Station in the inner join.
                stationParam.Value = (object)station ?? DBNull.Value;
                cmd1.Parameters.Add(stationParam);
                await cmd1.ExecuteNonQueryAsync();
            }
            return true;
        });

        string modZusatz = string.Empty;
        string modZusatzFil = string.Empty;
        // ZusatzInfo picks both the column shown as Zusatz and the column the filter applies to;
        // unknown or null values fall to the default case.
        switch (query.ZusatzInfo)
        {
            case "Geburtsdatum":
                modZusatz = "s1.Geburtsdatum";
                // Style 112 turns the birth date into yyyymmdd text, so the filter pattern must be
                // written in that digit form to match.
                modZusatzFil = "convert(varchar(10),s1.Geburtsdatum,112) like @Filter";
                break;
            case "Versicherung1":
                modZusatz = "s1.Versicherung1";
                modZusatzFil = "s1.Versicherung1 like @Filter";
                break;
            case "Versicherung2":
                modZusatz = "s1.Versicherung2";
                modZusatzFil = "s1.Versicherung2 like @Filter";
                break;
            case "Versicherungsnummer1":
                modZusatz = "s1.VNummer1";
                modZusatzFil = "s1.VNummer1 like @Filter";
                break;
            case "Versicherungsnummer2":
                modZusatz = "s1.VNummer2";
                modZusatzFil = "s1.VNummer2 like @Filter";
                break;
            case "Klientennummer I":
                modZusatz = "s.Seniorennummer";
                modZusatzFil = "s.Seniorennummer like @Filter";
                break;
            case "Klientennummer II":
                modZusatz = "s.Seniorennummer1";
                modZusatzFil = "s.Seniorennummer1 like @Filter";
                break;
            case "Geschlecht":
                modZusatz = "s1.Geschlecht";
                modZusatzFil = "s1.Geschlecht like @Filter";
                break;
            default:
                // The default selects a literal single space as Zusatz and leaves the filter
                // empty, so no filter clause is added later.
                modZusatz = "' '";
                modZusatzFil = "";
                break;
        }

        // The nested ON clauses bind inside out: sb to s by SeniorID, then z to sb by Zimmer, then
        // h to z by Station. The LEFT JOIN keeps seniors without a tblSenior1 row, whose s1
        // columns come back NULL. Rows need bit 1 set in sb.Status and z.imaginaer equal to 0.
        string strSQL =
            "SELECT s.SeniorID, sb.BelegungID, h.Station, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS Senior, sb.Zimmer, sb.AufnahmeNr, sb.vonDatum, sb.bisDatum, sb.GrundEntlassung , sb.AufnahmeArt, "
            + modZusatz
            + @" as Zusatz FROM qryhtblStation h "
            + "INNER JOIN tblZimmer z INNER JOIN tblSenior s INNER JOIN tblSeniorBelegung sb ON s.SeniorID = sb.SeniorID ON z.Zimmer = sb.Zimmer ON h.Station = z.Station "
            + "LEFT JOIN tblSenior1 s1 ON s.SeniorID = s1.SeniorID "
            + "WHERE (sb.Status & 1 = 1) And (z.imaginaer = 0) ";

        // A booking is kept if it ends inside the range, starts inside it, or starts before the
        // range and ends after it. The range runs from 00:00:00 on the Von day to 23:59:00 on the
        // Bis day, with both dates formatted as yyyyMMdd.
        strSQL =
            strSQL
            + "AND ((sb.bisDatum BETWEEN '"
            + query.Von.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
            + " 00:00:00' AND '"
            + query.Bis.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
            + " 23:59:00') OR (sb.vonDatum < '"
            + query.Von.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
            + " 00:00:00' AND sb.bisDatum > '"
            + query.Bis.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
            + " 23:59:00') OR (sb.vonDatum BETWEEN '"
            + query.Von.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
            + " 00:00:00' AND '"
            + query.Bis.ToDateTime().ToLocalTime().ToString("yyyyMMdd")
            + " 23:59:00'))";

        // The extra filter is only appended when the chosen column has one and the filter is not
        // the match-all pattern "%"; a null Filter then reaches the query as an empty string
        // through the parameter.
        if (!string.IsNullOrEmpty(modZusatzFil) && query.Filter != "%")
        {
            strSQL = strSQL + " AND " + modZusatzFil;
        }

        // Dapper returns dynamic rows whose property names follow the selected column names, such
        // as SeniorID and vonDatum, which the mapping below reads.
        var reads = await uow.GetTdLock2<IEnumerable<dynamic>>(con =>
            con.QueryAsync(strSQL, new { Filter = query.Filter ?? string.Empty })
        );
        // Zusatz becomes an empty string for NULL, dd.MM.yyyy text for a DateTime such as the
        // birth date, and is assigned unchanged otherwise. Ordering by the combined "Nachname
        // Vorname" string fixes the order in which ComposeReport meets each senior.
        var b = reads
            .Select(x => new BelegungStationZeitraum
            {
                SeniorId = x.SeniorID,
                BelegungId = x.BelegungID,
                Station = x.Station,
                Senior = x.Senior,
                Zimmer = x.Zimmer,
                AufnameNr = x.AufnahmeNr,
                VonDatum = x.vonDatum,
                BisDatum = x.bisDatum,
                GrundEntlassung = x.GrundEntlassung,
                AufnameArt = x.AufnahmeArt,
                Zusatz =
                    x.Zusatz != null
                        ? (
                            x.Zusatz is DateTime
                                ? (x.Zusatz as DateTime?)?.ToString("dd.MM.yyyy") ?? string.Empty
                                : x.Zusatz
                        )
                        : string.Empty,
            })
            .OrderBy(x => x.Senior)
            .ToList();
        return b;
    }

    /// <summary>
    /// Draws the summary table and then the booking table, grouping rows per senior in the order
    /// loadData sorted them.
    /// </summary>
    static void ComposeReport(
        IContainer container,
        List<BelegungStationZeitraum> data,
        RptBelegungStationZeitraumQuery query
    )
    {
        container.Column(x =>
        {
            // The same local-time conversion as in loadData is used here, so the printed range and
            // the day clipping match the query bounds.
            var von = query.Von.ToDateTime().ToLocalTime();
            var bis = query.Bis.ToDateTime().ToLocalTime();
            // Statistik-Tabelle
            x.Item()
                .PaddingBottom(4)
                .Background(Colors.Grey.Lighten3)
                .Padding(1)
                .Table(table =>
                {
                    // The three fixed columns total 114 mm; the relative fourth column takes the
                    // rest of the page width for the client count.
                    table.ColumnsDefinition(coldef =>
                    {
                        coldef.ConstantColumn(42, Unit.Millimetre);
                        coldef.ConstantColumn(35, Unit.Millimetre);
                        coldef.ConstantColumn(37, Unit.Millimetre);
                        coldef.RelativeColumn();
                    });
                    table.Cell().Text("BELEGUNGSTAGE").Bold().FontSize(12);
                    table.Cell().Text("von: " + von.ToString("dd.MM.yyyy")).Bold().FontSize(12);
                    table.Cell().Text("bis: " + bis.ToString("dd.MM.yyyy")).Bold().FontSize(12);
                    // Counts distinct seniors, not bookings: three bookings of one senior plus one
                    // of another give "2 Klienten angezeigt".
                    var schwestermenge = data.Select(c => c.SeniorId).Distinct().Count();
                    table
                        .Cell()
                        .Text($"{schwestermenge} Klienten angezeigt")
                        .Bold()
                        .FontSize(12)
                        .AlignRight();
                });

            // Daten-Tabelle
            x.Item()
                .Table(table =>
                {
                    // Eight fixed columns totalling 50 + 4×20 + 25 + 10 + 24 = 189 mm fit inside
                    // the 190 mm usable width of A4 portrait with 1 cm margins. Each row must add
                    // exactly eight cells to stay aligned.
                    table.ColumnsDefinition(coldef =>
                    {
                        coldef.ConstantColumn(50, Unit.Millimetre);
                        coldef.ConstantColumn(20, Unit.Millimetre);
                        coldef.ConstantColumn(20, Unit.Millimetre);
                        coldef.ConstantColumn(20, Unit.Millimetre);
                        coldef.ConstantColumn(20, Unit.Millimetre);
                        coldef.ConstantColumn(25, Unit.Millimetre);
                        coldef.ConstantColumn(10, Unit.Millimetre);
                        coldef.ConstantColumn(24, Unit.Millimetre);
                    });

                    // Local style helper shared by all header cells: a thin black bottom border
                    // with 3 points of padding above it.
                    IContainer HeaderCellStyle(IContainer container)
                    {
                        return container.PaddingBottom(3).BorderBottom(0.5f).BorderColor(Colors.Black);
                    }

                    // The header repeats on each page the table spans. Its first cell is left
                    // blank above the name column.
                    table.Header(header =>
                    {
                        // Spalte 1: Name des Senior
                        header.Cell().Element(HeaderCellStyle);

                        // Spalte 2: Station
                        header
                            .Cell()
                            .Element(HeaderCellStyle)
                            .Text("Station:")
                            .FontSize(8);

                        // Spalte 3: Zimmer
                        header.Cell().Element(HeaderCellStyle).Text("Zimmer:").FontSize(8);

                        // Spalte 4: Datum Start
                        header
                            .Cell()
                            .Element(HeaderCellStyle)
                            .Text("von Datum:")
                            .FontSize(8);

                        // Spalte 5: Datum Ende
                        header
                            .Cell()
                            .Element(HeaderCellStyle)
                            .Text("bis Datum:")
                            .FontSize(8);

                        // Spalte 6: Aufnahme-Nr
                        header
                            .Cell()
                            .Element(HeaderCellStyle)
                            .Text("Aufnahme Nr.:")
                            .FontSize(8);

                        // Spalte 7: Tage
                        header.Cell().Element(HeaderCellStyle).Text("Tage:").FontSize(8);

                        // Spalte 8: Zusatz
                        switch (query.ZusatzInfo)
                        {
                            // Each case adds exactly one label cell for column 8. Any ZusatzInfo
                            // without its own case, including ones loadData does map, goes to the
                            // default branch. That branch adds an empty cell so the header still
                            // has eight cells.
                            case "Geburtsdatum":
                                header
                                    .Cell()
                                    .Element(HeaderCellStyle)
                                    .Text("Geburtsdatum")
                                    .FontSize(8);
                                break;
                            case "Versicherung1":
                                header
                                    .Cell()
                                    .Element(HeaderCellStyle)
                                    .Text("Vers. 1")
                                    .FontSize(8);
                                break;
                            case "Versicherung2":
                                header
                                    .Cell()
                                    .Element(HeaderCellStyle)
                                    .Text("Vers. 2")
                                    .FontSize(8);
                                break;
                            case "Versicherungsnummer1":
                                header
                                    .Cell()
                                    .Element(HeaderCellStyle)
                                    .Text("VersNr. 1")
                                    .FontSize(8);
                                break;
                            case "Versicherungsnummer2":
                                header
                                    .Cell()
                                    .Element(HeaderCellStyle)
                                    .Text("VersNr. 2")
                                    .FontSize(8);
                                break;
                            default:
                                // Empty cell that keeps the header at eight cells when no label is
                                // chosen.
                                header.Cell().Element(HeaderCellStyle);
                                break;
                        }
                    });

                    // Distinct keeps the first-seen order of SeniorId, and data is already sorted
                    // by name, so seniors appear alphabetically.
                    var senioren = data.Select(c => c.SeniorId).Distinct().ToList();
                    foreach (int o in senioren)
                    {
                        // Within one senior every row has the same Senior text, so this stable
                        // sort keeps the rows in query order.
                        var bel = data.Where(on => on.SeniorId == o)
                          .OrderBy(st => st.Senior)
                          .ToList();

                        foreach (var d in bel)
                        {
                            // Senior-Name
                            if (bel.IndexOf(d) == 0)
                            {
                                // The name is printed only on the senior's first booking; later
                                // rows get an empty cell so the column still fills.
                                table.Cell().Text(d.Senior);
                            }
                            else
                                table.Cell();
                            // Station
                            table.Cell().Text(d.Station).FontSize(8);
                            // Zimmer
                            table.Cell().Text(d.Zimmer).FontSize(8);
                            // vom Datum
                            table.Cell().Text(d.VonDatum.ToString("dd.MM.yyyy")).FontSize(8);
                            // bis Datum
                            table.Cell().Text(d.BisDatum.ToString("dd.MM.yyyy")).FontSize(8);
                            //  Aufnahme-Nr.
                            table.Cell().Text(d.AufnameNr).FontSize(8);
                            // Tage
                            int m = (int)(
                                (
                                    d.BisDatum > bis
                                    ? bis
                                    : d.BisDatum
                                )
                                - (
                                    d.VonDatum < von
                                    ? von
                                    : d.VonDatum
                                )
                            ).TotalDays + 1;
                            // Days are clipped to the report range and counted inclusively. The
                            // later of booking start and range start is subtracted from the
                            // earlier of booking end and range end, whole days are taken, and 1 is
                            // added. For example, a booking running from before the range start to
                            // day 5 of the range gives (5 − 1) + 1 = 5.
                            table.Cell().Text(m.ToString()).FontSize(8).AlignCenter();
                            // Zusatzdaten
                            table.Cell().Text(d.Zusatz).FontSize(8);
                        }
                    }
                });
        });
    }
}
