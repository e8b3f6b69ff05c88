/*
 * Extends Blazor's EditForm to keep a form in step with an EF Core unit of work that other
 * components can share. Field edits in the form are published as field-changed events on the unit
 * of work's context. They are first mapped to database entities when the model's DbEditContext
 * supplies a mapping. Entity-changed events from other sources that touch this form's model
 * trigger revalidation and a rerender. The form swaps its field-change handler whenever the
 * EditContext instance changes and detaches both handlers in DisposeAsync. Pressing Escape tries a
 * browser-side undo and falls back to reverting modified tracked entities.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.JSInterop;
using Ixletor.Db;
using Ixletor.Db.Services;
using ChangeEventArgs = Microsoft.AspNetCore.Components.ChangeEventArgs;
using Microsoft.AspNetCore.Components.Rendering;


namespace Ixletor.AppV.Components;

public class TdContextEditForm : EditForm,IAsyncDisposable
{
    /// <summary>
    /// EditContext that currently has EditContext_OnFieldChanged attached; kept so the handler can
    /// be detached when the parameter switches to another instance, and on dispose.
    /// </summary>
    private EditContext? _currentEditContext = null;
    private bool _isInitialized = false;
    /// <summary>
    /// Model last seen; IsMyEntity compares against it by reference, and a change of model (by
    /// Equals) re-resolves _currentDbEditConext.
    /// </summary>
    private object? _currentmodel = null;
    private DbEditContext? _currentDbEditConext = null;
    
    [Parameter]
    public UnitOfWork? UoW { get; set; }

    [Inject]
    private IJSRuntime? JS { get; set; }
    
    /// <summary>
    /// True when the entity is the model itself, or when the model's DbEditContext predicate claims
    /// it; false when either side is null or no predicate exists.
    /// </summary>
    private bool IsMyEntity(object? entity)
    {
        if (entity == null || _currentmodel == null)
        {
            return false;
        }
        if( entity == _currentmodel)
        {
           return true;
        }
        if(_currentDbEditConext?.IsMyDbEntity != null)
        {
            return _currentDbEditConext.IsMyDbEntity(entity);
        }
        return false;
    }
    
    /// <summary>
    /// Lazy iterator that filters the whole change tracker through IsMyEntity; yields nothing
    /// without a unit of work.
    /// </summary>
    private IEnumerable<EntityEntry> GetMyChangeTrackingEntries()
    {
        if (UoW == null)
        { 
            yield break;
        }
        foreach (var item in UoW.Context.ChangeTracker.Entries())
        {
            if (IsMyEntity(item.Entity))
            {
                yield return item;
            }
        }
    }

   
    protected override void OnInitialized()
    {
        // Guard keeps the EntityChanged subscription to one, even if OnInitialized runs again.
        if (!_isInitialized)
        {
            _isInitialized = true;
            if (UoW != null)
            {
                UoW.Context.EntityChanged += UoW_EntityChanged;
            }
        }
        base.OnInitialized();
    }
    
    protected async override Task OnParametersSetAsync()
    {
        // Detach from a replaced EditContext before attaching to the new one, so the old context
        // stops calling into this form; the Equals checks stop the same instance being subscribed
        // twice on every parameter set.
        if (_currentEditContext != null && !(_currentEditContext.Equals(EditContext)))
        {
            _currentEditContext.OnFieldChanged -= EditContext_OnFieldChanged;
        }
        
        if (EditContext != null && !EditContext.Equals(_currentEditContext))
        {
            _currentEditContext = EditContext;
            _currentEditContext.OnFieldChanged +=EditContext_OnFieldChanged;
            
        }
        if (EditContext?.Model != null)
        {
            if (_currentmodel == null || ! (_currentmodel.Equals(EditContext.Model) ))
            {
                await CheckCommit();
                _currentmodel = EditContext.Model;
                
                // Models that don't implement IDbEditModel get no DbEditContext, so only a
                // reference match counts as theirs and field changes are published on the raw
                // model.
                _currentDbEditConext = (_currentmodel as IDbEditModel)?.DbEditContext();

                var changeTrackingEntries = GetMyChangeTrackingEntries();

            }
        }
        else
        {
            _currentmodel = null;
        }
        
        base.OnParametersSet();
    }
    
    private Task CheckCommit()
    {
        return Task.CompletedTask;
    }
   
    private void UoW_EntityChanged(object? sender, EntityChangedEventArgs e)
    {
        if (EditContext == null)
        {
            return;
        }
        // Source != this skips events this form published itself in EditContext_OnFieldChanged, so
        // its own edits don't trigger a second validation pass.
        if (e.Source != this && IsMyEntity(e.Entity))
        {
            // Captured now so the queued callback validates the context current when the event
            // arrived.
            var editContext = EditContext;
            // The event can arrive outside the renderer's sync context, so validation and the
            // rerender are marshalled through InvokeAsync.
            this.InvokeAsync(() =>
            {
                editContext.Validate();
                this.StateHasChanged();
            });
            
        }
    }
    
    private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        if (EditContext == null || UoW == null)
        {
            return;
        }
        
        // With a mapping, one edit-model field can fan out into several (entity, property) pairs,
        // each published separately; without one, the model and field name are published as they
        // are.
        if (_currentDbEditConext?.MapEditModel2DbEntity != null)
        {
            var dbentities = _currentDbEditConext.MapEditModel2DbEntity(e.FieldIdentifier.Model, e.FieldIdentifier.FieldName);
            foreach (var (dbEntity, propertyName) in dbentities)
            {
                // Passing this as the source is what lets UoW_EntityChanged tell its own events
                // apart.
                UoW.Context.PublishFieldChangedEvent(this, dbEntity, propertyName);
            }    
        }
        else
        {
            UoW.Context.PublishFieldChangedEvent(this, e.FieldIdentifier.Model, e.FieldIdentifier.FieldName);
        }
        
    }

    private async Task OnKeyUp(KeyboardEventArgs e)
    {
        if (EditContext == null || UoW == null || JS == null)
        {
            return;
        }
        
        if (e.Key == "Escape")
        {
            await JS.InvokeVoidAsync("jsfunction.commitInputs");
            
            // Starts true so that without a GetValueHash the entity reset always runs.
            var  undoWasSuccesfull= true;
            var getValueHash = _currentDbEditConext?.GetValueHash;
            
            if (getValueHash != null)
            {
                var hash1 = getValueHash();
                await JS.InvokeVoidAsync("jsfunction.undo");
                await JS.InvokeVoidAsync("jsfunction.commitInputs");
                var hash2 = getValueHash();
                // Hashes taken before and after the JS undo; equal hashes mean the undo left the
                // model's values unchanged.
                undoWasSuccesfull = hash1 == hash2;
            }

            if (undoWasSuccesfull)
            {
                // undo on field in java script wasn't possible or succesfull
			    // reset modified database models
			    foreach (var entry in UoW.Context.ChangeTracker.Entries())
                {
				    // Walks every tracked entry in the context, not only those IsMyEntity accepts;
				    // only Modified entries are reverted, while Added or Deleted ones stay as they
				    // are.
				    if (entry.State == EntityState.Modified)
                    {
					   entry.CurrentValues.SetValues(entry.OriginalValues);
					   entry.State = EntityState.Unchanged;
				    }
			    }
                
            }
            // Revalidates after either path so messages match the restored values.
            await EditContext.ValidateAsync();
        }
    }
   
    protected override void BuildRenderTree( RenderTreeBuilder builder)
    {
        // A single, explicit markup element (<div>) acts as our single root.
        builder.OpenElement(0, "div"); // OpenElement(sequenceNumber, tagName)
        // The handler sits on the wrapping div, so key-up events bubbling from any input inside
        // the form reach OnKeyUp.
        builder.AddAttribute(1, "onkeyup", EventCallback.Factory.Create< KeyboardEventArgs>(this, OnKeyUp)); // AddAttribute(sequenceNumber, attributeName, value)   
            builder.AddAttribute(2, "class", "container");  
            
            base.BuildRenderTree(builder); // Explicitly render all content from the base class.
        builder.CloseElement(); // Explicitly close the element we opened with OpenElement(0, "div").
    }
    

    
    

    
    public async ValueTask DisposeAsync()
    {
       
        // Detaching both handlers stops the shared context and EditContext from holding and
        // calling this component after disposal.
        await CheckCommit();
        
        if (_currentEditContext != null)
        {
            _currentEditContext.OnFieldChanged -= EditContext_OnFieldChanged;
        }
       
        if (UoW != null)
        {
            UoW.Context.EntityChanged  -= UoW_EntityChanged;
        }
    }
}
