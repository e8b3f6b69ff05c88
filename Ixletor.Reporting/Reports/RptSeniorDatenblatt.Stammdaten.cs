/*
 * Loads the personal master data for a batch of seniors in one SQL query and attaches it to the
 * matching report objects. The query is built from the requested IDs and run through the unit of
 * work's connection callback. Each returned row is matched to a senior in the list by SeniorID and
 * mapped into a Stammdaten object, with any picture turned into a QuestPDF image. The seniors list
 * must already hold objects with their SeniorID set, since it is the list, not the query result,
 * that drives the assignment.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db;
using Ixletor.Db.Services;
using Ixletor.Reporting;
using Ixletor.Reporting.Reports;


namespace Ixletor.Reporting.Reports
{
    public static partial class RptSeniorDatenblatt
    {
        /// <summary>
        /// Fills the Stammdaten of each entry in seniors in place; ids only limits which rows are
        /// queried, so a senior whose ID is missing from ids gets an empty Stammdaten.
        /// </summary>
        private static async Task loadSeniorStammdaten(Google.Protobuf.Collections.RepeatedField<int> ids,UnitOfWork uow,List<RptDatenblatt.Senior> seniors)
        {
            // Alter takes the year difference and subtracts one when this year's birthday is still
            // ahead, e.g. a difference of 74 with the birthday not yet reached gives 73. A null
            // birth date is coalesced to a year-1900 value, so it and any birth year up to 1900
            // yield null. Place names are stripped of CHAR(0), and the codes 'A' and 'AT' become
            // null. RGebBefreihung takes the currently valid '07' row, maps codes 1/01, 2/02 or
            // 3/03 to text, and appends the currently valid '0702Text' value or an empty string.
            string strSQL = @"select tblSenior1.SeniorID
                ,tblSenior1.geschlecht,tblSenior1.Geburtsdatum,tblSenior1.GeburtsName 
                ,case when year(coalesce(tblSenior1.Geburtsdatum,'19000101')) > 1900 then 
                     datediff(yyyy,tblSenior1.Geburtsdatum,GETDATE()) - 
                         CASE WHEN DATEADD(YY,DATEDIFF(YY,tblSenior1.Geburtsdatum,GETDATE()),tblSenior1.Geburtsdatum) > GETDATE() THEN 1 ELSE 0 END 
                       else null end as [Alter] 
                ,tblSenior1.GeburtsPLZ 
                ,REPLACE(CAST(CAST(tblSenior1.GeburtsOrt AS VARCHAR(40)) COLLATE SQL_Latin1_General_CP1_CI_AS AS VARCHAR(40)), CHAR(0), '') AS GeburtsOrt 
                ,case when tblSenior1.GeburtsLand in ('A','AT') then null else tblSenior1.GeburtsLand end as GeburtsLand
                ,tblSenior1.vorherAnschrift,tblSenior1.vorherPLZ 
                ,REPLACE(CAST(CAST(tblSenior1.vorherOrt AS VARCHAR(40)) COLLATE SQL_Latin1_General_CP1_CI_AS AS VARCHAR(40)), CHAR(0), '') AS vorherOrt 
                ,case when tblSenior1.vorherLand in ('A','AT') then null else tblSenior1.vorherLand end as vorherLand 
                ,tblSenior1.Staatsangehörigkeit,tblSenior1.Versicherung1
                ,Versicherung2,tblSenior1.Versicherung2Bemerkung,tblSenior1.VNummer1,tblSenior1.VNummer2
                ,tblSenior1.Notiz,tblSenior1.DebitorenNr
,convert(varchar(36),b.BildGUID) as BildGUID, b.Bild as Bild ,(SELECT top 1 case when s2r1.WertText in ('1','01') then 'dauernd' 
                when s2r1.WertText in ('2','02') then 'befristet bis ' 
                when s2r1.WertText in ('3','03') then 'keine' 
                End 
                + coalesce((SELECT top 1 s2r2.WertText
                FROM tblSenior2 s2r2
                WHERE s2r2.ctlName like '0702Text'
                and getdate() between s2r2.vonDatum and s2r2.bisDatum
                and s2r2.SeniorID = s2r1.SeniorID),'')
                FROM tblSenior2 s2r1
                WHERE s2r1.ctlName like '07'
                and getdate() between s2r1.vonDatum and s2r1.bisDatum
                and s2r1.SeniorID = tblSenior1.SeniorID) as RGebBefreihung
from tblSenior1
                
LEFT JOIN tblBild b ON tblSenior1.BildID = b.BildID
Where  tblSenior1.SeniorID IN (0";
            // The leading 0 keeps the IN list valid when ids is empty; ids 5 and 9 give "IN (0, 5,
            // 9)".
            foreach(int l in ids) { strSQL += $", {l}"; }
            // Closes the IN list opened by the leading 0 at the end of the query text.
            strSQL += ")";
            // The query and mapping run inside this callback; the task it returns is awaited at
            // the end, so the method finishes only after the mapping.
            var c = uow.GetTdLock2<bool>(async con =>
            {
                var r = await con.QueryAsync<dynamic>(strSQL);
                // With no result, every senior keeps whatever Stammdaten it already had.
                if (r is null) return true;
                // Each senior is handled on its own; an exception while mapping one is caught,
                // leaves that senior's Stammdaten unchanged and the loop moves on.
                foreach (var l in seniors)
                {
                    try
                    {
                        // Takes the first row with this senior's ID; with no row, the senior gets
                        // a new, empty Stammdaten instead of null.
                        l.Stammdaten = (from x in r
                                        where x.SeniorID == l.SeniorID
                                        select new RptDatenblatt.Stammdaten
                                        {
                                            // A null Alter from the query becomes 0, and picture
                                            // bytes become a QuestPDF image only when present.
                                            Geschlecht = (x.geschlecht),
                                            Geburtsdatum = (x.Geburtsdatum),
                                            Alter = (x.Alter ?? 0),
                                            GeburtsPLZ = (x.GeburtsPLZ),
                                            GeburtsOrt = (x.GeburtsOrt),
                                            GeburtsLand = (x.GeburtsLand),
                                            vorherAnschrift = (x.vorherAnschrift),
                                            vorherPLZ = (x.vorherPLZ),
                                            vorherOrt = (x.vorherOrt),
                                            vorherLand = (x.vorherLand),
                                            Staatsangehörigkeit = (x.Staatsangehörigkeit),
                                            Versicherung1 = (x.Versicherung1),
                                            Versicherung2 = (x.Versicherung2),
                                            VNummer1 = (x.VNummer1),
                                            VNummer2 = (x.VNummer2),
                                            Notiz = (x.Notiz),
                                            Versicherung2Bemerkung = (x.Versicherung2Bemerkung),
                                            DebitorenNr = (x.DebitorenNr),
                                            BildGUID = (x.BildGUID),
                                            RGebBefreihung = (x.RGebBefreihung),
                                            Bild = (x.Bild == null) ? null : QuestPDF.Infrastructure.Image.FromBinaryData(x.Bild)
                                        }
                        ).FirstOrDefault() ?? new RptDatenblatt.Stammdaten();
                    }
                    catch(Exception e) { string msg = e.Message; }
                }
                // The returned value is never read; it only satisfies the callback's bool result
                // type.
                return true;
            }, null);
            // Waits for the query and mapping to finish, so the seniors are filled once this
            // method completes.
            await c;
        }
        
    }
}
