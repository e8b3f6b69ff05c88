/*
 * A Blazor input for a number string that strips spaces, dots and hyphens from what the user types
 * and shows the result with one space after the fourth character. The parent's Value comes in
 * through OnParametersSet. User edits go out through the InputStr setter, which raises
 * ValueChanged and tells the cascading EditContext that the field changed. SetParametersAsync
 * builds the FieldIdentifier from ValueExpression, and SetState turns the EditContext's validation
 * messages plus any caller-supplied class into the input's CSS class. The validation handler is
 * attached in OnInitialized and removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Ixletor.App.Components;

public class VerNrInput : ComponentBase, IDisposable
{
    /// <summary>
    /// Text shown in the input, kept as the formatted form of _value, e.g. "1234 5678" for
    /// "12345678".
    /// </summary>
    private string _input_str;

    [Parameter] public string Value { get; set; }

    protected override void OnParametersSet()
    {
        // Reformats only when the parent sends a value different from the last one seen, so when
        // the value this component just raised comes back, the displayed text is left as it is.
        if (Value != _value)
        {
            _value = Value;
            _input_str = FormatStringToInputStr(_value);
        }
        base.OnParametersSet();
    }
    private string InputStr
    {
        get { return _input_str; }
        set
        {
            if (_input_str != value)
            {

                // Example: typing "1234.56-78" gives _value "12345678" and redisplays "1234 5678";
                // the parent receives the unformatted form.
                _value = FormatInputToContinuousString(value);
                _input_str = FormatStringToInputStr(_value);



                Value = _value;
                if (ValueChanged.HasDelegate)
                {
                    // ValueChanged is raised without awaiting, queued through InvokeAsync on the
                    // renderer's dispatcher.
                    _ = InvokeAsync(async () => { await ValueChanged.InvokeAsync(_value); });
                }
                if (FieldIdentifier.Model != null && FieldIdentifier.FieldName != null)
                    EditContext?.NotifyFieldChanged(FieldIdentifier);
            }
        }
    }

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter] public Expression<Func<string>> ValueExpression { get; set; }

    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

    [CascadingParameter] private EditContext EditContext { get; set; }

    protected internal FieldIdentifier FieldIdentifier { get; set; }

    protected override void OnInitialized()
    {
        // EditContext is dereferenced here, so the component needs a cascading EditContext, such
        // as an enclosing EditForm.
        EditContext.OnValidationStateChanged += VerNrInput_OnValidationStateChanged;
        SetState();
        base.OnInitialized();
    }
    bool FieldInvalid { get; set; }

    private void VerNrInput_OnValidationStateChanged(object sender, ValidationStateChangedEventArgs e)
    {
        SetState();
    }

    private void SetState()
    {
        // Runs both when parameters are set and on every validation change, so the field's invalid
        // class appears or disappears without any other re-render.
        var cssList = new List<string>();
        if (EditContext != null && !string.IsNullOrEmpty(FieldIdentifier.FieldName))
        {
            FieldInvalid = EditContext.GetValidationMessages(FieldIdentifier).Any();
            if (FieldInvalid)
                cssList.Add(EditContext?.FieldCssClass(FieldIdentifier));
        }

        if (AdditionalAttributes != null)
            cssList.AddRange(AdditionalAttributes.Where(x => string.Equals(x.Key, "class", StringComparison.OrdinalIgnoreCase)).Select(x => $"{x.Value}"));

        CssClass = string.Join(" ", cssList);

        StateHasChanged();
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);
        if (EditContext != null && ValueExpression != null)
        {
            // Parameters are applied first, so EditContext and ValueExpression hold the current
            // values, also on the very first call.
            FieldIdentifier = FieldIdentifier.Create(ValueExpression);
            SetState();
        }
        return base.SetParametersAsync(ParameterView.Empty);
    }
    private string FormatInputToContinuousString(string input)
    {
        var r = new Regex("[ .-]");
        if (input != null)
            return r.Replace(input, "");
        return string.Empty;

    }

    private string FormatStringToInputStr(string value)
    {
        string v = value;
        if (value != null)
        {
            // Only one space is inserted: "12345" becomes "1234 5", while values of four or fewer
            // characters, and null, pass through unchanged.
            if (value.Length > 4)
            {
                v = value.Substring(0, 4) + " " + value.Substring(4);
            }
        }
        return v;
    }

    void IDisposable.Dispose()
    {
        EditContext.OnValidationStateChanged -= VerNrInput_OnValidationStateChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "onkeypress", "return VerNrInputHandler(event)");
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "value", BindConverter.FormatValue(InputStr));
        builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder(this, value => InputStr = value, InputStr));
        // Tells the diff that the browser changes value itself, so the re-rendered formatted text
        // replaces what was typed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    private string _value = string.Empty;

    protected string CssClass { get; set; } = string.Empty;
}
