/*
 * A stored picture: its bytes are in Bild, and Status holds the owner kind (BildStatus).
 */
namespace Ixletor.Db.Models;

public partial class TblBild
{
    public int BildId { get; set; }
    public Guid BildGuid { get; set; }
    public byte[]? Bild { get; set; }
    public int? Status { get; set; }
    public string? Stichwort { get; set; }
}
