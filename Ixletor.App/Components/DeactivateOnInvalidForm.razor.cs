/*
 * Greys out its child content and blocks pointer input on it while the shared validator reports
 * invalid data. It also merges any style attribute passed by the caller into one inline style
 * string. It listens to the validator's PropertyChanged and, when a form's EditContext cascades
 * in, to that form's validation-state changes. Both events feed the same recomputation, which then
 * schedules a re-render. Dispose removes the handlers that OnInitialized attached.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public partial class DeactivateOnInvalidForm : ComponentBase, IDisposable
{
    [Inject]
    private DataContext dataContext { get; set; } = default!;
    [CascadingParameter] 
    EditContext? editContext { get; set; }
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Unmatched attributes land here; only a key equal to "style", compared case-insensitively, is
    /// merged into the computed style.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? InputAttributes { get; set; }


    /// <summary>
    /// Stays empty until the first event fires, so the content renders ungreyed until then.
    /// </summary>
    private string style = string.Empty;

    protected override void OnInitialized()
    {
        if (dataContext != null)
        {
            dataContext.Validator.PropertyChanged += DataContext_PropertyChanged;
        }
        // The form's own messages are written after the shared validator has reported, so the
        // greying is weighed again when they change.
        if (editContext != null)
            editContext.OnValidationStateChanged += EditContext_OnValidationStateChanged;
        base.OnInitialized();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }

    private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        List<string> styles = new List<string>();
        // With an EditContext present, greying needs the validator to be invalid and the form to
        // hold no messages of its own; e.g. an invalid validator plus one form message gives
        // false, and the content stays active.
        bool invalid = (editContext == null && dataContext.Validator.IsInvalid) ||
            (editContext != null && (dataContext.Validator.IsInvalid && editContext.GetValidationMessages().Any() == false));
        if (invalid)
        {
            styles.Add("pointer-events: none;");
            styles.Add("opacity: 40%;");
        }
        if (InputAttributes != null)
        {
            styles.AddRange(InputAttributes.Where(x => string.Equals(x.Key, "style", StringComparison.OrdinalIgnoreCase)).Select(x => $"{x.Value}"));
        }
        style = string.Join(" ", styles);
        // Events can arrive outside the renderer's synchronization context, so the re-render is
        // dispatched through InvokeAsync.
        InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    /// <summary>
    /// Reuses the validator handler so both sources share one recomputation path.
    /// </summary>
    private void EditContext_OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e)
        => DataContext_PropertyChanged(this, new PropertyChangedEventArgs(nameof(editContext)));

    public void Dispose()
    {
        if (editContext != null)
            editContext.OnValidationStateChanged -= EditContext_OnValidationStateChanged;
        if (dataContext != null)
        {
            dataContext.Validator.PropertyChanged -= DataContext_PropertyChanged;
        }
    }
}
