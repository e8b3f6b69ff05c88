/*
 * Tests and splits SelectionMode flags for the senior, pfleger and address groups.
 */
namespace Ixletor.App;

public static class SelectionModeExtensions
{
	public static bool HasSenior(this SelectionMode s)
		=> (s & SelectionMode.SeniorSingle) != 0;
	public static bool HasAddress(this SelectionMode s)
		=> (s & SelectionMode.AddressSingle) != 0;

	public static bool HasPfleger(this SelectionMode s)
		=> (s & SelectionMode.PflegerSingle) != 0;

	/// <summary>
	/// Yields, in the order senior, pfleger, address, the part of s inside each group's Multiple
	/// mask. A group is included only when its Single bit is set.
	/// </summary>
	public static IEnumerable<SelectionMode> Split(this SelectionMode s)
	{
		if (s.HasSenior())
			yield return (s & SelectionMode.SeniorMultiple);
		if (s.HasPfleger())
			yield return (s & SelectionMode.PflegerMultiple);
		if (s.HasAddress())
			yield return (s & SelectionMode.AddressMultiple);
	}
}
