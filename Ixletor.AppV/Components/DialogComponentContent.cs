/*
 * Holds a dialog's payload as a plain object and calls the AfterSetContent hook on every
 * assignment. The typed subclasses hide Content with a property that casts it to a component type
 * or to a string.
 */
using Microsoft.AspNetCore.Components;
namespace Ixletor.AppV.Components;

public abstract class DialogContent
{
    private object _content;

    public object Content
    {
        get => _content;
        set
        {
            _content = value; 
            AfterSetContent();
        }
    }

    protected virtual void AfterSetContent()
    {
    }
}

public class DialogComponentContent<T> : DialogContent
 where T : ComponentBase
{
    /// <summary>
    /// The getter casts the stored object to T, so content of another type throws
    /// InvalidCastException. init allows setting it only during object initialization.
    /// </summary>
    public new T Content { get => (T) base.Content; init => base.Content = value; }
}

public class DialogTextContent : DialogContent
{
    public DialogTextContent(string content)
    {
        // Assigning through the base property runs AfterSetContent during construction.
        base.Content = content;
    }

    public new string Content => (string) base.Content;
}
