namespace Ixletor.Db.Models;

/// <summary>The staff master data that Ixletor.App's SfrmPflegerStammdaten edits (columns added by Schema/005_App.sql).</summary>
public partial class TblPfleger1
{
    public string? Personalnummer { get; set; }
    public DateTime? Geburtstag { get; set; }
    public string? Staatsbürgerschaft { get; set; }
    public DateTime? Dienstbeginn { get; set; }
    public string? Geschlecht { get; set; }
    public string? Versicherung1 { get; set; }
    public string? Familienstand { get; set; }
    public short? AnzKinder { get; set; }
    public string? AlterKinder { get; set; }
    public string? Notiz { get; set; }
}
