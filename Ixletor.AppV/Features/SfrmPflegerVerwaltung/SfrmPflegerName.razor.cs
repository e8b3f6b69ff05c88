/*
 * Blazor code-behind that loads one TblPfleger row by PflegerId through a unit of work from the
 * injected DataContext and binds it to an edit form. Assigning Pfleger rebuilds the EditContext,
 * and the two bool properties read and write single bits of Status, reporting each change to that
 * context. Loading runs once on initialization, and the unit of work is released on Dispose.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Ixletor.App.Permissions;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Microsoft.AspNetCore.Components.Web;
using vNext.BlazorComponents.FluentValidation;

namespace Ixletor.AppV.Features.SfrmPflegerVerwaltung
{
    public partial class SfrmPflegerName : IDisposable
    {
        [Inject]
        private DataContext dataContext { get; set; }
        
        [Inject]
        private AuthenticationStateProvider authenticationStateProvider { get; set; }

        private UnitOfWork? _uow;
        private EditContext? _editContext;
        private EditContext? EditContext {
            get => _editContext;
            set => _editContext = value;
        }
        
        private TblPfleger? _pfleger;
        private TblPfleger? Pfleger {
            set {
                if (_pfleger == value) return;
                _pfleger = value;
                // The form always binds to the current record, and clearing the record also clears
                // the context.
                EditContext = _pfleger == null ? null : new EditContext(_pfleger);
            }
            get => _pfleger;
        }

        [Parameter]
        public int PflegerId { get; set; }
        
        public bool NameGesperrt
        {
            // Bit 1 of Status; a null Status reads as false, and Status 3 reads as true here and
            // in Ausgeblendet.
            get => (Pfleger.Status & 1) == 1;
            set
            {
                // A null Status counts as 0; for example, Status 5 set to false gives 5 & ~1 = 4.
                Pfleger.Status = (short)(value ? Pfleger.Status.GetValueOrDefault() | 1 : Pfleger.Status.GetValueOrDefault() & ~1);
                EditContext.NotifyFieldChanged(EditContext.Field(nameof(TblPfleger.Status)));
            }
        }
        
        public bool Ausgeblendet
        {
            get => (Pfleger.Status & 2) == 2;
            set
            {
                Pfleger.Status = (short)(value ? Pfleger.Status.GetValueOrDefault() | 2 : Pfleger.Status.GetValueOrDefault() & ~2);
                EditContext.NotifyFieldChanged(EditContext.Field(nameof(TblPfleger.Status)));
            }
        }
        
        private bool NameLockedCheckbox { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            
            // Skips setup when the unit of work already exists, so a second initialization opens
            // no second one.
            if (_uow is null)
            {
                _uow = await dataContext.GetUow();
                // The name-lock checkbox is disabled for users without the td700DBV permission.
                NameLockedCheckbox = !await authenticationStateProvider.HasPermission("td700DBV");
                await LoadData();
            }
        }  
        
        private async Task LoadData()
        {
            // PflegerId 0 loads nothing and leaves Pfleger and EditContext null.
            if (PflegerId != 0)
            {
                // SingleAsync throws unless exactly one row matches.
                Pfleger = await _uow.GetTdLock(() => _uow.Context.TblPflegers
                    .Where(x => x.PflegerId == PflegerId)
                    .SingleAsync());
            }

            // Re-renders on the renderer's context after the awaited load.
            await InvokeAsync(StateHasChanged);
        }
        
        public void Dispose() => _uow?.Dispose();
    }
}
