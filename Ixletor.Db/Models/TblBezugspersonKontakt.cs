/*
 * One contact entry of a Bezugsperson: a Bezeichnung with its Kontakt text.
 */
namespace Ixletor.Db.Models;

public partial class TblBezugspersonKontakt
{
    public int BpersonId { get; set; }
    public string? Bezeichnung { get; set; }
    public string? Kontakt { get; set; }
}
