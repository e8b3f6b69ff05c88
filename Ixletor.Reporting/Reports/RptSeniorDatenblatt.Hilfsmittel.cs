/*
 * Loads the aids recorded for a set of seniors in one query, together with the names of the linked
 * contact person and carer, and attaches them to the matching Senior objects as report rows.
 */
using Dapper;
using Google.Protobuf.Collections;
using QuestPDF;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Ixletor.Db.Entities;
using Ixletor.Db.Services;
using Ixletor.Db.Static;
using Ixletor.Db.XmlQueries;
using Ixletor.Reporting.Reports;
using Ixletor.Reporting.Reports.RptDatenblatt;

namespace Ixletor.Reporting.Reports
{
	public static partial class RptSeniorDatenblatt
	{
		private static async Task loadSeniorHilfsmittel(RepeatedField<int> ids, UnitOfWork uow, List<Senior> seniors)
		{
			// Left joins keep aids that have no contact person or carer, and each name is built as
			// last name, a space, then first name when a last name is present.
			string strSQL =
				"""
				select tblSeniorHilfsmittel.*,
				    case when len(coalesce(b.Nachname,''))>0 then b.Nachname + ' ' end + coalesce(b.Vorname,'') as BName,
				    case when len(coalesce(p.Nachname,''))>0 then p.Nachname + ' ' end + coalesce(p.Vorname,'') as PName
				    from tblSeniorHilfsmittel
				    left join tblBezugspersonen b ON tblSeniorHilfsmittel.BPersonID = b.BPersonID
				    left join tblPfleger p ON tblSeniorHilfsmittel.PflegerID = p.PflegerID
					where tblSeniorHilfsmittel.SeniorID IN (0
				""";
			// The IN list starts with 0, so an empty ids collection still yields valid SQL; each
			// id is appended as an integer literal.
			foreach (int k in ids)
			{
				strSQL += $", {k}";
			}
			strSQL += ")";
			var ret = uow.GetTdLock2(async (c) =>
			{
				var items = await c.QueryAsync(strSQL);
				// With no rows at all, no senior's Hilfsmittel list is changed.
				if (!items.Any())
				{
					return false;
				}
				foreach (var senior in seniors)
				{
					// Rows are matched by SeniorID, so a senior without rows gets an empty list:
					// for ids 3 and 5 with rows only for 3, senior 5 gets zero entries.
					senior.Hilfsmittel = items.Where(x => x.SeniorID == senior.SeniorID).Select(x => new RptDatenblatt.Hilfsmittel
					{
						Bezeichnung = x.Bezeichnung,
						Bezeichnung2 = x.Bezeichnung2,
						Bemerkung = x.Bemerkung,
						BName = x.BName,
						PName = x.PName,
						erhalten = x.erhaltenDatum,
						retour = x.retourDatum
					}).ToList();
				}
				return true;
			});
			// The method finishes only after the query and the assignments have run.
			await ret;
		}
	}
}
