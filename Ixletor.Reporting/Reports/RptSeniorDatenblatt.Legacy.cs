/*
 * Turns residents' care-level assessments into report entries and renders them as a PDF.
 * SeniorPflegeStufeGetOrd reads header rows under the unit of work's lock, and in detail mode also
 * item descriptions and detail scores, in one multi-result query. It groups them into
 * DetailEinstufungBez entries that each carry their value rows. RptSeniorDatenblatt1 waits until
 * that list is ready, then declares one QuestPDF page per entry and picks the senior-info block, a
 * plain level label or a score table by system type and system name. The Render helpers fill
 * single cells, and RenderSeniorInformation also writes into the shared query object and reads
 * more data during layout.
 */
#pragma warning disable CS8600, CS8601, CS8602, CS8602, CS8604, CS8625
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.XmlQueries;
using Ixletor.Response;
using Ixletor.Db;

using Document = QuestPDF.Fluent.Document;
using ExpandoObject = System.Dynamic.ExpandoObject;
using Color = QuestPDF.Infrastructure.Color;
using System.IO.Compression;
using DbSyst = Ixletor.Db.DbSys.DbSyst;
using QuestCont = QuestPDF.Infrastructure;
using System.Security.Claims;
using System.Numerics;
using System.Data;
using System.Text;
using Dapper;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Collections.Generic;
using Ixletor.Db.DbIO;
using Ixletor.Db.Services;
using System.Data.SqlTypes;
using System.Data.Common;
using Ixletor.Reporting.Documents;
using Ixletor.Reporting.Reports.RptDatenblatt;


namespace Ixletor.Reporting.Reports
{
    public static partial class RptSeniorDatenblatt
    {

