/*
 * Edits a TimeSpan through an HTML time input, formatting the value as "HH:mm:ss" and parsing the
 * browser's string back with the invariant culture.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixletor.App.Components;

public class InputTime : InputBase<TimeSpan>
{
    /// <summary>
    /// Shifts the TimeSpan onto DateTime.MinValue so it can be formatted as a clock time. For
    /// example, 13:05:00 becomes 0001-01-01 13:05:00 and shows "13:05:00". A span of 1.02:00 shows
    /// "02:00:00" because the day is dropped, and the setter keeps only TimeOfDay.
    /// </summary>
    private DateTime TimeProxy
    {
        get => DateTime.MinValue.Add(CurrentValue);
        set => CurrentValue = value.TimeOfDay;
    }

    protected override bool TryParseValueFromString(string? value, [MaybeNullWhen(false)] out TimeSpan result, [NotNullWhen(false)] out string? validationErrorMessage)
    {
        // Accepts both "13:05" and "13:05:00", the forms a time input may send.
        if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out result))
        {
            validationErrorMessage = null;
            return true;
        }
        validationErrorMessage = $"The {FieldIdentifier.FieldName} field must be a time.";
        return false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "time");
        builder.AddAttribute(2, "class", CssClass);
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "value", BindConverter.FormatValue(TimeProxy, "HH:mm:ss", CultureInfo.InvariantCulture));
        // Assigning CurrentValueAsString makes InputBase call TryParseValueFromString and record
        // any validation message.
        builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder<string?>(this, __value => CurrentValueAsString = __value, CurrentValueAsString));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
