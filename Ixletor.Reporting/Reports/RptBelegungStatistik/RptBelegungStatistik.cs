/*
 * Builds a PDF occupancy statistics report: loadData selects the stays of the requested stations
 * that overlap the report period, turns each into dated rows and totals them, and GetReport lays
 * the result out on A4 pages. For each stay, rows are first cut by the chosen grouping (group
 * membership, admission type, previous residence or calendar month). They are then split by
 * care-level records and, when absent days weigh less than 1, by absences. InsertNewPsData and
 * InsertNewAbwData change the rows they are given and return a new list, and
 * MergeEntriesThatAreConnected joins adjacent matching rows of a senior back together. Day counts,
 * weights and care-level averages are computed only after the final merge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Ixletor.Reporting.Reports.RptBelegungStatistik
{
    public static class RptBelegungStatistik
    {
        /// <summary>
        /// Loads and computes all report data before any layout starts, so database work is
        /// finished when the document is composed. The PDF is rendered fully in memory.
        /// </summary>
        public static async Task<Stream> GetReport(RptBelegungStatistikQuery query, UnitOfWork uow)
        {
            BelegungStatistik data = await loadData(query, uow);
            // The header picture is read once from the database and the same image object is
            // placed in the header of every page.
            var blobsList = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
            var head_picture = QuestPDF.Infrastructure.Image.FromStream(blobsList);
            var mstream = Document
              .Create(
                    (container) =>
                    {
                    container.Page(page =>
                      {
                          // Fixed page setup: A4 portrait, 1 cm margin, white background, 10 pt
                          // Arial as the default text style.
                          page.Size(PageSizes.A4.Portrait());
                          page.Margin(1f, QuestPDF.Infrastructure.Unit.Centimetre);
                          page.PageColor(Colors.White);
                          page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));
                          page
                              .Header()
                              .Table(table =>
                              {
                                        // Two relative columns split the header width 2:1, giving
                                        // the description two thirds and the picture one third.
                                        table.ColumnsDefinition(columns =>
                                        {
                                            columns.RelativeColumn(2);
                                            columns.RelativeColumn(1);
                                        });
                                        table.Cell().Text(query.Description);
                                        // The picture cell is fixed at 2 cm high and right
                                        // aligned. FitHeight scales the image to that height.
                                        table.Cell().Height(2, QuestPDF.Infrastructure.Unit.Centimetre).AlignRight().Image(head_picture).FitHeight();
                                });

                                    // The body is a single column item, and its whole table is
                                    // drawn by RptBelegungStatistikComposer from the computed data
                                    // and the query.
                                    page
                                    .Content()
                                    .PaddingVertical(5, unit: QuestPDF.Infrastructure.Unit.Millimetre)

                                    .Column(x => x.Item().Element((c) => RptBelegungStatistikComposer.ComposeBelegungStatistik(c, data, query)));

                                    page.Footer()
                                        .AlignRight()
                                        .Text(x =>
                                        {
                                            // Produces "Seite n von m". QuestPDF fills in the
                                            // current page and the total page count while
                                            // rendering.
                                            x.Span("Seite ");
                                            x.CurrentPageNumber();
                                            x.Span(" von ");
                                            x.TotalPages();
                                        });
                                });
                    }
                    )
                    .GeneratePdf();
            // GeneratePdf returns a byte array. The stream wrapping it starts at position 0, so a
            // caller can read it from the beginning.
            var str = new MemoryStream(mstream);
            return str;
        }

        private static async Task<BelegungStatistik> loadData(RptBelegungStatistikQuery query, UnitOfWork uow)
        {
            // Loads the requested stations with their rooms. These serve both for looking up a
            // room's station and for the per-station room counts at the end.
            var stationList = await uow.GetTdLock(() => uow.Context.TblStations
          .Include(x => x.TblZimmers)
          .Where(x => query.Station.Contains(x.Station))
          .ToListAsync());
            // Only non-imaginary rooms take part, matching the imaginaer = 0 filter in the SQL
            // below.
            var zimmerList = stationList.SelectMany(x => x.TblZimmers).Where(x => !x.Imaginaer).ToList();
            // Makes one placeholder per requested station, e.g. two stations give "{0},{1}".
            // FromSqlRaw binds these to the station values passed as its argument array in the
            // same order.
            var stationParameters = query.Station.Select((x, index) => "{" + index + "}");
            // The SQL selects stays with status 1 in non-imaginary rooms of the requested stations
            // whose day span touches the report period. Both period bounds are converted to local
            // dates and written into the text as yyyy-MM-dd. A stay from 20 Jan to 5 Feb matches a
            // period from 1 Feb to 28 Feb.
            var sqlCommandText = $@"Select tbl.BelegungID ,tbl.SeniorID ,tbl.PflegerID ,tbl.Status ,tbl.Zimmer ,tbl.AufnahmeNr ,tbl.vonDatum,tbl.bisDatum
      ,tbl.Abrechnung ,tbl.AufnahmeArt ,tbl.GrundEntlassung ,tbl.letzteÄnderung ,tbl.Nummer from tblSeniorBelegung tbl
Left join tblZimmer tzi ON tzi.Zimmer = tbl.Zimmer
Where tzi.Station IN ({ string.Join(",", stationParameters) }) AND tzi.imaginaer = 0 AND CAST(tbl.vonDatum AS DATE) <= '{ query.Bis.ToDateTime().ToLocalTime().Date:yyyy-MM-dd}' 
  AND CAST(tbl.bisDatum AS DATE) >= '{ query.Von.ToDateTime().ToLocalTime().Date:yyyy-MM-dd}' AND tbl.Status = 1";

            var belegungList =
              await uow.GetTdLock(
                      () => uow.Context.TblSeniorBelegungs
                          .FromSqlRaw(sqlCommandText, query.Station.Cast<object>().ToArray())
                          .Include(x => x.Senior)
                          .ToListAsync());
            var belegungen = belegungList;
            // Overlapping stays of one senior are reduced before rows are built, so the same days
            // are not counted twice for that senior.
            belegungen = RemoveOverlappingBelegungen(belegungen);
            List<BelegungRowEntry> entries = new List<BelegungRowEntry>();

            foreach (var belegung in belegungen.ToList())
            {
                List<BelegungRowEntry> entriesBelegung = new List<BelegungRowEntry>();
                string strGROUP1 = string.Empty;

                // Clips the stay to the report period in local time. With a stay from 20 Jan to 5
                // Mar and a period from 1 Feb to 28 Feb, start is 1 Feb and end is 28 Feb. All
                // later lookups for this stay use this window.
                DateTime start = (belegung.VonDatum > query.Von.ToDateTime().ToLocalTime()) ? belegung.VonDatum : query.Von.ToDateTime().ToLocalTime();
                DateTime end = (belegung.BisDatum < query.Bis.ToDateTime().ToLocalTime()) ? belegung.BisDatum : query.Bis.ToDateTime().ToLocalTime();
                // FraGruppierung2 chooses the first grouping level. 1 groups by the memberships of
                // one grouping, 2 by another attribute, and 3 by calendar month. Any other value
                // adds no rows here, so the stay falls through to the single ungrouped row below.
                switch (query.FraGruppierung2)
                {
                    case 1:
                        // Finds the senior's memberships in the grouping named by
                        // CboGruppierung2Gruppe that overlap the clipped stay.
                        var groupEntriesList = await uow.GetTdLock(() => uow.Context.TblSeniorGruppeZrs
                      .Where(x => x.SeniorId == belegung.SeniorId && x.VonDatum <= end && x.BisDatum >= start)
                      .Include(x => x.GruppeSeniorZr)
                      .Where(x => x.GruppeSeniorZr.Gruppierung == query.CboGruppierung2Gruppe)
                      .ToListAsync());
                        List<TblSeniorGruppeZr> groupEntries = groupEntriesList;
                        if (groupEntries.Count > 0)
                        {
                            entriesBelegung.AddRange(GetEntriesForGroup(groupEntries, belegung, zimmerList, query, start, end));
                        }
                        else
                        {
                            strGROUP1 = "";
                        }

                        break;
                    case 2:

                        // The choice is compared in lower case. An unknown value matches no case
                        // and leaves strGROUP1 empty.
                        switch (query.CboGruppierung2Sonst.ToLower())
                        {
                            case "keine":
                                strGROUP1 = "";
                                break;
                            case "aufnahmeart":
                                strGROUP1 = belegung.AufnahmeArt;
                                if (string.IsNullOrEmpty(strGROUP1))
                                {
                                    // The leading colon marks a placeholder label for stays
                                    // without an admission type.
                                    strGROUP1 = ":ohne Aufnahmeart";
                                }

                                break;
                            case "vorheriger wohnort":
                                // Reads the previous place of residence. If no record is found,
                                // FirstOrDefaultAsync gives null, and the stay is labelled ":ohne
                                // Angabe".
                                strGROUP1 = await uow.GetTdLock(() => uow.Context.TblSenior1s
                                  .Where(x => x.SeniorId == belegung.SeniorId)
                                  .Select(x => x.VorherOrt)
                                  .FirstOrDefaultAsync());
                                if (string.IsNullOrEmpty(strGROUP1))
                                {
                                    strGROUP1 = ":ohne Angabe";
                                }

                                break;
                            case "gruppe rp":
                                // Same as grouping 1, but the grouping is fixed to
                                // "Rechnungsposten". With no memberships, no row is added here and
                                // the fallback row below gets an empty label.
                                var groupEntriesRechList = await uow.GetTdLock(() => uow.Context.TblSeniorGruppeZrs
                              .Where(x => x.SeniorId == belegung.SeniorId && x.VonDatum <= end && x.BisDatum >= start)
                              .Include(x => x.GruppeSeniorZr)
                              .Where(x => x.GruppeSeniorZr.Gruppierung == "Rechnungsposten")
                              .ToListAsync());
                                List<TblSeniorGruppeZr> groupEntriesRech = groupEntriesRechList;
                                if (groupEntriesRech.Count > 0)
                                {
                                    entriesBelegung.AddRange(GetEntriesForGroup(groupEntriesRech, belegung, zimmerList, query, start, end));
                                }

                                break;
                        }

                        break;
                    case 3:
                        // Makes one row per calendar month touched by the clipped stay, starting
                        // from the first day of start's month. A stay from 15 Jan to 10 Mar gives
                        // rows from 15 to 31 Jan, 1 to 28/29 Feb and 1 to 10 Mar, labelled like
                        // "2024 01".
                        for (var dt = new DateTime(start.Year, start.Month, 1); dt <= end; dt = dt.AddMonths(1))
                        {
                            var vonDatum = dt;
                            var bisDatum = dt.AddMonths(1).AddDays(-1);
                            entriesBelegung.Add(new BelegungRowEntry()
                            {
                                SeniorId = belegung.SeniorId,
                                Group1 = $"{dt.Year} {dt.Month:00}",
                                Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                                Zimmer = belegung.Zimmer,
                                Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).FirstOrDefault() ?? string.Empty,
                                PSText = string.Empty,
                                Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                                Von = (vonDatum <= start) ? start : vonDatum,
                                Bis = (bisDatum >= end) ? end : bisDatum,
                                Abwesend = false
                            });
                        }

                        break;
                }

                // Every stay gets at least one row. If the grouping produced none, a single row
                // spans the clipped stay and carries whatever label strGROUP1 holds.
                if (entriesBelegung.Count == 0)
                {
                    entriesBelegung.Add(new BelegungRowEntry()
                    {
                        SeniorId = belegung.SeniorId,
                        Group1 = strGROUP1,
                        Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                        Zimmer = belegung.Zimmer,
                        Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).FirstOrDefault() ?? string.Empty,
                        PSText = string.Empty,
                        Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                        Von = (belegung.VonDatum > query.Von.ToDateTime().ToLocalTime()) ? belegung.VonDatum : query.Von.ToDateTime().ToLocalTime(),
                        Bis = (belegung.BisDatum < query.Bis.ToDateTime().ToLocalTime()) ? belegung.BisDatum : query.Bis.ToDateTime().ToLocalTime(),
                        Abwesend = false
                    });
                }

                // Reads the senior's care-level records in the selected care-level system that
                // overlap the clipped stay, with their detail rows for the points sum.
                var pflegeStufenList =
                  await uow.GetTdLock(() => uow.Context.TblSeniorPflegeStuves
                      .Where(x => x.SeniorId == belegung.SeniorId && x.VonDatum <= end && x.BisDatum >= start && x.PflegeStufe.PflegeStufeSystemId == query.PflegestufeSystem)
                      .Include(x => x.PflegeStufe)
                      .Include(tblSeniorPflegeStufe => tblSeniorPflegeStufe.TblSeniorPflegeStufeDetails)
                      .ToListAsync());
                List<TblSeniorPflegeStufe> seniorPflegeStufen = pflegeStufenList;
                foreach (var tblps in seniorPflegeStufen)
                {
                    // Each record is applied on top of the result of the previous one. Where two
                    // records cover the same day, the one applied later sets that row's care level
                    // and points.
                    entriesBelegung = InsertNewPsData(entriesBelegung, tblps, query);
                }

                // Merging here joins pieces that the grouping and care-level splits left identical
                // and adjacent, before absences split them again.
                entriesBelegung = MergeEntriesThatAreConnected(entriesBelegung);

                // Absences are only cut out when absent days weigh less than a full day. At a
                // weight of 1 or more, absence would not change the totals, and rows carry no
                // "anwesend" text.
                if (query.AbwGew < 1f)
                {
                    // Reads the senior's absences with status 1 that overlap the clipped stay.
                    var seniorAbwesenheitList =
                      await uow.GetTdLock(() => uow.Context.TblSeniorAbwesenheits.Where(x => x.SeniorId == belegung.SeniorId && x.VonDatum <= end && x.BisDatum >= start && x.Status == 1)
                          .ToListAsync());
                    List<TblSeniorAbwesenheit> seniorAbwesenheiten = seniorAbwesenheitList;
                    foreach (var abw in seniorAbwesenheiten)
                    {
                        entriesBelegung = InsertNewAbwData(entriesBelegung, abw, query);
                    }
                }

                entries.AddRange(entriesBelegung);
            }

            // A second merge over all stays joins adjacent identical rows of the same senior,
            // including rows that came from different stays.
            entries = MergeEntriesThatAreConnected(entries);
            foreach (var entry in entries)
            {
                // The day count is inclusive of both ends on whole dates. A row from 3 Jan to 5
                // Jan counts 3 days.
                entry.AnzTage = (int)((entry.Bis.Date - entry.Von.Date).TotalDays + 1);
                try
                {
                    // PSText is parsed with the current culture. An empty text, used for rows
                    // without a care level, fails to parse and ends up as 0.
                    entry.PS = float.Parse(entry.PSText);
                }
                catch
                {
                    entry.PS = 0;
                }

                // Absent days are weighted by AbwGew. With AbwGew 0.5, a 4-day absence row weighs
                // 2, while present rows weigh their full day count.
                if (entry.Abwesend)
                {
                    entry.Gew = entry.AnzTage * query.AbwGew;
                }
                else
                {
                    entry.Gew = entry.AnzTage;
                }

                // Care points are scaled by the row's day count, so a row with 3 points over 10
                // days gives 30.
                entry.PunkteTage = entry.Punkte * entry.AnzTage;
            }

            // Averages the care level over days and over weights. Rows with PS 0 add nothing to
            // the numerator or the denominator. With 10 days at PS 2, 20 days at PS 3 and 5 days
            // at PS 0, the result is (20 + 60) / 30 = 2.67.
            var psDurchschnittAnzTage = entries.Sum(x => x.AnzTage * x.PS) / entries.Sum(x => x.PS == 0 ? 0 : x.AnzTage);
            var psDurchschnittGew = entries.Sum(x => x.Gew * x.PS) / entries.Sum(x => x.PS == 0 ? 0 : x.Gew);
            var ret = new BelegungStatistik()
            {
                Entries = entries.ToArray(),
                sngPSDurchschnittAnzTage = psDurchschnittAnzTage ?? 0,
                sngPSDurchschnittGew = psDurchschnittGew ?? 0,
                Stations = stationList.Select(x => new Station()
                {
                    Name = x.Station,
                    AnzNorm = x.NormZimmer ?? 0,
                    AnzZim = x.TblZimmers.Count(y => !y.Imaginaer)
                }).ToArray()
            };

            return ret;
        }

        /// <summary>
        /// Joins each senior's rows that touch or share a boundary date and agree on group, room,
        /// station, care level, points, description and absence flag. The earlier row's end is
        /// moved to the later row's end. A row from 1 to 10 Jan and another from 11 to 20 Jan with
        /// equal values become one row from 1 to 20 Jan. The output is grouped by senior and sorted
        /// by start within each senior, and the kept row objects are changed in place.
        /// </summary>
        private static List<BelegungRowEntry> MergeEntriesThatAreConnected(List<BelegungRowEntry> entries)
        {
            List<BelegungRowEntry> mergedEntries = new List<BelegungRowEntry>();
            var seniorIds = entries.Select(x => x.SeniorId).Distinct().ToList();
            foreach (var seniorId in seniorIds)
            {
                var entriesSenior = entries.Where(x => x.SeniorId == seniorId).OrderBy(x => x.Von).ThenBy(x => x.Bis).ToList();
                // First never fails here, because each senior id was taken from this list. An
                // empty input list gives no ids and an empty result.
                BelegungRowEntry prevEntry = entriesSenior.First();
                foreach (var entry in entriesSenior.Skip(1))
                {
                    // Both the next day and the same date count as connected, so rows that meet at
                    // a shared boundary date also merge.
                    if ((prevEntry.Bis.Date).AddDays(1) == entry.Von.Date || prevEntry.Bis.Date == entry.Von.Date)
                    {
                        if (prevEntry.Group1 == entry.Group1 && prevEntry.Zimmer == entry.Zimmer && prevEntry.Station == entry.Station && prevEntry.PSText == entry.PSText && prevEntry.Punkte == entry.Punkte && prevEntry.Beschreibung == entry.Beschreibung && prevEntry.Abwesend == entry.Abwesend)
                        {
                            prevEntry.Bis = entry.Bis;
                            continue;
                        }
                    }

                    // A gap or any differing value closes the current row and starts a new one.
                    mergedEntries.Add(prevEntry);
                    prevEntry = entry;
                }

                mergedEntries.Add(prevEntry);
            }

            return mergedEntries;
        }

        /// <summary>
        /// Turns a stay into rows by group membership. There is an ungrouped row for any leading
        /// gap, one row per run of overlapping memberships, an ungrouped row for any gap between
        /// runs, and an ungrouped row for any trailing gap. Callers pass a non-empty list.
        /// </summary>
        private static List<BelegungRowEntry> GetEntriesForGroup(
          List<TblSeniorGruppeZr> groupEntries,
          TblSeniorBelegung belegung,
          List<TblZimmer> zimmerList,
          RptBelegungStatistikQuery query,
          DateTime start,
          DateTime end)
        {
            List<BelegungRowEntry> entries = new List<BelegungRowEntry>();
            // Sorting by start makes overlapping memberships consecutive, so a single pass can
            // form the runs. Sorting by end is the tie-break.
            groupEntries = groupEntries.OrderBy(x => x.VonDatum).ThenBy(x => x.BisDatum).ToList();
            // If the first membership starts after the clipped stay start, a leading ungrouped row
            // covers the days before it. Its station comes from the stay's room, which the SQL
            // filter placed in a selected station.
            if (groupEntries.First().VonDatum.Date > start.Date)
            {
                entries.Add(new BelegungRowEntry()
                {
                    SeniorId = belegung.SeniorId,
                    Group1 = string.Empty,
                    Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                    Zimmer = belegung.Zimmer,
                    Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).First(),
                    PSText = string.Empty,
                    Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                    Von = start.Date,
                    Bis = (groupEntries.First().VonDatum.Date).AddDays(-1),
                    Abwesend = false
                });
            }

            // The loop state is the current run: vonDatum holds the run's start, tblGruppe the
            // last membership joined, and bisDatum that membership's end.
            DateTime bisDatum = DateTime.MinValue;
            DateTime vonDatum = DateTime.MinValue;
            TblSeniorGruppeZr tblGruppe = null;
            foreach (var groupEntry in groupEntries)
            {
                if (tblGruppe == null)
                {
                    tblGruppe = groupEntry;
                    bisDatum = groupEntry.BisDatum;
                    vonDatum = groupEntry.VonDatum;
                }
                else if (groupEntry.VonDatum <= bisDatum)
                {
                    tblGruppe = groupEntry;
                    bisDatum = groupEntry.BisDatum;
                }
                else
                {
                    if (tblGruppe != null)
                    {
                        // The finished run is clipped to the stay window. Its label is the name of
                        // the last membership that joined it.
                        entries.Add(new BelegungRowEntry()
                        {
                            SeniorId = belegung.SeniorId,
                            Group1 = tblGruppe.GruppeSeniorZr.Bezeichnung,
                            Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                            Zimmer = belegung.Zimmer,
                            Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).First(),
                            PSText = string.Empty,
                            Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                            Von = (vonDatum < start) ? start.Date : vonDatum.Date,
                            Bis = tblGruppe.BisDatum > end ? end.Date : tblGruppe.BisDatum.Date,
                            Abwesend = false
                        });
                    }

                    // An ungrouped row fills the gap only if at least one whole day lies between
                    // the runs. A membership ending on 10 Mar followed by one starting on 11 Mar
                    // leaves no gap row.
                    if ((tblGruppe.BisDatum.Date).AddDays(1) < groupEntry.VonDatum.Date)
                    {
                        entries.Add(new BelegungRowEntry()
                        {
                            SeniorId = belegung.SeniorId,
                            Group1 = string.Empty,
                            Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                            Zimmer = belegung.Zimmer,
                            Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).First(),
                            PSText = string.Empty,
                            Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                            Von = (tblGruppe.BisDatum.Date).AddDays(1),
                            Bis = (groupEntry.VonDatum.Date).AddDays(-1),
                            Abwesend = false
                        });
                    }

                    tblGruppe = groupEntry;
                    bisDatum = groupEntry.BisDatum;
                    vonDatum = groupEntry.VonDatum;
                }
            }

            // Emits the last open run, which the loop never closes. With memberships A from 5 to
            // 10 Mar and B from 20 Mar to 15 Apr in a stay from 1 to 31 Mar, the rows are
            // ungrouped 1–4, A 5–10, ungrouped 11–19 and B 20–31.
            if (tblGruppe != null)
            {
                entries.Add(new BelegungRowEntry()
                {
                    SeniorId = belegung.SeniorId,
                    Group1 = tblGruppe.GruppeSeniorZr.Bezeichnung,
                    Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                    Zimmer = belegung.Zimmer,
                    Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).First(),
                    PSText = string.Empty,
                    Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                    Von = (vonDatum < start) ? start.Date : vonDatum.Date,
                    Bis = tblGruppe.BisDatum > end ? end.Date : tblGruppe.BisDatum.Date,
                    Abwesend = false
                });
            }

            // A trailing ungrouped row covers the days after the last run's end up to the stay
            // end, if any remain.
            if (tblGruppe != null && tblGruppe.BisDatum.Date < end.Date)
            {
                entries.Add(new BelegungRowEntry()
                {
                    SeniorId = belegung.SeniorId,
                    Group1 = string.Empty,
                    Senior = belegung.Senior.Nachname + " " + belegung.Senior.Vorname,
                    Zimmer = belegung.Zimmer,
                    Station = zimmerList.Where(x => x.Zimmer == belegung.Zimmer).Select(x => x.Station).First(),
                    PSText = string.Empty,
                    Beschreibung = query.AbwGew < 1f ? "anwesend" : string.Empty,
                    Von = (tblGruppe.BisDatum.Date).AddDays(1),
                    Bis = end.Date,
                    Abwesend = false
                });
            }

            return entries;
        }

        /// <summary>
        /// For each senior, each run of stays whose start falls on or before the previous kept
        /// stay's end is reduced to its last stay in start order. Stays from 1 to 10 Jan, 5 to 20
        /// Jan and 1 to 5 Feb leave the stays from 5 to 20 Jan and 1 to 5 Feb. A senior with a
        /// single stay is passed through.
        /// </summary>
        private static List<TblSeniorBelegung> RemoveOverlappingBelegungen(List<TblSeniorBelegung> belegungen)
        {
            List<TblSeniorBelegung> ret = new List<TblSeniorBelegung>();
            List<TblSenior> seniorList = belegungen.Select(x => x.Senior).Distinct().ToList();
            foreach (var senior in seniorList)
            {
                // Stays are sorted by start and then end, so overlapping stays are consecutive.
                List<TblSeniorBelegung> tbls = belegungen.Where(x => x.SeniorId == senior.SeniorId).OrderBy(x => x.VonDatum).ThenBy(x => x.BisDatum).ToList();
                if (tbls.Count > 1)
                {
                    List<TblSeniorBelegung> retBelegung = new List<TblSeniorBelegung>();
                    DateTime bisDatum = tbls.First().BisDatum;
                    TblSeniorBelegung prevTblBelegung = null;
                    foreach (var tbl in tbls)
                    {
                        if (prevTblBelegung == null)
                        {
                            prevTblBelegung = tbl;
                        }
                        else if (tbl.VonDatum <= bisDatum)
                        {
                            prevTblBelegung = tbl;
                            bisDatum = tbl.BisDatum;
                        }
                        else
                        {
                            // A non-overlapping stay closes the run, the last stay of that run is
                            // kept, and the new stay starts the next run.
                            if (prevTblBelegung != null)
                            {
                                retBelegung.Add(prevTblBelegung);
                            }

                            bisDatum = tbl.BisDatum;
                            prevTblBelegung = tbl;
                        }
                    }

                    if (prevTblBelegung != null)
                    {
                        retBelegung.Add(prevTblBelegung);
                    }

                    ret.AddRange(retBelegung);
                }
                else
                {
                    ret.AddRange(tbls);
                }
            }

            return ret;
        }

        /// <summary>
        /// Cuts one absence out of a senior's rows. Rows inside it are marked absent and take the
        /// absence's description, and rows crossing its bounds are split into present and absent
        /// parts. The result is not sorted, which the following merge makes up for.
        /// </summary>
        private static List<BelegungRowEntry> InsertNewAbwData(List<BelegungRowEntry> entries, TblSeniorAbwesenheit abw, RptBelegungStatistikQuery query)
        {
            // The flags decide whether the first and last calendar days of the absence count as
            // absent. If they do not, the day after the start and the day before the end become
            // the bounds.
            DateTime abwVon = abw.AbrErsterTag ? abw.VonDatum.Date : (abw.VonDatum.Date).AddDays(1);
            DateTime abwBis = abw.AbrLetzterTag ? abw.BisDatum.Date : (abw.BisDatum.Date).AddDays(-1);
            // An absence from 3 to 4 May with neither end day counted gives a span from 4 May to 3
            // May, which is empty, so nothing changes.
            if (abwVon > abwBis)
            {
                return entries;
            }

            List<BelegungRowEntry> retEntries = new List<BelegungRowEntry>();
            foreach (var entry in entries.OrderBy(x => x.Von))
            {
                // A row ending before it starts stops the whole insertion, and the list passed in
                // is returned as it is.
                if (entry.Bis.Date < entry.Von.Date)
                {
                    return entries;
                }

                if (entry.Bis >= abwVon && entry.Von <= abwBis)
                {
                    // The absence covers the whole row, so the row is only relabelled as absent.
                    if (abwVon <= entry.Von.Date && abwBis >= entry.Bis.Date)
                    {
                        entry.Beschreibung = abw.Beschreibung;
                        entry.Abwesend = true;
                        retEntries.Add(entry);
                        continue;
                    }

                    // The absence starts inside the row and runs past its end. The row keeps the
                    // days before the absence, and a copy becomes absent from the absence start to
                    // the row's end.
                    if (abwVon > entry.Von.Date && abwBis >= entry.Bis.Date)
                    {
                        var newEntry = entry.Clone();
                        entry.Bis = abwVon.AddDays(-1);
                        newEntry.Von = abwVon;
                        newEntry.Abwesend = true;
                        newEntry.Beschreibung = abw.Beschreibung;
                        retEntries.Add(newEntry);
                        retEntries.Add(entry);
                        continue;
                    }

                    // The absence starts at or before the row and ends inside it. The row becomes
                    // absent up to the absence end, and a copy stays present from the next day.
                    if (abwVon <= entry.Von.Date && abwBis < entry.Bis.Date)
                    {
                        var newEntry = entry.Clone();
                        entry.Bis = abwBis;
                        entry.Abwesend = true;
                        entry.Beschreibung = abw.Beschreibung;
                        newEntry.Von = (abwBis).AddDays(1);
                        retEntries.Add(newEntry);
                        retEntries.Add(entry);
                        continue;
                    }

                    // The absence lies inside the row. A row from 1 to 31 May with an absence from
                    // 10 to 12 May gives rows from 1 to 9 present, 10 to 12 absent and 13 to 31
                    // present.
                    if (abwVon > entry.Von.Date && abwBis < entry.Bis.Date)
                    {
                        var newEntryAbw = entry.Clone();
                        var newEntry = entry.Clone();
                        entry.Bis = abwVon.AddDays(-1);
                        newEntryAbw.Von = abwVon;
                        newEntryAbw.Bis = abwBis;
                        newEntryAbw.Abwesend = true;
                        newEntryAbw.Beschreibung = abw.Beschreibung;
                        newEntry.Von = (abwBis).AddDays(1);
                        retEntries.Add(newEntryAbw);
                        retEntries.Add(entry);
                        retEntries.Add(newEntry);
                    }
                }
                else
                {
                    retEntries.Add(entry);
                }
            }

            return retEntries;
        }

        /// <summary>
        /// Applies one care-level record to a senior's rows. Covered days get the record's care
        /// level text and the sum of its detail points, and rows crossing the record's bounds are
        /// split. An empty BisDatum means the record is open-ended.
        /// </summary>
        private static List<BelegungRowEntry> InsertNewPsData(List<BelegungRowEntry> entries, TblSeniorPflegeStufe tblps, RptBelegungStatistikQuery query)
        {
            // A record whose start date is after its end date is ignored, and the rows are
            // returned unchanged.
            if (tblps.BisDatum is not null && tblps.VonDatum.Date > tblps.BisDatum.Value.Date)
            {
                return entries;
            }

            List<BelegungRowEntry> retEntries = new List<BelegungRowEntry>();
            foreach (var entry in entries)
            {
                // Rows must never end before they start. Such a row aborts the whole report with
                // an exception.
                if (entry.Bis.Date < entry.Von.Date)
                {
                    throw new Exception();
                }

                // Rows lying fully before or after the record are kept as they are.
                if (entry.Bis.Date < tblps.VonDatum.Date || (tblps.BisDatum is not null && entry.Von.Date > tblps.BisDatum))
                {
                    retEntries.Add(entry);
                    continue;
                }

                // The record covers the whole row, so only its care level and points are set.
                if (tblps.VonDatum.Date <= entry.Von.Date && (tblps.BisDatum is null || tblps.BisDatum >= entry.Bis.Date))
                {
                    entry.PSText = tblps.PflegeStufe.Ps;
                    entry.Punkte = tblps.TblSeniorPflegeStufeDetails.Sum(x => x.Punkte);
                    retEntries.Add(entry);
                    continue;
                }

                // The record starts inside the row and covers its end. The row keeps the days
                // before the record, and a copy from the record start takes the care level.
                if (tblps.VonDatum.Date > entry.Von.Date && (tblps.BisDatum is null || tblps.BisDatum >= entry.Bis.Date))
                {
                    BelegungRowEntry newEntry = entry.Clone();
                    entry.Bis = (tblps.VonDatum.Date).AddDays(-1);
                    newEntry.Von = tblps.VonDatum.Date;
                    newEntry.PSText = tblps.PflegeStufe.Ps;
                    newEntry.Punkte = tblps.TblSeniorPflegeStufeDetails.Sum(x => x.Punkte);
                    retEntries.Add(newEntry);
                    retEntries.Add(entry);
                    continue;
                }

                // The record covers the row's start and ends inside it. The row takes the care
                // level up to the record end, and a copy keeps the old values from the next day.
                if (tblps.VonDatum.Date <= entry.Von.Date && tblps.BisDatum is not null && tblps.BisDatum < entry.Bis.Date)
                {
                    BelegungRowEntry newEntry = entry.Clone();
                    entry.Bis = tblps.BisDatum.Value.Date;
                    newEntry.Von = (tblps.BisDatum.Value.Date).AddDays(1);
                    entry.PSText = tblps.PflegeStufe.Ps;
                    entry.Punkte = tblps.TblSeniorPflegeStufeDetails.Sum(x => x.Punkte);
                    retEntries.Add(newEntry);
                    retEntries.Add(entry);
                    continue;
                }

                // The record lies inside the row. A row from 1 to 30 Jun with a record from 10 to
                // 20 Jun gives 1–9 with old values, 10–20 with the record, and 21–30 with old
                // values.
                if (tblps.VonDatum.Date > entry.Von.Date && tblps.BisDatum is not null && tblps.BisDatum < entry.Bis.Date)
                {
                    BelegungRowEntry newEntryPS = entry.Clone();
                    BelegungRowEntry newEntry = entry.Clone();
                    entry.Bis = (tblps.VonDatum.Date).AddDays(-1);
                    newEntryPS.Von = tblps.VonDatum.Date;
                    newEntryPS.Bis = tblps.BisDatum.Value.Date;
                    newEntryPS.PSText = tblps.PflegeStufe.Ps;
                    newEntryPS.Punkte = tblps.TblSeniorPflegeStufeDetails.Sum(x => x.Punkte);
                    newEntry.Von = (tblps.BisDatum.Value.Date).AddDays(1);
                    retEntries.Add(newEntryPS);
                    retEntries.Add(entry);
                    retEntries.Add(newEntry);
                }
            }

            return retEntries;
        }
    }
}