        /// <summary>
        /// Returns one DetailEinstufungBez per group of header rows. In detail mode a group is
        /// keyed by resident header, system type and author, and it collects value rows that pair
        /// each assessment with its scores and item descriptions. Without detail mode a group is
        /// keyed by the assessment's own fields, so each entry holds exactly one value row.
        /// Resident filter, projection options and sort switches all come from query.
        /// </summary>
        public static async Task<List<DetailEinstufungBez>> SeniorPflegeStufeGetOrd(List<Senior> seniors, VerlegungQuery query, UnitOfWork uow)
        {
            // sql1, sql2 and sql3 are built by loadSeniorEinstufung (RptSeniorDatenblatt.Einstufung.cs), where these lines moved.

            // The query runs while holding the lock from GetTdLock2, and the inner task is awaited
            // as well, which is why await appears twice.
            List<DetailEinstufungBez> result = await await uow.GetTdLock2(async (dblock) =>
            {
                // The array order is sql1, sql3, sql2, because sql3 creates the temp table that sql2
                // reads: multi[1] holds the systems (sql3) and multi[2] the detail scores (sql2).
                return await DbDapperExt.DapperQueryMultipleAsync(dblock,
                                            new string[] { sql1, sql3, sql2 },
                                            async (multi) =>
                                            {
                                                // The three projections are identical, so SortKey
                                                // does not change the rows. Anonymisation blanks the
                                                // resident's first and last name here. Point ranges
                                                // are zeroed unless the level description is
                                                // requested.
                                                var seniorpflegestufen = query.PflegeStufeLetzteX.Length > 0? // letzte eintragung
                                                    (await multi[0].ReadAsync(c => new {
                                                            PflegeStufeSystemID = c.PflegeStufeSystemID,
                                                            Pos = c.Pos,
                                                            PflegeStufeID = c.PflegeStufeID,
                                                            SeniorID = c.SeniorID,
                                                            SName = query.AnonymisierungSenior ? "" : c.SName,
                                                            SVorname = query.AnonymisierungSenior ? "" : c.SVorname,
                                                            PflegerID = c.PflegerID,
                                                            SeniorPflegeStufeID = c.SeniorPflegeStufeID,
                                                            Bemerkung = c.Bemerkung,
                                                            PflegeStufeSystem = c.PflegeStufeSystem,
                                                            PSBez = c.PSBez,
                                                            PS = c.PS,
                                                            Tag = c.Tag,
                                                            PName = c.PName,
                                                            vonDatum = c.vonDatum,
                                                            bisDatum = c.bisDatum,
                                                            DetailPunkte = c.DetailPunkte,
                                                            bisPunkte = query.BeschreibungDetaileinstufung ? c.bisPunkte : 0,
                                                            vonPunkte = query.BeschreibungDetaileinstufung ? c.vonPunkte : 0
                                                        })).ToList()
                                                    :(
                                                        query.SortKey == (byte)SortKey.VorName? // vorname
                                                            (await multi[0].ReadAsync(c => new {
                                                                    PflegeStufeSystemID = c.PflegeStufeSystemID,
                                                                    Pos = c.Pos,
                                                                    PflegeStufeID = c.PflegeStufeID,
                                                                    SeniorID = c.SeniorID,
                                                                    SName = query.AnonymisierungSenior ? "" : c.SName,
                                                                    SVorname = query.AnonymisierungSenior ? "" : c.SVorname,                                                                                                                                           
                                                                    PflegerID = c.PflegerID,
                                                                    SeniorPflegeStufeID = c.SeniorPflegeStufeID,
                                                                    Bemerkung = c.Bemerkung,
                                                                    PflegeStufeSystem = c.PflegeStufeSystem,
                                                                    PSBez = c.PSBez,
                                                                    PS = c.PS,
                                                                    Tag = c.Tag,
                                                                    PName = c.PName,
                                                                    vonDatum = c.vonDatum,
                                                                    bisDatum = c.bisDatum,
                                                                    DetailPunkte = c.DetailPunkte,
                                                                    bisPunkte = query.BeschreibungDetaileinstufung ? c.bisPunkte : 0,
                                                                    vonPunkte = query.BeschreibungDetaileinstufung ? c.vonPunkte : 0
                                                                })).ToList()
                                                            : // nachname
                                                                (await multi[0].ReadAsync(c => new {
                                                                        PflegeStufeSystemID = c.PflegeStufeSystemID,
                                                                        Pos = c.Pos,
                                                                        PflegeStufeID = c.PflegeStufeID,
                                                                        SeniorID = c.SeniorID,                     
                                                                        SName = query.AnonymisierungSenior ? "" : c.SName,
                                                                        SVorname = query.AnonymisierungSenior ? "" : c.SVorname,                                                                                                                     
                                                                        PflegerID = c.PflegerID,
                                                                        SeniorPflegeStufeID = c.SeniorPflegeStufeID,
                                                                        Bemerkung = c.Bemerkung,
                                                                        PflegeStufeSystem = c.PflegeStufeSystem,
                                                                        PSBez = c.PSBez,
                                                                        PS = c.PS,
                                                                        Tag = c.Tag,
                                                                        PName = c.PName,
                                                                        vonDatum = c.vonDatum,
                                                                        bisDatum = c.bisDatum,
                                                                        DetailPunkte = c.DetailPunkte,
                                                                        bisPunkte = query.BeschreibungDetaileinstufung ? c.bisPunkte : 0,
                                                                        vonPunkte = query.BeschreibungDetaileinstufung ? c.vonPunkte : 0
                                                                })).ToList()
                                                    );


                                                // Reportvorlage supplies three switches used below.
                                                // PflegePunkteSortieren adds the detail sum as a
                                                // sort key, ChangeStrukture is the fallback system
                                                // type when no item description matched, and
                                                // PflegeStufeMitVonBis turns the date line on.
                                                var info = query.Reportvorlage;
                                                // Starts empty and is filled only in the detail
                                                // branch, where it is rebuilt twice.
                                                var yps = new List<PflegeStufeSystem>();
                                                // Becomes the returned list. Both branches assign
                                                // it, and with no header rows the grouping yields an
                                                // empty list.
                                                var punkte = new List<DetailEinstufungBez>();

                                                // Only this branch reads multi[1] and multi[2]. The
                                                // plain branch works from the header rows alone.
                                                if (query.Detaileinstufung) // Detaileinstufung
                                                {
                                                    // One entry per detail score row. SeniorID travels
                                                    // with each score so the joins below can compare it
                                                    // with the assessment's resident. The remark is
                                                    // dropped unless remarks were requested.
                                                    var punktewerte =
                                                        (await multi[2].ReadAsync(c => new
                                                        {
                                                            SeniorPflegeStufeDetailID = c.SeniorPflegeStufeDetailID,
                                                            SeniorPflegeStufeID = c.SeniorPflegeStufeID,
                                                            PflegeStufePunktID = c.PflegeStufePunktID,
                                                            Punkte = c.Punkte,
                                                            SeniorID = c.SeniorID,
                                                            Bemerkung = query.EinstufungMitBemerkung ? c.Bemerkung : null
                                                        })).ToList();

                                                    // This produces one object per detail item. Each
                                                    // system is repeated with a single-element
                                                    // PflegeStufePunkt array, and the grouping below
                                                    // merges those arrays.
                                                    var einstufsysteme =  (await multi[1].ReadAsync(c => new PflegeStufeSystem
                                                        {
                                                            PflegeStufeSystemID = c.PflegeStufeSystemID,
                                                            Bezeichnung = c.PSSBez,
                                                            maxpunkte = c.maxpunkte,
                                                            sortnr = c.sortnr,
                                                            Bemerkung = c.Bemerkung,
                                                            PflegeStufeSystemTypeID = c.PflegeStufeSystemTypeID,
                                                            PflegeStufePunkt = new PflegeStufePunkt[]
                                                            {
                                                                new PflegeStufePunkt {
                                                                    // PunktBez is the item name alias from the item
                                                                    // query, so each object carries exactly one item
                                                                    // with its ID and system ID.
                                                                    Bezeichnung = c.PunktBez,
                                                                    PflegeStufePunktID = c.PflegeStufePunktID,
                                                                    PflegeStufeSystemID = c.PflegeStufeSystemID
                                                                }
                                                            }

                                                        })).ToList();


                                                    // The grouping key includes the descriptive columns.
                                                    // If two rows of the same system differ in those
                                                    // columns, that system splits into two entries.
                                                    yps = // Alle Punkte zu den Systemeinstufungen
                                                        (from es in einstufsysteme
                                                         orderby es.PflegeStufeSystemID, es.sortnr descending
                                                         group es by new
                                                         {
                                                             // sortnr is not part of this key and the object
                                                             // built below does not copy it, so rows of one
                                                             // system that differ only in item order still share
                                                             // a group.
                                                             PflegeStufeSystemID = es.PflegeStufeSystemID,
                                                             Bezeichnung = es.Bezeichnung,
                                                             maxpunkte = es.maxpunkte,
                                                             Bemerkung = es.Bemerkung,
                                                             PflegeStufeSystemTypeID = es.PflegeStufeSystemTypeID
                                                         } into e
                                                         select new PflegeStufeSystem
                                                         {
                                                             // Groups keep the order in which their rows arrived,
                                                             // which the orderby above set to system ID and then
                                                             // sortnr descending. The merged item array therefore
                                                             // runs from the highest sort number down.
                                                             PflegeStufeSystemID = e.Key.PflegeStufeSystemID,
                                                             Bezeichnung = e.Key.Bezeichnung,
                                                             maxpunkte = e.Key.maxpunkte,
                                                             Bemerkung = e.Key.Bemerkung,
                                                             PflegeStufeSystemTypeID = e.Key.PflegeStufeSystemTypeID,
                                                             PflegeStufePunkt = e.Select(p => p.PflegeStufePunkt.First()).ToArray()
                                                         })
                                                        .ToList();


                                                    // Regroups by system ID alone, across every
                                                    // assessment and score combination. Under
                                                    // anonymisation, items whose score belongs to
                                                    // another resident are copied without further data.
                                                    yps = // anomisierung
                                                    (         from f in yps
                                                              from o in seniorpflegestufen
                                                              from y in punktewerte.Where(c => c.SeniorPflegeStufeID == o.SeniorPflegeStufeID)
                                                              group new { f, o, y } by new { 
                                                                    // Only the system ID is the key here. A system with
                                                                    // no score row for any selected assessment forms no
                                                                    // group and drops out of yps, so its items cannot be
                                                                    // matched later.
                                                                    PflegeStufeSystemID = f.PflegeStufeSystemID 
                                                              } into e

                                                              select new PflegeStufeSystem
                                                              {
                                                                  // The descriptive fields come from the first triple
                                                                  // of the group. If the earlier grouping split a
                                                                  // system into several entries, the first of those
                                                                  // entries supplies them.
                                                                  PflegeStufeSystemID = e.Key.PflegeStufeSystemID,
                                                                  Bezeichnung = e.First().f.Bezeichnung,
                                                                  maxpunkte = e.First().f.maxpunkte,
                                                                  Bemerkung = e.First().f.Bemerkung,
                                                                  PflegeStufeSystemTypeID = e.First().f.PflegeStufeSystemTypeID,
                                                                  PflegeStufePunkt = e.SelectMany(c => {
                                                                         // Every triple contributes its system's whole item
                                                                         // array, so items repeat. Example: a system with 3
                                                                         // items and 4 score rows yields 12 entries. The
                                                                         // scores are counted over all assessments, not only
                                                                         // those of that system. The lookup further down
                                                                         // takes the first match per item ID, so the
                                                                         // repetition does not change which name is found.
                                                                         return 
                                                                            query.AnonymisierungSenior && c.o.SeniorID != c.y.SeniorID? c.f.PflegeStufePunkt.Select(p => {
                                                                                // The copy carries only the item ID, system ID and
                                                                                // name. Any other property of the item keeps its
                                                                                // default.
                                                                                return new PflegeStufePunkt
                                                                                        {
                                                                                            PflegeStufePunktID = p.PflegeStufePunktID,
                                                                                            PflegeStufeSystemID = p.PflegeStufeSystemID,
                                                                                            Bezeichnung = p.Bezeichnung
                                                                                        };
                                                                                    }).ToArray() 
                                                                            : c.f.PflegeStufePunkt;
                                                              }).ToArray()
                                                              }).ToList();  

                                                    // Detailpunkt von Senior kombiniert mit Beschreibung des Pflegestufensystem                                         
                                                    punkte = (from sps in seniorpflegestufen
                                                              from y in punktewerte.Where(c => c.SeniorPflegeStufeID == sps.SeniorPflegeStufeID
                                                                                                && sps.SeniorID == c.SeniorID).DefaultIfEmpty()
                                                              from p in yps.Where(c => y != null && sps.PflegeStufeSystemID == c.PflegeStufeSystemID && c.PflegeStufePunkt.Any(pp => pp.PflegeStufePunktID == y.PflegeStufePunktID)).DefaultIfEmpty()
                                                              orderby  sps.Pos,(  info.PflegePunkteSortieren? 
                                                                                        sps.DetailPunkte : 0
                                                                                ), sps.PflegeStufeSystem,(p == null ? 0 : p.sortnr) descending
                                                              group new PflegeStufeWerte
                                                              {
                                                                    // The short name is taken from the system's remark,
                                                                    // but only when it is non-empty. Otherwise the
                                                                    // assessment's system name is used.
                                                                    PflegeStufeSystem = (query.PflegeStufeSystemShort && p != null && !string.IsNullOrEmpty(p.Bemerkung)? p.Bemerkung : sps.PflegeStufeSystem),
                                                                    PflegeStufeSystemID = sps.PflegeStufeSystemID,
                                                                    Tag = sps.Tag,
                                                                    Pos = sps.Pos,
                                                                    vonDatum = (DateTime)(sps.vonDatum == null?DateTime.Now : sps.vonDatum),
                                                                    bisDatum = (DateTime)(sps.bisDatum == null?DateTime.Now: sps.bisDatum),
                                                                    Detail  = (  sps.DetailPunkte == 0 || y == null || p == null ?
                                                                                            sps.DetailPunkte != null ? sps.DetailPunkte.ToString() : ""
                                                                                        : y.Punkte + " von " + p.maxpunkte),
                                                                    PS   = sps.PS,
                                                                    PSBez = sps.PSBez,

                                                                    PunkteBez = (p == null ? "" : p.PflegeStufePunkt.First(pp => pp.PflegeStufePunktID == y.PflegeStufePunktID).Bezeichnung),
                                                                    Punkte = (y == null ? "" : y.Punkte.ToString()),
                                                                    Punktemax = (p == null ? "" : "von " + p.maxpunkte),
                                                                    Bemerkung = (query.EinstufungMitBemerkung && y != null ? y.Bemerkung : ""),

                                                                    vonPunkte = sps.vonPunkte,
                                                                    bisPunkte = sps.bisPunkte,
                                                                    seitpunkte = ( query.BeschreibungDetaileinstufung?
                                                                        "Punkte ab " + (p != null? sps.vonPunkte : 0 ) + "  zu 100%"
                                                                        : "")          
                                                                }  
                                                              by new
                                                                {
                                                                    // Anonymised headers carry only a number. When
                                                                    // SeniorID is null the author ID is used instead.
                                                                    Senior = query.AnonymisierungSenior? $"Pflegestatusübersicht: Nr."+ (sps.SeniorID == null? sps.PflegerID : sps.SeniorID) :
                                                                    $"Pflegestatusübersicht: {sps.SVorname} {sps.SName}",
                                                                    Systemtyp = (p == null ? 
                                                                                    info.ChangeStrukture == a1Enum.NotChoose ? 0 : (int)info.ChangeStrukture :
                                                                                    (int)p.PflegeStufeSystemTypeID),
                                                                    Pfleger = sps.PName is string pName && pName.Length > 0 ? pName : ""
                                                            }
                                                            into e
                                                            select new DetailEinstufungBez
                                                            {
                                                                // Types 127, 128 and 129 never show a date. Systems
                                                                // whose name contains "PPM" show only the start
                                                                // date.
                                                                Senior = e.Key.Senior,
                                                                Datum =
                                                                    info.PflegeStufeMitVonBis && e.Key.Systemtyp != 127 && e.Key.Systemtyp != 128 && e.Key.Systemtyp != 129 ?
                                                                        "Vom " + (e.Last().PflegeStufeSystem.IndexOf("PPM") == -1 ?
                                                                                    ((DateTime)e.First().vonDatum).ToString("dd.MM.yyyy") + " bis " + ((DateTime)e.First().bisDatum).ToString("dd.MM.yyyy")
                                                                                    : ((DateTime)e.First().vonDatum).ToString("dd.MM.yyyy"))
                                                                        : "",  // Seniorpflegestufevondatum
                                                                Systemtyp = (byte)e.Key.Systemtyp,
                                                                PflegeStufeSystem = e.First().PflegeStufeSystem,
                                                                Pflegegrad = e.Last().PS,
                                                                Pfleger = e.Key.Pfleger,
                                                                pflegestufewerte = e.ToList()
                                                             }
                                                        )
                                                        .ToList();
                                                    // Senior mit mehreren Systemen - Einstufung
                                                for (int d = 0; d < punkte.Count; d++)
                                                {
                                                    // Walks the entries in their sorted order. An entry
                                                    // can be changed both as pp and, earlier in the
                                                    // walk, as pp1.
                                                    var pp = punkte[d];
                                                    // Only assessment rows (Tag 1) go through this
                                                    // chain. When a resident has several groups, each
                                                    // later group gets the IDs of the earlier ones
                                                    // appended. Every earlier group then has its header
                                                    // and date blanked, so these show only once.
                                                    if (pp.pflegestufewerte.First().Tag == 1)
                                                    {
                                                        // The header query selects Tag as the constant 1, so
                                                        // every entry passes the test above. Its chain
                                                        // starts with the string form of its first row's
                                                        // system ID, which overwrites any chain written to
                                                        // it earlier as pp1.
                                                        pp.SeniorPflegeStufeID = pp.pflegestufewerte.First().PflegeStufeSystemID.ToString();
                                                        // Scans only later entries, so each pair of entries
                                                        // is compared once, from the earlier side.
                                                        for (int i = d + 1; i < punkte.Count; i++)
                                                        {
                                                            var pp1 = punkte[i];
                                                            // Compares the full header string, and once pp is
                                                            // blanked, later entries no longer match it.
                                                            // Example: entries A, B and C of one resident. At A
                                                            // only B matches, and A is blanked. At B, C matches
                                                            // and B is blanked. Only C keeps the header, and its
                                                            // chain is B's system ID followed by C's.
                                                            if (pp1.Senior == pp.Senior) // derselbe senior
                                                            {
                                                                // This is string concatenation, not addition:
                                                                // systems 3 and 5 give "35".
                                                                pp1.SeniorPflegeStufeID = pp.SeniorPflegeStufeID + pp1.pflegestufewerte.First().PflegeStufeSystemID.ToString();
                                                                // Blanks the earlier entry's header. Its page then
                                                                // shows an empty name, and its table header takes
                                                                // the branch without "Nr.".
                                                                pp.Senior = "";
                                                                // Blanking the date also hides the date cell on that
                                                                // page, because the non-128 header adds that cell
                                                                // only for a non-empty Datum.
                                                                pp.Datum = "";
                                                            }
                                                        }
                                                    }
                                                }

                                                } else // einfache Einstufung ohne Detaileinstufung
                                                {
                                                    // Plain path. Each distinct combination of resident
                                                    // name, Pos, level, period and author becomes its
                                                    // own entry. Entries are sorted by position,
                                                    // optionally by the detail sum, then by system name.
                                                    punkte = (from sps in seniorpflegestufen
                                                              orderby 
                                                                 sps.Pos,
                                                                 (info.PflegePunkteSortieren? sps.DetailPunkte : 0)
                                                                      ,sps.PflegeStufeSystem

                                                              group new
                                                              {
                                                                  // Both branches return the same value, so
                                                                  // PflegeStufeSystemShort has no effect in this path.
                                                                  PflegeStufeSystem = (query.PflegeStufeSystemShort ? sps.PflegeStufeSystem
                                                                       : sps.PflegeStufeSystem),
                                                                  Detail = (sps.DetailPunkte != null ? sps.DetailPunkte.ToString() : "")
                                                              }
                                                                  by new
                                                                  {
                                                                      // The resident name is used here even under
                                                                      // anonymisation, unlike in the detail path.
                                                                      Senior = $"Pflegestatusübersicht: {sps.SVorname} {sps.SName}",
                                                                      Pos = sps.Pos,
                                                                      PSBez = sps.PSBez,
                                                                      PS = sps.PS,
                                                                      Systemtyp = 0, 
                                                                      vonDatum = sps.vonDatum,
                                                                      bisDatum = sps.bisDatum,
                                                                      Pfleger = sps.PName is string pName && pName.Length > 0 ? pName : ""
                                                                  }
                                                                  into e
                                                              select new DetailEinstufungBez
                                                              {
                                                                  // Datum is always empty here, so no page of this
                                                                  // path prints a date cell. Systemtyp is always 0, so
                                                                  // the page gets the score table or the level label,
                                                                  // never the senior-info block.
                                                                  Senior = e.Key.Senior,
                                                                  Datum = "",
                                                                  Systemtyp = (byte)e.Key.Systemtyp,
                                                                  PflegeStufeSystem = e.First().PflegeStufeSystem,
                                                                  Pflegegrad = e.Key.PS,
                                                                  Pfleger = e.Key.Pfleger,
                                                                  pflegestufewerte = new List<PflegeStufeWerte>
                                                                  {
                                                                      new PflegeStufeWerte{ PflegeStufeSystem = e.Last().PflegeStufeSystem,
                                                                                                Senior =   e.Key.Senior,
                                                                                                Pos = e.Key.Pos,
                                                                                                PSBez = e.Key.PSBez,
                                                                                                PS = e.Key.PS,
                                                                                                vonDatum = (DateTime)(e.Key.vonDatum == null?DateTime.Now : e.Key.vonDatum),
                                                                                                bisDatum = (DateTime)(e.Key.bisDatum == null?DateTime.Now: e.Key.bisDatum)
                                                                                             
                                                                                          }
                                                                  }                                                                                                                  
                                                              }
                                                        )
                                                        .ToList();

                                                }
                                                // This list is the value of the reader delegate, and
                                                // the two awaits above unwrap it into result.
                                                return punkte;
                                            });
            });
            // RptSeniorDatenblatt1 declares one page for each element of this list.
            return result;

        }

