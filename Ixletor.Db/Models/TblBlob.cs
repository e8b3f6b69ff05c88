namespace Ixletor.Db.Models;

public partial class TblBlob
{
    public string? Bezeichnung { get; set; }
    /// <summary>The stored bytes as text, one character per byte (code page 1252).</summary>
    public string? Blob { get; set; }
}
