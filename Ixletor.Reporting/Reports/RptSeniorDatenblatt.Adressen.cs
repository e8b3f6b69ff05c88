/*
 * Fills each senior's list of related persons for the data-sheet report, using three queries keyed
 * on the given senior IDs. The first query reads the links between seniors and persons. The second
 * reads the details of the linked persons, with a country name. The third reads those persons'
 * contact rows. Contacts are attached to persons, and then each senior gets one entry per link,
 * holding the relation, the note and the matching person.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Ixletor.Db.Services;

namespace Ixletor.Reporting.Reports
{
    public static partial class RptSeniorDatenblatt
    {
        /// <summary>
        /// The ids only select rows in SQL; the result is written into the Bezugs property of the
        /// passed seniors.
        /// </summary>
        static async Task loadSeniorAddress(Google.Protobuf.Collections.RepeatedField<int> ids, UnitOfWork uow, List<RptDatenblatt.Senior> seniors)
        {
            // The list opens with a literal 0 so the IN clause stays valid when ids is empty; ids
            // 5 and 7 give "IN (0, 5, 7)".
            string strSQL = $"""
                    select tblSeniorBezugspersonen.* from
                    tblSeniorBezugspersonen Where tblSeniorBezugspersonen.SeniorID IN (0
                    """;

          foreach (var ib in ids)
            strSQL += $", {ib}";

          strSQL += ")";

          var s = uow.GetTdLock2(
            async con => await con.QueryAsync(strSQL)
            );

          // Each query is awaited before strSQL is reassigned, because the lambda captures the
          // variable, not its current text.
          var results = await s;
          //Bezugsperson
          strSQL = $"""
            SELECT              b.BPersonID  as BPersonID,
                    b.Anrede  as Anrede,
                    b.Titel  as Titel,
                    b.Nachname  as Nachname,
                    b.Vorname  as Vorname,
                    b.Feld1  as Feld1,
                    b.Feld2  as Feld2,
                    b.Anschrift  as Anschrift,
                    b.Postleitzahl  as Postleitzahl,
                    REPLACE(CAST(CAST(b.Ort AS VARCHAR(40)) COLLATE SQL_Latin1_General_CP1_CI_AS AS VARCHAR(40)), CHAR(0), '') AS Ort,
                    b.Land  as Land,
                    b.Notizen  as Notizen,
                    b.BezugsTypID  as BezugsTypID,
                    l.BezLand  as BezLand
            FROM tblBezugspersonen b
            LEFT OUTER JOIN (SELECT land, MAX(bezeichnung) AS BezLand
            FROM dbo.tblLand
            WHERE NOT upper(Land) IN ('A','AT')
            GROUP BY Land) l ON b.Land LIKE l.land
            inner join  (SELECT sb0.BPersonID
            FROM tblSeniorBezugspersonen sb0 Where sb0.SeniorID IN (0
            """;

          // Ort is cast to VARCHAR(40) with a fixed collation and has CHAR(0) characters removed.
          // The country join takes one name per code via MAX and leaves out the codes A and AT, so
          // persons with those codes get a null BezLand.
          foreach (var ib in ids)
            strSQL += $", {ib}";
          
          // Grouping by BPersonID returns each person once, even when the person is linked to
          // several of the seniors.
          strSQL += ") GROUP BY sb0.BPersonID) sb on b.BPersonID = sb.BPersonID";

          var e = uow.GetTdLock2(
            async con => await con.QueryAsync(strSQL)
            );

          var p = await e;
          strSQL = """
                    select tblBezugspersonKontakt.* from tblBezugspersonKontakt
                    inner join (SELECT sb0.BPersonID
                    FROM tblSeniorBezugspersonen sb0
                     Where sb0.SeniorID IN (0
                    """;

          foreach (var ib in ids)
            strSQL += $", {ib}";

          // Contact rows are restricted to the same set of linked persons as the detail query.
          strSQL += """
                    ) GROUP BY sb0.BPersonID) sb on tblBezugspersonKontakt.BPersonID = sb.BPersonID


                    Select tblBezugspersonKostenträgerInfo.* from tblBezugspersonKostenträgerInfo
                    inner join (SELECT sb0.BPersonID FROM tblSeniorBezugspersonen sb0 Where sb0.SeniorID IN (0 
                    """;
          
          foreach (var ib in ids)
            strSQL += $", {ib}";

          strSQL += ") GROUP BY sb0.BPersonID) sb on tblBezugspersonKostenträgerInfo.BPersonID = sb.BPersonID";

          var fc = uow.GetTdLock2(
            async con => await con.QueryAsync(strSQL)
            );

          var c = await fc;

          // If any query result is null, no senior's Bezugs is assigned.
          if (results != null && p != null && c != null)
          {
              // A null BezugsTypID becomes 0; the other columns are copied as returned.
              var bez_per = p.Select(x => new RptDatenblatt.Bezugsperson
              {
                  BPersonID = x.BPersonID,
                  Anrede = x.Anrede,
                  Titel = x.Titel,
                  Nachname = x.Nachname,
                  Vorname = x.Vorname,
                  Feld1 = x.Feld1,
                  Feld2 = x.Feld2,
                  Anschrift = x.Anschrift,
                  PLZ = x.Postleitzahl,
                  Ort = x.Ort,
                  Land = x.Land,
                  Notizen = x.Notizen,
                  BezugsTyp = x.BezugsTypID ?? 0,
                  BezLand = x.BezLand
              }).ToList();

              var bis = c.Select(x => new RptDatenblatt.Kontakt
              {
                  BPersonID = x.BPersonID,
                  Bezeichnung = x.Bezeichnung,
                  Wert = x.Kontakt
              });

              // Contacts are filtered per person, so a person without contact rows gets an empty
              // list.
              foreach (var person in bez_per)
                  person.Kontakte = bis.Where(x => x.BPersonID == person.BPersonID).ToList();


              var item = results;

              // A senior without link rows gets an empty list. A link whose person is absent from
              // the detail query gets a null BPerson.
              foreach (var senior in seniors)
                  senior.Bezugs = item.Where(x => x.SeniorID == senior.SeniorID).Select(x => new RptDatenblatt.Bezug
                  {
                      Beziehung = x.Beziehung,
                      Notiz = x.Notiz,
                      BPerson = bez_per.Where(y => y.BPersonID == x.BPersonID).FirstOrDefault()
                  }).ToList();
          }
        }
    }
}