        /// <summary>
        /// Typed shape with most of the columns of one header row of the assessment query, under
        /// the same names the anonymous projections above use.
        /// </summary>
        public class SeniorPflegeStufe
        {
            public int PflegeStufeSystemID { get; set; }
            /// <summary>
            /// 1-based position of the assessment within its resident and grading system, as
            /// numbered through the temp table.
            /// </summary>
            public int Pos { get; set; }
            public int PflegeStufeID { get; set; }
            public int SeniorID { get; set; }
            public int PflegerID { get; set; }
            /// <summary>
            /// Key of the assessment row. Detail scores are joined on it.
            /// </summary>
            public int SeniorPflegeStufeID { get; set; }
            public string? Bemerkung { get; set; }
            public string PflegeStufeSystem { get; set; }
            public string PSBez { get; set; }
            /// <summary>
            /// PS and PSBez come from the level table's PS and Bezeichnung columns.
            /// </summary>
            public string PS { get; set; }
            /// <summary>
            /// The header query selects Tag as the constant 1.
            /// </summary>
            public int Tag { get; set; }
            /// <summary>
            /// First and last name of the author, joined by a space with nulls replaced by empty
            /// text, so an author with neither name set gives a single space.
            /// </summary>
            public string PName { get; set; }
            /// <summary>
            /// Nullable. The grouping above puts DateTime.Now in place of a null date.
            /// </summary>
            public DateTime? vonDatum { get; set; }
            public DateTime? bisDatum { get; set; }
            /// <summary>
            /// Sum of the assessment's detail scores.
            /// </summary>
            public int DetailPunkte { get; set; }
        }

