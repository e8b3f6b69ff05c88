/*
 * Declares an empty SaveStates type.
 */
namespace Ixletor.AppV;

public class SaveStates
{
}
