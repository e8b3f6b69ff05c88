/*
 * Holds one nullable ShutdownTime, which stays null until a caller sets it.
 */
namespace Ixletor.AppV.Services;

public class Deprecated
{
    public DateTime? ShutdownTime { get; set; }
}
