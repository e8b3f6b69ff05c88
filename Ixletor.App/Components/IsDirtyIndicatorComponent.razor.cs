/*
 * Shows a bar with the shared DataContext's validation messages and, while there are unsaved
 * changes, buttons to revert or commit them. It redraws whenever the dirty flag or the validator
 * raises PropertyChanged, subscribing in OnParametersSet and unsubscribing in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.Db.Services;


namespace Ixletor.App.Components;

public partial class IsDirtyIndicatorComponent : ComponentBase, IDisposable
{
    [Inject] private DataContext DataContext { get; set; } = null!;


    protected override void OnParametersSet()
    {
        // Both handlers point at the same method, so a change on either the dirty flag or the
        // validator triggers one redraw.
        if (DataContext != null)
        {
            DataContext.IsDirtyFlag.PropertyChanged
                += new System.ComponentModel.PropertyChangedEventHandler(DataContext_PropertyChanged);
            DataContext.Validator.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataContext_PropertyChanged);
        }
    }


    private void DataContext_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // InvokeAsync moves the redraw onto the renderer's context, since PropertyChanged may be
        // raised outside it.
        InvokeAsync(() => { StateHasChanged(); });
    }

    private async Task Commit()
    {

        if (DataContext.Validator.IsInvalid)   // als Fehler vorhanden ist, darf nix gesichert werden
            return;
        // Each action opens its own unit of work and disposes it when the method ends.
        using var uow = await DataContext.GetUow();
        await uow.Commit();
    }
    
    private async Task Revert()
    {
        using var uow = await DataContext.GetUow();
        await uow.Revert();
    }
    
    public void Dispose()
    {
        if (DataContext != null)
        {
            // A new delegate with the same target and method matches the one added, so this
            // removes that subscription.
            DataContext.IsDirtyFlag.PropertyChanged
                -= new System.ComponentModel.PropertyChangedEventHandler(DataContext_PropertyChanged);
            DataContext.Validator.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(DataContext_PropertyChanged);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (DataContext == null)
            return;

        // Renders nothing at all when there are no unsaved changes and no messages.
        if (!DataContext.IsDirtyFlag.IsDirty && !DataContext.Validator.ValidationMessages.Any())
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-row items-center border border-base-300");

        if (DataContext.Validator.ValidationMessages.Any())
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex flex-row items-center bg-error px-2");
            builder.AddMarkupContent(4, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-6 w-6 m-2\" fill=\"none\" viewBox=\"0 0 24 24\" stroke=\"currentColor\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M12 9v2m0 4h.01m-6.938 4h13.856c1.54 0 2.502-1.667 1.732-3L13.732 4c-.77-1.333-2.694-1.333-3.464 0L3.34 16c-.77 1.333.192 3 1.732 3z\"></path></svg>\n\n                ");
            builder.OpenElement(5, "div");
            foreach (var message in DataContext.Validator.ValidationMessages)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "font-medium");
                // Item2 of each message tuple is the text shown.
                builder.AddContent(8, message.Item2);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        if (DataContext.IsDirtyFlag.IsDirty)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "float-right flex flex-row");

            builder.OpenElement(11, "btn");
            builder.AddAttribute(12, "class", "btn btn-xs ");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Revert));
            builder.AddMarkupContent(14, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-6 w-6\" fill=\"none\" viewBox=\"0 0 24 24\" stroke=\"currentColor\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M6 18L18 6M6 6l12 12\"></path></svg>");
            builder.CloseElement();

            builder.AddMarkupContent(15, "\n\n                ");

            builder.OpenElement(16, "btn");
            builder.AddAttribute(17, "class", "btn btn-primary btn-xs");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Commit));
            // The commit button is disabled while the validator reports errors, matching the early
            // return in Commit.
            builder.AddAttribute(19, "disabled", DataContext.Validator.IsInvalid);
            builder.AddMarkupContent(20, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-5 w-5\" viewBox=\"0 0 20 20\" fill=\"currentColor\"><path fill-rule=\"evenodd\" d=\"M16.707 5.293a1 1 0 010 1.414l-8 8a1 1 0 01-1.414 0l-4-4a1 1 0 011.414-1.414L8 12.586l7.293-7.293a1 1 0 011.414 0z\" clip-rule=\"evenodd\"></path></svg>");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
