// Stand-in for the Majorsoft.Blazor.Components.Typeahead library: TypeaheadInputText with the parameters Ixletor.App and Ixletor.AppV pass.
using System.Globalization;
using System.Linq.Expressions;
using Majorsoft.Blazor.Components.Core;
using Majorsoft.Blazor.Components.Debounce;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Majorsoft.Blazor.Components.Typeahead;

/// <summary>
/// A text input with a dropdown of suggestions. The suggestions come from a fixed list
/// (Data / Options / Items) filtered by the typed text, or from DataSource(text) after a short
/// pause in typing. Clicking a suggestion or pressing Enter on it sets Value (through ValueChanged)
/// to its label (LabelPropertySelector, else ToString); it is shown with ItemTemplate if given.
/// On blur: SelectOnBlur takes the first suggestion, a restricted input (RestrictToList, or AllowNew /
/// AllowNewValues false) keeps only a text that names a list item, any other input commits the typed text.
/// </summary>
public class TypeaheadInputText<TItem> : ComponentBase
{
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    /// <summary>Same as Data (the name VerwaltungAdresseComponent uses).</summary>
    [Parameter] public IEnumerable<TItem>? Options { get; set; }
    /// <summary>Same as Data (the name SfrmBPersonName uses).</summary>
    [Parameter] public IEnumerable<TItem>? Items { get; set; }
    /// <summary>Asked with the typed text for suggestions. A list given under this name is taken as Data.</summary>
    [Parameter] public Func<string, Task<IEnumerable<TItem>>>? DataSource { get; set; }

    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
    /// <summary>Second name of Value (InputDataList binds these).</summary>
    [Parameter] public string? CurrentValue { get; set; }
    [Parameter] public EventCallback<string> CurrentValueChanged { get; set; }
    /// <summary>Only carried along: InputDataList passes a plain delegate here and notifies its form itself.</summary>
    [Parameter] public object? CurrentValueExpression { get; set; }

    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    [Parameter] public Func<TItem, string?>? LabelPropertySelector { get; set; }
    [Parameter] public RenderFragment<TItem>? ItemTemplate { get; set; }
    /// <summary>Shown above the suggestions (e.g. column headers).</summary>
    [Parameter] public RenderFragment? EntryDescriptionContent { get; set; }
    [Parameter] public EventCallback<string> OnInput { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnDbClick { get; set; }

    [Parameter] public double DropdownHeight { get; set; } = 300;
    [Parameter] public bool FitDropdownWidth { get; set; } = true;
    [Parameter] public bool SelectOnBlur { get; set; } = true;
    [Parameter] public bool AlwaysShowAll { get; set; }
    [Parameter] public bool RestrictToList { get; set; }
    [Parameter] public bool AllowNew { get; set; } = true;
    [Parameter] public bool AllowNewValues { get; set; } = true;
    [Parameter] public bool ShowSuggestionsOnFocus { get; set; }
    [Parameter] public bool ChangeActiveItemOnHover { get; set; } = true;
    /// <summary>Every keystroke is committed to Value at once (free-text inputs only).</summary>
    [Parameter] public bool Immediate { get; set; }
    [Parameter] public bool Required { get; set; }
    [Parameter] public bool Disabled { get; set; }

    [CascadingParameter] private EditContext? CascadedEditContext { get; set; }

    private readonly Debouncer _debouncer = new(TimeSpan.FromMilliseconds(150));
    private List<TItem> _suggestions = new();
    private string _text = string.Empty;
    private string? _lastValue;
    private bool _open;
    private int _active = -1;

    private IEnumerable<TItem>? List => Data ?? Options ?? Items;
    private bool Restricted => RestrictToList || !AllowNew || !AllowNewValues;
    private string? BoundValue => Value ?? CurrentValue;

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // SfrmBPersonName (Ixletor.AppV) hands its country list over as "DataSource": such a list is
        // used as Data. Cascading values are left out of the rebuilt view and set here directly.
        if (parameters.TryGetValue<object>(nameof(DataSource), out var source) && source is IEnumerable<TItem> list)
        {
            var values = new Dictionary<string, object?>();
            foreach (var p in parameters)
            {
                if (p.Cascading)
                {
                    if (p.Value is EditContext ec) CascadedEditContext = ec;
                    continue;
                }
                values[p.Name] = p.Value;
            }
            values.Remove(nameof(DataSource));
            values[nameof(Data)] = list;
            parameters = ParameterView.FromDictionary(values);
        }
        return base.SetParametersAsync(parameters);
    }

    protected override void OnParametersSet()
    {
        if (BoundValue != _lastValue)
        {
            _lastValue = BoundValue;
            _text = BoundValue ?? string.Empty;
        }
    }

    private string Label(TItem item) => (LabelPropertySelector is null ? item?.ToString() : LabelPropertySelector(item)) ?? string.Empty;

