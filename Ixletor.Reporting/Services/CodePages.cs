using System.Runtime.CompilerServices;
using System.Text;

namespace Ixletor.Reporting.Services;

/// <summary>
/// DBHelper turns blob text back into bytes with code page 1252, which .NET only knows once the
/// code-pages provider is registered; this runs when the assembly is loaded.
/// </summary>
internal static class CodePages
{
#pragma warning disable CA2255 // a library that needs the provider before any caller can register it
    [ModuleInitializer]
    internal static void Register() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
}