        /// <summary>
        /// Single-item counterpart of PflegeStufeSystem: the same descriptive fields, but one
        /// PflegeStufePunkt instead of an array.
        /// </summary>
        public class PflegeStufe
        {
            public int PflegeStufeSystemID { get; set; }
            public string Bezeichnung { get; set; }
            /// <summary>
            /// byte, so the maximum and the sort number both lie between 0 and 255.
            /// </summary>
            public byte maxpunkte { get; set; }
            public byte sortnr { get; set; }
            public string? Bemerkung { get; set; }
            public byte PflegeStufeSystemTypeID { get; set; }
            public PflegeStufePunkt PflegeStufePunkt { get; set; }
        }


        /// <summary>
        /// Builds the PDF in memory and returns it as a stream. The assessment load finishes first,
        /// so the whole list exists before any page is declared. GeneratePdf at the end runs the
        /// layout and returns the bytes.
        /// </summary>
        public static MemoryStream RptSeniorDatenblatt1(VerlegungQuery query, List<Senior> seniors, UnitOfWork uow, ExpandoObject element)
        {
            try
            {
                // The font is registered from a fixed Windows path. Any failure is ignored, and
                // rendering continues without that registration.
                FontManager.RegisterFontWithCustomName("Arial", System.IO.File.OpenRead(@"c:\windows\fonts\arial.ttf"));
            }
            catch (Exception e)
            { }
            
            // The async load is blocked on synchronously because this method is void and not
            // async.
            var task = RptSeniorDatenblatt.SeniorPflegeStufeGetOrd(seniors, query, uow);
            // Wait rethrows a failure of the load wrapped in an AggregateException, and then no
            // PDF is produced.
            task.Wait();
            // The task is complete after Wait, so reading Result does not block again.
            var pflegestufen = task.Result;

                // The lambda declares the pages, and QuestPDF composes their content when
                // GeneratePdf runs. Render callbacks such as RenderSeniorInformation, with their
                // database reads, run at that point.
                var doc = Document.Create(document =>
                    {
                        // Each DetailEinstufungBez becomes its own page. Because of ShowOnce, the
                        // header appears only on the first physical page of each one.
                        foreach (var f in pflegestufen)
                        {
                            // One page declaration per entry. Long content flows onto further
                            // physical pages, which share the numbering but not the ShowOnce
                            // header.
                            document.Page(page =>
                            {
                                // 30-point margins on every side of the A4 sheet.
                                page.MarginHorizontal(30);
                                page.MarginVertical(30);

                                page.Size(PageSizes.A4);
                                page.PageColor(Colors.White);
                                // Any text without its own size or font uses 10-point Arial, the
                                // name registered above.
                                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                                // The header table has a 30-point logo column and a relative
                                // column for the text cells.
                                page.Header().ShowOnce().AlignMiddle().Table(table=>
                                {
                                    table.ColumnsDefinition(columns =>
                                    {
                                        columns.ConstantColumn(30);
                                        columns.RelativeColumn();
                                    });

                                    // The logo spans three rows of the first column, so the two
                                    // cells that follow stack in the second column.
                                    table.Cell().RowSpan(3).Element(c => RptPflegestufe.ComposeImageLogo(c, 30));
                    
                                    // Zeile Suche und Zeit
                                    table.Cell().BorderBottom(1).PaddingVertical(5)
                                    .AlignLeft().AlignMiddle().Text($"Harh " + DateTime.Now.ToString("dd.MM.yyyy hh:mm")).FontSize(9);

                                    // CurrentPageNumber and TotalPages count across the whole
                                    // document, not per entry. With three entries of two pages
                                    // each, the second entry's header reads "Seite 3 von 6".
                                    table.Cell().BorderBottom(1).PaddingVertical(5)
                                    .AlignRight().AlignMiddle().Text(text =>
                                    {
                                        text.Span($"Seite ").FontSize(11);
                                        text.CurrentPageNumber().FontSize(11);
                                        text.Span($" von ").FontSize(11);
                                        text.TotalPages().FontSize(11);
                                    });
                                });

                                // Every group holds at least one value row, because the grouping
                                // creates groups only from rows, so First cannot fail here.
                                var firstrow = f.pflegestufewerte.First();
                                // thereColumn is false for PPM systems. They get only the level
                                // label, with no grouping table.
                                var thereColumn = firstrow.PflegeStufeSystem.IndexOf("PPM") == -1;
                                // True when the first row's system name contains "FTYPE". IndexOf
                                // is case-sensitive here, so lower-case text does not count.
                                var ftypeColumn = firstrow.PflegeStufeSystem.IndexOf("FTYPE") != -1;

                                // The body is a column of items: the header row first, then one of
                                // three blocks chosen by system type and system name.
                                page.Content().Column(column =>
                                {

                                    // Type 128 is the senior-info layout. Its header shows the
                                    // name and date, but no system line.
                                    if (f.Systemtyp == 128)
                                    {
                                        // ShowOnce keeps this row from repeating when the content
                                        // spills onto another page.
                                        column.Item().ShowOnce().Row(row =>
                                        {
                                            row.RelativeItem().PaddingTop(10).PaddingLeft(15)
                                            .AlignLeft().AlignMiddle().Text(f.Senior).FontSize(14).Bold();

                                            // This branch tests for null, while the other header
                                            // tests for an empty string, so an empty Datum still
                                            // adds the 180-point date cell here.
                                            if (f.Datum != null)
                                                row.ConstantItem(180).PaddingTop(10).PaddingRight(10)
                                                    .AlignRight().AlignMiddle().Text(f.Datum).FontSize(12);
                                        });
                                    }
                                    else 
                                    {
                                        column.Item().ShowOnce().Row(row =>
                                        {
                                            // Without "PPM" in the system name, the resident name
                                            // and the system label sit side by side in a nested
                                            // row. PPM systems show the name alone, with top
                                            // padding.
                                            if (thereColumn)
                                                row.RelativeItem().Row(col =>
                                                {
                                                    col.RelativeItem().PaddingLeft(15).PaddingBottom(4)
                                                    .AlignLeft().AlignMiddle().Text(f.Senior).FontSize(14).Bold();

                                                    col.RelativeItem().PaddingLeft(15).PaddingBottom(10)
                                                    .AlignLeft().AlignMiddle().Text(firstrow.PflegeStufeSystem).FontSize(11);
                                                });
                                            else
                                                row.RelativeItem().PaddingTop(10).PaddingLeft(15)
                                                .AlignLeft().AlignMiddle().Text(f.Senior).FontSize(14).Bold();

                                            // The date cell appears only when Datum is non-empty.
                                            // In the detail path that requires
                                            // PflegeStufeMitVonBis and a system type other than
                                            // 127, 128 or 129.
                                            if (f.Datum != "")
                                                row.ConstantItem(180).PaddingTop(10).PaddingRight(10)
                                                    .AlignRight().AlignMiddle().Text(f.Datum).FontSize(12);
                                        });
                                    } // Ende Kopf


                                    // Type 128 is tested before the name, so a type-128 entry
                                    // whose system contains "PPM" still gets the senior-info
                                    // block.
                                    if (f.Systemtyp == 128) // Seniorinfo
                                    {
                                        // The unit of work is passed on because the info block
                                        // reads system and item data itself during layout.
                                        column.Item().PaddingVertical(20).Element(c => RenderSeniorInformation(c, query, f, uow));
                                    }
                                    else if (!thereColumn) // nur Bez der Einstufung
                                    {
                                        // PPM systems show only the level description of the first
                                        // value row.
                                        column.Item().PaddingRight(20)
                                            .AlignRight().AlignMiddle().Text(f.pflegestufewerte.First().PSBez).FontSize(12);
                                    }
                                    else // Gruppierung
                                    {
                                        // Three-column table. The column spans of 2 and 3 used
                                        // below are sized for this layout.
                                        column.Item().Table(table =>
                                        {
                                            table.ColumnsDefinition(columns =>
                                            {
                                                // The relative column takes whatever width is left
                                                // after the two fixed columns.
                                                columns.RelativeColumn();
                                                // The middle column widens by 40 when the first
                                                // system is an FTYPE.
                                                columns.ConstantColumn(96 + (ftypeColumn ? 40 : 0));
                                                columns.ConstantColumn(150);
                                            });

                                            // A table header repeats on every page the table
                                            // spans, unlike the ShowOnce rows above.
                                            table.Header(header =>
                                            {
                                                // Anonymised headers contain "Nr.", so they go into
                                                // the first cell with a "Hinweise" label beside
                                                // them. A real name containing "Nr." takes this
                                                // branch too. A blanked header takes the other
                                                // branch and shows an empty name.
                                                if (f.Senior.IndexOf("Nr.") >= 0)
                                                {
                                                    header.Cell().AlignStart().Padding(5).Text(f.Senior).FontSize(12).Bold();
                                                    header.Cell().ColumnSpan(2).AlignStart().Padding(5).Text("Hinweise").FontSize(12).Bold();
                                                }
                                                else
                                                {
                                                    header.Cell().AlignStart().Padding(5).Text("Seniorname").FontSize(12).Bold();
                                                    header.Cell().ColumnSpan(2).AlignStart().Padding(5).Text(f.Senior).FontSize(12).Bold();
                                                }

                                                // The first cells fill all three columns, so the
                                                // system name starts a second header row in the
                                                // first column.
                                                header.Cell().AlignCenter().Padding(5).Text(firstrow.PflegeStufeSystem).FontSize(11).Bold();
                                            });

                                            // This extra cell fills the next free slot after the
                                            // cells already placed.
                                            if (ftypeColumn)
                                            {
                                                table.Cell().AlignCenter().Padding(5).Text(firstrow.PflegeStufeSystem).FontSize(11).Bold();
                                            }
                                            
                                            // Each value row may add a system label row, then the
                                            // FTYPE cell, then its description block, in that
                                            // order.
                                            foreach (var p in f.pflegestufewerte)
                                            {
                                                // Fires for every row whose system differs from the
                                                // first row's, not only where the system changes.
                                                // Rows of systems A, B, B add two label rows.
                                                if (firstrow.PflegeStufeSystem != p.PflegeStufeSystem)
                                                {
                                                    table.Cell()
                                                        .AlignStart().Padding(5).Text($"Einstufungssytem").FontSize(11).Bold();

                                                    // Padding(5) is applied twice, so the name sits 10
                                                    // points in from each side.
                                                    table.Cell().ColumnSpan(2).Padding(5)
                                                          .AlignStart().Padding(5).Text(p.PflegeStufeSystem).FontSize(12).Bold();
                                                }
                                                // This flag toggles: it can become true only when
                                                // the previous row left it false. Example: two FTYPE
                                                // rows in a row give true and then false. The final
                                                // value also decides the column spans below.
                                                ftypeColumn = !ftypeColumn && p.PflegeStufeSystem.IndexOf("FTYPE") >= 0;
                                                // The extra FTYPE cell comes before the description
                                                // block and shifts the following cells by one slot.
                                                if (ftypeColumn)
                                                {
                                                    table.Cell().AlignCenter().Padding(5).Text(p.PflegeStufeSystem).FontSize(11).Bold();
                                                }
                                                // The description block takes one column slot. Cells
                                                // flow left to right, so consecutive blocks fill the
                                                // three columns in turn.
                                                table.Cell().Element(c => RenderPflegestufeKreuz(c, p, query.BeschreibungDetaileinstufung));
                                            }

                                            // The span depends on ftypeColumn's value after the
                                            // last row, not on the first system.
                                            // PflegeStufeSystemTypeID 127 selects the PPM caption.
                                            table.Cell().ColumnSpan(ftypeColumn? 3 : 2).AlignLeft().Padding(5)
                                                    .AlignLeft().Text(firstrow.PflegeStufeSystemTypeID == 127 ? "Pflegeleistungen PPM" : "Hilfeleistungen").FontSize(12).Bold();

                                            // A second pass over the same rows lists item name,
                                            // score and remark for each.
                                            foreach (var wert in f.pflegestufewerte)
                                            {
                                                // Padding is 5 for any non-null remark, even an
                                                // empty one, and 1 only for null. With remarks off,
                                                // the detail path stores "", so these rows get 5.
                                                table.Cell().ColumnSpan((ftypeColumn ? 3 : 2)).AlignLeft().Padding(wert.Bemerkung != null ? 5 : 1)
                                                    .AlignLeft().Text(wert.PunkteBez).FontSize(12);
                                                // Punkte and Punktemax are the text values set
                                                // during grouping. Both are empty strings when no
                                                // score or no item matched.
                                                table.Cell().ColumnSpan((ftypeColumn ? 2 : 1)).AlignCenter().Padding(wert.Bemerkung != null ? 5 : 1)
                                                    .AlignLeft().Text($"{wert.Punkte} von {wert.Punktemax}").FontSize(11).Italic();
                                                // The remark row is added only for non-empty text.
                                                if (wert.Bemerkung != null && wert.Bemerkung.Length > 0)
                                                    table.Cell().ColumnSpan((ftypeColumn ? 3 : 2)).AlignLeft().Padding(5)
                                                    .AlignLeft().Text($"{wert.Bemerkung}").FontSize(12).Italic();
                                                // Called after every row. Its effect is defined
                                                // elsewhere.
                                                SetAltern(table);
                                            }
                                        });
                                    }
                                });
                            });
                        }
                    })
                    .GeneratePdf();
            // The MemoryStream wraps the finished byte array and starts at position 0, so it can
            // be read at once.
            return new MemoryStream(doc);
        }

