/*
 * Wraps dialog content as either a component instance or a plain string behind a common base. The
 * base's Content setter calls an AfterSetContent hook on every assignment. The component variant
 * uses that hook to run its Configuration action on each newly assigned instance.
 */
using Microsoft.AspNetCore.Components;

namespace Ixletor.App.Components;

public class DialogComponentContent<T> : DialogContent where T : ComponentBase
{
    /// <summary>
    /// Casting throws if the base holds a different type, and returns null while nothing is set.
    /// </summary>
    public new T Content => (T)base.Content;

    public Action<T>? Configuration { get; init; }

    protected override void AfterSetContent()
    {
        Configuration?.Invoke(Content);
    }
}

public class DialogTextContent : DialogContent
{
    public DialogTextContent(string content)
    {
        base.Content = content;
    }

    public new string Content { get => (string)base.Content; }
}

public abstract class DialogContent
{
    private object? _content;

    public object? Content { 
        get { return _content; }
        set { _content = value; AfterSetContent(); }
    }

    protected virtual void AfterSetContent()
    {
    }
}
