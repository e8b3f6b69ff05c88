/*
 * Lookup row pairing a non-null Land with an optional Bezeichnung.
 */
namespace Ixletor.Db.Models;

public partial class TblLand
{
    public string Land { get; set; } = null!;
    public string? Bezeichnung { get; set; }
}
