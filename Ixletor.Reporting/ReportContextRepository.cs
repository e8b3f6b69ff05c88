/*
 * Keeps report requests under random GUID tokens in one dictionary shared through dependency
 * injection: a caller first registers a query container with its data context, then later fetches
 * the rendered output by token. GetPdf looks the token up under a lock and opens a unit of work
 * from the stored data context. It then dispatches on the container's query case to the matching
 * report generator. Missing tokens, unhandled cases and generator exceptions all come back as an
 * empty stream. IsHtml reports whether a token's query case is RptVerlegung.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ixletor.Db.Services;
using Ixletor.Reporting.Queries;
using Ixletor.Reporting.Reports;
using Ixletor.Reporting.Reports.RptBelegungStatistik;
using Ixletor.Reporting.Reports.RptBelegungTag;

namespace Ixletor.Reporting;

public class ReportContextRepository
{
	private readonly ILogger _logger;

	/// <summary>
	/// The constructor replaces this initializer with the injected dictionary, so all repository
	/// instances work on one cache; every access locks on it because Dictionary is not thread-safe.
	/// </summary>
	private readonly Dictionary<string, (ReportQueryContainer container, DataContext dataContext)> _reportContextCache = new();
	private bool _removeFromCache;

	public ReportContextRepository(Dictionary<string, (ReportQueryContainer container, DataContext dataContext)> cache, ILogger<ReportContextRepository> logger)
	{
		_reportContextCache = cache;
		_logger = logger;
	}

	public string Register(ReportQueryContainer container, DataContext dataContext)
	{
		// Add throws on a duplicate key, which a fresh GUID avoids in practice.
		var token = $"{Guid.NewGuid()}";
		lock (_reportContextCache)
		{
			_reportContextCache.Add(token, (container, dataContext));
		}
		return token;
	}

	public bool IsHtml(string token)
	{
		lock (_reportContextCache)
		{
			// An unknown token gives false instead of throwing, and the lock keeps the check and
			// the read consistent with concurrent Register calls.
			return _reportContextCache.ContainsKey(token) && _reportContextCache[token].container.QueryCase == ReportQueryContainer.QueryOneofCase.RptVerlegung;
		}
	}

	public async Task<Stream> GetPdf(string token)
	{
		bool found;
		(ReportQueryContainer container, DataContext dataContext) context;
		// Only the lookup is locked; report generation below runs outside the lock, so other
		// callers can register or look up tokens meanwhile.
		lock (_reportContextCache)
		{
			found = _reportContextCache.TryGetValue(token, out context);
		}
		if (!found)
		{
			_logger.LogWarning($"Konnte token '{token}' nicht finden!");
			// Stream.Null is an empty stream, so callers get zero bytes rather than null.
			return Stream.Null;
		}

		// The unit of work is obtained before the try, so a failure here reaches the caller
		// instead of being logged and turned into an empty stream.
		UnitOfWork uow = await context.dataContext.GetUow();
		try
		{
			// Each case feeds its own sub-message and the unit of work to one generator.
			// RptSeniorGeburtstag serves two cases, one through GetReportMonat and one through
			// GetReportAlter. RptVerlegung passes its inner Query to RptSeniorDatenblatt. An unset
			// or unlisted case yields an empty stream.
			Stream? stream = context.container.QueryCase switch
			{
				ReportQueryContainer.QueryOneofCase.RptBezugspersonAdressliste => await RptBezugspersonAdressliste.GetReport(context.container.RptBezugspersonAdressliste, uow),
				ReportQueryContainer.QueryOneofCase.RptBezugspersonAdressliste2 => await RptBezugspersonAdressliste2.GetReport(context.container.RptBezugspersonAdressliste2, uow),
				ReportQueryContainer.QueryOneofCase.RptBezugspersonSenior => await RptBezugspersonSenior.GetReport(context.container.RptBezugspersonSenior, uow),
				ReportQueryContainer.QueryOneofCase.RptBezugspersonKontaktliste => await RptBezugspersonKontaktliste.GetReport(context.container.RptBezugspersonKontaktliste, uow),
				ReportQueryContainer.QueryOneofCase.RptSeniorListe => await RptSeniorListe.GetReport(context.container.RptSeniorListe, uow),
				ReportQueryContainer.QueryOneofCase.RptSeniorGeburtstag => await RptSeniorGeburtstag.GetReportMonat(context.container.RptSeniorGeburtstag, uow),
				ReportQueryContainer.QueryOneofCase.RptSeniorAlterGruppe => await RptSeniorGeburtstag.GetReportAlter(context.container.RptSeniorAlterGruppe, uow),
				ReportQueryContainer.QueryOneofCase.RptSeniorVersicherungListe => await RptSeniorVersicherung.GetReport(context.container.RptSeniorVersicherungListe, uow),
				ReportQueryContainer.QueryOneofCase.RptSeniorVersicherung => await RptSeniorVersicherung.GetReport(context.container.RptSeniorVersicherung, uow),
				ReportQueryContainer.QueryOneofCase.RptSeniorHilfsmittelListe => await RptSeniorHilfsmittelListe.GetReport(context.container.RptSeniorHilfsmittelListe, uow),
				ReportQueryContainer.QueryOneofCase.RptVerlegung => await RptSeniorDatenblatt.GetReport(context.container.RptVerlegung.Query, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungStatistik => await RptBelegungStatistik.GetReport(context.container.RptBelegungStatistik, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungTag => await RptBelegungTag.GetReport(context.container.RptBelegungTag, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungZuAbgang => await RptBelegungZuAbgang.GetReport(context.container.RptBelegungZuAbgang, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungListe => await RptBelegungListe.GetReport(context.container.RptBelegungListe, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungStation => await RptBelegungStation.GetReport(context.container.RptBelegungStation, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungPflegestufe => await RptBelegungPflegestufe.GetReport(context.container.RptBelegungPflegestufe, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungPflegestufeWechsel => await RptBelegungPflegestufeWechsel.GetReport(context.container.RptBelegungPflegestufeWechsel, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungStationZeitraum => await RptBelegungStationZeitraum.GetReport(context.container.RptBelegungStationZeitraum, uow),
				ReportQueryContainer.QueryOneofCase.RptBelegungAbwesenheit => await ReportHelper.GenerateReportA4Portrait(uow, context.container.RptBelegungAbwesenheit.Description, context.container.RptBelegungAbwesenheit, RptBelegungAbwesenheit.GetReportData, RptBelegungAbwesenheit.ComposeReport),
				_ => Stream.Null
			};

			if (_removeFromCache && stream is { Length: > 0 })
			{
				lock (_reportContextCache)
				{
					_reportContextCache.Remove(token);
				}
			}

			// The switch result is nullable, so a null from a generator becomes an empty stream.
			return stream ?? Stream.Null;
		}
		catch (Exception ex)
		{
			// Any exception is logged and swallowed: the caller sees only an empty stream, and the
			// token stays in the cache.
			_logger.LogError(ex, "An error occured during report creation!");
			return Stream.Null;
		}
	}
}
