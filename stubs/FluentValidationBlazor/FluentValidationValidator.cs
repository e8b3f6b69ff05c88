// Stand-in for the vNext.BlazorComponents.FluentValidation library: only the members Ixletor.App and Ixletor.AppV call.
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace vNext.BlazorComponents.FluentValidation;

/// <summary>
/// Placed inside an EditForm: resolves IValidator&lt;TModel&gt; for the form's model type from DI and
/// writes its failures into a ValidationMessageStore, for the changed field on each field change
/// and for the whole model when the form is validated (submit, EditContext.Validate/ValidateAsync).
/// </summary>
public class FluentValidationValidator : ComponentBase, IDisposable
{
    internal static readonly object AsyncValidationKey = new();

    [CascadingParameter] private EditContext? CurrentEditContext { get; set; }
    [Inject] private IServiceProvider Services { get; set; } = default!;

    private EditContext? _editContext;
    private ValidationMessageStore? _store;
    private IValidator? _validator;

    protected override void OnParametersSet()
    {
        if (CurrentEditContext is null)
            throw new InvalidOperationException($"{nameof(FluentValidationValidator)} must be placed inside an EditForm.");
        if (ReferenceEquals(CurrentEditContext, _editContext))
            return;

        Detach();
        _editContext = CurrentEditContext;
        _store = new ValidationMessageStore(_editContext);
        var validatorType = typeof(IValidator<>).MakeGenericType(_editContext.Model.GetType());
        _validator = Services.GetService(validatorType) as IValidator;
        _editContext.OnValidationRequested += OnValidationRequested;
        _editContext.OnFieldChanged += OnFieldChanged;
        _editContext.Properties[AsyncValidationKey] = (Func<Task>)ValidateModelAsync;
    }

    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        if (_validator is null || _editContext is null) return;
        Apply(_validator.Validate(NewContext(_editContext.Model)), null);
    }

    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        if (_validator is null || _editContext is null) return;
        Apply(_validator.Validate(NewContext(_editContext.Model)), e.FieldIdentifier);
    }

    private async Task ValidateModelAsync()
    {
        if (_validator is null || _editContext is null) return;
        Apply(await _validator.ValidateAsync(NewContext(_editContext.Model)), null);
    }

    private static IValidationContext NewContext(object model)
        => (IValidationContext)Activator.CreateInstance(typeof(ValidationContext<>).MakeGenericType(model.GetType()), model)!;

    /// <summary>Replaces the messages of one field (or of all fields when <paramref name="only"/> is null).</summary>
    private void Apply(ValidationResult result, FieldIdentifier? only)
    {
        var editContext = _editContext!;
        if (only is { } field) _store!.Clear(field); else _store!.Clear();
        foreach (var failure in result.Errors)
        {
            var id = ToFieldIdentifier(editContext.Model, failure.PropertyName);
            if (only is null || id.Equals(only.Value))
                _store.Add(id, failure.ErrorMessage);
        }
        editContext.NotifyValidationStateChanged();
    }

    /// <summary>
    /// Maps a FluentValidation property path ("Address.Street", "Items[2].Name") to the object
    /// holding the last member and its name, as Blazor's FieldIdentifier expects.
    /// </summary>
    internal static FieldIdentifier ToFieldIdentifier(object model, string propertyPath)
    {
        if (string.IsNullOrEmpty(propertyPath)) return new FieldIdentifier(model, string.Empty);
        var obj = model;
        var parts = propertyPath.Split('.');
        for (int i = 0; i < parts.Length - 1 && obj is not null; i++)
        {
            var part = parts[i];
            var bracket = part.IndexOf('[');
            var name = bracket < 0 ? part : part[..bracket];
            obj = obj.GetType().GetProperty(name)?.GetValue(obj);
            if (bracket >= 0 && obj is not null && int.TryParse(part[(bracket + 1)..part.IndexOf(']')], out var index))
                obj = obj is System.Collections.IList list ? list[index]
                    : (obj as System.Collections.IEnumerable)?.Cast<object>().ElementAtOrDefault(index);
        }
        return obj is null ? new FieldIdentifier(model, propertyPath) : new FieldIdentifier(obj, parts[^1]);
    }

    private void Detach()
    {
        if (_editContext is null) return;
        _editContext.OnValidationRequested -= OnValidationRequested;
        _editContext.OnFieldChanged -= OnFieldChanged;
        _editContext.Properties.Remove(AsyncValidationKey);
        _store?.Clear();
        _editContext.NotifyValidationStateChanged();
    }

    public void Dispose() => Detach();
}
