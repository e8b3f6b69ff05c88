/*
 * Wraps child content in a div that is greyed out and ignores pointer input while the injected
 * validator reports an invalid state. OnInitialized subscribes to the validator's PropertyChanged
 * and Dispose removes the handler. Each notification rebuilds a style string and schedules a
 * re-render, and BuildRenderTree writes that style over the caller's unmatched attributes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Components;

public class DeactivateOnInvalidForm : ComponentBase, IDisposable
{
    [Inject] private DataContext dataContext { get; set; }
    [CascadingParameter] EditContext? editContext { get; set; }
    [Parameter]       public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)]public Dictionary<string, object?>? InputAttributes { get; set; }

    private string style = string.Empty;

    protected override void OnInitialized()
    {
        if(dataContext != null)
        {
            dataContext.Validator.PropertyChanged += DataContext_PropertyChanged;
        }
        base.OnInitialized();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }

    private void DataContext_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        var styleList = new List<string>();
        // && binds tighter than ||. Without a cascaded EditContext, IsInvalid alone decides. With
        // one, the div is greyed only while the EditContext itself has no validation messages.
        bool deactivate = editContext == null && dataContext.Validator.IsInvalid
                          || editContext != null && dataContext.Validator.IsInvalid && !editContext.GetValidationMessages().Any();

        if(deactivate)
        {
            styleList.Add("pointer-events: none;");
            styleList.Add("opacity: 40%;");
        }

        if(InputAttributes != null)
        {
            // A caller's style attribute is appended after the greying rules, because the combined
            // style is written after the spread attributes and takes the place of the caller's one.
            styleList.AddRange(InputAttributes
                              .Where(x => string.Equals(x.Key, "style", StringComparison.OrdinalIgnoreCase))
                              .Select(x => $"{x.Value}"));
        }

        // With no greying and no caller style the list is empty, so style becomes an empty string
        // and the render passes null for the style attribute.
        style = string.Join(" ", styleList);
        
        // The validator event can fire outside the renderer's synchronization context, so the
        // re-render is marshalled through InvokeAsync.
        InvokeAsync(() =>
        {
            this.StateHasChanged();
        });
    }

    public void Dispose()
    {
        if(dataContext != null)
        {
            dataContext.Validator.PropertyChanged -= DataContext_PropertyChanged;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, InputAttributes);
        builder.AddAttribute(2, "style", string.IsNullOrEmpty(style) ? null : style);
        if(ChildContent != null)
        {
            builder.AddContent(3, ChildContent);
        }
        builder.CloseElement();
    }
}