    private async Task RefreshAsync()
    {
        if (DataSource is not null)
        {
            if (!await _debouncer.WaitAsync()) return;
            var text = _text;
            var found = (await DataSource(text))?.ToList() ?? new();
            if (text != _text) return;
            _suggestions = found;
        }
        else
        {
            var all = List ?? Enumerable.Empty<TItem>();
            _suggestions = (AlwaysShowAll ? all : all.Where(x => TextMatch.Contains(Label(x), _text))).ToList();
        }
        _active = _suggestions.FindIndex(x => TextMatch.StartsWith(Label(x), _text));
        if (_active < 0 && _suggestions.Count > 0 && !string.IsNullOrEmpty(_text) && !AlwaysShowAll) _active = 0;
        StateHasChanged();
    }

    private async Task HandleInput(ChangeEventArgs e)
    {
        _text = e.Value?.ToString() ?? string.Empty;
        _open = true;
        await OnInput.InvokeAsync(_text);
        if (Immediate && !Restricted) await SetValueAsync(_text);
        await RefreshAsync();
    }

    private async Task HandleFocus()
    {
        if (!ShowSuggestionsOnFocus || Disabled) return;
        _open = true;
        await RefreshAsync();
    }

    private async Task HandleKeyDown(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "ArrowDown":
                if (!_open) { _open = true; await RefreshAsync(); }
                if (_suggestions.Count > 0) _active = Math.Min(_active + 1, _suggestions.Count - 1);
                break;
            case "ArrowUp":
                if (_suggestions.Count > 0) _active = Math.Max(_active - 1, 0);
                break;
            case "Enter":
                if (_open && _active >= 0 && _active < _suggestions.Count) await SelectAsync(_suggestions[_active]);
                break;
            case "Escape":
                _open = false;
                _text = BoundValue ?? string.Empty;
                break;
        }
    }

    private async Task HandleBlur()
    {
        _open = false;
        if (SelectOnBlur && !string.IsNullOrEmpty(_text))
        {
            var first = _active >= 0 && _active < _suggestions.Count ? _suggestions[_active]
                : _suggestions.FirstOrDefault(x => TextMatch.Contains(Label(x), _text));
            if (first is not null) { await SelectAsync(first); return; }
        }
        if (Restricted)
        {
            var named = (List ?? _suggestions).FirstOrDefault(x => string.Equals(Label(x), _text, StringComparison.CurrentCultureIgnoreCase));
            if (named is not null) await SelectAsync(named);
            else if (string.IsNullOrEmpty(_text)) await SetValueAsync(string.Empty);
            else _text = BoundValue ?? string.Empty;
            return;
        }
        await SetValueAsync(_text);
    }

    private async Task SelectAsync(TItem item)
    {
        _open = false;
        _text = Label(item);
        await SetValueAsync(_text);
    }

    private async Task SetValueAsync(string value)
    {
        if (value == (BoundValue ?? string.Empty)) return;
        _lastValue = value;
        Value = value;
        CurrentValue = value;
        await ValueChanged.InvokeAsync(value);
        await CurrentValueChanged.InvokeAsync(value);
        if (CascadedEditContext is not null && ValueExpression is not null)
            CascadedEditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "typeahead");
        builder.AddAttribute(2, "style", FitDropdownWidth ? "position:relative;" : "position:relative;display:inline-block;");

        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "text");
        builder.AddAttribute(5, "autocomplete", "off");
        builder.AddMultipleAttributes(6, AdditionalAttributes);
        builder.AddAttribute(7, "disabled", Disabled);
        builder.AddAttribute(8, "required", Required);
        builder.AddAttribute(9, "value", _text);
        builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInput));
        builder.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
        builder.AddAttribute(12, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFocus));
        builder.AddAttribute(13, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleBlur));
        if (OnDbClick.HasDelegate)
            builder.AddAttribute(14, "ondblclick", OnDbClick);
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        if (_open && !Disabled && (_suggestions.Count > 0 || EntryDescriptionContent is not null))
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "typeahead-dropdown");
            builder.AddAttribute(17, "style",
                "position:absolute;left:0;top:100%;z-index:1000;overflow-y:auto;background:#fff;border:1px solid #ccc;"
                + (FitDropdownWidth ? "width:100%;" : "min-width:100%;")
                + "max-height:" + DropdownHeight.ToString(CultureInfo.InvariantCulture) + "px;");
            builder.AddContent(18, EntryDescriptionContent);
            for (int i = 0; i < _suggestions.Count; i++)
            {
                var item = _suggestions[i];
                var index = i;
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", i == _active ? "typeahead-item active" : "typeahead-item");
                builder.AddAttribute(21, "style", i == _active ? "cursor:pointer;background:#ddd;" : "cursor:pointer;");
                // mousedown comes before the input's blur, so the click wins over SelectOnBlur.
                builder.AddAttribute(22, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(item)));
                if (ChangeActiveItemOnHover)
                    builder.AddAttribute(23, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => _active = index));
                if (ItemTemplate is not null)
                    builder.AddContent(24, ItemTemplate(item));
                else
                    builder.AddContent(25, Label(item));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