        #region structure
        /// <summary>
        /// Lays out the resident block of a type-128 entry as a nine-column table whose rows are
        /// filled by spanned cells. It reads from the query's VerlegungInfo and SenPflegeKasse,
        /// plus per-system loads through the unit of work.
        /// </summary>
        public static void RenderSeniorInformation(IContainer container, VerlegungQuery inf, DetailEinstufungBez detail, UnitOfWork uow)
        {
            // This writes into the shared query object, so later pages see the changed SEvon.
            if (inf.VerlegungInfo.VerlegungZielSenior != null)
                inf.VerlegungInfo.SEvon = inf.VerlegungInfo.VerlegungZielSenior;

            container.Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    // 120-point fixed first column. The second column has weight 8 and the other
                    // seven weight 1, so the second column gets 8/15 of the remaining width.
                    columns.ConstantColumn(120);
                    columns.RelativeColumn(8);
                    columns.RelativeColumn();
                    columns.RelativeColumn();
                    columns.RelativeColumn();

                    columns.RelativeColumn();
                    columns.RelativeColumn();
                    columns.RelativeColumn();
                    columns.RelativeColumn();
                });

                // Spacer across the first two columns. With the seven-column cell beside it, each
                // such pair fills one row of nine.
                table.Cell().ColumnSpan(2).Element(RenderDirectionHeader);
                table.Cell().ColumnSpan(7).Element(c => RenderHeaderText(c, "Senior", inf.VerlegungInfo.SEvon.Senior));

