/*
 * Shows modal dialogs above the page. DialogManager renders its ChildContent inside a
 * CascadingValue of itself, followed by one DialogHost that is handed the manager's own _dialogs
 * list. Show adds a DialogEntry to that list, refreshes the host and returns the entry's task.
 * DialogHost draws one DialogManagerDialog per entry. Every way of closing (the × button, a footer
 * button, or content calling IDialogCloseEventHandler.Close) ends in DialogManager.Close, which
 * removes the entry, refreshes the host and completes the task. Text content is drawn as text; a
 * DialogComponentContent<T> is drawn as component T, and that instance is stored in
 * content.Content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixletor.App.Components;

/// <summary>
/// Opens modal dialogs above the page: a text, or a component (DialogComponentContent&lt;T&gt;),
/// with the buttons given as DialogResult flags. The task ends with the button pressed, or with
/// the result the content passes to its cascading IDialogCloseEventHandler / DialogManagerDialog.
/// </summary>
public interface IDialogManager
{
    Task<DialogResult> Show(string text, DialogResult buttons = DialogResult.ok);

    Task<DialogResult> Show(DialogContent content, DialogResult buttons = DialogResult.none, bool fullscreen = false, string width = "", string height = "");

    Task<DialogResult> Show<TComponent>(DialogResult buttons) where TComponent : ComponentBase;
}

/// <summary>Lets dialog content close its dialog.</summary>
public interface IDialogCloseEventHandler
{
    void Close(DialogResult result);
}

/// <summary>One open dialog.</summary>
public class DialogEntry
{
    public required DialogContent Content { get; init; }
    public DialogResult Buttons { get; init; }
    public bool Fullscreen { get; init; }
    public string Width { get; init; } = "";
    public string Height { get; init; } = "";
    /// <summary>
    /// Completed by DialogManager.Close with TrySetResult, so a second close of the same entry is
    /// ignored instead of throwing.
    /// </summary>
    public TaskCompletionSource<DialogResult> Result { get; } = new();
}

/// <summary>Cascades itself as IDialogManager to its ChildContent and shows the open dialogs after it.</summary>
public class DialogManager : ComponentBase, IDialogManager
{
    /// <summary>
    /// Shared by reference with DialogHost.Dialogs. Entries render in list order, so a dialog
    /// opened from inside another comes after it in the markup.
    /// </summary>
    private readonly List<DialogEntry> _dialogs = new();
    /// <summary>
    /// Null until the first render captures the host. A Show before that only adds the entry, which
    /// appears once the host first renders with the list.
    /// </summary>
    private DialogHost? _host;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    public Task<DialogResult> Show(string text, DialogResult buttons = DialogResult.ok)
        => Show(new DialogTextContent(text), buttons);

    public Task<DialogResult> Show<TComponent>(DialogResult buttons) where TComponent : ComponentBase
        => Show(new DialogComponentContent<TComponent>(), buttons);

    public Task<DialogResult> Show(DialogContent content, DialogResult buttons = DialogResult.none, bool fullscreen = false, string width = "", string height = "")
    {
        var entry = new DialogEntry { Content = content, Buttons = buttons, Fullscreen = fullscreen, Width = width, Height = height };
        _dialogs.Add(entry);
        // Renders at once when called outside a render batch, so a component's instance is in
        // content.Content when Show returns.
        _host?.Refresh();
        return entry.Result.Task;
    }

    internal void Close(DialogEntry entry, DialogResult result)
    {
        // Removing and refreshing before completing the task means the dialog is already out of
        // the list when awaiting code resumes. Remove on an entry no longer in the list does
        // nothing.
        _dialogs.Remove(entry);
        _host?.Refresh();
        entry.Result.TrySetResult(result);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // IsFixed because the cascaded value is always this instance. DialogManagerDialog receives
        // it as its Manager.
        builder.OpenComponent<CascadingValue<DialogManager>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b =>
        {
            b.AddContent(4, ChildContent);
            // The host sits inside the cascade, after the child content, so every dialog it draws
            // can receive the manager.
            b.OpenComponent<DialogHost>(5);
            b.AddComponentParameter(6, "Dialogs", _dialogs);
            b.AddComponentReferenceCapture(7, h => _host = (DialogHost)h);
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

/// <summary>Renders the open dialogs; re-rendered alone when one opens or closes.</summary>
public class DialogHost : ComponentBase
{
    [Parameter] public List<DialogEntry> Dialogs { get; set; } = new();

    /// <summary>
    /// Rerenders only the host and its dialogs, not the manager's child content.
    /// </summary>
    internal void Refresh() => StateHasChanged();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Iterates a copy, so a Show or Close that changes the shared list during this render
        // cannot break the loop.
        foreach (var entry in Dialogs.ToList())
        {
            builder.OpenComponent<DialogManagerDialog>(0);
            // Keyed by entry, so closing one dialog keeps the component instances, and their
            // state, of the others.
            builder.SetKey(entry);
            builder.AddComponentParameter(1, "Entry", entry);
            builder.CloseComponent();
        }
    }
}

/// <summary>One modal dialog; cascades itself to its content as DialogManagerDialog and IDialogCloseEventHandler.</summary>
public class DialogManagerDialog : ComponentBase, IDialogCloseEventHandler
{
    /// <summary>
    /// Sets the order of the footer buttons. For example, noYes (16|8) shows "Nein" then "Ja", and
    /// cancelOk shows "Abbrechen" then "OK".
    /// </summary>
    private static readonly (DialogResult Result, string Text)[] ButtonTexts =
    [
        (DialogResult.no, "Nein"), (DialogResult.yes, "Ja"), (DialogResult.cancel, "Abbrechen"),
        (DialogResult.ok, "OK"), (DialogResult.close, "Schließen"),
    ];

    [CascadingParameter] public DialogManager Manager { get; set; } = null!;
    [Parameter] public DialogEntry Entry { get; set; } = null!;

    public void Close(DialogResult result) => Manager.Close(Entry, result);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "td-dialog-backdrop");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", Entry.Fullscreen ? "td-dialog td-dialog-full" : "td-dialog");
        // Only the sizes that are given are written: Width "600px" with Height "" gives
        // "width:600px;".
        var style = (string.IsNullOrEmpty(Entry.Width) ? "" : $"width:{Entry.Width};") + (string.IsNullOrEmpty(Entry.Height) ? "" : $"height:{Entry.Height};");
        builder.AddAttribute(4, "style", style);
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "class", "td-dialog-x");
        builder.AddAttribute(7, "title", "Schließen");
        // The × button closes with cancel, whatever Buttons holds.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => Close(DialogResult.cancel)));
        builder.AddContent(9, "×");
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "td-dialog-body");
        builder.OpenComponent<CascadingValue<DialogManagerDialog>>(12);
        builder.AddComponentParameter(13, "Value", this);
        builder.AddComponentParameter(14, "IsFixed", true);
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
        builder.CloseElement();

        // With none, no footer is drawn, and the content must close the dialog itself through the
        // cascaded IDialogCloseEventHandler, or the user uses the × button.
        if (Entry.Buttons != DialogResult.none)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "td-dialog-buttons");
            // A result is listed only when all its bits are in Buttons; Buttons ok (4) matches
            // only the OK entry.
            foreach (var (result, text) in ButtonTexts.Where(x => (Entry.Buttons & x.Result) == x.Result))
            {
                builder.OpenElement(22, "button");
                builder.SetKey(result);
                builder.AddAttribute(23, "class", "tdbtn1");
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create(this, () => Close(result)));
                builder.AddContent(25, text);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder b)
    {
        var content = Entry.Content;
        var type = content.GetType();
        // Walks up the base types, so a subclass of DialogComponentContent<T> also renders as
        // component T. Any other content takes the text branch.
        while (type != null && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DialogComponentContent<>)))
            type = type.BaseType;
        if (type == null)
        {
            b.OpenElement(30, "div");
            // pre-line keeps the line breaks of the text. A null Content renders an empty div.
            b.AddAttribute(31, "style", "white-space: pre-line");
            b.AddContent(32, content.Content?.ToString());
            b.CloseElement();
            return;
        }
        // Renders the type argument found above, without parameters.
        b.OpenComponent(33, type.GetGenericArguments()[0]);
        // Stores the rendered instance in content.Content, writing only when it differs; this is
        // how Show's caller reaches the instance.
        b.AddComponentReferenceCapture(34, c =>
        {
            if (!ReferenceEquals(content.Content, c))
                content.Content = c;
        });
        b.CloseComponent();
    }
}
