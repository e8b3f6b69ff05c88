/*
 * Connects this app to the main app by JSON messages: ReceivedMessage parses incoming text,
 * SendMessage passes objects out through the SendMessageToMainApp delegate, and
 * SendMessageToMainWithReturnMsg sends a request and awaits a reply matched by Guid in
 * _waitingMessages. Every parsed message except NavToMsg is raised through OnMessageReceived.
 * While SendMessageToMainApp is unset, sending does nothing and requests return default.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json;
using Ixletor.Shared.Messages;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Ixletor.AppV.Services;

public class MainAppMessageService : IMainAppMessageService
{
    private NavigationManager navigationManager;
    public MainAppMessageService(NavigationManager navigationManager)
    {
        this.navigationManager = navigationManager;
        _waitingMessages = new Dictionary<Guid, TaskCompletionSource<string>>();
    }

    public Func<object, Task> SendMessageToMainApp { get; set; }
    public event EventHandler<object> OnMessageReceived;

    private readonly Dictionary<Guid, TaskCompletionSource<string>> _waitingMessages;
    public void ReceivedMessage(string message)
    {
        // Invalid JSON throws from Parse; an object lacking either a type or a data property is
        // ignored.
        using var doc = JsonDocument.Parse(message);
        var root = doc.RootElement;

        if (root.ValueKind == JsonValueKind.Object &&
            root.TryGetProperty("type", out var typeProp) &&
            root.TryGetProperty("data", out var dataProp))
        {
            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

            // Known type names are deserialized with camelCase naming; any other name passes the
            // whole raw message string on as the event data.
            object data = typeProp.GetString() switch
            {
                nameof(ShowTextDialogMsg) => JsonSerializer.Deserialize<ShowTextDialogMsg>(dataProp.GetRawText(), options),
                nameof(ShowUrlDialogMsg) => JsonSerializer.Deserialize<ShowUrlDialogMsg>(dataProp.GetRawText(), options),
                nameof(DialogResultMsg) => JsonSerializer.Deserialize<DialogResultMsg>(dataProp.GetRawText(), options),
                nameof(NavToMsg) => JsonSerializer.Deserialize<NavToMsg>(dataProp.GetRawText(), options),
                nameof(SelectedAddrChangedMsg) => JsonSerializer.Deserialize<SelectedAddrChangedMsg>(dataProp.GetRawText(), options),
                nameof(SelectedSeniorChangedMsg) => JsonSerializer.Deserialize<SelectedSeniorChangedMsg>(dataProp.GetRawText(), options),
                nameof(ReturnDataMsg) => JsonSerializer.Deserialize<ReturnDataMsg>(dataProp.GetRawText(), options),
                _ => message
            };

            // Navigation is done here and not raised as an event.
            if (data is NavToMsg msg)
            {
                navigationManager.NavigateTo(msg.Url);
                return;
            }
            else if (data is ReturnDataMsg returnDataMsg && 
                     _waitingMessages.TryGetValue(returnDataMsg.Id, out var tcs))
            {
                // Completes the waiting request; the ReturnDataMsg is still raised as an event
                // afterwards.
                tcs.SetResult(returnDataMsg.JsonData);
            }
            OnMessageReceived?.Invoke(this, data);
        }
    }

    public async Task SendMessage(object data)
    {
        if (SendMessageToMainApp != null)
        {
            await SendMessageToMainApp.Invoke(data);
        }
    }

    public async Task<T?> SendMessageToMainWithReturnMsg<T>(object data)
    {
        if (SendMessageToMainApp != null)
        {
            var tcs = new TaskCompletionSource<string>();
            // The request travels inside a ReturnDataMsg with a new Guid, the type name and the
            // JSON of data; the reply must be a ReturnDataMsg with that Guid.
            var msg = new ReturnDataMsg(Guid.NewGuid(), data.GetType().Name, JsonSerializer.Serialize(data));
            _waitingMessages.Add(msg.Id, tcs);
            await SendMessageToMainApp.Invoke(msg);
            var json = await tcs.Task;
            _waitingMessages.Remove(msg.Id);
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    // Uses default options, not camelCase; an empty reply or one that fails to
                    // deserialize yields default.
                    return JsonSerializer.Deserialize<T>(json);
                }
                catch (Exception)
                {
                    return default;

                }
            }
        }
        return default;
    }
}
