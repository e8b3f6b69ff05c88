/*
 * Declares an empty class whose Execute method does nothing.
 */
namespace Ixletor.Server.Pages;

public class _Imports
{
    protected void Execute()
    {
    }
}
