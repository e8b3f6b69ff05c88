/*
 * Maps a room row: its name, an optional station with its navigation, the Imaginaer flag, and its
 * stays.
 */
namespace Ixletor.Db.Models;

public partial class TblZimmer
{
    public string Zimmer { get; set; } = null!;
    public string? Station { get; set; }
    public bool Imaginaer { get; set; }
    public virtual TblStation? StationNavigation { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new room's stays are never null.
    /// </summary>
    public virtual ICollection<TblSeniorBelegung> TblSeniorBelegungs { get; set; } = new List<TblSeniorBelegung>();
}
