/*
 * Lays out the sections of a PDF data sheet for one senior with QuestPDF: master data, stays,
 * absences, addresses of related persons, care ratings and aids. Each public Compose method takes
 * a container and the Senior, draws the shared section header through ComposeHeaderForSection and
 * then fills a table from one of the senior's collections. ComposeEinstufung does the most work:
 * it groups ratings by rating system and numbers them. It can then add detail score tables, a
 * radar chart drawn with SkiaSharp and criterion descriptions, depending on the flags of the
 * VerlegungQuery. The two private radar helpers share the same angle layout, so axes, labels and
 * data points line up. No state is kept between calls, so the sections can be composed in any
 * order.
 */
using QuestPDF.Elements;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;
using Ixletor.Db.XmlQueries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports.RptDatenblatt
{
    /// <summary>
    /// Stateless helper: every member is static, and each Compose method writes only into the
    /// container it is given.
    /// </summary>
    public static class RptSeniorVerlegungComposer
    {
        /// <summary>
        /// Builds the master data section as a three-column grid of label/value cells. The bild
        /// flag together with a non-null picture decides whether column 3 is taken by the photo.
        /// With the photo, the twelve text cells fit two per row beside it. Without it, they fill
        /// all three columns, so a cell's row and column depend on this flag.
        /// </summary>
        public static void ComposeStammdaten(IContainer container, Senior s, bool bild)
        {
            container.Column(x =>
            {
                // The header repeats the senior's name, so every section stays identifiable when
                // the sections end up on different pages.
                x.Item().Element(x => ComposeHeaderForSection(x, s, "STAMMDATEN"));

                x.Item().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // Three equal relative columns share the full page width, so each cell
                        // gets one third whatever the page size.
                        columns.RelativeColumn(1);
                        columns.RelativeColumn(1);
                        columns.RelativeColumn(1);
                    });

                    // The picture spans rows 1 to 8 of the third column; the text cells that
                    // follow fill the remaining free cells row by row around it.
                    if (bild == true)
                    {
                        if (s.Stammdaten.Bild != null)
                        {
                            // Placing this cell explicitly before any text cell reserves the
                            // picture area before the auto-placed cells are positioned.
                            var cell = table.Cell().Row(1).Column(3).RowSpan(8);
                            // FitArea scales the image to fit the spanned area, so the eight rows
                            // set the space available to the picture.
                            cell.Image(s.Stammdaten.Bild).FitArea();
                        }
                    }

                    // A missing birth date prints only the label; the date format follows the
                    // current culture of ToShortDateString.
                    table.Cell().Text("Geburtsdatum: " + s.Stammdaten.Geburtsdatum?.Date.ToShortDateString());
                    // Only "m" and "w" are mapped, case-insensitively; any other or missing value
                    // prints an empty gender.
                    table.Cell().Text("Geschlecht: " + (s.Stammdaten.Geschlecht?.ToLower() switch
                    {
                        "m" => "Männlich",
                        "w" => "Weiblich",
                        _ => ""
                    }));

                    // Postcode, town and street are joined by single spaces, so missing parts
                    // leave extra blanks but never fail.
                    table.Cell().Text($"letzter Wohnort: {s.Stammdaten.vorherPLZ} {s.Stammdaten.vorherOrt} {s.Stammdaten.vorherAnschrift}");

                    table.Cell().Text("Staatsangeh.: " + s.Stammdaten.Staatsangehörigkeit);
                    table.Cell().Text("Geburtsname: " + s.Stammdaten.GeburtsName);
                    // Birth postcode and birth place are joined with a space; null parts add
                    // nothing besides the separator.
                    table.Cell().Text("Geburtsort: " + s.Stammdaten.GeburtsPLZ + " " + s.Stammdaten.GeburtsOrt);

                    // Insurance name and number sit in neighbouring cells, so they appear side by
                    // side when no picture takes column 3.
                    table.Cell().Text("Versicherung: " + s.Stammdaten.Versicherung1);
                    table.Cell().Text("Vers. Nummer: " + s.Stammdaten.VNummer1);

                    // The second insurance and its note fill three cells, one whole row when the
                    // picture is absent.
                    table.Cell().Text("Versicherung 2: " + s.Stammdaten.Versicherung2);
                    table.Cell().Text("Vers. Nummer 2: " + s.Stammdaten.VNummer2);
                    table.Cell().Text("Bem. zu Vers. 2: " + s.Stammdaten.Versicherung2Bemerkung);

                    // The value is printed as stored, without any mapping to a readable text.
                    table.Cell().Text("RGebBefr: " + s.Stammdaten.RGebBefreihung);

                    // The note spans all three columns and is shown only when it is not empty.
                    if (false == string.IsNullOrEmpty(s.Stammdaten.Notiz))
                    {
                        // The label and the bordered note each span all three columns, so they
                        // start on new full-width rows below the grid.
                        table.Cell().ColumnSpan(3).Text("Notiz:");
                        table.Cell().ColumnSpan(3).Border(0.5f).Padding(2).Text(s.Stammdaten.Notiz);
                    }
                });
            });
        }

        /// <summary>
        /// Draws a section title between two 1.5-point black rules: the section name, the senior's
        /// surname and first name, and the identifier and call name when present. Every section
        /// composer calls it first, and it is public so other report parts can reuse the same
        /// header.
        /// </summary>
        public static void ComposeHeaderForSection(IContainer container, Senior s, string headerName)
        {
            container.Column(x =>
            {
                // The top rule gets only 1 point of vertical padding, so it sits close to the
                // content of the section before it.
                x.Item().PaddingVertical(1).LineHorizontal(1.5f).LineColor(Colors.Black);

                // ScaleToFit shrinks the whole header line instead of wrapping it when names and
                // identifiers are too long.
                x.Item().ScaleToFit().Row(row =>
                {
                    row.AutoItem().Text($"{headerName}: {s.Nachname} {s.Vorname} ").Bold().FontSize(13);
                    // The identifier is shown in square brackets and left out entirely when empty,
                    // so no empty brackets appear.
                    if (false == string.IsNullOrEmpty(s.SeniorIdentifikation))
                    {
                        row.AutoItem().Text("[" + s.SeniorIdentifikation + "] ").Bold().FontSize(13);
                    }
                    if (false == string.IsNullOrEmpty(s.Rufname))
                    {
                        // This empty item only adds 5 mm of space between the name block and the
                        // call name.
                        row.AutoItem().PaddingLeft(5, Unit.Millimetre);
                        // AlignMiddle lines up the smaller call name text vertically with the
                        // 13-point bold name beside it.
                        row.AutoItem().AlignMiddle().Text("Rufname: '" + s.Rufname + "'").Bold();
                    }
                });

                // The 3 mm bottom padding keeps a gap between the header rule and the section's
                // table.
                x.Item().PaddingTop(1).PaddingBottom(3, Unit.Millimetre).LineHorizontal(1.5f).LineColor(Colors.Black);
            });
        }

        /// <summary>
        /// Returns a container with a light grey 1-point border, the given background, 5 points of
        /// vertical and 10 of horizontal padding, and centred alignment. Because the background
        /// comes after the border in the chain, it fills the area inside the border, padding
        /// included, and content added to the returned container is centred in that area.
        /// </summary>
        static IContainer DefaultCellStyle(IContainer container, string backgroundColor)
        {
            return container
                .Border(1)
                .BorderColor(Colors.Grey.Lighten1)
                .Background(backgroundColor)
                .PaddingVertical(5)
                .PaddingHorizontal(10)
                .AlignCenter()
                .AlignMiddle();
        }

        /// <summary>
        /// Lists the stays of the senior, one row per entry of s.Belegung in the order of the
        /// collection. An empty collection leaves only the header and the column titles.
        /// </summary>
        public static void ComposeBelegung(IContainer container, Senior s)
        {
            container.Column(x =>
            {
                x.Item().Element(x => ComposeHeaderForSection(x, s, "BELEGUNG / BETREUUNGSZEITRAUM"));

                x.Item().Border(0).Table(table =>
                {
                    table.ColumnsDefinition(col =>
                    {
                        // Five fixed columns take 150 mm; the last, relative column gets whatever
                        // width is left.
                        col.ConstantColumn(30, Unit.Millimetre);
                        col.ConstantColumn(20, Unit.Millimetre);
                        col.ConstantColumn(40, Unit.Millimetre);
                        col.ConstantColumn(20, Unit.Millimetre);
                        col.ConstantColumn(40, Unit.Millimetre);
                        col.RelativeColumn(1);
                    });

                    // Cells in table.Header are repeated by QuestPDF on every page the table
                    // spans.
                    table.Header(header =>
                    {
                        // The first column holds the room and has no title, so an empty cell keeps
                        // the other titles aligned with their columns.
                        header.Cell().Text("");
                        header.Cell().PaddingLeft(2).Text("von").Bold();
                        header.Cell().PaddingLeft(2).Text("Aufnahme als").Bold();
                        header.Cell().PaddingLeft(2).Text("bis").Bold();
                        header.Cell().PaddingLeft(2).Text("Auszugsgrund").Bold();
                        header.Cell().PaddingLeft(2).Text("Aufnahme").Bold();
                    });

                    // Each entry writes exactly six cells to match the six columns; adding a
                    // column needs a new header cell and a new row cell.
                    foreach (var e in s.Belegung)
                    {
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Zimmer);
                        // Null dates print as an empty cell through the null-conditional call
                        // inside the interpolation.
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.vonDatum?.ToShortDateString()}");
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.AufnahmeArt);
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.bisDatum?.ToShortDateString()}");
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.GrundEntlassung);
                        // Interpolation turns the admission number into text and prints a null
                        // value as an empty cell.
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.AufnahmeNr}");
                    }

                });
            });
        }
        /// <summary>
        /// Lists absence periods with four columns, one row per entry of s.Abwesenheit; with no
        /// entries only the header and the column titles are drawn.
        /// </summary>
        public static void ComposeAbwesenheit(IContainer container, Senior s)
        {
            container.Column(x =>
            {
                x.Item().Element(x => ComposeHeaderForSection(x, s, "ABWESENHEIT"));

                x.Item().Border(0).Table(table =>
                {
                    table.ColumnsDefinition(col =>
                    {
                        // Two 20 mm date columns and a 50 mm description column are fixed; the
                        // remark column takes the rest of the width.
                        col.ConstantColumn(20, Unit.Millimetre);
                        col.ConstantColumn(20, Unit.Millimetre);
                        col.ConstantColumn(50, Unit.Millimetre);
                        col.RelativeColumn(1);
                    });

                    table.Header(header =>
                    {
                        header.Cell().PaddingLeft(2).Text("von").Bold();
                        header.Cell().PaddingLeft(2).Text("bis").Bold();
                        header.Cell().PaddingLeft(2).Text("Beschreibung").Bold();
                        header.Cell().PaddingLeft(2).Text("Bemerkung").Bold();
                    });

                    // Four cells per entry match the four columns, so each absence fills exactly
                    // one row.
                    foreach (var e in s.Abwesenheit)
                    {
                        // Open or unknown dates print as empty cells instead of failing.
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.vonDatum?.ToShortDateString()}");
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.bisDatum?.ToShortDateString()}");
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Beschreibung);
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Bemerkung);
                    }

                });
            });
        }

        /// <summary>
        /// Prints one address block per related person in s.Bezugs, filling a three-column grid
        /// from left to right. An empty collection gives the header only.
        /// </summary>
        public static void ComposeAddress(IContainer container, Senior s)
        {
            container.Column(x =>
            {
                x.Item().Element(x => ComposeHeaderForSection(x, s, "ADRESSEN"));

                x.Item().Table(table =>
                {
                    table.ColumnsDefinition(col =>
                    {
                        // Equal relative columns give each address block one third of the width,
                        // so long lines wrap inside their block.
                        col.RelativeColumn(1);
                        col.RelativeColumn(1);
                        col.RelativeColumn(1);
                    });

                    // Each related person fills one cell, so three people share a row.
                    foreach (var bez in s.Bezugs)
                    {
                        // Each block is a vertical column of lines, so blocks with more contacts
                        // make their grid row taller for the whole row.
                        table.Cell().Column(col =>
                        {
                            // The first line names the relation to the senior, using the senior's
                            // surname and first name.
                            col.Item().Text($"{bez.Beziehung} von {s.Nachname} {s.Vorname}");
                            // Salutation, title and names are joined by spaces, so an empty title
                            // leaves a double blank.
                            col.Item().PaddingLeft(10).Text($"{bez.BPerson?.Anrede} {bez.BPerson?.Titel} {bez.BPerson?.Nachname} {bez.BPerson?.Vorname}").Bold();
                            col.Item().PaddingLeft(10).Text(bez.BPerson?.Anschrift);
                            // With no person, this line prints just the separating space.
                            col.Item().PaddingLeft(10).Text(bez.BPerson?.PLZ + " " + bez.BPerson?.Ort);
                            // The country falls back to an empty string, so the Text call always
                            // receives a non-null value.
                            col.Item().PaddingLeft(10).Text(bez.BPerson?.BezLand ?? "");
                            // A missing person prints blank lines and no contacts instead of
                            // failing.
                            foreach (var k in bez.BPerson?.Kontakte ?? [])
                            {
                                // Each contact is printed as label, colon and value in the order
                                // of the contact collection.
                                col.Item().PaddingLeft(10).Text(k.Bezeichnung + ": "+k.Wert);
                            }
                            // The relation note is added as a last line only when it has text.
                            if (false==string.IsNullOrEmpty(bez.Notiz))
                            {
                                col.Item().PaddingLeft(10).Text(bez.Notiz);
                            }
                        });
                    }

                });
            });
        }

        /// <summary>
        /// Prints the care ratings grouped by rating system. For each system in name order it draws
        /// the numbered rating rows. When query.Detaileinstufung is set and criteria exist for that
        /// system, it follows them with detail score tables, an optional radar chart and optional
        /// criterion descriptions. detailEinstufungBezs supplies the criteria per system, whose
        /// SortNr orders rows and radar axes.
        /// </summary>
        public static void ComposeEinstufung(IContainer container, Senior s, VerlegungQuery query, List<DetailEinstufungBez> detailEinstufungBezs)
        {
            // Nothing at all is drawn, not even the section header, when there are no ratings.
            if (s.Einstufung.Count <= 0) return;

            container.Column(x =>
            {
                // A separate lambda name, y, is used here because x already names the outer column
                // descriptor.
                x.Item().Element(y => ComposeHeaderForSection(y, s, "EINSTUFUNG"));
                x
                .Item()
                .Border(0)
                .Table(table =>
                {
                    table.ColumnsDefinition(col =>
                    {
                        // Column widths without remarks add up to 140 mm fixed, with the person
                        // column taking the rest. With remarks the level column shrinks to 80 mm,
                        // a 40 mm person column is fixed, and the remark column takes the rest.
                        if(query.EinstufungMitBemerkung)
                        {
                            col.ConstantColumn(10, Unit.Millimetre);
                            col.ConstantColumn(80, Unit.Millimetre);
                            col.ConstantColumn(10, Unit.Millimetre);
                            col.ConstantColumn(20, Unit.Millimetre);
                            col.ConstantColumn(40, Unit.Millimetre);
                            col.RelativeColumn(1);
                        } else
                        {
                            col.ConstantColumn(10, Unit.Millimetre);
                            col.ConstantColumn(100, Unit.Millimetre);
                            col.ConstantColumn(10, Unit.Millimetre);
                            col.ConstantColumn(20, Unit.Millimetre);
                            col.RelativeColumn(1);
                        }
                    });

                    // The number of header cells, five or six, follows the same flag as the column
                    // definition, so titles stay aligned.
                    table.Header(header =>
                    {
                        header.Cell().PaddingLeft(2).Text("Pos.").Bold();
                        header.Cell().PaddingLeft(2).Text("Stufe").Bold();
                        header.Cell().PaddingLeft(2).Text("Pkte.").Bold();
                        header.Cell().PaddingLeft(2).Text("gültig ab").Bold();
                        header.Cell().PaddingLeft(2).Text("einstufende PP").Bold();
                        if(query.EinstufungMitBemerkung)
                        {
                            header.Cell().PaddingLeft(2).Text("Bemerkung").Bold();
                        }
                    });

                    // Each system appears once, sorted by the default string order, which sets the
                    // order of the system groups on the page.
                    var einstufungSysteme = s.Einstufung.Select(x => x.PflegeStufeSystem).Distinct().Order().ToList();

                    foreach( var einstufung in einstufungSysteme )
                    {
                        // Within a system ratings are ordered by start date, then end date; this
                        // order fixes the -pos- numbers used in the main table and in the detail
                        // blocks.
                        var elements = s.Einstufung.Where(x => x.PflegeStufeSystem == einstufung).OrderBy(x => x.vonDatum).ThenBy(x => x.bisDatum).ToList();

                        // pos starts at 1, so the first rating of each system is labelled -1-.
                        int pos = 1;
                        foreach (var e in elements )
                        {
                            // The level text is built from the system, then the level and then the
                            // level name in brackets, e.g. system S, level 2 and name N give "S 2
                            // [N]"; empty parts are skipped.
                            var valItem = e.PflegeStufeSystem;
                            if(false==string.IsNullOrEmpty(e.PS))
                            {
                                valItem = valItem + " " + e.PS;
                            }
                            if (false == string.IsNullOrEmpty(e.PSBez))
                            {
                                valItem = valItem + " ["+e.PSBez+"]";
                            }
                            // Position labels are wrapped in dashes, the same form the detail
                            // tables use, so the two can be matched by eye.
                            table.Cell().Border(0.5f).AlignCenter().Text($"-{pos}-");
                            table.Cell().Border(0.5f).PaddingLeft(2).Text(valItem);
                            // Interpolation prints a null point total as an empty cell.
                            table.Cell().Border(0.5f).AlignCenter().Text($"{e.DetailPunkte}");
                            // vonDatum is used without a null check here, unlike the nullable
                            // dates of the other sections.
                            table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.vonDatum.ToShortDateString()}");
                            table.Cell().Border(0.5f).PaddingLeft(2).Text(e.PName);
                            // The remark cell is written only when the sixth column exists,
                            // keeping the cell count equal to the column count.
                            if (query.EinstufungMitBemerkung)
                            {
                                table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Bemerkung);
                            }
                            pos++;
                        }

                        // Positions restart at 1 for each rating system, both in the main rows and
                        // in the detail blocks.
                        pos = 1;
                        // The chart and the descriptions below sit inside this block, so neither
                        // appears without the detail flag and defined criteria for the system.
                        if (query.Detaileinstufung && detailEinstufungBezs.Where(x => x.System == einstufung).Any())
                        {
                            // Criteria sorted by SortNr set the row order of the detail tables and
                            // are the list the descriptions walk through.
                            var punkte = detailEinstufungBezs.Where(x => x.System == einstufung).OrderBy(x => x.SortNr).ToList();
                            // The spanning cells must cover every column of the outer table, which
                            // has six columns with the Bemerkung column and five without.
                            var colspan = (uint)(query.EinstufungMitBemerkung ? 6 : 5);
                            // numChunk counts finished blocks and feeds the position offset of the
                            // labels.
                            int numChunk = 0;
                            // Detail tables are split into blocks of 12 ratings so each block fits
                            // across the page at 10 mm per rating column; numChunk * 12 + i + 1
                            // keeps the position labels matching the -pos- numbers of the main
                            // table, e.g. the first column of the second block shows -13-.
                            foreach (var chunk in elements.Chunk(12))
                            {
                                // Each block lives in a cell spanning the full width of the outer
                                // table, with 10 points above and below.
                                table.Cell().ColumnSpan(colspan).PaddingVertical(10).Column(span =>
                                {
                                    span
                                        .Item()
                                        .Table(table2 =>
                                        {
                                            // One relative column for criterion names plus one 10
                                            // mm column per rating in this block; a last block of
                                            // 3 ratings gets only 3 score columns.
                                            table2.ColumnsDefinition(col =>
                                            {
                                                col.RelativeColumn(1);
                                                foreach (var cell in chunk)
                                                {
                                                    col.ConstantColumn(10, Unit.Millimetre);
                                                }
                                            });
                                            // The first row has the "Pos.:" label followed by one
                                            // numbered cell per rating.
                                            table2.Cell().AlignRight().PaddingRight(2).Text("Pos.:");
                                            for (int i = 0; i < chunk.Length; i++)
                                            {
                                                table2.Cell().Border(0.5f).AlignCenter().Text($"-{numChunk * 12 + i+1}-");
                                            }
                                            // Each criterion adds one row of chunk.Length + 1
                                            // cells, which fills exactly one row of the inner
                                            // table.
                                            foreach (var punkt in punkte)
                                            {
                                                table2.Cell().Border(0.5f).PaddingLeft(2).Text(punkt.Bezeichnung);
                                                foreach (var info in chunk)
                                                {
                                                    // The score is looked up by criterion ID with the
                                                    // first match taken; a rating with no score for the
                                                    // criterion shows an empty cell.
                                                    var val = info.EinstufungList.Where(x => x.PflegeStufePunktID == punkt.PflegeStufePunktID).FirstOrDefault()?.Punkte.ToString() ?? string.Empty;
                                                    table2.Cell().Border(0.5f).AlignCenter().Text(val);
                                                }
                                            }
                                        });
                                });
                                // Advanced after each block so the next block's labels continue
                                // the numbering.
                                numChunk++;
                            }
                            // The radar chart is only drawn for the system named ARGE, compared
                            // without regard to case.
                            if (query.Graph && einstufung.Equals("ARGE", StringComparison.OrdinalIgnoreCase))
                            {
                                // The chart cell also spans the full table width, with a canvas
                                // fixed at 10 cm high.
                                table.Cell().ColumnSpan(colspan).PaddingVertical(10).Column(span =>
                                {
                                    span
                                    .Item()
                                    .Height(10, Unit.Centimetre)
                                    .SkiaSharpCanvas((canvas, size) =>
                                    {
                                        using SKPaint spaint = new SKPaint
                                        {
                                            Color = SKColors.LightGray,
                                            StrokeWidth = 1,
                                            IsStroke = true
                                        };

                                        // The ring count matches the score range drawn on the
                                        // axes: ring i marks a score of i, and fillDataToRadarPlot
                                        // places a score w at radius circle_step * w, so a score
                                        // of 5 lands on the outer ring.
                                        double numCircles = 5.0;
                                        // Same filter and SortNr order as the outer criteria list,
                                        // so the axis count and the label order match the detail
                                        // tables.
                                        var punkte = detailEinstufungBezs.Where(x => x.System == einstufung).OrderBy(x => x.SortNr).ToList();
                                        double numAxis = punkte.Count;
                                        // Moving the origin to the centre lets rings, axes, labels
                                        // and data points all use centre-based coordinates.
                                        canvas.Translate(size.Width / 2, size.Height / 2);

                                        // 90 points of the canvas height are held back so the
                                        // labels placed 48 points beyond the outer ring still fit;
                                        // e.g. a 283-point canvas gives a radius of 96.5 and a
                                        // ring step of 19.3.
                                        float circle_height = (float)(size.Height - 90) / 2;
                                        // Dividing the radius by the five rings gives the length
                                        // of one score unit.
                                        var circle_step = circle_height / numCircles;

                                        using SKPaint txtpaint = new SKPaint
                                        {
                                            IsAntialias = true,
                                            Color = SKColors.Black,
                                            Style = SKPaintStyle.Fill,
                                            StrokeWidth = 1f
                                        };

                                        using SKFont font = new SKFont()
                                        {
                                            Size = 8f
                                        };

                                        // Rings are drawn for scores 1 to 5; a score of 0 sits at
                                        // the centre, where no ring is drawn.
                                        for (int i = 1; i <= numCircles; i++)
                                        {
                                            canvas.DrawCircle(0f, 0f, (float)(circle_step * i), spaint);
                                            // Ring numbers are drawn just left of the vertical
                                            // axis and 2 points above each ring.
                                            canvas.DrawText(i.ToString(), -7, (float)(-circle_step * i - 2), SKTextAlign.Center, font, txtpaint);
                                        }

                                        // Axes are spaced evenly around the full circle, e.g. 8
                                        // criteria give 45 degrees between neighbours.
                                        var angle_step = 2 * Math.PI / numAxis;

                                        // One axis is drawn per criterion, using the same angle
                                        // formula as the labels and data points so all three line
                                        // up.
                                        for (int a = 0; a < numAxis; a++)
                                        {
                                            // Subtracting PI/2 starts the first axis at twelve
                                            // o'clock; axes run clockwise because the canvas y
                                            // axis points down. The axes reach 5 % past the outer
                                            // ring.
                                            float x = (float)(Math.Cos(angle_step * a - Math.PI / 2) * (circle_height*1.05));
                                            float y = (float)(Math.Sin(angle_step * a - Math.PI / 2) * (circle_height*1.05));
                                            // Axes share the light grey stroke paint of the rings.
                                            canvas.DrawLine(0f, 0f, x, y, spaint);
                                        }

                                        // Labels are taken from the entries of this system in
                                        // SortNr order, one per axis.
                                        printLabelToRadarPlot(canvas, (int)numAxis, angle_step, circle_height, punkte);

                                        // Ordered by bisDatum descending so the first element is
                                        // the most recent rating; it is drawn last and in blue so
                                        // it sits on top of the older graphs. At least one element
                                        // always exists here, since this system was taken from
                                        // s.Einstufung.
                                        var available_eLemnts = elements.OrderByDescending(x => x.bisDatum).ToList();
                                        // First is safe because the rating list of this system has
                                        // at least one entry.
                                        var aktuell = available_eLemnts.First();
                                        // After removal, the list holds only the older ratings,
                                        // which become the background graphs.
                                        available_eLemnts.Remove(aktuell);
                                        // Twelve entries, one per background slot, in newest-first
                                        // order: Item1 is the line colour and Item2 the stroke
                                        // width, which falls from 1 towards 0.1 so older graphs
                                        // look fainter.
                                        var available_colors = new List<Tuple<SKColor, float>>
                                        {
                                            new Tuple<SKColor, float>(SKColor.Parse("#f3722c"),1f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#f8961e"),0.9f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#f9844a"),0.9f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#f9c74f"),0.7f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#90be6d"),0.6f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#43aa8b"),0.5f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#4d908e"),0.4f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#577590"),0.3f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#577590"),0.2f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#277da1"),0.1f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#277da1"),0.1f),
                                            new Tuple<SKColor, float>(SKColor.Parse("#277da1"),0.1f)
                                        };

                                        // Limiting the graphs to the length of the colour list
                                        // keeps every IndexOf result a valid index into it.
                                        var numBackgroundGraphs = 12;
                                        // draw_elements keeps the newest-first order to pick
                                        // colours, so the newest background graph gets the
                                        // strongest colour and widest stroke;
                                        // draw_elements_ordered is the same set reversed so the
                                        // oldest is painted first and newer graphs overlap it.
                                        var draw_elements = available_eLemnts.Take(numBackgroundGraphs).ToList();
                                        // A second Take builds a separate list, so reversing it
                                        // leaves draw_elements in newest-first order.
                                        var draw_elements_ordered = available_eLemnts.Take(numBackgroundGraphs).ToList();
                                        draw_elements_ordered.Reverse();

                                        foreach(var iteration in draw_elements_ordered)
                                        {
                                            // The graph's index in the newest-first list picks its
                                            // colour; index 0, the newest background graph, gets
                                            // the first entry.
                                            var color = available_colors[draw_elements.IndexOf(iteration)];
                                            // Background graphs draw only their outline, without
                                            // point markers.
                                            fillDataToRadarPlot(canvas, punkte, iteration, (float)circle_step, color.Item1, draw_points:false, strokeWidth:color.Item2);
                                        }

                                        // Drawn after all background graphs, with markers and the
                                        // default 1-point stroke, so the current rating sits on
                                        // top.
                                        fillDataToRadarPlot(canvas, punkte, aktuell, (float)circle_step, SKColors.Blue);

                                    });
                                });
                            }

                            // The descriptions cover the same criteria as the detail tables and
                            // follow the chart, when there is one.
                            if (query.BeschreibungDetaileinstufung)
                            {
                                table.Cell().ColumnSpan(colspan).PaddingVertical(10).Column(span =>
                                {
                                    // A title line names the rating system whose criteria are
                                    // described.
                                    span.Item().Text("Beschreibung der Detaileinstufung: "+einstufung);
                                    foreach(var punkt in punkte)
                                    {
                                        // An empty item with top padding only adds 5 points of
                                        // space before each criterion.
                                        span.Item().PaddingTop(5);
                                        // The criterion name is framed by thin rules above and
                                        // below to set it apart from its description.
                                        span.Item().BorderTop(0.5f).BorderBottom(0.5f).Text(punkt.Bezeichnung).FontSize(11);
                                        // Tabs in the description are replaced with spaces before
                                        // printing.
                                        span.Item().Text(punkt.Bemerkung?.Replace('\t', ' ')).FontSize(9);
                                    }
                                });
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Writes one wrapped label per axis around the radar chart. count_detail must not exceed
        /// the list length, because the labels are read by list index b. They line up with the data
        /// points only when list position b matches SortNr b + 1, which holds when the list is
        /// sorted by SortNr starting at 1.
        /// </summary>
        private static void printLabelToRadarPlot(SKCanvas canvas, int count_detail, double angle_step, double circle_height, List<DetailEinstufungBez> detailEinstufungBezs)
        {
            using SKPaint txtpaint = new()
            {
                IsAntialias = true,
                Color = SKColors.Black,
                Style = SKPaintStyle.Fill,
                StrokeWidth = 1f
            };

            using SKFont font = new()
            {
                Size = 8f
            };

            for (int b = 0; b < count_detail; b++)
            {
                // Labels are split only at spaces, so a label without spaces is drawn as one line
                // however long it is.
                var text = detailEinstufungBezs[b].Bezeichnung;
                // Labels sit 48 points outside the outer ring, on the same angles as the axes.
                float cx0 = (float)(Math.Cos(angle_step * b - Math.PI / 2) * (circle_height + 48));
                // The 48-point offset matches the 90 points held back from the canvas height, so
                // labels above and below stay inside the canvas.
                float cy0 = (float)(Math.Sin(angle_step * b - Math.PI / 2) * (circle_height + 48));

                // Each label gets an 80 by 20 box centred on its anchor; boxes below the centre
                // are shifted up by the box height so text grows outwards, and both cases are
                // pulled 10 % towards the centre.
                var labelArea = new SKRect
                {
                    Location = new SKPoint(cx0 - 40, cy0 >= 0 ? (cy0 - 20) * 0.9f : cy0 * 0.9f),
                    Size = new SKSize(80, 20)
                };

                // x is the left edge of the box; the text is centred at x plus half the box width,
                // i.e. on the anchor point.
                var x = labelArea.Left;
                // The first baseline is one font size below the box top, so the first line's
                // glyphs start inside the box.
                var y = labelArea.Top + font.Size;
                var currentLine = string.Empty;

                // Words are added one at a time, and each candidate line is measured with the
                // 8-point font before it is accepted.
                foreach (var word in text.Split(' '))
                {
                    var wordInLine = currentLine + (string.IsNullOrEmpty(currentLine) ? word : " " + word);
                    // MeasureText returns the width in canvas units, compared directly with the
                    // 80-unit box width.
                    var currentLineWidth = font.MeasureText(wordInLine);

                    // Simple word wrap: when adding a word would exceed the box width, the line so
                    // far is drawn and the word starts a new line. A single word wider than the
                    // box is still drawn on one line.
                    if (currentLineWidth > labelArea.Size.Width)
                    {
                        canvas.DrawText(currentLine, x + labelArea.Size.Width / 2, y, SKTextAlign.Center, font, txtpaint);
                        currentLine = word;
                        // Each wrapped line moves the baseline down by the font's line spacing.
                        y += font.Spacing;
                    }
                    else
                    {
                        currentLine = wordInLine;
                    }
                }

                // The words still gathered after the loop form the last line, drawn here.
                if (!string.IsNullOrEmpty(currentLine))
                {
                    // A label that fits on one line is dropped 5 points lower than the last line
                    // of a wrapped label.
                    canvas.DrawText(currentLine, x + labelArea.Size.Width / 2, currentLine.Equals(text) ? y + 5 : y, SKTextAlign.Center, font, txtpaint);
                }
            }
        }

        /// <summary>
        /// Draws the polygon of one rating on the radar chart: one point per criterion, at a
        /// distance of circle_step times the score along that criterion's axis. Points are joined
        /// in list order, and the polygon is closed at the end. draw_points adds 3-point dots, and
        /// strokeWidth and color style the outline; callers pass criteria sorted by SortNr.
        /// </summary>
        private static void fillDataToRadarPlot( SKCanvas canvas, List<DetailEinstufungBez> punkte, Einstufung aktuell,  float circle_step, SKColor color, bool draw_points = true, float strokeWidth = 1f )
        {
            using SKPaint hpaint = new()
            {
                Style=SKPaintStyle.Fill,
                IsAntialias = true,
                Color = color
            };

            using SKPaint ppaint = new()
            {
                Style = SKPaintStyle.Stroke,
                IsAntialias = true,
                Color = color,
                StrokeWidth = strokeWidth,
            };

            // Points are placed by SortNr, not by list position, so SortNr is expected to run from
            // 1 to punkte.Count; the point with SortNr 1 starts the polygon.
            var angle_step = 2 * Math.PI / punkte.Count;

            // fp keeps the first point for closing the polygon and bp the previous point; both
            // start at the origin until SortNr 1 is reached.
            SKPoint fp = new();
            SKPoint bp = new();

            // Lines join each point to the one before it in list order, so the outline follows the
            // axes only when the list is sorted by SortNr.
            foreach (var punkt in punkte)
            {
                // A criterion without a recorded score is drawn at the centre as zero.
                var wertung = aktuell.EinstufungList.FirstOrDefault(x => x.PflegeStufePunktID == punkt.PflegeStufePunktID)?.Punkte ?? 0;
                // For example, with 5 axes, SortNr 2, a score of 3 and a step of 19.3, the angle
                // is 72 minus 90 degrees and the radius 57.9, giving about (55.1, -17.9), up and
                // to the right of the centre.
                var point = new SKPoint
                {
                    X = (float)(Math.Cos(angle_step * (punkt.SortNr - 1) - Math.PI / 2) * (circle_step * wertung)),
                    Y = (float)(Math.Sin(angle_step * (punkt.SortNr - 1) - Math.PI / 2) * (circle_step * wertung))
                };
                if (draw_points)
                {
                    // Dots use the fill paint in the same colour as the outline.
                    canvas.DrawCircle(point, 3f, hpaint);
                }
                // The point for SortNr 1 resets both the start and the previous point, so no line
                // leads into it.
                if (punkt.SortNr == 1)
                {
                    fp = point;
                    bp = point;
                }
                else
                {
                    // Identical consecutive points, e.g. two zero scores, are not joined by a
                    // line.
                    if(point!=bp)
                    {
                        // Each segment runs from the previous point to the current one with the
                        // stroke paint.
                        canvas.DrawLine(point, bp, ppaint);
                    }
                    bp = point;
                }
            }
            // Closes the polygon from the last point back to the first.
            canvas.DrawLine(fp, bp, ppaint);
        }

        /// <summary>
        /// Lists the aids with six columns, one row per entry of s.Hilfsmittel, giving their names,
        /// issue and return dates, the person and a remark. An empty collection shows only the
        /// header and the column titles.
        /// </summary>
        public static void ComposeHilfsmittel(IContainer container, Senior s)
        {
            container.Column(x =>
            {
                x.Item().Element(x => ComposeHeaderForSection(x, s, "HILFSMITTEL"));

                x.Item().Border(0).Table(table =>
                {
                    table.ColumnsDefinition(col =>
                    {
                        // Five fixed columns take 150 mm; the remark column takes the remaining
                        // width.
                        col.ConstantColumn(30, Unit.Millimetre);
                        col.ConstantColumn(30, Unit.Millimetre);
                        col.ConstantColumn(20, Unit.Millimetre);
                        col.ConstantColumn(20, Unit.Millimetre);
                        col.ConstantColumn(50, Unit.Millimetre);
                        col.RelativeColumn(1);
                    });

                    table.Header(header =>
                    {
                        header.Cell().PaddingLeft(2).Text("Bezeichnung").Bold();
                        header.Cell().PaddingLeft(2).Text("Bezeichnung2").Bold();
                        header.Cell().PaddingLeft(2).Text("erhalten").Bold();
                        header.Cell().PaddingLeft(2).Text("zurück am").Bold();
                        header.Cell().PaddingLeft(2).Text("von/an").Bold();
                        header.Cell().PaddingLeft(2).Text("Bemerkung").Bold();
                    });

                    // Six cells per aid match the six columns, so every aid fills exactly one row.
                    foreach (var e in s.Hilfsmittel)
                    {
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Bezeichnung);
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Bezeichnung2);
                        // Issue and return dates are nullable and print as empty cells when
                        // missing.
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.erhalten?.ToShortDateString()}");
                        table.Cell().Border(0.5f).PaddingLeft(2).Text($"{e.retour?.ToShortDateString()}");
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.BName);
                        table.Cell().Border(0.5f).PaddingLeft(2).Text(e.Bemerkung);
                    }
                });
            });
        }
    }
}
