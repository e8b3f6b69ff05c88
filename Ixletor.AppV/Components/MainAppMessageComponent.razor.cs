/*
 * Relays messages between this app and a parent window through a JavaScript module. After the
 * first interactive render it points the message service's send delegate at sendMessage and loads
 * the module. It then hands the module a .NET reference and registers a listener restricted to the
 * configured MainApp:Origin. Incoming messages come back through GotMessage into the service, and
 * disposal undoes both links.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Text.Json;
using Ixletor.AppV.Services;

namespace Ixletor.AppV.Components;

[MainAppMessageComponent.ServerRenderMode]
public class MainAppMessageComponent : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private IMainAppMessageService MainAppMessageService { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }

    private IJSObjectReference? module;
    private DotNetObjectReference<MainAppMessageComponent>? dotNetHelper;

    protected override async Task OnAfterRenderAsync(bool firstRender )
    {
        if(firstRender)
        {
            // Only the concrete service type exposes the send delegate, so with any other
            // implementation outgoing messages are not wired up.
            if (MainAppMessageService is MainAppMessageService service )
            {
                service.SendMessageToMainApp = sendMessage;
            }
            module = await JS.InvokeAsync<IJSObjectReference>("import", "./Components/MainAppMessageComponent.js");
            dotNetHelper = DotNetObjectReference.Create(this);
            await module.InvokeVoidAsync("MessageHelpers.setDotNetHelper", dotNetHelper);
            await module.InvokeVoidAsync("MessageHelpers.registerGotMessage");
            await module.InvokeVoidAsync("MessageHelpers.addMessageListener", Configuration.GetValue<string>("MainApp:Origin"));
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Called from the module; the returned flag tells the script whether a concrete service took
    /// the message.
    /// </summary>
    [JSInvokable]
    public Task<bool> GotMessage(string message)
    {
        Console.WriteLine("Got Message:" + message);
        if ( MainAppMessageService is MainAppMessageService service)
        {
            service.ReceivedMessage(message);
            return Task.FromResult(true);
        }
        else
        return Task.FromResult<bool>(false);
    }

    public async Task sendMessage( object message )
    {
        // The payload is wrapped with the runtime type name and a Unix timestamp in milliseconds,
        // and camel-case naming also applies to the properties of the nested data object.
        var messageerg = new { type = message.GetType().Name, data = message, timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };
        var messageRaw = JsonSerializer.Serialize(messageerg, options);
        // Before the module has loaded, a message is serialized and then dropped.
        if (module is not null)
        {
            await module!.InvokeVoidAsync("MessageHelpers.sendMessageToParent", messageRaw);
        }        
    }

    public async ValueTask DisposeAsync()
    {
        if (module is not null)
        {
            // When the circuit is already gone, the JavaScript calls fail with a disconnect
            // exception, which is ignored so disposal still detaches the service delegate below.
            try
            {
                await module.InvokeVoidAsync("MessageHelpers.clearDotNetHelper");
                await module.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
            }
           
        }
        if (MainAppMessageService is MainAppMessageService service)
        {
            service.SendMessageToMainApp = null;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<div class=\"hidden\">a</div>");
    }

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The false argument turns off prerendering, so the component renders only in the
        /// interactive server circuit, where JavaScript interop is available.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
