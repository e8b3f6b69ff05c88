/*
 * Renders a text input bound to a string value. It is either a plain input linked to a datalist of
 * suggestions or, when RestrictToList is set, a typeahead child component fed the same list. Every
 * parameter pass copies Value into the current value. Edits from either branch go through
 * CurrentValue, which raises ValueChanged and notifies the edit context. ShouldRender limits
 * rendering to the first pass, so the chosen branch and its markup are built once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace Ixletor.AppV.Components;
public class InputDataList : Microsoft.AspNetCore.Components.ComponentBase
{
    [Parameter] public IEnumerable<string> DataList { get; set; }
    [Parameter] public string Placeholder { get; set; } = string.Empty;
    [Parameter]
    public bool ShowDropdown { get; set; } = false;
    /// <summary>
    /// Eight hex characters of a fresh GUID give each instance its own datalist id, such as
    /// "idl-1a2b3c4d", so the input's list attribute finds the right element when several instances
    /// share a page.
    /// </summary>
    private string _uid = Guid.NewGuid().ToString("N").Substring(0, 8);

    private Dictionary<string, object> InputAttributes { get; set; } = new Dictionary<string, object>
    {
        {"autocomplete","off" }
    };
    [Parameter]
    public bool RestrictToList { get; set; }
    [Parameter] public bool showDropDownOnClick { get; set; }
    [Parameter] public bool Disabled { get; set; } = false;

    [Parameter] public string? Value { get; set; }
    private string? _currentValue;
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }
    [CascadingParameter] private EditContext? CascadedEditContext { get; set; }
    protected EditContext? EditContext { get; set; }
    protected internal FieldIdentifier FieldIdentifier { get; set; }
    private string CurrentValue
    {
        get => _currentValue!;
        set
        {
            // Equal values are ignored, so rewriting the same text raises no event; ValueChanged
            // is started without being awaited.
            if (_currentValue != value)
            {
                _currentValue = value;
                ValueChanged.InvokeAsync(value);
                EditContext?.NotifyFieldChanged(FieldIdentifier);
                StateHasChanged();
            }
        }
    }
    private bool AllowCustom => !RestrictToList;
    /// <summary>
    /// Returning false limits the component to its first render; later parameter updates and the
    /// StateHasChanged call in CurrentValue do not rebuild the markup.
    /// </summary>
    protected override bool ShouldRender() => false;

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);
        // The cascaded context is adopted only while EditContext is still unset, so once one is
        // held it is kept even if a different context cascades later. The field identifier is
        // rebuilt from ValueExpression on every pass.
        if (EditContext is not null || CascadedEditContext is not null)
        {
            FieldIdentifier = FieldIdentifier.Create(ValueExpression!);
            if (EditContext is null)
                EditContext = CascadedEditContext;
        }
        // Copying Value directly bypasses CurrentValue, so a value arriving from the parent never
        // raises ValueChanged back.
        _currentValue = Value;
        return base.SetParametersAsync(ParameterView.Empty);
    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (RestrictToList)
        {
            __builder.OpenElement(0, "div");
            // The generated helper creates the typeahead child with DataList, the unmatched
            // attributes, the current value, a callback that writes back through CurrentValue and
            // an expression naming CurrentValue.
            __Blazor.Ixletor.AppV.Components.InputDataList.TypeInference.CreateTypeaheadInputText_0(__builder, 1, 2, DataList, 3, AdditionalAttributes, 4, CurrentValue, 5, EventCallback.Factory.Create(this, __value => CurrentValue = __value), 6, () => CurrentValue);
            __builder.CloseElement();
        }
        else
        {
            // Placeholder and Disabled are applied only in this branch.
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "w-full");
            __builder.OpenElement(9, "input");
            __builder.AddAttribute(10, "class", "td-input");
            __builder.AddAttribute(11, "list", "idl-" + _uid);
            __builder.AddAttribute(12, "disabled", Disabled);
            __builder.AddAttribute(13, "placeholder", Placeholder);
            __builder.AddMultipleAttributes(14, AdditionalAttributes);
            __builder.AddAttribute(15, "value", BindConverter.FormatValue(CurrentValue));
            __builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder<string>(this, __value => CurrentValue = __value, CurrentValue));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.AddMarkupContent(17, "\n        ");
            __builder.OpenElement(18, "datalist");
            __builder.AddAttribute(19, "id", "idl-" + _uid);
            // A null DataList renders an empty datalist.
            foreach (string item in DataList ?? Array.Empty<string>())
            {
                __builder.OpenElement(20, "option");
                __builder.AddAttribute(21, "value", item);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
