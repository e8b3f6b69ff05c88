using System.Runtime.CompilerServices;

namespace Ixletor.App;

/// <summary>The source path of the caller, handed to DataContext.GetUow as its tag.</summary>
public static class Debug
{
    public static string FindSourcePath([CallerFilePath] string path = "") => path;
}
