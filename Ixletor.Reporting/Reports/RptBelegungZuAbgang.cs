/*
 * Builds a PDF list of admissions and discharges ("ZU- / ABGÄNGE") for the stations and date range
 * in a RptBelegungZuAbgangQuery. GetReport first calls loadData, which refills the helper table
 * qryhtblStation with the requested stations and then runs one SQL query that joins bookings to
 * that table. GetReport then loads the header picture from the database and lays out a single A4
 * page template, while ComposeReport renders the rows and totals. The finished PDF is returned as
 * a MemoryStream positioned at its start.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Data;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports;

public class RptBelegungZuAbgang
{
    #region Klassen
    /// <summary>
    /// One report row, filled from the dynamic rows that Dapper returns for sb.* plus the computed
    /// Name column.
    /// </summary>
    private class BelegungZuAbgang
    {
        public int BelegungId { get; set; }
        public int SeniorId { get; set; }
        public int PflegerId { get; set; }
        public int Status { get; set; }

        public string AufnahmeNr { get; set; } = string.Empty;
        public DateTime VonDatum { get; set; }
        public DateTime BisDatum { get; set; }
        public bool Abrechnung { get; set; }
        public string AufnahmeArt { get; set; } = string.Empty;


        public string GrundEntlassung { get; set; } = string.Empty;
        public DateTime LetzteAnderung { get; set; }

        public int Nummer { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Zimmer { get; set; } = string.Empty;
    }
    #endregion


    /// <summary>
    /// Loads the data before any layout, because QuestPDF calls the composing lambdas only when
    /// GeneratePdf runs.
    /// </summary>
    public static async Task<Stream> GetReport(RptBelegungZuAbgangQuery query, UnitOfWork uow)
    {
        List<BelegungZuAbgang> data = await loadData(query, uow);

        // Load Header-Picture From Db
        Stream stream = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
        // The image is decoded once and reused by the header on every page.
        Image head_picture = Image.FromStream(stream);

        Document document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4.Portrait());
                page.Margin(1, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                // The header repeats on each page: the query description takes two thirds of the
                // width, and the picture is right-aligned at 2 cm height.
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
                    x.Item().Element(c => ComposeReport(c, data, query));
                });

                // The footer shows "Seite n von m" and today's date in the long date format of the
                // current culture.
                page.Footer().Row(x =>
                {
                    x.RelativeItem().AlignLeft().Text(i =>
                    {
                        i.Span("Seite ");
                        i.CurrentPageNumber();
                        i.Span(" von ");
                        i.TotalPages();
                    });
                    x.RelativeItem().AlignRight().Text(DateTime.Today.ToString("D"));
                });
            });
        });

        // The whole PDF is rendered into memory and then wrapped in a new stream.
        byte[] pdf = document.GeneratePdf();
        MemoryStream pdfStream = new MemoryStream(pdf);
        return pdfStream;
    }


    /// <summary>
    /// The order matters here: the station rows must be in qryhtblStation before the SELECT below
    /// runs, because the SELECT joins rooms only through that table.
    /// </summary>
    private static async Task<List<BelegungZuAbgang>> loadData(RptBelegungZuAbgangQuery query, UnitOfWork uow)
    {
        // The lambda returns true only to satisfy GetTdLock2's generic result, so the value is
        // discarded.
        _ = await uow.GetTdLock2<bool>(async con =>
        {
            var cmd = con.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // Clears any earlier station selection, so that only the stations in this query take
            // part in the join.
            cmd.CommandText = "DELETE qryhtblStation";
            await cmd.ExecuteNonQueryAsync();

            foreach (string stn in query.Station)
            {
                // A new command is built for each station, so every insert carries exactly one
                // @Station parameter.
                cmd = con.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO qryhtblStation(Station) VALUES (@Station)";
                var param = cmd.CreateParameter();
                param.ParameterName = "@Station";
                // A null station is stored as an empty string.
                param.Value = stn ?? string.Empty;
                cmd.Parameters.Add(param);

                _ = await cmd.ExecuteNonQueryAsync();
            }

            return true;
        });

        // Keeps bookings whose room is not marked imaginaer and whose Status has bit 1 set. A
        // booking is kept if it ends within the range, lies strictly inside it, or starts within
        // it, using Von at 00:00:00 and Bis at 23:59:00, both converted to local time and
        // formatted as yyyyMMdd.
        string strSQL = "SELECT sb.*, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS Name " +
                        "FROM tblSenior s INNER JOIN " +
                        "qryhtblStation h INNER JOIN " +
                        "tblZimmer z ON h.Station = z.Station INNER JOIN " +
                        "tblSeniorBelegung sb ON z.Zimmer = sb.Zimmer ON s.SeniorID = sb.SeniorID " +
                        "WHERE (z.imaginaer = 0) AND (sb.Status & 1 = 1) " +
                        "AND ((sb.bisDatum BETWEEN '" + (query.Von).ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 00:00:00' AND '" + (query.Bis).ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 23:59:00') OR " +
                        "(sb.vonDatum > '" + (query.Von).ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 00:00:00' AND sb.bisDatum < '" + (query.Bis).ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 23:59:00') OR " +
                        "(sb.vonDatum BETWEEN '" + (query.Von).ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 00:00:00' AND '" + (query.Bis).ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 23:59:00'))";

        IEnumerable<dynamic> data = await uow.GetTdLock2<IEnumerable<object>>(con =>
        {
            return con.QueryAsync(strSQL);
        });

        // The member names read from x must match the column names the SELECT returns, including
        // letzteÄnderung. ToList materializes the rows once, before the layout starts.
        var result = data.Select(x => new BelegungZuAbgang
        {
            BelegungId = x.BelegungID,
            SeniorId = x.SeniorID,
            PflegerId = x.PflegerID,
            Status = x.Status,

            AufnahmeNr = x.AufnahmeNr,
            VonDatum = x.vonDatum,
            BisDatum = x.bisDatum,
            Abrechnung = x.Abrechnung,
            AufnahmeArt = x.AufnahmeArt,

            GrundEntlassung = x.GrundEntlassung,
            LetzteAnderung = x.letzteÄnderung,

            Nummer = x.Nummer,
            Name = x.Name,
            Zimmer = x.Zimmer
        }).ToList();

        return result;
    }


    /// <summary>
    /// Lays out a title bar, one table row per booking and a totals line. The counters are filled
    /// while the rows are composed.
    /// </summary>
    private static void ComposeReport(IContainer container, List<BelegungZuAbgang> data, RptBelegungZuAbgangQuery query)
    {
        container.Column(x =>
        {
            DateTime von = query.Von.ToDateTime().ToLocalTime();
            DateTime bis = query.Bis.ToDateTime().ToLocalTime();
            // Anz_Z counts admissions, Anz_A counts discharges, and Anz_ZA counts bookings that
            // are both.
            int Anz_Z = 0, Anz_A = 0, Anz_ZA = 0;

            x.Item().Background(Colors.Grey.Lighten3).Padding(1, Unit.Point).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    coldef.ConstantColumn(42, Unit.Millimetre);
                    coldef.ConstantColumn(35, Unit.Millimetre);
                    coldef.RelativeColumn();
                });

                table.Cell().Text("ZU- / ABGÄNGE:").Bold().FontSize(12);
                table.Cell().Text("von: " + von.ToString("dd.MM.yyyy")).FontSize(12);
                table.Cell().Text("bis: " + bis.ToString("dd.MM.yyyy")).FontSize(12);
            });

            x.Item().Padding(1, Unit.Point).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    coldef.ConstantColumn(8, Unit.Millimetre);
                    coldef.ConstantColumn(40, Unit.Millimetre);
                    coldef.ConstantColumn(14, Unit.Millimetre);
                    coldef.ConstantColumn(20, Unit.Millimetre);
                    coldef.ConstantColumn(20, Unit.Millimetre);
                    coldef.ConstantColumn(33, Unit.Millimetre);
                    coldef.ConstantColumn(33, Unit.Millimetre);
                    coldef.ConstantColumn(11, Unit.Millimetre);
                    coldef.RelativeColumn();
                });

                // The rows are ordered by discharge reason, then by admission type.
                foreach (BelegungZuAbgang Belegung in data.OrderBy(id => id.GrundEntlassung).ThenBy(id => id.AufnahmeArt))
                {
                    string Erfassung = string.Empty;

                    // Z marks a booking that starts on or after von, and A marks one that ends on
                    // or before bis. Both marks give "ZA", so such a booking also raises Anz_Z and
                    // Anz_A.
                    if (Belegung.VonDatum >= von) { Erfassung = "Z"; Anz_Z++; }
                    if (Belegung.BisDatum <= bis) { Erfassung += "A"; Anz_A++; }
                    if (Erfassung == "ZA") Anz_ZA++;

                    table.Cell().Text(Erfassung);
                    table.Cell().Text(Belegung.Name);
                    table.Cell().Text(Belegung.Zimmer);
                    table.Cell().Text(Belegung.VonDatum.ToString("dd.MM.yyyy"));
                    table.Cell().Text(Belegung.BisDatum.ToString("dd.MM.yyyy"));
                    table.Cell().Text(Belegung.AufnahmeArt).FontSize(8);
                    table.Cell().Text(Belegung.GrundEntlassung).FontSize(8);
                    // The stay is clipped to the report range, counting both end days. For
                    // example, with a range of 10.03 to 31.03 and a booking from 05.03 to 15.03,
                    // the clipped stay runs 10.03 to 15.03, which gives 5 + 1 = 6. The cast
                    // truncates any fractional days.
                    int Verweildauer = (int)(((Belegung.BisDatum < bis ? Belegung.BisDatum : bis) - (Belegung.VonDatum < von ? von : Belegung.VonDatum)).TotalDays + 1);
                    table.Cell().Text(Verweildauer.ToString());
                    // This is the full stay of the booking, without clipping. It is 0 when
                    // BisDatum is on or after 31.12.2077. In the example above it is 10 + 1 = 11.
                    int Verweildauer_alle = (int)(Belegung.BisDatum < new DateTime(2077, 12, 31) ? (Belegung.BisDatum - Belegung.VonDatum).TotalDays + 1 : 0);
                    // The full stay is shown in brackets, for example "(11)", only when it differs
                    // from the clipped value. Otherwise an empty cell keeps the nine-column grid
                    // aligned.
                    if (Verweildauer_alle > 0 && Verweildauer != Verweildauer_alle)
                        table.Cell().Text($"({Verweildauer_alle})").AlignRight();
                    else
                        table.Cell();
                }
            });

            // The totals line pairs each label with its counter across six fixed-width columns.
            x.Item().PaddingTop(5, Unit.Point).Padding(1, Unit.Point).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    coldef.ConstantColumn(14, Unit.Millimetre);
                    coldef.ConstantColumn(11, Unit.Millimetre);
                    coldef.ConstantColumn(14, Unit.Millimetre);
                    coldef.ConstantColumn(11, Unit.Millimetre);
                    coldef.ConstantColumn(14, Unit.Millimetre);
                    coldef.ConstantColumn(11, Unit.Millimetre);
                });

                table.Cell().Text("Anz Z:");
                table.Cell().Text(Anz_Z.ToString());
                table.Cell().Text("Anz A:");
                table.Cell().Text(Anz_A.ToString());
                table.Cell().Text("Anz ZA:");
                table.Cell().Text(Anz_ZA.ToString());
            });
        });
    }
}
