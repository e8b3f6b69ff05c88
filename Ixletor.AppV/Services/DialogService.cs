/*
 * Opens dialogs in the main app through IMainAppMessageService and waits until each closes.
 * ShowDialog sends a text or URL dialog message, records a Dialog holding a TaskCompletionSource
 * and awaits it; the message handler completes it when a DialogResultMsg with that id arrives.
 * Data passes through IMemoryCache under the dialog's Guid, which the dialog page finds in its
 * DialogId query parameter: Show<T1, T2> caches the input, GetOwnDialogData reads it,
 * CloseSelf<T1> stores a reply, and Show<T1, T2> reads it back after closing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Caching.Memory;
using Ixletor.AppV.Components;
using Ixletor.Shared.Messages;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Ixletor.AppV.Services;

public class DialogService : IDialogService
{
    private readonly IMainAppMessageService _mainAppMessageService;
    private readonly NavigationManager _navigationManager;
    private readonly IMemoryCache _memoryCache;

    /// <summary>
    /// Dialogs awaiting a result; entries are added after their show message is sent and removed
    /// once the result arrives.
    /// </summary>
    List<Dialog> Dialogs { get; } = new List<Dialog>();

    public DialogService(IMainAppMessageService mainAppMessageService, NavigationManager navigationManager, IMemoryCache memoryCache)
    {
        _navigationManager = navigationManager;
        _mainAppMessageService = mainAppMessageService;
        _mainAppMessageService.OnMessageReceived += MainAppMessageServiceOnOnMessageReceived;
        _memoryCache = memoryCache;
    }

    public async Task<DialogResult> Show(DialogContent dialogContent, DialogResult type, bool fullScreen = false, string width = "", string height = "", bool noPadding = false)
    {
        var result = await ShowDialog(dialogContent, type, Guid.NewGuid(), fullScreen, width, height, noPadding);
        return result;
    }

    public async Task<Tuple<DialogResult, T2>> Show<T1, T2>(DialogContent dialogContent, DialogResult type, T1 data, bool fullScreen = false, string width = "", string height = "", bool noPadding = false)
    {
        var dataId = Guid.NewGuid();
        // Input is cached for two minutes under the dialog id; a null input stores nothing, so
        // GetOwnDialogData in the dialog returns default.
        if (data != null)
            _memoryCache.Set(dataId, data, TimeSpan.FromMinutes(2));
        var result = await ShowDialog(dialogContent, type, dataId, fullScreen, width, height, noPadding);
        // The entry is the dialog's reply from CloseSelf<T1> or, if it stored none, the original
        // input, which comes back when it is also a T2; an expired entry or one of another type
        // gives default.
        var resultData = _memoryCache.Get(dataId);
        if (resultData != null && resultData is T2 cast)
            return new Tuple<DialogResult, T2>(result, cast);
        return new Tuple<DialogResult, T2>(result, default);
    }

    /// <summary>
    /// Takes the first DialogId query value of the current URL; a missing or unparsable value gives
    /// null.
    /// </summary>
    private Guid? GetDialogUidFromParam()
    {
        var uri = _navigationManager.ToAbsoluteUri(_navigationManager.Uri);
        if (Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(uri.Query).TryGetValue("DialogId", out var dialogId))
        {
            var uidString = dialogId.FirstOrDefault();
            if (Guid.TryParse(uidString, out var uid))
            {
               return uid;
            }
        }
        return default;
    }

    public T GetOwnDialogData<T>()
    {
        var uid = GetDialogUidFromParam();
        if(uid != null && _memoryCache.TryGetValue(uid, out var obj) && obj is T cast)
            return cast;
        return default;
    }

    public async Task CloseSelf(DialogResult result)
    {
        await _mainAppMessageService.SendMessage(new DialogCloseSelfMsg(result));
    }

    public async Task CloseSelf<T1>(DialogResult result, T1 data)
    {
        var uid = GetDialogUidFromParam();
        // Data is cached only if the current URL has a DialogId, while the close message, which
        // carries just the result, is sent either way.
        if(uid != null)
            _memoryCache.Set(uid, data, TimeSpan.FromMinutes(2));
        await _mainAppMessageService.SendMessage(new DialogCloseSelfMsg(result));
    }

    private async Task<DialogResult> ShowDialog(DialogContent dialogContent, DialogResult type, Guid guid, bool fullScreen = false, string width = "", string height = "", bool noPadding = false)
    {
        // Text content gets a fixed title, and an empty width or height is sent as null;
        // fullScreen and noPadding are not used here.
        if (dialogContent is DialogTextContent td && td != null)
        {
            Dialog dialog = new Dialog() { Id = guid, Closed = new TaskCompletionSource<DialogResult>() };
            var msg = new ShowTextDialogMsg(dialog.Id, "Titel", td.Content, type,
                string.IsNullOrEmpty(width) == false ? width : null,
                string.IsNullOrEmpty(height) == false ? height : null,
                false, false
            );
            
            await _mainAppMessageService.SendMessage(msg);
            Dialogs.Add(dialog);
            var result = await dialog.Closed.Task;
            Dialogs.Remove(dialog);
            return result;
        }
        var tp = dialogContent.GetType();
        // Only DialogComponentContent<T> is handled below; any other content, or a component with
        // no RouteAttribute, returns DialogResult.None without sending anything.
        if (tp.IsGenericType && tp.GetGenericTypeDefinition() == typeof(DialogComponentContent<>))
        {
            Type? componentType = tp.GetGenericArguments()[0];
            Microsoft.AspNetCore.Components.RouteAttribute attr = componentType!.GetCustomAttributes(typeof(RouteAttribute), true).FirstOrDefault() as RouteAttribute;
            if (attr != null)
            {
                var route = attr.Template;
                // The route template appended to BaseUri becomes the URL; instance fields of the
                // component, private ones included, supply placeholder values.
                var url = _navigationManager.BaseUri + route;
                var fields = componentType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                var properties = dialogContent.GetType().GetProperties();
                var param = properties.FirstOrDefault(x => x.Name == "Content");
                var contentInst = param?.GetValue(dialogContent);
                if (param != default(System.Reflection.PropertyInfo) &&
                    contentInst is { })
                {
                    // Each {name} or {name:type} placeholder takes the value, read from the
                    // Content object, of the field whose name contains <name>; e.g. x/{Id:int}
                    // with Id 5 gives x/5. A DateTime becomes yyyy-MM-dd and a null DateTime an
                    // empty string, while an unmatched name or other null keeps the placeholder.
                    url = System.Text.RegularExpressions.Regex.Replace(
                        url,
                        @"\{(?<name>[^:}]+)(?::(?<type>[^}]+))?\}",
                        (match) =>
                        {
                            var varName = match.Groups["name"].Value; // Variable zwischen {}
                            var fieldInfo = fields.FirstOrDefault(x => x.Name.Contains("<" + varName + ">"));
                            var valObj = fieldInfo?.GetValue(contentInst);
                           
                            if (fieldInfo != default(System.Reflection.FieldInfo))
                            {
                                if (fieldInfo.FieldType == typeof(DateTime?) || fieldInfo.FieldType == typeof(DateTime))
                                    return (valObj as DateTime?)?.ToString("yyyy-MM-dd") ?? string.Empty; ;
                            }

                            return valObj?.ToString() ?? match.Value;
                        }
                    );
                }



                // Same flow as the text case, but width, height, noPadding and fullScreen are all
                // forwarded.
                Dialog dialog = new Dialog() { Id = guid, Closed = new TaskCompletionSource<DialogResult>() };
                var msg = new ShowUrlDialogMsg(dialog.Id, url, type,
                    string.IsNullOrEmpty(width) == false ? width : null,
                    string.IsNullOrEmpty(height) == false ? height : null,
                    noPadding, fullScreen, false);
                await _mainAppMessageService.SendMessage(msg);
                Dialogs.Add(dialog);
                var result = await dialog.Closed.Task;
                Dialogs.Remove(dialog);

                return result;
            }

        }
        return DialogResult.None;
    }

    /// <summary>
    /// Completes the matching waiting dialog with the received result; a result for an id not in
    /// Dialogs is dropped.
    /// </summary>
    private void MainAppMessageServiceOnOnMessageReceived(object? sender, object e)
    {
        if (e is DialogResultMsg resultMsg)
        {
            var dialog = Dialogs.FirstOrDefault(x => x.Id == resultMsg.DialogId);
            dialog?.Closed.SetResult(resultMsg.Result);
        }
    }  
    
    private class Dialog
    {
        public Guid Id { get; init; }
        public TaskCompletionSource<DialogResult> Closed { get; init; }
    }
}
