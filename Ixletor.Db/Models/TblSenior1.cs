/*
 * Further personal data of a TblSenior row with the same SeniorId: birth data, previous address,
 * nationality, insurances, a note and a picture.
 */
namespace Ixletor.Db.Models;

public partial class TblSenior1
{
    public int SeniorId { get; set; }
    public string? Geschlecht { get; set; }
    public DateTime? Geburtsdatum { get; set; }
    public string? GeburtsName { get; set; }
    public string? GeburtsPlz { get; set; }
    public string? GeburtsOrt { get; set; }
    public string? GeburtsLand { get; set; }
    public string? VorherAnschrift { get; set; }
    public string? VorherPlz { get; set; }
    public string? VorherOrt { get; set; }
    public string? VorherLand { get; set; }
    public string? Staatsangehörigkeit { get; set; }
    public string? Versicherung1 { get; set; }
    public string? Versicherung2 { get; set; }
    public string? Versicherung2Bemerkung { get; set; }
    public string? Vnummer1 { get; set; }
    public string? Vnummer2 { get; set; }
    public string? Notiz { get; set; }
    /// <summary>
    /// Points to a TblBild; null means there is no picture, and Bild is then null as well.
    /// </summary>
    public int? BildId { get; set; }
    public virtual TblBild? Bild { get; set; }
}
