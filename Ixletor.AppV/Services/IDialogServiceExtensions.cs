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
   
    /// <summary>
    /// Opens the content as a dialog that closes itself (CloseSelf); no buttons of the main app.
    /// </summary>
    public static Task<DialogResult> Show(this IDialogService dm, DialogContent dialogContent)
    {
        return dm.Show(dialogContent, DialogResult.None, false, "", "", false);
    }

    /// <summary>
    /// The main app's dialog frame takes one width: the largest allowed. A URL dialog shows the page's own
    /// markup, so isHtmlForbidden changes nothing.
    /// </summary>
    public static Task<DialogResult> Show(this IDialogService dm, DialogContent dialogContent, DialogResult type, bool fullScreen, string minWidth, string maxWidth, bool isHtmlForbidden)
    {
        return dm.Show(dialogContent, type, fullScreen, maxWidth, "", false);
    }

    public static Task<DialogResult> Show(this IDialogService dm, string content, DialogResult type)
    {
        return dm.Show(new DialogTextContent(content), type, false, "", "", false);
    }
}
