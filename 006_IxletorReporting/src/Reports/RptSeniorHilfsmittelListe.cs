using Dapper;
using Ixletor.Db;
using Ixletor.Reporting.Queries;
namespace Ixletor.Reporting.Reports;
/// <summary>
/// Holds no members yet, so no aids report can be built from this class.
/// </summary>
public static class RptSeniorHilfsmittelListe
{
}
