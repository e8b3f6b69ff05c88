/*
 * Renders a QuestPDF occupancy statistics report from a BelegungStatistik result and the query
 * options that shape it. ComposeBelegungStatistik decides whether stations are merged into one
 * nameless station. It then walks each station, each Group1 value and each PS value, and emits in
 * turn a station header, group headers, a PS header and optional resident rows. A station summary
 * box follows for each station, and an overall summary box closes the report when there are
 * several stations or the per-station boxes were suppressed. Query.Detailtiefe, FraGruppierung2
 * and AbwGew decide which sections, columns and anwesend/abwesend figures appear.
 */
using Ixletor.Reporting.Queries;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Ixletor.Reporting.Reports.RptBelegungStatistik;

public static class RptBelegungStatistikComposer
{
    /// <summary>
    /// Entry point that lays out the whole report into one column, passing filtered entry lists and
    /// station or grand totals down to the private compose helpers.
    /// </summary>
    public static void ComposeBelegungStatistik(IContainer container, BelegungStatistik data, RptBelegungStatistikQuery query)
    {
        // && binds tighter than ||, so stations are merged when FraGruppierung2 is 1, 2 or 3
        // without GroupOnStation, or whenever FraGruppierung2 is -1 or Detailtiefe is 0.
        if ((query.FraGruppierung2 == 1 || query.FraGruppierung2 == 2 || query.FraGruppierung2 == 3) && !query.GroupOnStation
            || query.FraGruppierung2 == -1 || query.Detailtiefe == 0)
        {
            // The merged station sums the bed counts of all stations, e.g. AnzNorm 20 and 15 give
            // 35, so the capacity figures in its summary cover every bed.
            Station merged_station = new()
            {
                Name = string.Empty,
                AnzNorm = data.Stations.Select(x => x.AnzNorm).Sum(),
                AnzZim = data.Stations.Select(x => x.AnzZim).Sum()
            };
            // Replacing data.Stations makes the loop below run exactly once, and that single
            // station keeps all entries through the Length check on the next filter.
            data.Stations = [ merged_station ];
        }
        container.Column(x =>
        {
            foreach (var stat in data.Stations)
            {
                // With one station every entry is used regardless of its Station field; this is
                // required after merging, since the merged station's empty name would otherwise
                // match nothing.
                var entries_stat = data.Stations.Length > 1 ? data.Entries.Where(s => s.Station == stat.Name).ToList() : data.Entries.ToList();
                // Absent days are booked days minus weighted presence, e.g. AnzTage 30 and 20 with
                // Gew 28 and 20 give abw 2 and anw 48.
                float abw = entries_stat.Select(x => x.AnzTage).Sum() - entries_stat.Select(x => x.Gew).Sum();
                // gesamt_anw stays the station-wide presence total and is later the denominator
                // for each PS's anwesend percentage, even inside groups.
                float gesamt_anw = entries_stat.Select(x => x.Gew).Sum();
                // A two-column caption row whose empty 42 mm first cell pushes the caption text to
                // the right.
                x.Item().PaddingTop(15).Table(table => {
                    table.ColumnsDefinition(coldef =>
                    {   
                        //Leerzeile:
                        coldef.ConstantColumn(42, Unit.Millimetre);
                        //Text:
                        coldef.RelativeColumn();
                    });
                    //Leerzeile zum Ausblenden der Kopfzeile:
                    table.Cell();
                    //Statistikzusammenfassung:
                    table.Cell().Text("∑ Detailpunkte · Tage");
                });
                // The station header is left out in the same cases that force merging through
                // FraGruppierung2 -1 or Detailtiefe 0; only the totals section remains there.
                if (!((query.FraGruppierung2 == -1 || query.Detailtiefe == 0)))
                    x.Item().Element(x => ComposeBelegungStatistikHeader(x, entries_stat, stat.Name, abw, gesamt_anw, "#ffff99", query.Detailtiefe == 3, is_station_header: true, no_anw_abw: query.AbwGew == 1));
                //Blockbehandlung mit Ausgabe der Seniorendaten
                List<string> groups = data.Entries.Select(s => s.Group1).Distinct().Order().ToList();
                foreach (var group in groups)
                {
                    var group_entries = entries_stat.Where(o => o.Group1 == group).ToList();
                    if (group_entries.Count == 0)
                        continue;
                    // Group headers appear only when there is more than one group; abw is
                    // recomputed here for the group's own rows.
                    if (groups.Count > 1)
                    {
                        abw = group_entries.Select(x => x.AnzTage).Sum() - group_entries.Select(x => x.Gew).Sum();
                        float group_anw = group_entries.Select(x => x.Gew).Sum();
                        x.Item().Element(x => ComposeBelegungStatistikHeader(x, group_entries, group ?? string.Empty, abw, group_anw, "#ccfefe", query.Detailtiefe == 3, no_anw_abw: query.AbwGew == 1));
                    }
                    // Distinct PS texts sorted in order, each becoming one PS header block within
                    // the current group.
                    List<string> PSs = group_entries.Select(s => s.PSText!).Distinct().Order().ToList();
                    foreach (var PS in PSs)
                    {
                        // Residents of one PS are sorted by room, then by start date, for the
                        // detail rows.
                        var seniors = group_entries.Where(bez => bez.PSText == PS).OrderBy(bis => bis.Zimmer).ThenBy(chq => chq.Von).ToList();
                        // The PS header gets the station-wide anw and AnzTage totals, so its
                        // percentages are shares of the whole station, not of the group.
                        x.Item().Element(chr => ComposeBelegungStatistikPSHeader(chr, seniors, PS, gesamt_anw, entries_stat.Select(x => x.AnzTage).Sum(), with_detail_points: query.Detailtiefe == 3, abw_ausbelnden: query.AbwGew == 1));
                        // Resident detail rows appear only for Detailtiefe 2 or higher; level 3
                        // also adds a points column.
                        if (query.Detailtiefe >= 2)
                            x.Item().Element(chs => ComposeBelegungStatistikKlient(chs, seniors, query.Detailtiefe == 3));
                    }
                }
                // Each station gets its own summary box unless the report is reduced through
                // FraGruppierung2 -1 or Detailtiefe 0.
                if (!(query.FraGruppierung2 == -1 || query.Detailtiefe == 0))
                    x.Item().Element(cht => ComposeBelegungStatistikStation(cht, stat, entries_stat, query, anw_ausb: query.AbwGew == 1));
            }
            // The overall box is skipped only for a single station whose own summary box was
            // already drawn; with several stations, or when per-station boxes were suppressed, it
            // is shown.
            if (!(data.Stations.Length <= 1 && (query.FraGruppierung2 != -1 && query.Detailtiefe != 0)))
            {
                //Abschlusszusammenfassung der Stationen/Gesamt
                Station all_stat = new()
                {
                    Name = string.Empty,
                    AnzZim = data.Stations.Select(st => st.AnzZim).Sum(),
                    AnzNorm = data.Stations.Select(st => st.AnzNorm).Sum()
                };
                // The overall summary uses every entry and the precomputed PS averages from the
                // data, and sets complete_stat so the extra average row is drawn.
                x.Item().Element(chu => ComposeBelegungStatistikStation(chu, all_stat, data.Entries.ToList(), query, true, data.sngPSDurchschnittGew, data.sngPSDurchschnittAnzTage, anw_ausb: query.AbwGew == 1));
            }
        });
    }

