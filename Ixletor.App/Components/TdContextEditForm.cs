/*
 * An EditForm that ties its edited model to a UnitOfWork's EF Core change tracker and wraps the
 * form in a div that listens for key-ups. Each time parameters are set, it moves its
 * OnFieldChanged handler to the current EditContext. When the model changes, it first commits any
 * pending tracked changes that belong to the old model. Field edits are published to the data
 * context, mapped through the model's DbEditContext when one supplies a mapping. EntityChanged
 * events raised by other sources revalidate and re-render the form. Escape either reverts this
 * form's modified entries or leaves them to the browser-side undo, and DisposeAsync commits
 * pending changes before unhooking both handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixletor.Db;
using Ixletor.Db.Services;

namespace Ixletor.App.Components
{
    public class TdContextEditForm : EditForm, IAsyncDisposable
    {

        /// <summary>
        /// The EditContext that currently holds EditContext_OnFieldChanged, kept so the handler can
        /// be removed when the context is replaced or the form is disposed.
        /// </summary>
        private EditContext? _currentEditContext;
        /// <summary>
        /// Guards the EntityChanged subscription so the handler is added to the data context only
        /// once per instance.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// The model last seen on EditContext; IsMyEntity compares entities against it by
        /// reference.
        /// </summary>
        private object? _currentmodel = null;
        /// <summary>
        /// Null when the model does not implement IDbEditModel; then only the model itself counts
        /// as this form's entity and field changes are published without mapping.
        /// </summary>
        private DbEditContext? _currentDbEditConext = null;


        [Parameter]
        public UnitOfWork? UoW { get; set; }


        [Inject]
        private IJSRuntime? JS { get; set; }

        /// <summary>
        /// Returns false for a null entity or when no model is set, true for the model itself, and
        /// otherwise defers to the DbEditContext predicate when it has one.
        /// </summary>
        private bool IsMyEntity(object? entity)
        {
            if (entity == null || _currentmodel == null)
            {
                return false;
            }

            if (entity == _currentmodel)
            {
                return true;
            }

            return _currentDbEditConext?.IsMyDbEntity != null && _currentDbEditConext.IsMyDbEntity(entity);
        }


        /// <summary>
        /// Lazily yields the tracker entries that IsMyEntity accepts, and yields nothing when UoW
        /// is null.
        /// </summary>
        private IEnumerable<EntityEntry> GetMyChangeTrackingEntries()
        {
            if (UoW == null)
            {
                yield break;
            }

            foreach (var entry in UoW.Context.ChangeTracker.Entries())
            {
                if (IsMyEntity(entry.Entity))
                {
                    yield return entry;
                }
            }
        }

        protected override void OnInitialized()
        {
            if (!_isInitialized)
            {
                _isInitialized = true;

                if (UoW != null)
                {
                    // register for global entity changes by other edit contexts or non-editoing sources ...
                    UoW.Context.EntityChanged += UoW_EntityChanged;
                }
            }

            base.OnInitialized();
        }


        protected override async Task OnParametersSetAsync()
        {
            // Equals is used as identity here, so a new EditContext instance swaps the handler
            // even if it wraps the same model.
            if (_currentEditContext != null && !_currentEditContext.Equals(EditContext))
            {
                // detach event handler when EditContext changed, since we can have only one form ...
                _currentEditContext.OnFieldChanged -= EditContext_OnFieldChanged;
            }

            if (EditContext != null && !EditContext.Equals(_currentEditContext))
            {
                // attach event handler to new EditContext ...
                _currentEditContext = EditContext;
                _currentEditContext.OnFieldChanged += EditContext_OnFieldChanged;
            }


            if (EditContext?.Model != null)
            {
                if (_currentmodel == null || !_currentmodel.Equals(EditContext.Model))
                {
                    // check for uncommited changes before living current model ...
                    await CheckCommit();

                    _currentmodel = EditContext.Model;
                    _currentDbEditConext = (_currentmodel as IDbEditModel)?.DbEditContext();

                    var changedEntries = GetMyChangeTrackingEntries();
                }
            }
            else
            {
                // no model, release reference ...
                _currentmodel = null;
            }

            base.OnParametersSet();
        }



        private async Task CheckCommit()
        {
            if (_currentmodel != null && UoW != null)
            {
                // True when at least one of this form's entries is in any state other than
                // Unchanged; the query runs inside UoW.GetTdLock.
                var modified1 = await UoW.GetTdLock(() => Task.FromResult(UoW.Context.ChangeTracker.Entries().Where(x => IsMyEntity(x.Entity)).Where(x => x.State != EntityState.Unchanged).Any()));

                if (modified1)
                {
                    await UoW.Commit();
                }
            }
        }


        private void UoW_EntityChanged(object? sender, EntityChangedEventArgs e)
        {
            if (EditContext == null) { return; }

            // Events this form published itself carry Source == this and are ignored, so only
            // edits from elsewhere trigger revalidation.
            if (e.Source != this && IsMyEntity(e.Entity))
            {
                // Captured in a local so the queued callback validates the context that was
                // current when the event arrived.
                var editContext = EditContext;
                // The event can arrive off the renderer's thread, so the validation and the render
                // go through InvokeAsync.
                _ = InvokeAsync(() =>
                {
                    editContext.Validate();
                    StateHasChanged();
                });
            }
        }

        private void EditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            if (EditContext == null || UoW == null) { return; }

            if (_currentDbEditConext?.MapEditModel2DbEntity != null)
            {
                // One model field can map to several (entity, property) pairs, and each pair is
                // published as its own event.
                foreach (var (entity, propname) in _currentDbEditConext.MapEditModel2DbEntity(e.FieldIdentifier.Model, e.FieldIdentifier.FieldName))
                {
                    UoW.Context.PublishFieldChangedEvent(this, entity, propname);
                }
            }
            else
            {
                UoW.Context.PublishFieldChangedEvent(this, e.FieldIdentifier.Model, e.FieldIdentifier.FieldName);
            }
        }





        private async Task OnKeyUp(KeyboardEventArgs e)
        {
            if (EditContext == null || UoW == null || JS == null) { return; }

            if (e.Key == "Escape")
            {
                // Force commit blured elements ...
                await JS.InvokeVoidAsync("jsfunction.commitInputs");

                // Stays true when the DbEditContext has no GetValueHash, so every modified entry
                // is then reverted.
                var changesCommited = true;
                var getValueHash = _currentDbEditConext?.GetValueHash;
                if (getValueHash != null)
                {
                    var hash1 = getValueHash();

                    await JS.InvokeVoidAsync("jsfunction.undo");

                    // Force commit blured elements ...
                    await JS.InvokeVoidAsync("jsfunction.commitInputs");


                    var hash2 = getValueHash();
                    // Equal hashes mean the browser undo left the model values as they were, so
                    // the tracker entries are reverted instead; differing hashes mean the undo
                    // changed the values, and the entries are left alone.
                    changesCommited = (hash1 == hash2);
                }


                if (changesCommited)
                {
                    // revert not applied changes to context ...
                    var changeTrackingEntries = GetMyChangeTrackingEntries().ToList();
                    // This pass covers only the Modified entries IsMyEntity matches; Added and
                    // Deleted entries stay as they are.
                    foreach (var entry in changeTrackingEntries)
                    {
                        if (entry.State == EntityState.Modified)
                        {
                            // The original values are copied back before the state is set to
                            // Unchanged, so the entity holds its database values when the tracker
                            // treats it as clean.
                            entry.CurrentValues.SetValues(entry.OriginalValues);
                            entry.State = EntityState.Unchanged;
                        }
                    }
                }

                await EditContext.ValidateAsync();
            }
        }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {

            builder.OpenElement(0, "div");
            // Key-ups from any input inside the form bubble to this div, which is how Escape
            // reaches OnKeyUp.
            builder.AddAttribute(1, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyUp));
            builder.AddAttribute(2, "class", "container");


            base.BuildRenderTree(builder);

            builder.CloseElement();

        }


        public async ValueTask DisposeAsync()
        {
            // Commits while the model and handlers are still in place, because CheckCommit relies
            // on _currentmodel and UoW.
            await CheckCommit();

            //Cleanup event registrations ...
            if (_currentEditContext != null)
            {
                _currentEditContext.OnFieldChanged -= EditContext_OnFieldChanged;
            }

            if (UoW != null)
            {
                UoW.Context.EntityChanged -= UoW_EntityChanged;
            }

        }

    }
}
