/*
 * A WertText under a CtlName for one SeniorId, spanning VonDatum to BisDatum, entered on
 * EintragAm.
 */
namespace Ixletor.Db.Models;

public partial class TblSenior2
{
    public int Senior2Id { get; set; }
    public int SeniorId { get; set; }
    public string? CtlName { get; set; }
    public string? WertText { get; set; }
    public DateTime VonDatum { get; set; }
    public DateTime BisDatum { get; set; }
    public DateTime EintragAm { get; set; }
    public int? PflegerId { get; set; }
}
