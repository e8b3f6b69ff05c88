/*
 * Builds a PDF room-occupancy report for the stations chosen in the query on its Vom day,
 * optionally listing each occupant's absences on that day. GetReport first calls loadData, which
 * refills the qryhtblStation table with the selected stations and then reads every non-imaginary
 * room of those stations with its occupant. When Abwesenheit is set, it also loads the absences
 * that overlap that day. It then lays out A4 pages with a header picture read from the database,
 * passes both lists to ComposeReport for the body, and returns the rendered PDF as a stream.
 */
using Dapper;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Services;

namespace Ixletor.Reporting.Reports;

public class RptBelegungStation
{
	/// <summary>
	/// One room of a selected station. Because of the outer joins and COALESCE in loadData,
	/// BelegungId and SeniorId stay null and Name is a single space when the room has no occupant
	/// on the day.
	/// </summary>
	private class BelegungStation
	{
		public string Zimmer { get; set; } = string.Empty;

		public string Station { get; set; } = string.Empty;

		public int? BelegungId { get; set; }

		public int? SeniorId { get; set; }

		public string Name { get; set; }
	}

	/// <summary>
	/// An absence whose period overlaps the report day, matched to rooms through SeniorId.
	/// </summary>
	private class BelegungAbwesenheit
	{
		public int SeniorId { get; set; }

		public DateTime VonDatum { get; set; }

		public DateTime BisDatum { get; set; }

		public string Beschreibung { get; set; }

		public string Bemerkung { get; set; }
	}

	public static async Task<Stream> GetReport(RptBelegungStationQuery query, UnitOfWork uow)
	{
		List<BelegungStation> data = await loadData(query, uow);
		// Starts as an empty list so that ComposeReport can filter it without a null check when
		// absences are not requested.
		List<BelegungAbwesenheit> abws = new List<BelegungAbwesenheit>();
		if (query.Abwesenheit)
		{
			abws = await loadBelegungStationAbw(uow, query);
		}
		// The header picture comes from a blob stored under the name Kopf.jpg and is reused in
		// every page header.
		Stream stream = await DBHelper.GetBlobFromDB("Kopf.jpg", uow);
		Image head_picture = Image.FromStream(stream);
		// GeneratePdf returns the finished bytes, and a MemoryStream built over them starts at
		// position zero, so callers can read it directly.
		MemoryStream result = new MemoryStream(Document.Create(delegate (IDocumentContainer container)
		{
			container.Page(delegate (PageDescriptor page)
			{
				page.Size(PageSizes.A4.Portrait());
				page.Margin(1f, Unit.Centimetre);
				page.PageColor(Colors.White);
				page.DefaultTextStyle((TextStyle x) => x.FontSize(10f).FontFamily("Arial"));
				page.Header().Table(delegate (TableDescriptor table)
				{
					table.ColumnsDefinition(delegate (TableColumnsDefinitionDescriptor columns)
					{
						// The description takes two thirds of the header width and the picture the
						// right third, at a fixed height of 2 cm.
						columns.RelativeColumn(2f);
						columns.RelativeColumn();
					});
					table.Cell().Text(query.Description);
					table.Cell().Height(2f, Unit.Centimetre).AlignRight()
						.Image(head_picture)
						.FitHeight();
				});
				page.Content().PaddingVertical(5f, Unit.Millimetre)
					.Column(delegate (ColumnDescriptor x)
					{
						x.Item().Element(delegate (IContainer c)
						{
							ComposeReport(c, data, query, abws);
						});
					});
				page.Footer().Row(delegate (RowDescriptor x)
				{
					x.RelativeItem().AlignLeft().Text(delegate (TextDescriptor i)
					{
						i.Span("Seite ");
						i.CurrentPageNumber();
						i.Span(" von ");
						i.TotalPages();
					});
					// Uses the long date pattern of the current culture, so it shows the print
					// day, not the report day Vom.
					x.RelativeItem().AlignRight().Text(DateTime.Today.ToString("D"));
				});
			});
		}).GeneratePdf());
		return result;
	}