    /// <summary>
    /// Draws a coloured header row for a station or group, showing its point-day sum, the optional
    /// absent and present figures and its booked-day total.
    /// </summary>
    static void ComposeBelegungStatistikHeader(IContainer container, List<BelegungRowEntry> entries, string name, float abw, float anw, string color_background_hex, bool with_detail_points = false, bool is_station_header = false, bool no_anw_abw = false)
    {
        container.Column(x => {
            x.Item().Background(color_background_hex).Padding(1f).PaddingHorizontal(3f).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    // With detail points there is a ninth column, and Station/Pfstufe shrinks from
                    // 41 to 31 mm to make room for it.
                    if (with_detail_points)
                    {
                        coldef.ConstantColumn(30, Unit.Millimetre);//Bewohner
                        coldef.ConstantColumn(17, Unit.Millimetre);//Zeitraum
                        coldef.ConstantColumn(31, Unit.Millimetre);//Station/Pfstufe
                        coldef.ConstantColumn(20, Unit.Millimetre);//abw
                        coldef.ConstantColumn(20, Unit.Millimetre);//anw
                        coldef.ConstantColumn(15, Unit.Millimetre);//Belegungstage
                        coldef.RelativeColumn();//Leerzeile
                        coldef.ConstantColumn(20, Unit.Millimetre);//Detailpunkte
                        coldef.ConstantColumn(10, Unit.Millimetre);//Punkte
                    }
                    else
                    {
                        coldef.ConstantColumn(30, Unit.Millimetre);//Bewohner
                        coldef.ConstantColumn(17, Unit.Millimetre);//Zeitraum
                        coldef.ConstantColumn(41, Unit.Millimetre);//Station/Pfstufe
                        coldef.ConstantColumn(20, Unit.Millimetre);//abw
                        coldef.ConstantColumn(20, Unit.Millimetre);//anw
                        coldef.ConstantColumn(15, Unit.Millimetre);//Belegungstage
                        coldef.RelativeColumn();//Leerzeile
                        coldef.ConstantColumn(20, Unit.Millimetre);//Punkte
                    }
                });
                //Station/Pflegestufename
                table.Cell().Text(name).FontFamily("Arial").FontSize(12).Bold();
                //Punktesumme
                table.Cell().AlignBottom().Text(entries.Select(c => c.PunkteTage).Sum().ToString()).AlignRight();
                // When AbwGew is 1, one empty cell spanning four columns stands in for the four
                // abwesend/anwesend cells, so the ∑ cells keep their columns.
                if (no_anw_abw)
                    table.Cell().ColumnSpan(4).Text("");
                else
                {
                    //abwesend
                    table.Cell().PaddingRight(4f).Text("abwesend: ").AlignRight().FontSize(10).Italic();
                    table.Cell().Text(abw.ToString()).FontSize(10).Underline();
                    //anwesend:
                    table.Cell().PaddingRight(4f).Text("anwesend: ").AlignRight().FontSize(10).Italic();
                    table.Cell().Text(anw.ToString()).FontSize(10).Underline();
                }
                //Belegungssumme
                table.Cell().Text("∑: ").AlignRight().FontSize(10);
                // The booked-day total is taken from the passed entries, so it matches the station
                // or group the header belongs to.
                table.Cell().AlignRight().Text(entries.Select(k => k.AnzTage).Sum().ToString()).FontSize(10).Bold().Underline();
            });
        });
    }

    /// <summary>
    /// Draws the grey header for one PS: point sum, average points per day, and framed shares of
    /// present days and booked days against the station totals.
    /// </summary>
    static void ComposeBelegungStatistikPSHeader(IContainer container, List<BelegungRowEntry> seniors, string PS, float anw, int total_sum_anz_tage, bool with_detail_points = false, bool abw_ausbelnden = false)
    {
        container.Column(x => {
            x.Item().Background(Colors.Grey.Lighten3).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    // The detail variant adds a 10 mm column at the end and narrows the last fixed
                    // column from 30 to 17 mm.
                    if (with_detail_points)
                    {
                        coldef.ConstantColumn(30, Unit.Millimetre);//Bewohner
                        coldef.ConstantColumn(17, Unit.Millimetre);//Zeitraum
                        coldef.ConstantColumn(20, Unit.Millimetre);//Durchschnittsgewichtung PS
                        coldef.ConstantColumn(18, Unit.Millimetre);//PS abw
                        coldef.ConstantColumn(17, Unit.Millimetre);//PS anw
                        coldef.ConstantColumn(19, Unit.Millimetre);//PS Belegungstage
                        coldef.ConstantColumn(16, Unit.Millimetre);//PS Mittelwert pro Tag Gesamt
                        coldef.ConstantColumn(17, Unit.Millimetre);//PS Belegungstage/Station
                        coldef.RelativeColumn();//Leerzeile
                        coldef.ConstantColumn(10, Unit.Millimetre);//Detailpunkte
                    }
                    else
                    {
                        coldef.ConstantColumn(30, Unit.Millimetre);//Bewohner
                        coldef.ConstantColumn(17, Unit.Millimetre);//Zeitraum
                        coldef.ConstantColumn(20, Unit.Millimetre);//Durchschnittsgewichtung PS
                        coldef.ConstantColumn(18, Unit.Millimetre);//PS abw
                        coldef.ConstantColumn(17, Unit.Millimetre);//PS anw
                        coldef.ConstantColumn(19, Unit.Millimetre);//PS Belegungstage
                        coldef.ConstantColumn(16, Unit.Millimetre);//PS Mittelwert pro Tag Gesamt
                        coldef.RelativeColumn();//Leerzeile
                        coldef.ConstantColumn(30, Unit.Millimetre);//PS Belegungstage/Station
                    }
                });
                //PS-Name
                table.Cell().Height(6f, Unit.Millimetre).PaddingLeft(4f).AlignBottom().Text("Pflegestufe: " + PS).Bold();
                //PS Punktsumme
                table.Cell().AlignBottom().Text(seniors.Select(s => s.PunkteTage).Sum().ToString()).AlignRight();
                //PS Mittelwert pro Tag Gesamt
                float ps_mitt_pro_tag_gesamt = (float)seniors.Select(s => s.PunkteTage).Sum() / seniors.Select(s => s.AnzTage).Sum();
                table.Cell().AlignBottom().PaddingRight(10).Text(ps_mitt_pro_tag_gesamt.ToString("0.0")).AlignRight();
                // When AbwGew is 1, a three-column empty span replaces the anwesend label,
                // percentage and value cells so the Belegung cells stay aligned.
                if (abw_ausbelnden)
                    table.Cell().ColumnSpan(3).Text("");
                else
                {
                    //PS anw Prozentsatz von gesammt anw
                    table.Cell().Height(6f, Unit.Millimetre).BorderBottom(0.5f).BorderTop(0.5f).BorderLeft(0.5f).PaddingLeft(8f).AlignBottom().Text("anwesend:").FontSize(8);
                    float ps_anw = seniors.Select(s => s.Gew).Sum();
                    // Share of the station's present days, e.g. ps_anw 12 of anw 48 gives 25.0%.
                    float percentage_anw = (float)ps_anw / (float)anw * 100f;
                    table.Cell().Height(6f, Unit.Millimetre).BorderBottom(0.5f).BorderTop(0.5f).AlignBottom().Text(percentage_anw.ToString("0.0") + "%").AlignRight().Bold();
                    //PS anw Absolutwert
                    table.Cell().Height(6f, Unit.Millimetre).BorderBottom(0.5f).BorderRight(0.5f).BorderTop(0.5f).PaddingRight(4f).AlignBottom().Text(ps_anw.ToString()).AlignRight().Bold();
                }
                //Prozentsatz Belegungstage von Gesamt
                table.Cell().Height(6f, Unit.Millimetre).BorderBottom(0.5f).BorderTop(0.5f).BorderLeft(0.5f).PaddingLeft(8f).AlignBottom().Text("Belegung:").FontSize(8);
                int belegungstage = seniors.Select(s => s.AnzTage).Sum();
                // Share of the station's booked days, e.g. 60 of 240 gives 25.0%.
                float percentage_belegungstage = (float)belegungstage / (float)total_sum_anz_tage * 100f;
                table.Cell().Height(6f, Unit.Millimetre).BorderBottom(0.5f).BorderTop(0.5f).AlignBottom().Text(percentage_belegungstage.ToString("0.0") + "%").AlignRight().Bold();
                //Belegungstage von Gesamt
                table.Cell().Height(6f, Unit.Millimetre).BorderBottom(0.5f).BorderRight(0.5f).BorderTop(0.5f).PaddingRight(4f).AlignBottom().Text(belegungstage.ToString()).AlignRight().Bold();
            });
        });
    }

    /// <summary>
    /// Draws one bordered row per resident with room, name, description, period and booked days,
    /// plus points when detail level 3 is active.
    /// </summary>
    static void ComposeBelegungStatistikKlient(IContainer container, List<BelegungRowEntry> seniors, bool with_detail_points)
    {
        container.Column(x =>
        {
            x.Item().Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    // Seven columns with detail points and six without, matching the seven or six
                    // cells written for each resident below.
                    if (with_detail_points)
                    {
                        coldef.ConstantColumn(20, Unit.Millimetre);//Zimmer
                        coldef.ConstantColumn(50, Unit.Millimetre);//Bewohner
                        coldef.ConstantColumn(56, Unit.Millimetre);//PS
                        coldef.ConstantColumn(23, Unit.Millimetre);//Zeitraum from
                        coldef.ConstantColumn(23, Unit.Millimetre);//Zeitraum to
                        coldef.RelativeColumn();
                        coldef.ConstantColumn(10, Unit.Millimetre);//Punkte
                    }
                    else
                    {
                        coldef.ConstantColumn(20, Unit.Millimetre);//Zimmer
                        coldef.ConstantColumn(50, Unit.Millimetre);//Bewohner
                        coldef.ConstantColumn(56, Unit.Millimetre);//PS
                        coldef.ConstantColumn(23, Unit.Millimetre);//Zeitraum from
                        coldef.RelativeColumn();//Zeitraum to
                        coldef.ConstantColumn(20, Unit.Millimetre);//Belegungstage
                    }
                });
                // Residents arrive already sorted by room and start date, and the table keeps that
                // order.
                foreach (var senior in seniors)
                {
                    table.Cell().BorderTop(0.5f).PaddingLeft(4f).Text(senior.Zimmer!);
                    table.Cell().BorderTop(0.5f).Text(senior.Senior);
                    table.Cell().BorderTop(0.5f).Text(senior.Beschreibung);
                    // Dates are written as dd.MM.yyyy regardless of culture, because the pattern
                    // is explicit.
                    table.Cell().BorderTop(0.5f).Text(senior.Von.ToString("dd.MM.yyyy"));
                    table.Cell().BorderTop(0.5f).Text(senior.Bis.ToString("dd.MM.yyyy"));
                    table.Cell().BorderTop(0.5f).PaddingRight(4f).Text(senior.AnzTage.ToString()).AlignRight();
                    // The points cell is added only when the extra column exists, otherwise cells
                    // would wrap into the next row.
                    if (with_detail_points)
                        table.Cell().BorderTop(0.5f).Text(senior.Punkte.ToString()).AlignRight().FontSize(8);//Punkte
                }
            });

        });
    }

    /// <summary>
    /// Draws a bordered summary box for one station or for the whole report, with totals, capacity
    /// from the bed counts and occupancy percentages.
    /// </summary>
    static void ComposeBelegungStatistikStation(IContainer container, Station station, List<BelegungRowEntry> entries, RptBelegungStatistikQuery query, bool complete_stat = false, float sngPSDurchschnittGew = 0f, float sngPSDurchschnittAnzTage = 0f, bool anw_ausb = false)
    {
        // The 10 mm right padding at detail level 3 matches the 10 mm points column that level
        // adds to the other tables, so the box ends before it.
        var detail_offset = query.Detailtiefe == 3 ? 10f : 0f;
        // ShowEntire keeps the whole box together rather than splitting it across pages.
        container.ShowEntire().PaddingTop(3f, Unit.Millimetre).PaddingRight(detail_offset, Unit.Millimetre).Border(0.5f).Column(x =>
        {
            float gesamt_abw = entries.Select(entry => entry.AnzTage).Sum() - entries.Select(entry => entry.Gew).Sum();
            float gesamt_gew = entries.Select(entry => entry.Gew).Sum();
            int gesamt = entries.Select(entry => entry.AnzTage).Sum();
            x.Item().Padding(4f).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    coldef.ConstantColumn(50, Unit.Millimetre);
                    coldef.ConstantColumn(38, Unit.Millimetre);
                    coldef.ConstantColumn(15, Unit.Millimetre);
                    coldef.ConstantColumn(25, Unit.Millimetre);
                    coldef.ConstantColumn(15, Unit.Millimetre);
                    coldef.RelativeColumn();
                    coldef.ConstantColumn(20, Unit.Millimetre);
                });
                // The first row holds seven cells: title, four absent/present cells or one
                // four-column span, the ∑ label and the booked-day total.
                table.Cell().Text(complete_stat ? "Gesamtstatistik:" : "Stationsstatistik:").FontSize(12).Bold().Italic();
                if (anw_ausb)
                    table.Cell().ColumnSpan(4).Text("");
                else
                {
                    table.Cell().PaddingRight(4f).Text("abwesend:").AlignRight().Italic();
                    table.Cell().Text(gesamt_abw.ToString()).AlignLeft().Bold().Underline();
                    table.Cell().PaddingRight(4f).Text("anwesend:").AlignRight().Italic();
                    table.Cell().Text(gesamt_gew.ToString()).AlignLeft().Bold().Underline();
                }
                table.Cell().Text("∑:").AlignRight().Italic();
                table.Cell().Text(gesamt.ToString()).AlignRight().Bold().Underline();
                // The grand summary adds a second row: average PS presence (or a five-column blank
                // when AbwGew is 1) and the average PS over booked days.
                if (complete_stat)
                {
                    if (anw_ausb)
                        table.Cell().ColumnSpan(5).Text("");
                    else
                    {
                        table.Cell().ColumnSpan(4).PaddingRight(4f).Text("Durchschn. PS anw.:").AlignRight().Italic().FontSize(8);
                        table.Cell().Text(sngPSDurchschnittGew.ToString("0.00")).AlignLeft().Underline().FontSize(8);
                    }
                    table.Cell().Text("Durchschn. PS:").AlignRight().Italic().FontSize(8);
                    table.Cell().Text(sngPSDurchschnittAnzTage.ToString("0.00")).AlignRight().Underline().FontSize(8);
                }
            });
            x.Item().PaddingBottom(4f).PaddingTop(8f).Table(table =>
            {
                table.ColumnsDefinition(coldef =>
                {
                    coldef.ConstantColumn(50, Unit.Millimetre);
                    coldef.ConstantColumn(27, Unit.Millimetre);
                    coldef.ConstantColumn(55, Unit.Millimetre);
                    coldef.ConstantColumn(27, Unit.Millimetre);
                });
                table.Cell().PaddingRight(4f).Text("Anzahl der Tage im Intervall:").AlignRight();
                // The interval counts both end dates, e.g. Von on the 1st and Bis on the 31st give
                // 30 + 1 = 31 days.
                var anzahl_tage = (query.Bis.ToDateTime() - query.Von.ToDateTime()).Days + 1;
                table.Cell().ColumnSpan(3).Text(anzahl_tage.ToString()).AlignLeft().Underline();

                table.Cell().PaddingRight(4f).Text("max. Belegungstage:").AlignRight();
                // Maximum booked days are the interval length times the bed count, e.g. 31 × 20
                // beds give 620; the next pair uses the normalized count.
                table.Cell().Text((anzahl_tage * station.AnzZim).ToString()).AlignLeft().Underline();
                table.Cell().PaddingRight(4f).Text("max. Belegungstage:").AlignRight();
                table.Cell().Text((anzahl_tage * station.AnzNorm).ToString()).AlignLeft().Underline();

                table.Cell().PaddingRight(4f).Text("Anzahl Betten:").AlignRight();
                table.Cell().Text(station.AnzZim.ToString()).AlignLeft().Underline();
                table.Cell().PaddingRight(4f).Text("normierte Anzahl Betten:").AlignRight();
                table.Cell().Text(station.AnzNorm.ToString()).AlignLeft().Underline();

                // Occupancy is booked days over the maximum, e.g. 558 / 620 = 0.9, shown below as
                // 90.0%.
                var percentage1 = gesamt / (float)(anzahl_tage * station.AnzZim);
                // The same ratio using present (Gew) days instead of booked days, giving the
                // present-occupancy figures.
                var ggw1 = entries.Select(entry => entry.Gew).Sum() / (anzahl_tage * station.AnzZim);
                var percentage2 = gesamt / (float)(anzahl_tage * station.AnzNorm);
                var ggw2 = entries.Select(entry => entry.Gew).Sum() / (anzahl_tage * station.AnzNorm);

                table.Cell().PaddingRight(4f).Text("Auslastung Belegung:").AlignRight();
                table.Cell().Text((percentage1 * 100).ToString("0.0") + "%").AlignLeft().Underline();
                table.Cell().PaddingRight(4f).Text(" normierte Auslastung Belegung:").AlignRight();
                table.Cell().Text((percentage2 * 100).ToString("0.0") + "%").AlignLeft().Underline();
                // The present-occupancy row is left out entirely when AbwGew is 1, matching the
                // hidden anwesend values above.
                if (!anw_ausb)
                {
                    table.Cell().PaddingRight(4f).Text("Auslastung Anwesend:").AlignRight();
                    table.Cell().Text((ggw1 * 100).ToString("0.0") + "%").AlignLeft().Underline();
                    table.Cell().PaddingRight(4f).Text("normierte Auslastung Anwesend:").AlignRight();
                    table.Cell().Text((ggw2 * 100).ToString("0.0") + "%").AlignLeft().Underline();
                }
            });
        });
    }
}
