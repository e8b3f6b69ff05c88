/*
 * Provides a string-valued form input with a dropdown of items, built on autocomplete custom
 * elements from a script module that the markup loads. Typing or picking an option flows from the
 * inner InputText into InputValue. InputValue stores the text as the form value and reports the
 * matching item through SelectedItemChanged. When parameters change, OnParametersSet re-derives
 * SelectedItem from Value. Each item's value and label come from the selector delegates, falling
 * back to the item's ToString.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace Ixletor.AppV.Components;

public class TdCombobox<TItem> : InputBase<string>
{
    [Parameter] public IEnumerable<TItem> Items { get; set; } = [];
    [Parameter] public string Placeholder { get; set; } = string.Empty;
    [Parameter] public Func<TItem, string>? ValueSelector { get; set; }
    [Parameter] public Func<TItem, string>? TextSelector { get; set; }
    [Parameter] public RenderFragment<TItem>? OptionTemplate { get; set; }
    [Parameter] public TItem? SelectedItem { get; set; }
    [Parameter] public EventCallback<TItem?> SelectedItemChanged { get; set; }
    [Parameter] public bool RestrictToList { get; set; } = false;

    /// <summary>
    /// With no selector, an item 42 yields "42" and a null item yields "".
    /// </summary>
    private string GetItemValue(TItem item) => ValueSelector?.Invoke(item) ?? item?.ToString() ?? "";
    private string GetItemText(TItem item) => TextSelector?.Invoke(item) ?? item?.ToString() ?? "";

    protected override bool TryParseValueFromString(
        string? value,
        out string? result,
        out string? validationErrorMessage)
    {
        // Parsing never fails, so this component adds no conversion error to the edit context, and
        // a null string becomes empty.
        result = value ?? "";
        validationErrorMessage = null;
        return true;
    }

    protected override void OnParametersSet()
    {
        // The first item whose value equals Value wins when values repeat, and an empty or null
        // Value clears the selection.
        var newSelected = !string.IsNullOrEmpty(Value)
            ? Items.FirstOrDefault(i => GetItemValue(i) == Value)
            : default;

        if (!EqualityComparer<TItem?>.Default.Equals(SelectedItem, newSelected))
        {
            // The local property is updated without raising SelectedItemChanged, so changes driven
            // by the parent do not echo back.
            SelectedItem = newSelected;
        }
    }

    private string InputValue
    {
        get => CurrentValueAsString ?? "";
        set
        {
            // Clearing the text clears both the form value and the selected item.
            if (string.IsNullOrEmpty(value))
            {
                CurrentValueAsString = null;
                SelectedItemChanged.InvokeAsync(default);
                return;
            }

            var match = Items.FirstOrDefault(i => GetItemValue(i) == value);

            // With RestrictToList, text matching no item value is discarded; without it, the text
            // is kept and the reported item is default.
            if (RestrictToList && match is null )
            {
                CurrentValueAsString = null;
                SelectedItemChanged.InvokeAsync(default);
                return;
            }

            CurrentValueAsString = value;
            SelectedItemChanged.InvokeAsync(match);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {

        // el-options popover muss als Light-DOM-Element im Autocomplete sein
        __builder.AddMarkupContent(0, "<script src=\"https://cdn.jsdelivr.net/npm/@tailwindplus/elements@1\" type=\"module\"></script>\n\n");
        __builder.OpenElement(1, "el-autocomplete");
        __builder.AddAttribute(2, "class", "relative block");
        __builder.OpenComponent<InputText>(3);
        __builder.AddComponentParameter(4, "class", "td-input w-full " + CssClass);
        __builder.AddComponentParameter(5, "placeholder", Placeholder);
        // The inner InputText binds to InputValue, so its changes route through the setter above
        // rather than directly to CurrentValue.
        __builder.AddComponentParameter(6, "Value", InputValue);
        __builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, delegate (string __value) {
            InputValue = __value;
        }));
        __builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<string>>)(() => InputValue));
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\n  ");
        __builder.AddMarkupContent(10, "<button type=\"button\" class=\"absolute inset-y-0 right-0 flex items-center rounded-r-md px-2\"><svg viewBox=\"0 0 20 20\" fill=\"currentColor\" data-slot=\"icon\" aria-hidden=\"true\" class=\"size-5 text-gray-400\"><path d=\"M5.22 8.22a.75.75 0 0 1 1.06 0L10 11.94l3.72-3.72a.75.75 0 1 1 1.06 1.06l-4.25 4.25a.75.75 0 0 1-1.06 0L5.22 9.28a.75.75 0 0 1 0-1.06Z\" clip-rule=\"evenodd\" fill-rule=\"evenodd\"></path></svg></button>\n\n  ");
        // Options carry GetItemValue as their value, the same string that InputValue and
        // OnParametersSet match against.
        __builder.OpenElement(11, "el-options");
        __builder.AddAttribute(12, "anchor", "bottom end");
        __builder.AddAttribute(13, "popover");
        __builder.AddAttribute(14, "class", "max-h-60 w-(--input-width) overflow-auto rounded-md bg-white py-1 text-base shadow-lg outline outline-black/5 transition-discrete [--anchor-gap:--spacing(1)] data-leave:transition data-leave:duration-100 data-leave:ease-in data-closed:data-leave:opacity-0 sm:text-sm");
        foreach (TItem item in Items)
        {
            __builder.OpenElement(15, "el-option");
            __builder.AddAttribute(16, "value", GetItemValue(item));
            __builder.AddAttribute(17, "class", "block truncate px-3 py-2 text-gray-900 select-none aria-selected:bg-gray-200 aria-selected:text-black");
            // Keying by item keeps option elements tied to their items when the list changes; two
            // equal items in the list make the renderer throw on duplicate keys.
            __builder.SetKey(item);
            if (OptionTemplate != null)
            {
                // A supplied OptionTemplate replaces the plain text label from GetItemText.
                __builder.AddContent(18, OptionTemplate(item));
            }
            else
            {
                __builder.AddContent(19, GetItemText(item));
            }

            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
    }
}
