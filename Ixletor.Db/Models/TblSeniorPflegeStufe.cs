/*
 * One care-stage entry of a TblSenior row: the TblPflegeStufe from VonDatum, where BisDatum may be
 * null. It carries a Bemerkung and has the points per item in TblSeniorPflegeStufeDetails.
 */
namespace Ixletor.Db.Models;

public partial class TblSeniorPflegeStufe
{
    public int SeniorPflegeStufeId { get; set; }
    public int SeniorId { get; set; }
    public int PflegeStufeId { get; set; }
    public DateTime VonDatum { get; set; }
    public DateTime? BisDatum { get; set; }
    public int? PflegerId { get; set; }
    public int? EintragVon { get; set; }
    public DateTime? EintragAm { get; set; }
    public DateTime? LetzteÄnderung { get; set; }
    public string? Bemerkung { get; set; }

    public virtual TblPflegeStufe? PflegeStufe { get; set; }
    /// <summary>
    /// Pfleger and EintragVonNavigation are two separate TblPfleger references, paired with
    /// PflegerId and EintragVon.
    /// </summary>
    public virtual TblPfleger? Pfleger { get; set; }
    public virtual TblPfleger? EintragVonNavigation { get; set; }
    public virtual ICollection<TblSeniorPflegeStufeDetail> TblSeniorPflegeStufeDetails { get; set; } = new List<TblSeniorPflegeStufeDetail>();
}
