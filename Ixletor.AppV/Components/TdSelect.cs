/*
 * A generic Blazor input that binds a TItem through a string key and renders a custom el-select
 * dropdown with one option per item. ValueSelector maps items to option keys and TextSelector maps
 * them to display text; both are called with the null-forgiving operator. The selection is held
 * twice: as the typed Value, through InputBase's CurrentValue, and as the ValueStr string with its
 * ValueStrChanged callback. OnParametersSet reconciles the two, and HandleChange updates both from
 * the browser's change event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Ixletor.AppV.Components;
 
public   class TdSelect<TItem> : InputBase<TItem>
{
    [Parameter]
    public IEnumerable<TItem> Items { get; set; } = [];
    
    [Parameter]
    public Func<TItem, string>? ValueSelector { get; set; }

    [Parameter]
    public Func<TItem, string>? TextSelector { get; set; }
    
    [Parameter]
    public string ValueStr { get; set; } = string.Empty;
    
    [Parameter]
    public EventCallback<string> ValueStrChanged { get; set; }
    
    protected override bool TryParseValueFromString(string? value,  out TItem? result, out string? validationErrorMessage)
    {
        // Result is always true with no error message; a value that matches no item yields default
        // rather than a validation failure.
        // Items are matched on their ValueSelector string with ordinal comparison; if keys repeat,
        // the first item wins.
        result = Items.FirstOrDefault(i => EqualityComparer<string>.Default.Equals(ValueSelector!(i), value));
        validationErrorMessage= null;
        return true;
    }

    /// <summary>
    /// Value takes precedence: if set, ValueStr is overwritten with its key; only when Value is
    /// null and ValueStr is non-empty is Value looked up, e.g. ValueStr "7" selects the first item
    /// keyed "7", or default if none matches.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Value != null)
        {
            var curValStr = ValueSelector!(Value);
            if (ValueStr != curValStr)
            {
                ValueStr = curValStr;
            }
        }
        else if (! string.IsNullOrEmpty(ValueStr))
        {
            var curVal = Items.FirstOrDefault(i => ValueSelector!(i) == ValueStr);
            if (!ReferenceEquals(Value, curVal))
            {
                // Assigns Value directly rather than CurrentValue, so this lookup raises no
                // ValueChanged and no EditContext field change.
                Value = curVal;
            }
        }
        StateHasChanged();
    }
        
    private async Task HandleChange(ChangeEventArgs e)
    {

        var value = e.Value?.ToString();
        // An empty or missing value clears the selection: ValueStr becomes null and CurrentValue
        // default.
        if(string.IsNullOrEmpty(value))
        {
            await UpdateBindings(null, default);
            return;
        }
        var newItem = Items.FirstOrDefault(i => EqualityComparer<string>.Default.Equals(ValueSelector!(i), value));
        await UpdateBindings(value, newItem);
        
    }
    
    private async Task  UpdateBindings(string? newValue, TItem? newItem)
    {
        // On a clear newValue is null, so ValueStrChanged reports null rather than an empty
        // string.
        ValueStr = newValue!;
        // Setting CurrentValue goes through InputBase, which raises ValueChanged and notifies the
        // EditContext when the value differs.
        CurrentValue = newItem;
        // The string callback fires after the typed value is updated, so a parent bound to both
        // sees the new item first.
        await ValueStrChanged.InvokeAsync(ValueStr);
    }
    

   
    /// <summary>
    /// Sequence numbers are fixed; the option loop reuses 20–26 for every item, so Blazor diffs
    /// options by position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The script tag is added as raw markup.
        __builder.AddMarkupContent(0, "<script src=\"https://cdn.jsdelivr.net/npm/@tailwindplus/elements@1\" type=\"module\"></script>\n\n");
        
        // The <el-select> element is also part of the initial content.
        __builder.OpenElement(1, "el-select");
        __builder.AddAttribute(2, "id", "select");
        __builder.AddAttribute(3, "name", "selected");
        
        // The value attribute mirrors ValueStr so the element's selection follows the string
        // binding.
        __builder.AddAttribute(4, "value", ValueStr);
        __builder.AddAttribute(5, "class", "block");
        __builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, HandleChange));

        // The <button> element is a direct child of <el-select>.
        __builder.OpenElement(7, "button");
        __builder.AddAttribute(8, "type", "button");
        __builder.AddAttribute(9, "class", "grid w-full cursor-default grid-cols-1 text-left td-input");
        
       
        __builder.OpenElement(10, "el-selectedcontent");
        __builder.AddAttribute(11, "class", "col-start-1 row-start-1 truncate pr-2");
        // With no selection Value is default, and TextSelector receives that default.
        __builder.AddContent(12, TextSelector!(Value!));
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\n        ");
        __builder.AddMarkupContent(14, "<svg xmlns=\"http://www.w3.org/2000/svg\" fill=\"none\" viewBox=\"0 0 24 24\" stroke-width=\"1.5\" stroke=\"currentColor\" class=\"col-start-1 row-start-1 size-5 self-center justify-self-end text-gray-500 sm:size-4\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"m19.5 8.25-7.5 7.5-7.5-7.5\"></path></svg>");
        __builder.CloseElement(); // End of <button>

        __builder.AddMarkupContent(15, "\n\n    ");

        // The <el-options> element is also a direct child of <el-select>.
        __builder.OpenElement(16, "el-options");
        __builder.AddAttribute(17, "anchor", "bottom start");
        __builder.AddAttribute(18, "popover");
        __builder.AddAttribute(19, "class", "max-h-60 w-(--button-width) overflow-auto rounded-md bg-white py-1 text-base shadow-lg outline-1 outline-black/5 [--anchor-gap:--spacing(1)] data-leave:transition data-leave:transition-discrete data-leave:duration-100 data-leave:ease-in data-closed:data-leave:opacity-0 sm:text-sm");

        foreach (var item in Items)
        {
            __builder.OpenElement(20, "el-option");
            // Each option's value is the item's key, which HandleChange matches back against
            // Items.
            __builder.AddAttribute(21, "value", ValueSelector!(item));
            __builder.AddAttribute(22, "class", "group/option relative block cursor-default py-2 pr-4 pl-3 text-gray-900 select-none focus:bg-gray-200 focus:text-black focus:outline-hidden");
            __builder.AddMarkupContent(23, "<span class=\"absolute inset-y-1.5 left-1 w-1 rounded-full bg-primary group-not-aria-selected/option:hidden in-[el-selectedcontent]:hidden\"></span>\n\n               ");
            __builder.OpenElement(24, "span");
            __builder.AddAttribute(25, "class", "block truncate font-normal group-aria-selected/option:font-semibold ml-2");
            __builder.AddContent(26, TextSelector!(item));
            __builder.CloseElement(); // End of <span>
            __builder.CloseElement(); // End of <el-option>
        }
        
        __builder.CloseElement(); // End of <el-options>
        __builder.CloseElement(); // End of <el-select>
    }
}
