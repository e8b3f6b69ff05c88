namespace Ixletor.App.Services;

/// <summary>
/// Holds a shutdown time, null while none is set.
/// </summary>
public class Deprecated
{
    /// <summary>
    /// Time of the shutdown
    /// </summary>
    public DateTime? ShutdownTime { get; set; }
}
