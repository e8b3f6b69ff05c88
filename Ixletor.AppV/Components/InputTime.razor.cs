/*
 * Edits a TimeSpan as an HTML time input. The value is formatted as hours, minutes and seconds,
 * and the browser's string is parsed back with invariant culture through the InputBase conversion
 * path.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ixletor.AppV.Components;
public class InputTime : InputBase<TimeSpan>
{
    protected override bool TryParseValueFromString(string? value, [MaybeNullWhen(false)] out TimeSpan result, [NotNullWhen(false)] out string? validationErrorMessage)
    {
        if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out result))
        {
            validationErrorMessage = null;
            return true;
        }
        // A failed parse produces a German message naming the field, which InputBase records as a
        // validation error.
        validationErrorMessage = $"{FieldIdentifier.FieldName} ist keine gültige Uhrzeit.";
        return false;
    }
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "input");
        __builder.AddAttribute(1, "type", "time");
        __builder.AddAttribute(2, "class", CssClass);
        __builder.AddMultipleAttributes(3, AdditionalAttributes);
        __builder.AddAttribute(4, "value", BindConverter.FormatValue(TimeProxy, "HH:mm:ss", CultureInfo.InvariantCulture));
        __builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder<string?>(this, __value => CurrentValueAsString = __value, CurrentValueAsString));
        __builder.SetUpdatesAttributeName("value");
        __builder.CloseElement();
    }
    private DateTime TimeProxy
    {
        // Placing the TimeSpan on the minimum date lets the DateTime format string apply: 9 h 5
        // min gives "09:05:00", while 25 h rolls into the next day and shows "01:00:00".
        get => DateTime.MinValue.Add(CurrentValue);
        set => CurrentValue = value.TimeOfDay;
    }
}
