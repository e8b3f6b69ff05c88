/*
 * Wires reporting into dependency injection so that every transient ReportContextRepository shares
 * one token cache, and sets the QuestPDF license once for the whole process.
 */
using System.Collections.Generic;
using Ixletor.Db.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuestPDF;
using QuestPDF.Infrastructure;
using Ixletor.Reporting;
using Ixletor.Reporting.Queries;

namespace Microsoft.Extensions.DependencyInjection;

public static class IxletorReportExtensions
{
	public static void AddIxletorReporting(this IServiceCollection services)
	{
		Dictionary<string, (ReportQueryContainer, DataContext)> cache = new();
		// Registered under its concrete dictionary type, which is exactly what the repository
		// constructor requests.
		services.AddSingleton(cache);
		services.TryAddSingleton<IHttpContextAccessor, HttpContextAccessor>();
		services.AddTransient<ReportContextRepository>();
		Settings.License = LicenseType.Professional;
	}
}
