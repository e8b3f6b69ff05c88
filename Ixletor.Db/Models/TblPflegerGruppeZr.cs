namespace Ixletor.Db.Models;

/// <summary>Link of a Pfleger to a group with a period; the code reaches it only as a collection (key and columns are shadow properties).</summary>
public partial class TblPflegerGruppeZr
{
}
