/*
 * Edits or creates one absence entry of a senior in a routed Blazor dialog, where an AbwesenheitId
 * of 0 means a new entry. OnInitializedAsync opens a unit of work, loads the senior's active
 * entries, picks or builds the entry, and wraps it in an edit model and EditContext. It then
 * derives lock flags from permissions and dates. Speichern, Abbrechen and DeleteEntry each end by
 * closing the dialog. Changes to an existing entry are saved or discarded through the same unit of
 * work, which Dispose releases.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Legacy;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.Shared;
using Ixletor.App.Permissions;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Abwesenheit
{
    [Route("Klient/edit/Abwesenheit/{SeniorId:int}/{AbwesenheitId:int}")]
    [Layout(typeof(DialogLayout))]
    public partial class SfrmSeniorVerwaltungAbwesenheitEditDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Held for the whole component lifetime, so the entries loaded here stay tracked until
        /// save, cancel or dispose.
        /// </summary>
        private UnitOfWork _uow = null!;
        private EditContext? _editContext;

        private AbwesenheitEditModel? _editModel;

        /// <summary>
        /// Set once in OnInitializedAsync: blocks changes to the start date when saving.
        /// </summary>
        private bool _fromDateDisabled;
        /// <summary>
        /// When set, Speichern behaves like Abbrechen and the toggle methods ignore clicks.
        /// </summary>
        private bool _noEdits;
        /// <summary>
        /// Derived from permissions only; it feeds both flags above and also blocks DeleteEntry.
        /// </summary>
        private bool _locked;
        private string[] _optionsBeschreibung = Array.Empty<string>();

        [Parameter]
        public int SeniorId { get; set; }

        [Parameter]
        public int AbwesenheitId { get; set; }

        [Inject]
        private DataContext dataContext { get; set; } = null!;

        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        [Inject]
        private ISettingService settingService { get; set; } = null!;

        [Inject]
        private AuthenticationStateProvider authenticationStateProvider { get; set; } = null!;

        // --- Lifecycle -------------------------------------------------------

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _uow = await dataContext.GetUow();

            // Only entries with Status 1 are loaded, and the whole list goes into the edit model
            // alongside the chosen entry.
            var seniorAbwesenheiten = await _uow.GetTdLock(() =>
                _uow.Context.TblSeniorAbwesenheits
                    .Where(x => x.SeniorId == SeniorId && x.Status == 1)
                    .Include(x => x.Pfleger)
                    .ToListAsync());

            TblSeniorAbwesenheit? entry;
            if (AbwesenheitId == 0)
            {
                // A new entry starts now with a far future end date; it is not added to the
                // database until Speichern.
                entry = new TblSeniorAbwesenheit
                {
                    SeniorId = SeniorId,
                    VonDatum = DateTime.Now,
                    BisDatum = new DateTime(2077, 12, 31, 23, 59, 0),
                    Beschreibung = "",
                    AbrErsterTag = true,
                    AbrLetzterTag = false,
                    Status = 1,
                    AbrDiffTag = 0,
                };
            }
            else
            {
                // If the id is not among the senior's active entries, entry stays null and no edit
                // model or EditContext is created.
                entry = seniorAbwesenheiten.FirstOrDefault(x => x.AbwesenheitId == AbwesenheitId);
            }

            if (entry is not null)
            {
                _editModel = new AbwesenheitEditModel(entry, seniorAbwesenheiten);
                // Ein EditContext pro Editform-Instanz, einmalig anlegen.
                _editContext = new EditContext(_editModel);
                _editContext.OnFieldChanged += OnFieldChanged;
                _editContext.OnValidationStateChanged += (_, _) => InvokeAsync(StateHasChanged);
            }

            // Locked when the user lacks the change permission or holds the deny permission, even
            // if both are checked true.
            _locked = !await authenticationStateProvider.HasPermission("td231KlientÄndern")
                      || await authenticationStateProvider.HasPermission("td231KlientÄndernDenyBelegung");

            // Without a model, or for an inactive entry, everything is read-only.
            if (_editModel is null || _editModel.Status != 1)
            {
                _fromDateDisabled = true;
                _noEdits = true;
            }
            else
            {
                // Example: an entry that started yesterday keeps its start date fixed, and one
                // that ended yesterday cannot be edited at all.
                _fromDateDisabled = _editModel.VonDatum < DateTime.Today || _locked;
                _noEdits = (_editModel.BisDatum.HasValue && _editModel.BisDatum.Value < DateTime.Today) || _locked;
            }

            // The setting is split on semicolons, so "a;b" yields two options.
            _optionsBeschreibung = (await settingService.Einstellung<string>("ListenFeldAbwesenheit", tdcEinstellung.Mandant)).Split(";");
        }

        // --- Validation / Speichern ------------------------------------------

        private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
        {
            // Validates the whole model on every field change, so messages on other fields refresh
            // too.
            _editContext!.Validate();
            InvokeAsync(StateHasChanged);
        }

        private async Task Speichern()
        {
            // A null EditContext yields null here, which also stops the save.
            if (_editContext?.Validate() is not true)
            {
                return;
            }

            // Gesperrte oder vergangene Einträge werden nicht gespeichert.
            if (_noEdits)
            {
                await Abbrechen();
                return;
            }

            if (AbwesenheitId == 0)
            {
                // The entry is created with the model's values, then the remaining fields are set
                // on the returned row before committing; if creation returns null, nothing is
                // committed but the dialog still closes with OK.
                var tdAbw = await _uow.CreateSeniorAbwesenheit(SeniorId, _editModel!.Beschreibung, _editModel.Entity.VonDatum, _editModel.Entity.BisDatum);
                if (tdAbw is not null)
                {
                    tdAbw.AbrErsterTag = _editModel.AbrErsterTag;
                    tdAbw.AbrLetzterTag = _editModel.AbrLetzterTag;
                    tdAbw.Bemerkung = _editModel.Bemerkung;
                    tdAbw.AbrDiffTag = _editModel.AbrDiffTag != 0 ? _editModel.AbrDiffTag : 0;
                    await _uow.Commit();
                }
            }
            else
            {
                if (_fromDateDisabled)
                {
                    // Resets the tracked start date to its loaded value, so a locked start date is
                    // never written even if the model changed it.
                    var vonDatum = _uow.Context!.Entry(_editModel!.Entity).Property(x => x.VonDatum);
                    vonDatum.CurrentValue = vonDatum.OriginalValue;
                }
                await _uow.Commit();
            }

            await DialogService.CloseSelf(DialogResult.OK);
        }

        private async Task Abbrechen()
        {
            // Ungespeicherte Änderungen eines bestehenden Eintrags rückgängig machen (OriginalValues aus dem Laden),
            // ein neuer (nie gespeicherter) Eintrag bleibt im ChangeTracker ohne Wirkung.
            if (AbwesenheitId != 0)
            {
                // Scans every tracked entry, because the unit of work is shared by everything
                // loaded in this dialog.
                foreach (var entry in _uow.Context!.ChangeTracker.Entries())
                {
                    if (entry.State == EntityState.Modified)
                    {
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = EntityState.Unchanged;
                    }
                }
            }

            await DialogService.CloseSelf(DialogResult.Cancel);
        }

        private async Task DeleteEntry()
        {
            // Same conditions as the read-only state: new, locked or inactive entries cannot be
            // deleted.
            if (_editModel is null || _editModel.AbwesenheitId == 0 || _locked || _editModel.Status != 1)
            {
                return;
            }

            var res = await DialogService.Show("Wollen sie diesen Eintrag wirklich löschen?", DialogResult.Yes | DialogResult.No);
            if (res != DialogResult.Yes)
            {
                return;
            }

            await _uow.DeleteSeniorAbwesenheit(_editModel.Entity);
            await DialogService.CloseSelf(DialogResult.OK);
        }

        private void toggleAbrErsterTag()
        {
            if (!_noEdits && _editModel is not null)
            {
                _editModel.AbrErsterTag = !_editModel.AbrErsterTag;
            }
            // Re-renders even when the click was ignored.
            StateHasChanged();
        }

        private void toggleAbrLetzterTag()
        {
            if (!_noEdits && _editModel is not null)
            {
                _editModel.AbrLetzterTag = !_editModel.AbrLetzterTag;
            }
            StateHasChanged();
        }

        public void Dispose()
        {
            // Null-conditional because initialization may fail before the unit of work is
            // assigned.
            _uow?.Dispose();
        }
    }
}
