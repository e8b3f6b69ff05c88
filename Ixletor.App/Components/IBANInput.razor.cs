/*
 * Provides a text input that keeps a compact value, with spaces and hyphens stripped and letters
 * uppercased, while showing that value split into blocks of four characters. A change from the
 * browser goes through InputStr, which normalizes the text, rebuilds the display, raises
 * ValueChanged and notifies any cascaded EditContext. A new Value from the parent is picked up in
 * OnParametersSet and only rebuilds the display. SetParametersAsync assigns parameters before the
 * lifecycle runs, so the field identifier matches the current ValueExpression.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Ixletor.App.Components;

public class IBANInput : ComponentBase
{
    private string _value = string.Empty;
    [Parameter] public string? Value { get; set; }
    private string _input_str = null!;
    private string InputStr
    {
        get => _input_str;
        set
        {
            // The comparison is against the formatted display string, so text identical to what is
            // shown does nothing, while differently spaced text still runs through normalization.
            if (_input_str == value) return;
            _value = FormatInputToConiniousString(value);
            _input_str = FormatStringToInputStr(_value);
            Value = _value;

            if (ValueChanged.HasDelegate) InvokeAsync(async () => await ValueChanged.InvokeAsync(_value));

            // A default FieldIdentifier has no model, which is the case when no EditContext was
            // cascaded, so the field-change notification is skipped then.
            if (FieldIdentifier.Model is null || FieldIdentifier.FieldName is null) return;
            EditContext?.NotifyFieldChanged(FieldIdentifier);
        }
    }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }
    [CascadingParameter] private EditContext? EditContext { get; set; }
    protected internal FieldIdentifier FieldIdentifier { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // The new parameters are assigned first, so the identifier is built from the current
        // ValueExpression and EditContext.
        parameters.SetParameterProperties(this);
        if (EditContext is not null)
            FieldIdentifier = FieldIdentifier.Create(ValueExpression!);

        // Parameters are already assigned above, so an empty view lets the base run the usual
        // lifecycle without assigning them a second time.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnParametersSet()
    {
        if (_value != Value)
        {
            _value = Value!;
            _input_str = FormatStringToInputStr(_value!);
        }
        base.OnParametersSet();
    }
    private string FormatInputToConiniousString(string input)
    {
        var regex = new Regex("[ -]");
        // Example: "ab-12 cd" becomes "AB12CD", and null input yields an empty string.
        return input is not null ? regex.Replace(input, "").ToUpper() : string.Empty;
    }
    private string FormatStringToInputStr(string value)
    {
        string v = string.Empty;
        int i = 0;
        // Emits a full group of four followed by a space while more than four characters remain,
        // then appends the remainder: "ABCDEFGHIJ" gives "ABCD EFGH IJ", and an exact multiple
        // such as "ABCDEFGH" gives "ABCD EFGH" with no trailing space.
        while (value is not null && value.Length > (i + 1) * 4)
        {
            v += value.Substring(i * 4, 4) + " ";
            i++;
        }
        v += (value is null ? string.Empty : value.Substring(i * 4));
        return v;

    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "input");
        // The inline handler returns the result of the page script function, and a false result
        // from an inline keypress handler cancels the keystroke.
        __builder.AddAttribute(1, "onkeypress", "return IbanInputHandler(event)");
        __builder.AddMultipleAttributes(2, AdditionalAttributes);
        __builder.AddAttribute(3, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(InputStr));
        __builder.AddAttribute(4, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => InputStr = __value, InputStr));
        __builder.SetUpdatesAttributeName("value");
        __builder.CloseElement();
    }
}
