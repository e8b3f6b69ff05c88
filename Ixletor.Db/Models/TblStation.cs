/*
 * A Station with a non-null name, its Mandant, NormZimmer and the TblZimmer rows in TblZimmers.
 */
namespace Ixletor.Db.Models;

public partial class TblStation
{
    public string Station { get; set; } = null!;
    public string? Mandant { get; set; }
    public int? NormZimmer { get; set; }
    public virtual ICollection<TblZimmer> TblZimmers { get; set; } = new List<TblZimmer>();
}