	private static async Task<List<BelegungStation>> loadData(RptBelegungStationQuery query, UnitOfWork uow)
	{
		// The helper table must be refilled before the SELECT below, because that query joins
		// against qryhtblStation; the DELETE clears rows left from any earlier run.
		await uow.GetTdLock2<bool>(async delegate(DbConnection con)
		{
			DbCommand dbCommand = con.CreateCommand();
			dbCommand.CommandType = System.Data.CommandType.Text;
			dbCommand.CommandText = "DELETE qryhtblStation";
			await dbCommand.ExecuteNonQueryAsync();
			foreach (string item in query.Station)
			{
				dbCommand = con.CreateCommand();
				dbCommand.CommandType = System.Data.CommandType.Text;
				dbCommand.CommandText = "INSERT INTO qryhtblStation(Station) VALUES (@station)";
				DbParameter parameter = dbCommand.CreateParameter();
				parameter.ParameterName = "@station";
				parameter.Value = item ?? string.Empty;
				dbCommand.Parameters.Add(parameter);
				await dbCommand.ExecuteNonQueryAsync();
			}
			return true;
		}, null);
		// The inner join keeps only rooms of the selected stations, while the left joins keep
		// empty rooms with null occupant fields. The day is Vom's local calendar date in yyyyMMdd
		// form, and rooms flagged imaginaer are excluded.
		string strSQL = "SELECT z.Zimmer, h.Station, aktBel.BelegungID, aktBel.SeniorID, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS Name FROM dbo.qryhtblStation h INNER JOIN dbo.tblZimmer z ON h.Station = z.Station LEFT OUTER JOIN dbo.fnTdSeniorBelegung('" + query.Vom.ToDateTime().ToLocalTime().ToString("yyyyMMdd") + "') aktBel ON aktBel.Zimmer = z.Zimmer LEFT OUTER JOIN dbo.tblSenior s ON aktBel.SeniorID = s.SeniorID WHERE (z.imaginaer = 0)";
		object result = await uow.GetTdLock2((DbConnection con) => con.QueryAsync<dynamic>(strSQL, null, null, null, null), null);
		IEnumerable<dynamic> rows = (IEnumerable<dynamic>)result;
		if (rows != null)
		{
			// Each dynamic row is copied into a typed object; BelegungID and SeniorID can be null
			// for empty rooms, which is why those properties are nullable.
			return rows.Select(delegate(dynamic x)
			{
				dynamic zimmer = x.Zimmer;
				dynamic station = x.Station;
				dynamic belegungId = x.BelegungID;
				dynamic seniorId = x.SeniorID;
				return new BelegungStation
				{
					Zimmer = zimmer,
					Station = station,
					BelegungId = belegungId,
					SeniorId = seniorId,
					Name = x.Name
				};
			}).ToList();
		}
		return new List<BelegungStation>();
	}

	private static async Task<List<BelegungAbwesenheit>> loadBelegungStationAbw(UnitOfWork uow, RptBelegungStationQuery query)
	{
		// Selects absences whose lowest Status bit is set and whose period overlaps the report
		// day. A row is dropped only if it ended before the start of that day or begins after
		// 23:59 on it, so an absence running from the day before to the day after passes.
		string strSQL = "SELECT sa.SeniorID, sa.vonDatum, sa.bisDatum, sa.Beschreibung, sa.Bemerkung from tblSeniorAbwesenheit sa where not ('" + query.Vom.ToDateTime().ToLocalTime().ToString("yyyyMMdd") + "' > sa.bisDatum or '" + query.Vom.ToDateTime().ToLocalTime().ToString("yyyyMMdd") + " 23:59:00' < sa.vonDatum) and sa.Status & 1 = 1 ";
		object result = await uow.GetTdLock2((DbConnection con) => con.QueryAsync<dynamic>(strSQL, null, null, null, null), null);
		IEnumerable<dynamic> rows = (IEnumerable<dynamic>)result;
		if (rows != null)
		{
			return rows.Select(delegate(dynamic x)
			{
				dynamic seniorId = x.SeniorID;
				dynamic vonDatum = x.vonDatum;
				dynamic bisDatum = x.bisDatum;
				dynamic beschreibung = x.Beschreibung;
				return new BelegungAbwesenheit
				{
					SeniorId = seniorId,
					VonDatum = vonDatum,
					BisDatum = bisDatum,
					Beschreibung = beschreibung,
					Bemerkung = x.Bemerkung
				};
			}).ToList();
		}
		return new List<BelegungAbwesenheit>();
	}

