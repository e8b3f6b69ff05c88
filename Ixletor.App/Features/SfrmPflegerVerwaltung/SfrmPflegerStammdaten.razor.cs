/*
 * Edits the TblPfleger1 record whose PflegerId the shared state container holds. Initialization
 * gets a unit of work once, reads the insurer names for the options list, then loads the record.
 * Each later PflegerId change in the container triggers a reload. Every query runs through
 * GetTdLock on that unit of work, and assigning Entity rebuilds the EditContext the form binds to.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.App.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmPflegerVerwaltung
{
    public partial class SfrmPflegerStammdaten : StateFullComponentBase
    {
        private EditContext? editContext;
        private UnitOfWork? _uow;
        private TblPfleger1? _entity;

        [Inject]
        private DataContext? dataContext { get; set; }

        [Inject]
        private CountryProvider? countryProvider { get; set; }

        [CascadingParameter]
        public IDialogManager? DialogManager { get; set; }

        private int PflegerId => stateContainer.PflegerId;
        private string[] OptVersicherung { get; set; } = [];
        private string[] OptFamilienstand { get; } = ["ledig", "verheiratet", "geschieden", "verwitwet"];

        private TblPfleger1? Entity
        {
            get => _entity;
            set
            {
                if (_entity != value)
                {
                    _entity = value;
                    // A null entity also clears the EditContext, so no form context outlives its
                    // record.
                    editContext = _entity is null ? null : new EditContext(_entity);
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // ??= keeps an existing unit of work if initialization runs again; LoadData later
            // relies on it being set here.
            _uow ??= await dataContext!.GetUow();
            // The insurer names are read once here and are not refreshed after the edit dialog
            // closes.
            OptVersicherung = await _uow.GetTdLock(() => _uow.Context.TblVersicherungs.Select(x => x.Versicherung).ToArrayAsync());
            await LoadData();
        }

        protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to other properties only go to the base handler.
            if (e.PropertyName == nameof(stateContainer.PflegerId)) LoadData();
            base.stateContainerPropertyChanged(sender, e);
        }

        private async Task LoadData()
        {
            // A PflegerId of 0 skips the query and keeps the previous Entity; SingleAsync throws
            // when no row or several rows match.
            if (PflegerId != 0) Entity = await _uow!.GetTdLock(() => _uow.Context.TblPfleger1s.Where(x => x.PflegerId == PflegerId).SingleAsync());
            StateHasChanged();
        }

        private async Task OpenVersicherungEdit()
        {
            await DialogManager!.Show(new DialogComponentContent<VersicherungEditDialog>());
        }
    }
}
