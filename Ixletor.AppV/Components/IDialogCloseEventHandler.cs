/*
 * Lets a dialog component be closed with a given DialogResult.
 */
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Components;

public interface IDialogCloseEventHandler
{
    void Close(DialogResult result);
}