                // The address row is added only when street or place is set.
                if (inf.VerlegungInfo.SEvon.Senior.Adresse.StrasseHausNr != null ||
                         inf.VerlegungInfo.SEvon.Senior.Adresse.PLZOrt != null)
                {
                    table.Cell().ColumnSpan(2).Element(RenderDirectionHeader);

                    // A missing part becomes empty text, and the two parts are joined with " '' "
                    // between them, so with only the street set the text ends in that separator.
                    table.Cell().ColumnSpan(7).Element(c => 

                        RenderCustomEntry(c, "Anschrift", (inf.VerlegungInfo.SEvon.Senior.Adresse.StrasseHausNr?? "")
                                                            + " '' " + (inf.VerlegungInfo.SEvon.Senior.Adresse.PLZOrt?? "")));
                }

                // This row spans 2 + 3 + 2 + 2 = 9 columns: spacer, Pflegekasse, Aufnahmedatum and
                // Tagessatz.
                table.Cell().ColumnSpan(2).Element(RenderDirectionHeader);
                table.Cell().ColumnSpan(3).Element(c => RenderCustomEntry(c, "Pflegekasse", inf.SenPflegeKasse.Kasse.Name));
                // A set date uses its default ToString, so its format follows the current culture.
                table.Cell().ColumnSpan(2).Element(c => RenderCustomEntry(c, "Aufnahmedatum", inf.VerlegungInfo.SenEinzugDatum != null? inf.VerlegungInfo.SenEinzugDatum.ToString() : ""));
                // Takes the first SeniorKasse entry with Pos 0 and SeniorRechnung true.
                // FirstOrDefault gives null when none matches. The last argument, true, selects
                // the right-aligned layout of RenderCustomEntry.
                table.Cell().ColumnSpan(2).Element(c => RenderCustomEntry(
                     (c), "Tagessatz", getMaxValueFromTable(uow, inf.VerlegungInfo.SEvon.Senior.SeniorKasse.FirstOrDefault(k => k.Pos==0 &&
                                                                                                    k.SeniorRechnung == true), (kasse) => (Decimal)kasse.Entgelt, ""), true));

                
                // These two cells span 2 + 3 = 5 of the nine columns.
                table.Cell().ColumnSpan(2).Element(c => RenderCustomEntry(c, "Einstufung ", detail.Datum, true));
                table.Cell().ColumnSpan(3).Element(c => RenderCustomEntry(c, detail.PflegeStufeSystem, detail.Pflegegrad));
              

