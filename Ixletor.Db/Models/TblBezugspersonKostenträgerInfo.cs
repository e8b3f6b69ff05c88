/*
 * Kostenträger and bank data of one Bezugsperson. BPersonDetailView loads the first row whose
 * BpersonId matches, read without tracking.
 */
namespace Ixletor.Db.Models;

public partial class TblBezugspersonKostenträgerInfo
{
    /// <summary>
    /// When several rows share this id, the detail view uses only the first one.
    /// </summary>
    public int BpersonId { get; set; }
    public string? KontoId { get; set; }
    public string? Bank { get; set; }
    public string? Ktnummer { get; set; }
    public string? Uid { get; set; }
    public string? Code1 { get; set; }
    public string? Code2 { get; set; }
    public string? Iban { get; set; }
    public string? Bic { get; set; }
    public string? LsmandatReferenz { get; set; }
    public DateTime? LsmandatDatum { get; set; }
    public DateTime? LsmandatLetzterExport { get; set; }
}
