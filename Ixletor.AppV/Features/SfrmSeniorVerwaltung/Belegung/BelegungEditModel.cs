/*
 * Wraps one occupancy record for editing: each editable property reads and writes the record's own
 * field, and the active entries passed in beside it are kept for later reads.
 */
namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Belegung;

public class BelegungEditModel
{
	/// <summary>
	/// Every property below goes through this field and no other state is held, so an edit shows up
	/// on Entity at once.
	/// </summary>
	private readonly Ixletor.Db.Models.TblSeniorBelegung _entity;

	public BelegungEditModel(
		Ixletor.Db.Models.TblSeniorBelegung entity,
		System.Collections.Generic.IEnumerable<Ixletor.Db.Models.TblSeniorBelegung> allActive)
	{
		_entity = entity;
		AllActiveEntries = allActive;
	}

	public Ixletor.Db.Models.TblSeniorBelegung Entity => _entity;

	/// <summary>
	/// Stored as passed and never enumerated here, so a deferred sequence is evaluated only when a
	/// caller reads it.
	/// </summary>
	public System.Collections.Generic.IEnumerable<Ixletor.Db.Models.TblSeniorBelegung> AllActiveEntries { get; }

	public string? Zimmer { get => _entity.Zimmer; set => _entity.Zimmer = value; }
	public System.DateTime VonDatum { get => _entity.VonDatum; set => _entity.VonDatum = value; }
	public System.DateTime BisDatum { get => _entity.BisDatum; set => _entity.BisDatum = value; }
	public string? AufnahmeArt { get => _entity.AufnahmeArt; set => _entity.AufnahmeArt = value; }
	public string? GrundEntlassung { get => _entity.GrundEntlassung; set => _entity.GrundEntlassung = value; }
	public string? AufnahmeNr { get => _entity.AufnahmeNr; set => _entity.AufnahmeNr = value; }
	public bool Abrechnung { get => _entity.Abrechnung; set => _entity.Abrechnung = value; }
}
