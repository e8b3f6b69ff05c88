/*
 * Wraps a text input with a list of suggestions. When RestrictToList is set it renders a typeahead
 * fed by DataList; otherwise it renders a Fluent combobox that also accepts free text.
 * SetParametersAsync copies the parameters, seeds the private current value and resolves the edit
 * context. Both inner components write back through CurrentValue, whose setter raises ValueChanged
 * and notifies the edit context. The combobox branch also re-reads its text through script when it
 * loses focus.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Ixletor.App.Components;

public partial class InputDataList : ComponentBase
{

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    /// <summary>
    /// Backing field that SetParametersAsync writes directly, so an incoming Value does not echo
    /// back to the parent through ValueChanged.
    /// </summary>
    private string _currentValue = null!;
    /// <summary>
    /// Set only by the reference capture in the combobox branch, so it stays null when
    /// RestrictToList chose the typeahead.
    /// </summary>
    private FluentCombobox<string> ComboboxElement = null!;

    [Parameter] public IEnumerable<string> DataList { get; set; } = null!;
    [Parameter] public bool ShowDropdown { get; set; } = false;
    [Parameter] public bool RestrictToList { get; set; } = false;
    [Parameter] public bool showDropDownOnClick { get; set; } = false;

    [Parameter] public bool Disabled { get; set; } = false;

    [Parameter] public string Value { get; set; } = string.Empty;

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter] public Expression<Func<string>> ValueExpression { get; set; } = null!;

    // Demonstrates how you can collect unmatched values supplied to the component
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; } = null!;

    [Parameter]
    public string Placeholder { get; set; } = string.Empty;

    [CascadingParameter]
    private EditContext? CascadedEditContext { get; set; }

    /// <summary>
    /// Filled from the cascaded context the first time one is seen, and kept from then on.
    /// </summary>
    protected EditContext? EditContext { get; set; }

    /// <summary>
    /// Built from ValueExpression so that NotifyFieldChanged can name the model field that changed
    /// to the edit context.
    /// </summary>
    protected internal FieldIdentifier FieldIdentifier { get; set; }

    private string CurrentValue
    {
        get => _currentValue;
        set
        {
            // Only a real change goes on: the parent gets the value through ValueChanged without
            // awaiting it, the edit context (if any) is told the field changed, and a render is
            // requested. Assigning the same string again does nothing.
            if (_currentValue != value)
            {
                _currentValue = value;
                _ = ValueChanged.InvokeAsync(value);
                EditContext?.NotifyFieldChanged(FieldIdentifier);
                StateHasChanged();
            }
        }
    }

    private Dictionary<string, object> InputAttributes { get; set; } = new()
    {
        [ "autocomplete"] = "off"
    };

    /// <summary>
    /// True when free text is allowed, which is the case whenever the combobox branch is used.
    /// </summary>
    private bool AllowCustom => !RestrictToList;


    protected override bool ShouldRender()
    {
        // Returning false skips every render after the first, so the branch and attribute values
        // chosen in BuildRenderTree stay as first built.
        return false;
    }

    /// <summary>
    /// Reads the text straight from the combobox element through script when it loses focus.
    /// Comparing first avoids a second round of change notifications when the value is already
    /// current.
    /// </summary>
    private async Task SetCurrentValueFromCombobox(Microsoft.AspNetCore.Components.Web.FocusEventArgs args)
    {
        var t = await JSRuntime.InvokeAsync<string>("getValueFromFluentCombobox", ComboboxElement.Element);
        if (!t.Equals(CurrentValue))
            CurrentValue = t;
    }
    private async Task setValueOnCombobox(string text)
    {
        // Needed because the combobox is absent in the RestrictToList branch and before the first
        // render, when the script call would have no element to target.
        if (ComboboxElement != null)
        {
            await JSRuntime.InvokeAsync<string>("setValueOnFluentCombobox", ComboboxElement.Element, text);
        }
    }

    /// <summary>
    /// Takes over parameter handling: assigns the properties, resolves the field and the edit
    /// context, and copies Value into the backing field.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);
        if (EditContext is not null || CascadedEditContext is not null)
        {
            // FieldIdentifier can be null if the bind-Value attributes were
            // not used, which means ValueExpression is null.
            if (ValueExpression is not null)
                FieldIdentifier = FieldIdentifier.Create(ValueExpression);
            // Keeps an EditContext already set and only falls back to the cascaded one.
            EditContext ??= CascadedEditContext;
        }
        _currentValue = Value;
        // An empty ParameterView lets the base run its lifecycle without assigning the parameters
        // a second time.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    /// <summary>
    /// The two branches use separate sequence numbers (0 to 6 and 7 to 19), so the diff never
    /// mistakes one tree for the other.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (RestrictToList)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<TypeaheadInputText<string>>(1);
            builder.AddAttribute(2, nameof(TypeaheadInputText<string>.Data), DataList);
            builder.AddAttribute(3, nameof(TypeaheadInputText<string>.AdditionalAttributes), AdditionalAttributes);
            builder.AddAttribute(4, nameof(TypeaheadInputText<string>.CurrentValue), CurrentValue);
            builder.AddAttribute(5, nameof(TypeaheadInputText<string>.CurrentValueChanged),
                EventCallback.Factory.Create<string>(this, __value => CurrentValue = __value));
            builder.AddAttribute(6, nameof(TypeaheadInputText<string>.CurrentValueExpression),
                Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                    () => CurrentValue));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "w-full");
            builder.AddAttribute(9, "style", "--max-height: 20rem;");
            builder.OpenComponent<FluentCombobox<string>>(10);
            // When focus leaves the combobox, its text is read back through script, which catches
            // typed text that ValueChanged has not delivered.
            builder.AddAttribute(11, "onfocusout", 
                               EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, SetCurrentValueFromCombobox));
              builder.AddAttribute(12, nameof(FluentCombobox<string>.Disabled), Disabled);
              builder.AddAttribute(13, nameof(FluentCombobox<string>.Items), DataList);
              builder.AddAttribute(14, nameof(FluentCombobox<string>.Autocomplete), ComboboxAutocomplete.Both);
              builder.AddAttribute(15, nameof(FluentCombobox<string>.AdditionalAttributes), AdditionalAttributes);
              builder.AddAttribute(16, nameof(FluentCombobox<string>.Value), CurrentValue);
              builder.AddAttribute(17, nameof(FluentCombobox<string>.ValueChanged),
                              EventCallback.Factory.Create<string>(this, __value => CurrentValue = __value));
              builder.AddAttribute(18, nameof(FluentCombobox<string>.ValueExpression),
                              Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                                  () => CurrentValue));
              // Stores the rendered combobox so that script calls can reach its Element.
              builder.AddComponentReferenceCapture(19, c => ComboboxElement = (FluentCombobox<string>)c);
              builder.CloseComponent();
              builder.CloseElement();
        }
    }
}