                // Loads the system and its items for each matching value row. Each load is blocked
                // on synchronously inside the render callback.
                var pStufe = detail.pflegestufewerte.Where( p => p.PflegeStufeSystem == detail.PflegeStufeSystem
                                                                 && String.Compare(p.Senior, detail.Senior) == 0
                                                                 && p.Datum == detail.Datum)
                              .Select(c => 
                              {
                                // Each matching row starts its own read and waits for it, so three
                                // matching rows of one system load that system three times.
                                var st = uow.ReaderAsTask(q => q.GetRepository<PflegeStufeSystem>().GetById(ps => ps.PflegeStufeSystemID == c.PflegeStufeSystemID));
                                st.Wait();
                                // All items of the system are loaded, whether or not they carry
                                // scores.
                                var punkte = uow.ReaderAsTask(q => q.GetRepository<PflegeStufePunkt>().GetSeveral(t => t.Filter(tp => tp.PflegeStufeSystemID == c.PflegeStufeSystemID)));
                                punkte.Wait();
                                // Pairs the loaded system with its items for the loop below.
                                return new
                                {
                                    t = st.Result,
                                    p = punkte.Result
                                };
                              })
                              .ToList();

                // Type 127 gets the PPM title and every other type the plain title.
                table.Cell().ColumnSpan(8).Element(c => 
                    RenderHeaderText(c, detail.Systemtyp == 127? "PPM - Pflegemittelpauschale" : "Einstufung", detail.PflegeStufeSystem));

