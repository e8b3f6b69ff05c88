using Microsoft.AspNetCore.Components;
using Ixletor.AppV.Components;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Services;

public static class IDialogServiceExtensions
{
    /// <summary>
    /// Opens component T as a dialog with default size and padding and no route values.
    /// </summary>
    public static Task<DialogResult> Show<T>(this IDialogService dm, DialogResult type)
        where T : ComponentBase
    {
        return dm.Show(new DialogComponentContent<T>(), type, false, "", "", false);
    }
   
    public static Task<DialogResult> Show(this IDialogService dm, string content, DialogResult type)
    {
        return dm.Show(new DialogTextContent(content), type, false, "", "", false);
    }
}
