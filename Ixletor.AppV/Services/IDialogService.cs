/*
 * Shows dialogs and returns their DialogResult, with one overload that passes T1 data in and gets
 * T2 data back. The dialog being shown can read its own data and close itself, optionally
 * returning data.
 */
namespace Ixletor.AppV.Services;

using System.Threading.Tasks;
using Ixletor.AppV.Components;
using Ixletor.Shared.Messages;

public interface IDialogService
{
    Task<DialogResult> Show(DialogContent dialogContent, DialogResult type, bool fullScreen = false, string width="", string height="", bool noPadding = false);
    Task<System.Tuple<DialogResult, T2>> Show<T1, T2>(DialogContent dialogContent, DialogResult type, T1 data, bool fullScreen=false, string width="", string height="", bool noPadding = false);
    T GetOwnDialogData<T>();
    Task CloseSelf(DialogResult result);
    Task CloseSelf<T1>(DialogResult result, T1 data);
}