	/// <summary>
	/// Lays out a title bar, then one five-column table with a bold heading row per station
	/// followed by that station's rooms, sorted by the Zimmer text.
	/// </summary>
	private static void ComposeReport(IContainer container, List<BelegungStation> data, RptBelegungStationQuery query, List<BelegungAbwesenheit> abwesenheiten)
	{
		container.Column(delegate (ColumnDescriptor x)
		{
			x.Item().Background(Colors.Grey.Lighten3).Padding(1f, Unit.Point)
				.Table(delegate (TableDescriptor table)
				{
					table.ColumnsDefinition(delegate (TableColumnsDefinitionDescriptor coldef)
					{
						coldef.RelativeColumn();
					});
					table.Cell().Text("ZIMMERBELEGUNG:").Bold()
						.FontSize(12f);
				});
			// Stations appear once each, in the order they first occur in the query result.
			List<string> stationen = data.Select((BelegungStation c) => c.Station).Distinct().ToList();
			x.Item().Table(delegate (TableDescriptor table)
			{
				table.ColumnsDefinition(delegate (TableColumnsDefinitionDescriptor coldef)
				{
					// Column one is a 4 mm indent; columns two and four hold room numbers, and
					// columns three and five hold names or, with absences, the absence list.
					coldef.ConstantColumn(4f, Unit.Millimetre);
					coldef.ConstantColumn(20f, Unit.Millimetre);
					coldef.ConstantColumn(60f, Unit.Millimetre);
					coldef.ConstantColumn(20f, Unit.Millimetre);
					coldef.ConstantColumn(60f, Unit.Millimetre);
				});
				foreach (string station in stationen)
				{
					table.Cell().ColumnSpan(5u).PaddingTop(4f, Unit.Point)
						.Text(station)
						.Bold();
					List<BelegungStation> zimmerListe = data.Where((BelegungStation z) => z.Station == station).OrderBy((BelegungStation y) => y.Zimmer)
						.ToList();
					// cellCount counts the columns filled after the indent cell. Without absences
					// each room adds 2, so two rooms share a row (columns 2–3 and 4–5) before the
					// count reaches 4; with absences each room adds 4 and takes a whole row.
					int cellCount = 0;
					// Empty indent cell in column one of the station's first room row.
					table.Cell();
					foreach (BelegungStation entry in zimmerListe)
					{
						table.Cell().Text(entry.Zimmer);
						table.Cell().Text(entry.Name);
						cellCount += 2;
						if (query.Abwesenheit)
						{
							table.Cell().ColumnSpan(2u).Column(delegate (ColumnDescriptor col)
							{
								col.Item().Table(delegate (TableDescriptor subtable)
								{
									subtable.ColumnsDefinition(delegate (TableColumnsDefinitionDescriptor coldef)
									{
										coldef.ConstantColumn(32f, Unit.Millimetre);
										coldef.ConstantColumn(18f, Unit.Millimetre);
										coldef.RelativeColumn();
									});
									// Empty rooms have a null SeniorId, which never equals an int,
									// so they get an empty subtable.
									List<BelegungAbwesenheit> seniorAbwesenheiten = (from abw in abwesenheiten
										where abw.SeniorId == entry.SeniorId
										select abw).ToList();
									foreach (BelegungAbwesenheit item in seniorAbwesenheiten)
									{
										subtable.Cell().Text($"{item.VonDatum:dd.MM.yyyy} - {item.BisDatum:dd.MM.yyyy}").FontSize(8f);
										// Empty cell that keeps the 18 mm gap between the date
										// range and the description.
										subtable.Cell();
										subtable.Cell().Text(item.Beschreibung).FontSize(8f);
									}
								});
							});
							cellCount += 2;
						}
						// Once a row is full, an empty indent cell starts the next one, so room
						// numbers stay in columns two and four.
						if (cellCount >= 4)
						{
							table.Cell();
							cellCount = 0;
						}
					}
				}
			});
		});
	}
}
