// Stand-in for the vNext.BlazorComponents.FluentValidation library: EditContext.ValidateAsync, which TdContextEditForm (Ixletor.App, Ixletor.AppV) calls.
using vNext.BlazorComponents.FluentValidation;

// In the namespace of EditContext: both TdContextEditForm files import it, neither imports the library's namespace.
namespace Microsoft.AspNetCore.Components.Forms;

public static class FluentValidationEditContextExtensions
{
    /// <summary>
    /// Runs the FluentValidation validator of the form's FluentValidationValidator asynchronously
    /// (or, without one, the synchronous Validate) and returns true when no validation message is left.
    /// </summary>
    public static async Task<bool> ValidateAsync(this EditContext editContext)
    {
        ArgumentNullException.ThrowIfNull(editContext);
        if (editContext.Properties.TryGetValue(FluentValidationValidator.AsyncValidationKey, out var run) && run is Func<Task> validate)
        {
            await validate();
            return !editContext.GetValidationMessages().Any();
        }
        return editContext.Validate();
    }
}
