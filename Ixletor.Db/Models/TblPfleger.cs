/*
 * Holds one Pfleger row: PflegerId, name fields, the Status bit set and a nullable TdIdentityId.
 */
namespace Ixletor.Db.Models;

public partial class TblPfleger
{
    public int PflegerId { get; set; }
    public string? Nachname { get; set; }
    public string? Vorname { get; set; }
    /// <summary>Bit set, as on tblSenior: 2 = ausgeblendet.</summary>
    public short? Status { get; set; }
    public int? TdIdentityId { get; set; }
}
