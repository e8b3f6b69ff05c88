/*
 * Backs a Blazor page that lists and edits absence records for the senior currently chosen in the
 * shared state container. On initialization it opens a unit of work and subscribes to its
 * context's SavedChanges event. It then derives a Locked flag from two permission checks, loads
 * the records, and reads the description options from a setting. Selecting a record wraps it in an
 * AbwesenheitEditModel with its own EditContext, resets the textarea-script flag and recomputes
 * which fields are disabled; every save recomputes them again. A change of SeniorId clears the
 * selection and reloads the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.App.Legacy;
using Ixletor.App.Permissions;
using Majorsoft.Blazor.Components.Debounce;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung
{
    public partial class SfrmSeniorVerwaltungAbwesenheit : StateFullComponentBase , IDisposable
    {
        [Inject] private DataContext dataContext { get; set; } = null!;
        [Inject] private AuthenticationStateProvider authenticationStateProvider { get; set; } = null!;
        [Inject] private ISettingService settingService { get; set; } = null!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
        [CascadingParameter] public IDialogManager DialogManager { get; set; } = null!;
        private UnitOfWork _uow = null!;
        private EditContext? _editContext = null!;
        private AbwesenheitEditModel? _editModel;
        private List<TblSeniorAbwesenheit> Abwesenheiten { get; set; } = new();
        private AbwesenheitEditModel? EditModel => _editModel;   
        /// <summary>
        /// The edit model is rebuilt only when the selection is cleared or moves to a different
        /// AbwesenheitId. Reselecting the same record keeps the existing model and EditContext, so
        /// edits in progress survive. Each new edit model receives the current Abwesenheiten list.
        /// </summary>
        private TblSeniorAbwesenheit? selectedEntity
        {
            get => EditModel?.Entity;
            set
            {
                if(_editModel == null || value == null || _editModel.AbwesenheitId != value.AbwesenheitId)
                {
                    _editModel = value != null ? new AbwesenheitEditModel(value,Abwesenheiten) : null;
                    EditContext = _editModel != null ? new EditContext(_editModel) : null;
                    executed_JS = false;
                    setFiledsDisabled();
                }                
            }
        }

        /// <summary>
        /// Applies the same rule as the selectedEntity setter. A null value always clears both the
        /// model and the EditContext, because null satisfies the condition.
        /// </summary>
        private void SetSelectedEntity(TblSeniorAbwesenheit? value)
        {
            if (_editModel == null || value == null || _editModel.AbwesenheitId != value.AbwesenheitId)
            {
                _editModel = value != null ? new AbwesenheitEditModel(value,Abwesenheiten) : null;
                EditContext = _editModel != null ? new EditContext(_editModel) : null;
                executed_JS = false;
                setFiledsDisabled();
            }
        }
        private int SeniorId => stateContainer.SeniorId;
        private bool _showDeleted;
        /// <summary>
        /// Only a changed value triggers LoadData, so setting the same value again causes no query.
        /// </summary>
        private bool ShowDeleted
        {
            get => _showDeleted;
            set
            {
                if (value != _showDeleted)
                {
                    _showDeleted = value;
                    LoadData();
                }
            }
        }

        private bool Locked { get; set; }
        /// <summary>
        /// Detaches the field-changed handler from the old context before attaching it to the new
        /// one, so a replaced context no longer calls into this component and the handler is not
        /// registered twice.
        /// </summary>
        private EditContext? EditContext
        {
            get => _editContext;
            set
            {
                if (_editContext is not null)
                    _editContext.OnFieldChanged -= _editContext_OnFieldChanged;

                _editContext = value;

                if (_editContext is not null)
                   _editContext.OnFieldChanged += _editContext_OnFieldChanged;
            }
        }

        private string[] OptionsBeschreibung = [];
        private bool FromDateDisabled { get; set; }
        private bool NMoEdits { get; set; }
        
        /// default Funktionen
        bool executed_JS = false;
        /// <summary>
        /// Reacts only to SeniorId changes. The selection is cleared first so no edit model from
        /// the previous senior remains, then the list is reloaded for the new senior.
        /// </summary>
        protected override void stateContainerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(stateContainer.SeniorId))
            {
                SetSelectedEntity(null);
                LoadData();
            }
            base.stateContainerPropertyChanged(sender, e);
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _uow = await dataContext.GetUow();
            // Every save on this unit of work's context refreshes the disabled flags through this
            // subscription; Dispose removes it again.
            _uow.Context.SavedChanges += Context_SavedChanges;

            // Locked is true when the user lacks the first permission or holds the second one, and
            // it feeds into setFiledsDisabled.
            Locked = !await authenticationStateProvider.HasPermission("td231KlientÄndern") 
                    || await authenticationStateProvider.HasPermission("td231KlientÄndernDenyBelegung");
            await LoadData();
            // The setting value is split on ';' into the description options, so "A;B" yields two
            // entries.
            OptionsBeschreibung = (await settingService.Einstellung<string>("ListenFeldAbwesenheit",tdcEinstellung.KlientenAbwesenheit)).Split(";");
        }

        /// <summary>
        /// Unsubscribes before disposing the unit of work so its context no longer holds a
        /// reference to this component.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Referenz löschen
            _uow?.Context.SavedChanges -= Context_SavedChanges;
            _uow?.Dispose();
        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The textarea script runs once per selected model, after a non-first render. The flag
            // is reset whenever the selection changes or changes are saved, so the script runs
            // again after those.
            if(!firstRender && EditModel != null && !executed_JS)
            {
                executed_JS = true;
                await JSRuntime.InvokeAsync<object>("inittextarea", "Bemerkung");
            }
            // Validates after every render while a model is open, so validation messages match the
            // current values.
            if (EditModel != null && (EditContext is not null))
            {
                EditContext.Validate();
            }
        }
        /// Datenhandling

        private async Task LoadData()
        {
            // With SeniorId 0 the query is skipped and the previous list stays, but the component
            // still re-renders.
            if(SeniorId != 0)
            {
                if(!ShowDeleted)
                {
                    // Status 1 marks an active entry, so this branch hides deleted ones.
                    Abwesenheiten = await _uow.GetTdLock(() =>_uow.Context.TblSeniorAbwesenheits.Where(x => x.SeniorId == SeniorId && x.Status == 1).Include(x => x.Pfleger).ToListAsync());
                }
                else
                {
                    // Include loads the Pfleger navigation together with each record.
                    Abwesenheiten = await _uow.GetTdLock(() => _uow.Context.TblSeniorAbwesenheits.Where(x => x.SeniorId == SeniorId).Include(x => x.Pfleger).ToListAsync());
                }
            }
            StateHasChanged();
        }

        private void _editContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            if(e.FieldIdentifier.FieldName == nameof(_editModel.Status))
            {

            } else if(e.FieldIdentifier.FieldName == nameof(_editModel.Beschreibung))
            {

            }
            else if (e.FieldIdentifier.FieldName == nameof(_editModel.Bemerkung))
            {

            }
            else if (e.FieldIdentifier.FieldName == nameof(_editModel.VonDatum))
            {

            }
            else if (e.FieldIdentifier.FieldName == nameof(_editModel.BisDatum))
            {

            }
        }

        /// <summary>
        /// A save can change a record's dates or status, so the disabled flags are recomputed and
        /// the textarea script is armed again.
        /// </summary>
        private void Context_SavedChanges(object? sender, Microsoft.EntityFrameworkCore.SavedChangesEventArgs e)
        {
            executed_JS = false;
            setFiledsDisabled();
        }

        /// Interne Hilfsfunktionen

        private void toogleShowDeleted()
        {
            ShowDeleted = !ShowDeleted;
        }

        /// <summary>
        /// Without a model, or when Status is not 1, both flags are true. Otherwise a VonDatum
        /// before today disables the from date, a BisDatum before today sets NMoEdits, and Locked
        /// sets both. Example: VonDatum yesterday and BisDatum tomorrow for an unlocked user gives
        /// FromDateDisabled true and NMoEdits false. Re-rendering goes through InvokeAsync because
        /// this also runs from the SavedChanges event.
        /// </summary>
        private void setFiledsDisabled()
        {
            if(EditModel == null || EditModel.Status != 1)
            {
                FromDateDisabled = true;
                NMoEdits = true;
            }
            else
            {
                FromDateDisabled = (EditModel.VonDatum < DateTime.Today) || Locked;
                NMoEdits = (EditModel.BisDatum < DateTime.Today) || Locked;
                InvokeAsync(() =>
                {
                    StateHasChanged();
                });
            }
        }        

        /// Buttons obere Leiste
        private async Task addEntry()
        {
            var seniorAbwesenheit = await _uow.CreateSeniorAbwesenheit(SeniorId);
            // A null result or an AbwesenheitId of 0 leaves the list and selection unchanged;
            // otherwise the new record is appended and selected.
            if (seniorAbwesenheit == null || seniorAbwesenheit.AbwesenheitId == 0)
                return; // falsche senior oder ander error
            Abwesenheiten.Add(seniorAbwesenheit);
            SetSelectedEntity(seniorAbwesenheit);
            StateHasChanged();
        }
        private async Task deleteEntry()
        {
            if (EditModel == null)
                return;
            var res = await DialogManager.Show("Wollen sie diesen Eintrag wirklich löschen?",DialogResult.noYes);
            // Deletion proceeds only on an explicit yes.
            if (res != DialogResult.yes)
                return;
            var V = await _uow.DeleteSeniorAbwesenheit(Abwesenheiten.Where(x => x.AbwesenheitId == EditModel.AbwesenheitId).FirstOrDefault());
            // The record stays in the list only when the delete returned a result and deleted
            // entries are being shown; otherwise it is removed locally without reloading.
            if(V == null || !ShowDeleted)
            {
                Abwesenheiten.Remove(Abwesenheiten.Where(x => x.AbwesenheitId == EditModel.AbwesenheitId).FirstOrDefault()!);
            }
            // Clearing the selection also sets both disabled flags.
            SetSelectedEntity(null);
            StateHasChanged();
        }
        /// checkbox ändern
        private void toggleAbrErsterTag()
        {
            // Toggles are ignored while NMoEdits is set, which happens for records whose Status is
            // not 1, that ended before today, or when Locked is set.
            if(!NMoEdits)
            EditModel!.AbrErsterTag = !EditModel.AbrErsterTag;
        }
        private void toggleAbrLetzterTag()
        {
            if (!NMoEdits)            
            EditModel!.AbrLetzterTag = !EditModel.AbrLetzterTag;
        }
        /// Options editieren
        private async Task editOptionsBeschreibung()
        {
            var rr = await DialogManager.Show("Test Edit", DialogResult.cancelOk);
        }
    }
}