                foreach (var p in pStufe)
                {
                    // Items are listed from the highest SortNr down.
                    var hilfepunkte = p.p.OrderByDescending(o => o.SortNr).ToArray();
                    // A system with SortNr 127 is shown without its name.
                    table.Cell().ColumnSpan(4).AlignLeft().PaddingVertical(4)
                        .Text("Pflegekategorie" + (p.t.SortNr == 127? "" : $" hat die Bezeichnung {p.t.Bezeichnung}")).Bold();

                    // Each item takes two columns, so four items fit in a row of nine columns and
                    // a fifth starts a new row.
                    foreach (var h in hilfepunkte)
                        table.Cell().ColumnSpan(2).Element(c => RenderHilfepunkt(c, h.Bezeichnung, h.maxpunkte));

                    // The remark is printed only when it differs from the name, so the same text
                    // is not shown twice.
                    if (p.t.Bemerkung != p.t.Bezeichnung)
                        table.Cell().ColumnSpan(8).AlignLeft().PaddingVertical(4)
                            .Text(p.t.Bemerkung).Italic().FontSize(9);
                }


            });
        }

        /// <summary>
        /// Draws one grey block per value row: system and period, then the level description, then
        /// the point range. Only an enabled value of true shows the range. Null and false both
        /// print "." as the last line.
        /// </summary>
        public static void RenderPflegestufeKreuz(IContainer container, PflegeStufeWerte pflegestufewerte, bool? enabled)
        {
            container.Column(column =>
            {
                // EnsureSpace asks the layout engine for room so that the block that follows does
                // not start at the very bottom of a page.
                column.Item().PaddingVertical(6).EnsureSpace();
                // The first line names the system and the row's period.
                column.Item().Background(Colors.Grey.Lighten3).Padding(8)
                    .AlignRight()
                    .Text($"{pflegestufewerte.PflegeStufeSystem} eingestuft für den Zeitraum von {pflegestufewerte.vonDatum.ToDateString()} bis {pflegestufewerte.bisDatum.ToDateString()}?");
                column.Item().Background(Colors.Grey.Lighten3).Padding(8)
                    .AlignRight()
                    .Text($"{pflegestufewerte.PSBez}");
                            
                // With enabled true this shows the row's vonPunkte to bisPunkte. Those values stay
                // 0 unless BeschreibungDetaileinstufung was set when the data was loaded.
                column.Item().Background(Colors.Grey.Lighten3).Padding(8)
                    .AlignRight()
                    .Text(enabled == true? $" ist {pflegestufewerte.vonPunkte} bis {pflegestufewerte.bisPunkte}" : ".");

                // Empty padded item that separates this block from the next.
                column.Item().PaddingVertical(10);
            });
        }

        /// <summary>
        /// Empty spacer with vertical padding only. It fills the two leading columns of a row.
        /// </summary>
        public static void RenderDirectionHeader(IContainer container)
        {
            container.Column(column =>
            {
                column.Item().PaddingVertical(4);
            });
        }
        /// <summary>
        /// Shows an item name with its maximum points right-aligned beneath it. Example: punkte 5
        /// prints "max. 5 Punkte".
        /// </summary>
        public static void RenderHilfepunkt(IContainer container, object hilfepunkte, byte punkte)
        {
            container.Column(column =>
            {
                column.Item().PaddingVertical(4).PaddingLeft(5).EnsureSpace();
                column.Item().Column(inner =>
                {
                    inner.Item()
                        .Text(hilfepunkte)
                        .FontSize(12);

                    // Sets Arial and 10 points explicitly, which matches the page default.
                    inner.Item().AlignRight()
                        .Text("max. " + punkte.ToString() + " Punkte")
                        .FontSize(10)
                        .FontFamily(Fonts.Arial);
                });
            });
        }
        /// <summary>
        /// right is nullable. Only an explicit false takes the inline branch, so a null right
        /// renders right-aligned. An empty or whitespace value prints "-".
        /// </summary>
        public static void RenderCustomEntry(IContainer container, string name, string? value, bool? right = false)
        {
            container.Column(column =>
            {
                column.Item().PaddingVertical(4).EnsureSpace();
                if (right == false)
                {
                    column.Item()
                        .Text(text =>
                        {
                            // Inline form: "name: value" on one line, with "-" for a blank value.
                            text.Span(name + ": ");
                            text.Line(string.IsNullOrWhiteSpace(value)? "-" : value);
                        });
                }
                else
                {
                    column.Item().Row(row =>
                    {
                        // A 100-point empty lead item keeps the right-aligned text away from the
                        // cell's left edge.
                        row.ConstantItem(100);
                        row.RelativeItem()
                            .AlignRight()
                            .Text(text =>
                            {
                                // Tabs surround the label, and Line ends the text with a line
                                // break after the value.
                                text.Span("\t" + name + ": \t");
                                text.Line(string.IsNullOrWhiteSpace(value)? "-" : value);
                            });
                     });
                    
                }

            });
        }
        #endregion
    }
}
