/*
 * A text input component for a BIC that normalizes typed text by removing spaces and hyphens and
 * upper-casing it. The result is passed to the parent through ValueChanged and reported to a
 * cascading EditContext as a field change. Values set from outside are shown as given. It also
 * listens to the EditContext's validation-state changes and adds the field's validation CSS class
 * while this field has messages, joined with any "class" attribute passed through. The component
 * needs a cascading EditContext, because OnInitialized and Dispose use it without a null check.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq.Expressions;
using System.Text.RegularExpressions;


namespace Ixletor.AppV.Components
{
    public partial class BicInput : ComponentBase, IDisposable
    {
        private string _value = string.Empty;
        /// <summary>
        /// Raw text bound to the input, while _value holds the last normalized or received value
        /// that OnParametersSet compares against.
        /// </summary>
        private string _input_str;

        [Parameter]
        public string Value { get; set; }
        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }
        [Parameter]
        public Expression<Func<string>> ValueExpression { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalAttributes { get; set; }


        [CascadingParameter]
        private EditContext EditContext { get; set; }

        /// <summary>
        /// Typing updates Value with spaces and hyphens stripped and upper-cased, e.g. "deut de-ff"
        /// becomes "DEUTDEFF"; the raw text stays as typed until Value changes from outside.
        /// </summary>
        private string InputStr {
            get => _input_str;
            set
            {
                // Returning on equal text keeps a write-back of the same string from raising
                // ValueChanged and a field change again.
                if (_input_str == value)
                    return;
                _input_str = value;
                // The typed value goes to the parent and the edit context at once, as IBANInput does.
                _value = FormatInputToConiniousString(_input_str);
                Value = _value;
                if (ValueChanged.HasDelegate)
                    _ = InvokeAsync(async () => await ValueChanged.InvokeAsync(_value));
                if (FieldIdentifier.Model != null && FieldIdentifier.FieldName != null)
                    EditContext?.NotifyFieldChanged(FieldIdentifier);
            }
        }

        protected internal FieldIdentifier FieldIdentifier { get; set; }
        protected string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// The new parameters are applied first, so FieldIdentifier is built from the current
        /// EditContext and ValueExpression, also on the first call.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Parameters are applied before base.SetParametersAsync, which gets an empty view so
            // the same values are not assigned twice.
            parameters.SetParameterProperties(this);
            if (EditContext != null)
                FieldIdentifier = FieldIdentifier.Create(ValueExpression);
            return base.SetParametersAsync(ParameterView.Empty);
        }
        protected override void OnParametersSet()
        {

            // Only a Value that differs from the last known one replaces the text. After typing
            // "ab-c", _value and Value are both "ABC", so the re-render caused by ValueChanged
            // keeps the typed "ab-c".
            if (_value != Value)
            {
                _value = Value;
                _input_str = FormatStringToInputStr(_value);
                if (ValueChanged.HasDelegate)
                {
                    _ = InvokeAsync(async () =>
                    {

                        await ValueChanged.InvokeAsync(_value);
                    });
                }
                if (FieldIdentifier.Model != null && FieldIdentifier.FieldName != null)
                {
                    EditContext?.NotifyFieldChanged(FieldIdentifier);
                }
            }
        }

        
        private string FormatInputToConiniousString(string input)
        {
            var regex = new Regex("[ -]");
            // Null gives an empty string, and ToUpper uses the current culture.
            return input != null ? regex.Replace(input, "").ToUpper() : string.Empty;
        }

        private bool FieldInvalid { get; set; }

        protected override void OnInitialized()
        {
            EditContext.OnValidationStateChanged += BicInput_OnValidationStateChanged;
            UpdateCssClass();
            base.OnInitialized();
        }

        private void UpdateCssClass()
        {
            var cssCls = new List<string>();
            if (FieldInvalid)
            {
                // Added only while this field has validation messages, so a valid field gets no
                // validation class from here.
                cssCls.Add(EditContext?.FieldCssClass(FieldIdentifier));
            }
            if (AdditionalAttributes != null)
            {
                cssCls.AddRange(AdditionalAttributes
                    .Where(x => x.Key.Equals("class", StringComparison.OrdinalIgnoreCase))
                    .Select(x => $"{x.Value}"));
            }
            CssClass = string.Join(" ", cssCls);
            // StateHasChanged is needed because validation events arrive outside the component's
            // own render cycle.
            StateHasChanged();
        }

        private void BicInput_OnValidationStateChanged(object sender, ValidationStateChangedEventArgs e)
        {
            // The event fires for any change in the whole context, but only this field's messages
            // are counted.
            FieldInvalid = EditContext != null && EditContext.GetValidationMessages(FieldIdentifier).Any();
            UpdateCssClass();
        }

        /// <summary>
        /// Only maps null to an empty string, so an outside value appears exactly as the parent
        /// supplies it.
        /// </summary>
        private string FormatStringToInputStr(string value)
        {
            var result = value ?? string.Empty;
            return result;

        }

        void IDisposable.Dispose()
        {
            // Removing the handler stops the EditContext from keeping a reference to a disposed
            // component.
            EditContext.OnValidationStateChanged -= BicInput_OnValidationStateChanged;
        }
    }

}
