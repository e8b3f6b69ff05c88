/*
 * Text input for a BIC that keeps two forms of the value: the text as typed (InputStr) and a copy
 * with spaces and hyphens removed and letters upper-cased (_value). Typing goes through the
 * InputStr setter, which sends the normalized value to ValueChanged and notifies the edit context.
 * A new Value from the parent goes through OnParametersSet, which copies it back into the input
 * text. The component also listens for validation changes in the edit context and adds the field's
 * CSS class while the field has messages, next to any class passed as an extra attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Ixletor.App.Components;

public class BicInput : ComponentBase, IDisposable
{
    /// <summary>
    /// Raw text shown in the box; _value holds its normalized form, which is what the parent
    /// receives.
    /// </summary>
    private string _input_str;
    private string _value = string.Empty;

    [Parameter]
    public string Value { get; set; }


    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<string>> ValueExpression { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; }

    [CascadingParameter]
    EditContext EditContext { get; set; }

    protected string CssClass { get; set; } = string.Empty;

    private string InputStr
    {
        get => _input_str;
        set
        {
            // Unchanged text sends no callback or notification.
            if (_input_str == value)
                return;

            _input_str = value;
            // The typed value goes to the parent and the edit context at once, as IBANInput does.
            // Example: "deut de-ff" becomes "DEUTDEFF".
            _value = FormatInputToConiniousString(_input_str);
            // Value and _value now match, so when the parent passes the same value back,
            // OnParametersSet sees no change and the typed text stays as entered.
            Value = _value;
            if (ValueChanged.HasDelegate)
                InvokeAsync(async () => await ValueChanged.InvokeAsync(_value));
            if (FieldIdentifier.Model != null && FieldIdentifier.FieldName != null)
                EditContext?.NotifyFieldChanged(FieldIdentifier);
        }
    }

    protected internal FieldIdentifier FieldIdentifier { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // The new parameters are assigned first, so the identifier is built from the current
        // ValueExpression and EditContext.
        parameters.SetParameterProperties(this);
        // Without an edit context FieldIdentifier keeps its default, and the Model and FieldName
        // checks skip notification.
        if (EditContext != null)
            FieldIdentifier = FieldIdentifier.Create(ValueExpression);

        // Passes an empty view because the properties are already set; the base call still runs
        // initialization, OnParametersSet and rendering.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnParametersSet()
    {
        // Outside parameter updates arrive here; only a real change notifies the parent and the
        // edit context.
        if (_value != Value)
        {
            _value = Value;
            // The shown text is the value unchanged, with null shown as empty.
            _input_str = FormatStringToInputStr(_value);
            if (ValueChanged.HasDelegate)
            {
                InvokeAsync(async () => await ValueChanged.InvokeAsync(_value));
            }

            if (FieldIdentifier.Model != null && FieldIdentifier.FieldName != null)
                EditContext?.NotifyFieldChanged(FieldIdentifier);
        }
    }

    private string FormatInputToConiniousString(string input)
    {
        // Removes every space and hyphen, then upper-cases: "ab-cd ef" gives "ABCDEF", and null
        // gives an empty string.
        var rgx = new Regex(@"[ -]");
        return input is null ? string.Empty : rgx.Replace(input, "").ToUpper();
    }

    private bool FieldInvalid { get; set; }

    protected override void OnInitialized()
    {
        // Subscribed here and removed in Dispose; the handler keeps CssClass in step with the
        // validation state.
        EditContext.OnValidationStateChanged += BicInput_OnValidationStateChanged;
        UpdateCssClass();
        base.OnInitialized();
    }

    /// <summary>
    /// Joins the field's validation class, added only while FieldInvalid is true, with any "class"
    /// attributes matched case-insensitively. With an invalid field and class "w-full", the result
    /// is the field class, a space, and "w-full".
    /// </summary>
    private void UpdateCssClass()
    {
        var states = new List<string>();

        // Add invalid and error class
        if (FieldInvalid)
            states.Add(EditContext?.FieldCssClass(FieldIdentifier));

        // Add user defined class
        if (AdditionalAttributes != null)
            states.AddRange(AdditionalAttributes
                .Where(x => string.Equals(x.Key, "class", StringComparison.OrdinalIgnoreCase))
                .Select(x => $"{x.Value}"));


        CssClass = string.Join(" ", states);
        StateHasChanged();
    }

    private void BicInput_OnValidationStateChanged(object sender, ValidationStateChangedEventArgs e)
    {
        // Check if the current field has validation messages
        FieldInvalid = EditContext != null && EditContext.GetValidationMessages(FieldIdentifier).Any();
        UpdateCssClass();
    }

    private string FormatStringToInputStr(string value)
    {
        var formatted = value ?? string.Empty;
        return formatted;
    }

    #region interface IDisposable

    void IDisposable.Dispose()
    {
        EditContext.OnValidationStateChanged -= BicInput_OnValidationStateChanged;
    }

    #endregion
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
       __builder.OpenElement(0, "input");
       // Key presses are filtered in the browser by the page's BicInputHandler script function.
       __builder.AddAttribute(1, "onkeypress", "return BicInputHandler(event)");
       __builder.AddAttribute(2, "class", CssClass);
       __builder.AddAttribute(3, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(InputStr)
        );
       // Two-way binding: the change event writes InputStr, and its setter normalizes the text and
       // notifies.
       __builder.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(4, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredBindSetter((__value) => InputStr = __value, InputStr), InputStr)
        );
       __builder.SetUpdatesAttributeName("value");
       __builder.CloseElement();
    }
}
