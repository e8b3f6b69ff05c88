/*
 * Declares a class with no members or behaviour.
 */
namespace Ixletor.App
{
    public class SaveStates
    {
    }
}
