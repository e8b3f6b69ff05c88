namespace Ixletor.AppV;

/// <summary>
/// Bit tests on SelectionMode for the senior, address and pfleger groups, each checking its Single
/// flag.
/// </summary>
public static class SelectionModeExtensions
{
    public static bool HasSenior(this SelectionMode s) => (s & SelectionMode.SeniorSingle) != 0;
    public static bool HasAddress(this SelectionMode s) => (s & SelectionMode.AddressSingle) != 0;
    public static bool HasPfleger(this SelectionMode s) => (s & SelectionMode.PflegerSingle) != 0;

    /// <summary>
    /// Yields in fixed order senior, pfleger, address. A group yields only when its Single bit is
    /// set, as its bits from the value masked with that group's Multiple flags.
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
