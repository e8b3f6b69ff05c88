/*
 * Membership row linking a PflegerId to a TeamId.
 */
namespace Ixletor.Db.Models;

public partial class TblPflegerTeam
{
    public int PflegerId { get; set; }
    public int TeamId { get; set; }
}
