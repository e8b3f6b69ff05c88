/*
 * An absence of a TblSenior row from VonDatum to BisDatum, with billing flags for the first and
 * last day. Status bit 1 marks it present, so deleting an absence only clears that bit.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixletor.Db.Models;

public partial class TblSeniorAbwesenheit
{
    public int AbwesenheitId { get; set; }
    public int SeniorId { get; set; }
    public int? PflegerId { get; set; }
    public DateTime VonDatum { get; set; }
    public DateTime BisDatum { get; set; }
    public string? Beschreibung { get; set; }
    public string? Bemerkung { get; set; }
    /// <summary>Bit 1 = vorhanden; a deleted absence keeps its row with bit 1 cleared.</summary>
    public short Status { get; set; }
    public bool AbrErsterTag { get; set; }
    public bool AbrLetzterTag { get; set; }
    public float? AbrDiffTag { get; set; }
    public DateTime? LetzteÄnderung { get; set; }

    /// <summary>
    /// Status 3 has bit 1 set and is not deleted; Status 2 or 0 is deleted. It is NotMapped, so
    /// database queries cannot filter on it.
    /// </summary>
    [NotMapped]
    public bool IsDeleted => (Status & 1) == 0;

    public virtual TblPfleger? Pfleger { get; set; }
}
