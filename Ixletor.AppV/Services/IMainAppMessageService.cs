/*
 * Exchanges messages with the main app, raising an event for incoming messages and awaiting typed
 * replies.
 */
namespace Ixletor.AppV.Services;
public interface IMainAppMessageService
{
    event EventHandler<object> OnMessageReceived;
    Task SendMessage(object message);
    Task<T> SendMessageToMainWithReturnMsg<T>(object data);
}
