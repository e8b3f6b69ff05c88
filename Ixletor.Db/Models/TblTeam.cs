namespace Ixletor.Db.Models;

public partial class TblTeam
{
    /// <summary>Nullable as the team table declares it; every row the screens list has one.</summary>
    public int? TeamId { get; set; }
    public string? Teamname { get; set; }
}
