/*
 * Creates or edits one care-level assessment of a client in a dialog, driven by the route's client
 * id and assessment id, where assessment id 0 means a new entry. OnInitializedAsync obtains a unit
 * of work and checks permissions first; every handler after it depends on that unit of work. For a
 * new entry it builds and tracks an unsaved assessment for the first administrable system,
 * prefilled from the client's last one. For an existing entry it loads the assessment with its
 * details and up to ten earlier ones. Points and other fields are edited through an EditContext
 * whose field-change handler clamps points and, in automatic mode, re-derives the level from the
 * points total. Speichern commits the shared unit of work, Abbrechen reverts tracked edits,
 * DeleteEntry removes the entry, and each then closes the dialog, while BuildRenderTree draws
 * nothing until a model and context exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Ixletor.AppV.Features.Shared;
using Ixletor.App.Permissions;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Pflegestufe
{
    /// <summary>
    /// Blazor dialog for creating (SeniorPflegeStufeId 0) or editing one care-level assessment of a
    /// client; all reads and the final commit go through one unit of work held for the dialog's
    /// lifetime, so edits stay tracked until Speichern commits them or Abbrechen reverts them.
    /// </summary>
    [Route("Klient/edit/Pflegestufe/{SeniorId:int}/{SeniorPflegeStufeId:int}")]
    [Layout(typeof(DialogLayout))]
    [InteractiveServerNoPrerender]
    public class SfrmSeniorVerwaltungPflegestufeEditDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Client id from the route; it scopes the earlier-assessment and last-values queries and
        /// becomes the SeniorId of a newly built entry.
        /// </summary>
        [Parameter]
        public int SeniorId { get; set; }

        /// <summary>
        /// 0 selects create mode and any other value is the key of an existing assessment; this one
        /// value decides the title, the system picker, carer assignment on save, what Abbrechen
        /// reverts and whether the audit footer shows.
        /// </summary>
        [Parameter]
        public int SeniorPflegeStufeId { get; set; }

        /// <summary>
        /// Obtained once in OnInitializedAsync and disposed in Dispose; every query, the tracking
        /// of the new entry and the final commit share its Context, which is why InitNewEntry and
        /// Abbrechen can change change-tracker states directly.
        /// </summary>
        private UnitOfWork _uow;

        [Inject] private DataContext _dataContext { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; }

        /// <summary>
        /// Null until LoadEntry or InitNewEntry builds it, and replaced each time a new model is
        /// built; BuildRenderTree checks it before drawing anything.
        /// </summary>
        private EditContext _editContext;
        private EinstufungEditModel _editModel;
        /// <summary>
        /// Set once during initialization and never recomputed; it drives every input's disabled
        /// flag, the Speichern and Löschen buttons and the early return in AdjustPunkte.
        /// </summary>
        private bool _canEdit;
        /// <summary>
        /// Starts true only for an existing entry that already has a remark; otherwise the remark
        /// field hides behind a button that sets it to true, and nothing sets it back to false.
        /// </summary>
        private bool _showBemerkung;
        /// <summary>
        /// Filled only in create mode; in edit mode it stays null, which the picker's
        /// null-conditional length check treats as no picker.
        /// </summary>
        private TblPflegeStufeSystem[] _systemOptions;
        private int _selectedSystemId;
        /// <summary>
        /// Set by CreateEinstufungDetail and read only by Abbrechen; nothing resets it, so one
        /// creation in a session marks the details for removal on cancel.
        /// </summary>
        private bool _pendingDeleteDetail = false;
        /// <summary>
        /// Starts as an empty array so RenderForm can read its Length before any load has run.
        /// </summary>
        private TblSeniorPflegeStufe[] _bisherige = [];
        /// <summary>
        /// Holds criterion ids (PflegeStufePunktId), not row indexes, so an open description
        /// follows its criterion across model rebuilds.
        /// </summary>
        private readonly HashSet<int> _openDescr = [];
        /// <summary>
        /// OnFieldChanged reads this field rather than the property, so only the checkbox, which
        /// binds to the property, triggers the setter's immediate derivation.
        /// </summary>
        private bool _autoStufe;

        /// <summary>
        /// Turning automatic mode on derives the level immediately; turning it off leaves the
        /// current level as is.
        /// </summary>
        private bool AutoStufe
        {
            get => _autoStufe;
            set
            {
                // Re-binding the same value on a render does not re-run the derivation.
                if (_autoStufe != value)
                {
                    _autoStufe = value;
                    // The Task from SetStufe is not awaited, so the level updates after the setter
                    // has returned and SetStufe triggers its own re-render.
                    if (_autoStufe) SetStufe();
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Must precede the permission checks and loads below, since every query and SetStufe
            // go through _uow.Context.
            _uow = await _dataContext.GetUow();

            // Editing needs the change permission and must not be overridden by the deny
            // permission for care levels; either check failing locks the dialog.
            var locked = !await _authenticationStateProvider.HasPermission("td231KlientÄndern")
                         || await _authenticationStateProvider.HasPermission("td231KlientÄndernDenyPflegeStufe");

            // Create mode: the editability rule is permission only, since a new entry always
            // starts open-ended.
            if (SeniorPflegeStufeId == 0)
            {
                _canEdit = !locked;
                // Only systems flagged Verwaltung == true are offered, in the order the query
                // returns them.
                _systemOptions = await _uow.GetTdLock(() => _uow.Context.TblPflegeStufeSystems
                    .Where(x => x.Verwaltung == true)
                    .ToArrayAsync());
                // With no administrable system there is no model and no EditContext, and
                // BuildRenderTree then draws nothing at all.
                if (_systemOptions.Any())
                {
                    // The selection is stored before the model is built so the picker and
                    // ChangeSystem's same-system check agree with the system the new entry uses.
                    _selectedSystemId = _systemOptions.First().PflegeStufeSystemId;
                    await InitNewEntry(_selectedSystemId);
                }
            }
            else
            {
                // If the id matches no row, _editModel stays null, so the null-conditional reads
                // below yield false for _canEdit and for _showBemerkung.
                await LoadEntry();
                // Only the open-ended entry, whose BisDatum is 2077-12-31, stays editable; closed
                // historical entries open read-only even for users with edit permission.
                _canEdit = !locked && _editModel?.BisDatum == new DateTime(2077, 12, 31);
                // For example, an existing entry with an empty Bemerkung opens with the Feld
                // anzeigen button instead of the textarea.
                _showBemerkung = !string.IsNullOrEmpty(_editModel?.Bemerkung);
            }
        }

        /// <summary>
        /// Unsubscribes from the old EditContext before building a new one so OnFieldChanged never
        /// fires twice for one change.
        /// </summary>
        private async Task LoadEntry()
        {
            // On the first call there is no context yet, so nothing is detached.
            if (_editContext != null)
                _editContext.OnFieldChanged -= OnFieldChanged;

            // Loads the entry with its level and system, carer, author and each detail with its
            // criterion; OnFieldChanged, AdjustPunkte and RenderForm all dereference
            // detail.PflegeStufePunkt for MaxPunkte and labels.
            var entry = await _uow.GetTdLock(() => _uow.Context.TblSeniorPflegeStuves
                .Where(x => x.SeniorPflegeStufeId == SeniorPflegeStufeId)
                .Include(x => x.PflegeStufe)
                .ThenInclude(x => x.PflegeStufeSystem)
                .Include(x => x.Pfleger)
                .Include(x => x.EintragVonNavigation)
                .Include(x => x.TblSeniorPflegeStufeDetails)
                .ThenInclude(x => x.PflegeStufePunkt)
                .FirstOrDefaultAsync());
            // An unknown id leaves _editModel null, and the dialog then renders nothing.
            if (entry == null) return;

            // The model is handed the unit of work together with the loaded entity, and the
            // EditContext below is built on this model.
            _editModel = new EinstufungEditModel(entry, _uow);
            _editContext = new EditContext(_editModel);
            // Points inputs bind to detail.Punkte, so their field changes arrive here with a
            // detail as FieldIdentifier.Model rather than the edit model.
            _editContext.OnFieldChanged += OnFieldChanged;
            // Re-rendering on validation changes keeps the Speichern button's disabled state in
            // step with the current validation messages.
            _editContext.OnValidationStateChanged += (_, _) => InvokeAsync(StateHasChanged);
            // Up to ten earlier assessments of the same client and system, newest first, excluding
            // the one being edited.
            _bisherige = await _uow.GetTdLock(() => _uow.Context.TblSeniorPflegeStuves
                .Where(x => x.SeniorId == SeniorId && x.SeniorPflegeStufeId != SeniorPflegeStufeId &&
                            x.PflegeStufe.PflegeStufeSystemId == entry.PflegeStufe.PflegeStufeSystemId)
                .Include(x => x.PflegeStufe)
                .OrderByDescending(x => x.VonDatum)
                .Take(10)
                .ToArrayAsync());
        }

        /// <summary>
        /// async void because EditContext.OnFieldChanged is a plain event; clamps typed points into
        /// 0..MaxPunkte and tells the user, then re-derives the level when automatic mode is on.
        /// </summary>
        private async void OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            // Only the points field is range-checked; every other field goes straight to the
            // automatic level step below.
            if (e.FieldIdentifier.FieldName == nameof(TblSeniorPflegeStufeDetail.Punkte))
            {
                // The pattern match picks out the edited detail; a Punkte change reported for any
                // other model type skips clamping.
                if (e.FieldIdentifier.Model is TblSeniorPflegeStufeDetail detail)
                {
                    // The value is clamped before the dialog is awaited, so the model is already
                    // corrected while the message is still showing.
                    if (detail.Punkte > detail.PflegeStufePunkt.MaxPunkte)
                    {
                        // For example, MaxPunkte 3 and a typed 7 sets Punkte to 3 before the
                        // message appears.
                        detail.Punkte = detail.PflegeStufePunkt.MaxPunkte;
                        await _dialogService.Show("So viele Punkte können Sie nicht vergeben!", DialogResult.OK);
                    }
                    else if (detail.Punkte < 0)
                    {
                        // For example, a typed -2 becomes 0.
                        detail.Punkte = 0;
                        await _dialogService.Show("Sie können nur positive Punkte vergeben!", DialogResult.OK);
                    }
                }
            }

            // Every field change except Stufe itself re-derives the level, including remarks and
            // dates.
            if (_autoStufe)
            {
                // „Stufe" nicht ändern wenn man diese manuell ändert => sonst kann man nicht
                // mehr manuell die Stufe ändern
                if (e.FieldIdentifier.FieldName != nameof(_editModel.Stufe))
                {
                    // Runs after the clamping above, so the total that SetStufe sums already uses
                    // the corrected points.
                    SetStufe();
                }
            }
        }

        /// <summary>
        /// Stepper handler; the result is clamped to 0..MaxPunkte, e.g. MaxPunkte 3, Punkte 3,
        /// delta +1 stays 3 and returns without notifying.
        /// </summary>
        private void AdjustPunkte(TblSeniorPflegeStufeDetail detail, int delta)
        {
            // Stepper buttons are also rendered disabled, but this check stops adjustments
            // regardless of the button state.
            if (!_canEdit) return;
            // Math.Min caps at MaxPunkte and Math.Max floors at 0 before the cast to Punkte's
            // short type; e.g. MaxPunkte 5, Punkte 0, delta -1 yields 0.
            var newVal = (short)Math.Max(0, Math.Min(detail.PflegeStufePunkt.MaxPunkte, detail.Punkte + delta));
            // An unchanged value returns before any field notification, so the stepper at its
            // limit does not re-derive the level.
            if (newVal == detail.Punkte) return;
            detail.Punkte = newVal;
            // Raising the field change routes stepper clicks through the same handler as typed
            // input, so automatic level derivation also follows them.
            _editContext?.NotifyFieldChanged(new FieldIdentifier(detail, nameof(TblSeniorPflegeStufeDetail.Punkte)));
            StateHasChanged();
        }

        /// <summary>
        /// Add returns false when the id is already present, so a second click removes it and
        /// closes the description.
        /// </summary>
        private void ToggleDescr(int punktId)
        {
            if (!_openDescr.Add(punktId))
                _openDescr.Remove(punktId);
        }

        /// <summary>
        /// Derives the level from the points total: the first level of the system whose BisPunkte
        /// is at or above the sum, e.g. a total of 12 picks the first level with BisPunkte ≥ 12. If
        /// no level reaches the total, Stufe is left unchanged.
        /// </summary>
        private async Task SetStufe()
        {
            // Without a model there is no system id to query levels for and no points to sum.
            if (_editModel == null) return;

            // Sums the current points of every detail; e.g. rows with 3, 4 and 5 points give 12,
            // and an entry without details gives 0.
            var punkte = _editModel.PflegeStufeDetail.Sum(x => x.Punkte);

            // Ordering by BisPunkte makes the lowest qualifying level come first.
            var result = await _uow.GetTdLock(() => _uow.Context.TblPflegeStuves
                .Where(x => x.PflegeStufeSystemId == _editModel.PflegeStufeSystemId && x.BisPunkte >= punkte)
                .OrderBy(x => x.BisPunkte)
                .FirstOrDefaultAsync());

            // Null when the total exceeds the BisPunkte of every level of the system, which leaves
            // Stufe as it was.
            if (result != null)
            {
                // Stufe holds the level's Ps label, the same text the typeahead displays and
                // writes.
                if (_editModel.Stufe != result.Ps)
                {
                    _editModel.Stufe = result.Ps;
                    
                }
            }
            // The re-render goes through InvokeAsync because SetStufe is also started from
            // OnFieldChanged and the AutoStufe setter, not only from render callbacks.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Builds the unsaved assessment for one system, used on create-mode initialization and by
        /// ChangeSystem; the steps run in order: detach earlier additions, load the lowest level,
        /// load criteria and last values, build and add the entity, then build model and context.
        /// </summary>
        private async Task InitNewEntry(int systemId)
        {
            // As in LoadEntry, the handler is taken off the context that is about to be replaced.
            if (_editContext != null)
                _editContext.OnFieldChanged -= OnFieldChanged;

            // Entries added for a previously selected system are detached first, otherwise
            // switching systems would leave several new assessments in the context and commit them
            // all on save.
            foreach (var tracked in _uow.Context.ChangeTracker.Entries().Where(x => x.State == EntityState.Added).ToList())
                tracked.State = EntityState.Detached;

            // The level with the lowest BisPunkte becomes the starting level; a system without
            // levels leaves the previous model in place and returns.
            var erste = await _uow.GetTdLock(() =>
                _uow.Context.TblPflegeStuves.Where(x => x.PflegeStufeSystemId == systemId)
                    .Include(x => x.PflegeStufeSystem)
                    .OrderBy(x => x.BisPunkte).FirstOrDefaultAsync());
            if (erste == null) return;

            // Criteria come back sorted by SortNr; that order becomes the detail order, the row
            // numbering 1., 2., … in RenderForm and the index order of BemerkungTextFieldActive.
            var punkte = await _uow.GetTdLock(() =>
                _uow.Context.TblPflegeStufePunkts
                    .Where(x => x.PflegeStufeSystemId == systemId)
                    .OrderBy(x => x.SortNr).ToArrayAsync());

            // Details of the client's most recent assessment in the same system (latest VonDatum)
            // prefill the new one; criteria absent from it start at 0 points with no remark.
            var lastVals = await _uow.GetTdLock(() => _uow.Context.TblSeniorPflegeStuves
                .Where(x => x.SeniorId == SeniorId && x.PflegeStufe.PflegeStufeSystemId == systemId)
                .OrderByDescending(x => x.VonDatum).Take(1)
                .SelectMany(x => x.TblSeniorPflegeStufeDetails)
                .ToDictionaryAsync(x => x.PflegeStufePunktId, x => new { x.Punkte, x.Bemerkung }));

            // The new assessment starts today at the lowest level of the system with the same end
            // date that marks an entry as open-ended and editable; PflegerId is left for Speichern
            // to fill.
            var entry = new TblSeniorPflegeStufe
            {
                SeniorId = SeniorId,
                PflegeStufe = erste,
                PflegeStufeId = erste.PflegeStufeId,
                VonDatum = DateTime.Today,
                BisDatum = new DateTime(2077, 12, 31),
            };
            foreach (var p in punkte)
            {
                // TryGetValue leaves last null for a criterion absent from the previous
                // assessment; e.g. earlier values for criteria A and B only means criterion C
                // starts at 0 with a null remark.
                lastVals.TryGetValue(p.PflegeStufePunktId, out var last);
                // The criterion navigation is set directly, so MaxPunkte and labels are readable
                // on the unsaved detail without another query.
                entry.TblSeniorPflegeStufeDetails.Add(new TblSeniorPflegeStufeDetail
                {
                    PflegeStufePunktId = p.PflegeStufePunktId,
                    PflegeStufePunkt = p,
                    Punkte = last?.Punkte ?? 0,
                    Bemerkung = last?.Bemerkung
                });
            }

            // Adding to the context is what lets Speichern find the new entry via the change
            // tracker and commit it.
            _uow.Context.TblSeniorPflegeStuves.Add(entry);

            // Same model and context wiring as in LoadEntry, so the field handler and validation
            // re-render behave alike for new and existing entries.
            _editModel = new EinstufungEditModel(entry, _uow);
            _editContext = new EditContext(_editModel);
            _editContext.OnFieldChanged += OnFieldChanged;
            _editContext.OnValidationStateChanged += (_, _) => InvokeAsync(StateHasChanged);
            // New entries list no earlier assessments, unlike LoadEntry, so the Bisherige
            // Einstufungen section stays hidden in create mode.
            _bisherige = [];
        }

        private async Task ChangeSystem(int systemId)
        {
            // Choosing the already selected system keeps the current new entry and any points
            // already entered.
            if (_selectedSystemId == systemId) return;
            _selectedSystemId = systemId;
            await InitNewEntry(systemId);
            // The re-render runs through InvokeAsync so the new model's rows replace the old ones
            // on screen.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnSystemChanged(ChangeEventArgs e)
        {
            // A missing or non-numeric option value maps to system id 0, which then goes through
            // ChangeSystem like any other id.
            var systemId = int.TryParse(e.Value?.ToString(), out var id) ? id : 0;
            await ChangeSystem(systemId);
        }

        /// <summary>
        /// Permission is checked again on click since the button only reflects the state loaded at
        /// startup.
        /// </summary>
        private async Task CreateEinstufungDetail()
        {
            if (!await _authenticationStateProvider.HasPermission("td231KlientÄndern"))
            {
                await _dialogService.Show(
                    "Sie haben keine Berechtigung, eine Einstufung anzulegen!", DialogResult.OK);
                return;
            }

            // Marks the created details so Abbrechen removes them again; they exist before the
            // user saves.
            _pendingDeleteDetail = true;
            // The unit of work creates the details for the existing entry's id; LoadEntry then
            // re-reads the entry and rebuilds model and context so the new rows appear.
            await _uow.CreateEinstufungDetail(SeniorPflegeStufeId);
            await LoadEntry();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Validation runs first; the carer assignment and commit happen only when it passes.
        /// </summary>
        private async Task Speichern()
        {
            // Validate() returns false on errors; a null context also blocks saving.
            if (_editContext?.Validate() != true) return;

            // Only a new entry gets the current carer set as PflegerId; edited entries keep their
            // recorded carer.
            if (SeniorPflegeStufeId == 0)
            {
                var pflegerId = await _authenticationStateProvider.PflegerID();
                // The dialog keeps no direct reference to the new entity, so it is located through
                // the change tracker; when no Added assessment is found, the null-conditional
                // skips the assignment.
                _uow.Context.ChangeTracker.Entries<TblSeniorPflegeStufe>()
                    .FirstOrDefault(x => x.State == EntityState.Added)?.Entity.PflegerId = pflegerId;
            }

            // The commit writes everything tracked on the shared context, including points and
            // remarks bound straight to detail entities.
            await _uow.Commit();
            // The dialog closes with OK only after Commit returns; an exception from Commit
            // propagates and the dialog stays open.
            await _dialogService.CloseSelf(DialogResult.OK);
        }

        /// <summary>
        /// Cancelling an existing entry deletes details created in this session and restores
        /// original values of all modified tracked entities; for a new entry nothing is reverted
        /// here, the added entity is simply not committed.
        /// </summary>
        private async Task Abbrechen()
        {
            // Create mode skips this block; the Added entity is never committed and goes away with
            // the unit of work in Dispose.
            if (SeniorPflegeStufeId != 0)
            {
                if (_pendingDeleteDetail)
                {
                    // Local searches only instances already tracked in the context, without
                    // running a query.
                    var einstufung = _uow.Context.TblSeniorPflegeStuves.Local
                        .FirstOrDefault(x => x.SeniorPflegeStufeId == SeniorPflegeStufeId);
                    if (einstufung != null)
                        await _uow.DeleteEinstufungDetail(einstufung);
                }

                // Resetting to OriginalValues and marking Unchanged keeps a later commit on the
                // same unit of work from writing the discarded edits.
                foreach (var entry in _uow.Context.ChangeTracker.Entries()
                             .Where(x => x.State == EntityState.Modified))
                {
                    // Restores each modified property; e.g. a detail whose Punkte went from 2 to 4
                    // goes back to 2.
                    entry.CurrentValues.SetValues(entry.OriginalValues);
                    entry.State = EntityState.Unchanged;
                }
            }

            // Both modes close with Cancel, which the caller can tell apart from the OK of
            // Speichern and DeleteEntry.
            await _dialogService.CloseSelf(DialogResult.Cancel);
        }

        private async Task DeleteEntry()
        {
            // Any answer other than Yes leaves the dialog open and the entry untouched.
            if (await _dialogService.Show("Wollen sie diese Einstufung wirklich löschen?", DialogResult.YesNo) !=
                DialogResult.Yes) return;

            // Prefers the already tracked instance so EF does not see two instances with the same
            // key; falls back to a query when none is tracked.
            var einstufung = _uow.Context.TblSeniorPflegeStuves.Local
                                 .FirstOrDefault(x => x.SeniorPflegeStufeId == SeniorPflegeStufeId)
                             ?? await _uow.GetTdLock(() => _uow.Context.TblSeniorPflegeStuves
                                 .FirstOrDefaultAsync(x => x.SeniorPflegeStufeId == SeniorPflegeStufeId));
            // When neither lookup finds the entry, nothing is deleted.
            if (einstufung != null)
                await _uow.DeleteEinstufung(einstufung);

            // Closes with OK whether or not an entity was found and deleted.
            await _dialogService.CloseSelf(DialogResult.OK);
        }

        /// <summary>
        /// Unhooks the field handler and releases the unit of work; the dialog owns _uow.
        /// </summary>
        public void Dispose()
        {
            // Detaching stops the context from invoking this component's handler after disposal.
            if (_editContext != null)
                _editContext.OnFieldChanged -= OnFieldChanged;
            // The null-conditional covers a dialog disposed before OnInitializedAsync assigned
            // _uow.
            _uow?.Dispose();
        }

        /// <summary>
        /// The render tree is written by hand; each sequence number is a fixed constant per call
        /// site, which Blazor's diffing relies on, so new calls need new literal numbers rather
        /// than computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is drawn until a model exists, which also covers the missing-system and
            // unknown-id cases.
            if (_editContext == null || _editModel == null) return;

            builder.OpenComponent<TdDialogPanel>(0);
            builder.AddComponentParameter(1, "Title", SeniorPflegeStufeId == 0 ? "Neue Einstufung" : "Pflegestufe bearbeiten");
            // Closing through the panel runs Abbrechen, so it reverts edits exactly like the
            // cancel button.
            builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create(this, Abbrechen));
            // The footer is a separate fragment, RenderFooter, whose sequence numbers sit between
            // this call and ChildContent.
            builder.AddAttribute(3, "FooterContent", (RenderFragment)RenderFooter);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(panel =>
            {
                // The form receives the same EditContext and unit of work the dialog holds, so
                // validation and field changes go to OnFieldChanged.
                panel.OpenComponent<TdContextEditForm>(22);
                panel.AddComponentParameter(23, "EditContext", _editContext);
                panel.AddComponentParameter(24, "UoW", _uow);
                // The EditContext argument the form passes in is ignored; RenderForm reads the
                // dialog's own fields.
                panel.AddAttribute(25, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
                panel.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            // The system picker only appears for new entries and only when there is more than one
            // system to pick.
            if (SeniorPflegeStufeId == 0 && _systemOptions?.Length > 1)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "td-fgroup");
                builder.AddMarkupContent(28, "<div class=\"td-fgroup__title\">Einstufungssystem</div>");
                builder.OpenElement(29, "select");
                builder.AddAttribute(30, "class", "td-input w-full");
                // Binding value to the stored selection keeps the select showing the system the
                // current model was built for.
                builder.AddAttribute(31, "value", _selectedSystemId);
                // A change goes to OnSystemChanged, which parses the option value and rebuilds the
                // new entry.
                builder.AddAttribute(32, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSystemChanged));
                foreach (var system in _systemOptions)
                {
                    builder.OpenElement(33, "option");
                    builder.AddAttribute(34, "value", system.PflegeStufeSystemId);
                    builder.AddContent(35, system.Bezeichnung);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "td-fgroup");
            builder.AddMarkupContent(38, "<div class=\"td-fgroup__title\">Eintrag</div>");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "grid gap-3 mb-3");
            builder.AddAttribute(41, "style", "grid-template-columns: 1fr 140px");

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "flex flex-col gap-1");
            builder.AddMarkupContent(44, "<label class=\"td-form-label\">Stufe</label>");
            builder.OpenComponent<TypeaheadInputText<TblPflegeStufe>>(45);
            builder.AddComponentParameter(46, "class", "td-input w-full");
            // RestrictToList limits input to levels in OptionsStufen, so Stufe only takes Ps
            // labels of listed levels.
            builder.AddComponentParameter(47, "RestrictToList", true);
            builder.AddComponentParameter(48, "Data", (IEnumerable<TblPflegeStufe>)_editModel.OptionsStufen);
            builder.AddComponentParameter(49, "LabelPropertySelector", new Func<TblPflegeStufe, string>(x => x?.Ps));
            builder.AddComponentParameter(50, "AlwaysShowAll", true);
            builder.AddComponentParameter(51, "FitDropdownWidth", true);
            builder.AddComponentParameter(52, "ChangeActiveItemOnHover", false);
            builder.AddComponentParameter(53, "disabled", !_canEdit);
            builder.AddComponentParameter(54, "Value", _editModel.Stufe);
            builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editModel.Stufe = value));
            // The ValueExpression ties the input to Stufe on the edit model, the field name
            // OnFieldChanged compares against to skip automatic derivation.
            builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Stufe));
            builder.AddAttribute(57, "EntryDescriptionContent", (RenderFragment)(description =>
                description.AddMarkupContent(58, "<div class=\"flex text-xs font-medium\" style=\"color:var(--muted);\"><span>Stufe</span>\n<span class=\"ml-auto mr-1\">bis Pkte</span></div>")));
            // Each dropdown row shows Ps, Bezeichnung and BisPunkte, lining up with the Stufe and
            // bis Pkte header above it.
            builder.AddAttribute(59, "ItemTemplate", (RenderFragment<TblPflegeStufe>)(item => itemBuilder =>
            {
                itemBuilder.OpenElement(60, "div");
                itemBuilder.AddAttribute(61, "class", "flex");
                itemBuilder.OpenElement(62, "span");
                itemBuilder.AddAttribute(63, "class", "w-10");
                itemBuilder.AddContent(64, item.Ps);
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(65, "\n");
                itemBuilder.OpenElement(66, "span");
                itemBuilder.AddContent(67, item.Bezeichnung);
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(68, "\n");
                itemBuilder.OpenElement(69, "span");
                itemBuilder.AddAttribute(70, "class", "ml-auto mr-1");
                itemBuilder.AddContent(71, item.BisPunkte);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "flex flex-col gap-1");
            builder.AddMarkupContent(75, "<label class=\"td-form-label\">vom</label>");
            // Changes to the start date report a field change like any other input.
            builder.OpenComponent<InputDate<DateTime>>(76);
            builder.AddComponentParameter(77, "class", "td-input w-full");
            builder.AddComponentParameter(78, "disabled", !_canEdit);
            builder.AddComponentParameter(79, "Value", _editModel.VonDatum);
            builder.AddComponentParameter(80, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => _editModel.VonDatum = value));
            builder.AddComponentParameter(81, "ValueExpression", (Expression<Func<DateTime>>)(() => _editModel.VonDatum));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(83, "label");
            builder.AddAttribute(84, "class", "flex items-center gap-2.5 mb-3 cursor-pointer");
            builder.OpenComponent<InputCheckbox>(85);
            builder.AddComponentParameter(86, "class", "checkbox checkbox-sm checkbox-primary");
            builder.AddComponentParameter(87, "disabled", !_canEdit);
            // The checkbox binds to the AutoStufe property rather than the field, so ticking it
            // runs the setter and derives the level at once.
            builder.AddComponentParameter(88, "Value", AutoStufe);
            builder.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => AutoStufe = value));
            builder.AddComponentParameter(90, "ValueExpression", (Expression<Func<bool>>)(() => AutoStufe));
            builder.CloseComponent();
            builder.AddMarkupContent(92, "<span class=\"text-sm\" style=\"color:var(--value);\">Stufe automatisch wählen</span>");
            builder.CloseElement();

            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "flex flex-col gap-1");
            builder.AddMarkupContent(96, "<label class=\"td-form-label\">Anmerkungen, Berücksichtigung bes. Situationen</label>");
            // Once the button has revealed the field, it stays visible for the dialog's lifetime.
            if (_showBemerkung)
            {
                builder.OpenComponent<InputTextArea>(97);
                builder.AddComponentParameter(98, "class", "td-textarea w-full resize-none min-h-[54px] max-h-36");
                builder.AddComponentParameter(99, "disabled", !_canEdit);
                builder.AddComponentParameter(100, "Value", _editModel.Bemerkung);
                builder.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _editModel.Bemerkung = value));
                builder.AddComponentParameter(102, "ValueExpression", (Expression<Func<string>>)(() => _editModel.Bemerkung));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(103, "button");
                builder.AddAttribute(104, "type", "button");
                builder.AddAttribute(105, "class", "td-btn w-[9rem]");
                // The handler only flips the flag; the re-render after the click event replaces
                // the button with the textarea.
                builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showBemerkung = true));
                builder.AddAttribute(107, "disabled", !_canEdit);
                builder.AddContent(108, "Feld anzeigen");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // With no details, existing entries get a button to create them while new entries show
            // no points section.
            if (_editModel.PflegeStufeDetail.Length != 0)
            {
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "td-fgroup");
                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", "td-fgroup__title");
                builder.AddMarkupContent(113, "Punkte\n");
                builder.OpenElement(114, "span");
                builder.AddAttribute(115, "class", "ml-auto text-[12px] font-normal normal-case tracking-normal");
                builder.AddAttribute(116, "style", "color:var(--muted);");
                builder.AddMarkupContent(117, "Summe: ");
                builder.OpenElement(118, "span");
                builder.AddAttribute(119, "class", "font-mono font-semibold");
                builder.AddAttribute(120, "style", "color:var(--ink);");
                // Both totals are recomputed on each render; e.g. points 2 and 3 with maxima 4 and
                // 4 show Summe: 5 / 8.
                builder.AddContent(121, _editModel.PflegeStufeDetail.Sum(x => x.Punkte));
                builder.CloseElement();
                builder.AddMarkupContent(122, "\n/ ");
                builder.AddContent(123, _editModel.PflegeStufeDetail.Sum(x => x.PflegeStufePunkt.MaxPunkte));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(125, "div");
                builder.AddAttribute(126, "class", "border rounded-[10px] overflow-hidden");
                builder.AddAttribute(127, "style", "border-color:var(--line);");
                var details = _editModel.PflegeStufeDetail;
                for (var index = 0; index < details.Length; index++)
                {
                    var detail = details[index];
                    // Copies the loop index so each click handler captures its own row rather than
                    // the final index value.
                    var row = index;
                    // The last row drops its bottom border unless its note field follows.
                    var isLast = index == details.Length - 1;
                    var hasDescr = !string.IsNullOrEmpty(detail.PflegeStufePunkt.Bemerkung);
                    var descrOpen = _openDescr.Contains(detail.PflegeStufePunktId);
                    // BemerkungTextFieldActive is indexed by row position, so it must have the
                    // same length and order as PflegeStufeDetail.
                    var bemerkungActive = _editModel.BemerkungPunkt && _editModel.BemerkungTextFieldActive[index];
                    // The note button is offered only when BemerkungPunkt is set, the note field
                    // is closed and the dialog is editable.
                    var canAddBemerkung = _editModel.BemerkungPunkt && !bemerkungActive && _canEdit;

                    builder.OpenElement(128, "div");
                    builder.AddAttribute(129, "class", !isLast || bemerkungActive ? "border-b" : "");
                    builder.AddAttribute(130, "style", "border-color:var(--line);");
                    builder.OpenElement(131, "div");
                    builder.AddAttribute(132, "class", "flex items-center px-2 py-[7px] gap-2.5");
                    builder.OpenElement(133, "span");
                    builder.AddAttribute(134, "class", "text-[11.5px] font-semibold min-w-[22px] flex-shrink-0");
                    builder.AddAttribute(135, "style", "color:var(--muted);");
                    builder.AddContent(136, index + 1);
                    builder.AddContent(137, ".");
                    builder.CloseElement();
                    builder.OpenElement(139, "span");
                    builder.AddAttribute(140, "class", "flex-1 text-[13.5px]");
                    builder.AddAttribute(141, "style", "color:var(--value);");
                    builder.AddContent(142, detail.PflegeStufePunkt.Bezeichnung);
                    builder.CloseElement();

                    // The add-note and hide-note buttons only show while the note is still empty;
                    // once text is entered the field stays open.
                    if (canAddBemerkung && string.IsNullOrWhiteSpace(detail.Bemerkung))
                    {
                        builder.OpenElement(143, "button");
                        builder.AddAttribute(144, "type", "button");
                        builder.AddAttribute(145, "title", "Anmerkung hinzufügen");
                        builder.AddAttribute(146, "class", "td-icon-btn");
                        // The handler uses the copied row index, so each button opens the note
                        // field of its own row.
                        builder.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editModel.BemerkungTextFieldActive[row] = true));
                        builder.AddMarkupContent(148, NoteIcon);
                        builder.CloseElement();
                    }
                    else if (_editModel.BemerkungPunkt && bemerkungActive && _canEdit && string.IsNullOrWhiteSpace(detail.Bemerkung))
                    {
                        builder.OpenElement(149, "button");
                        builder.AddAttribute(150, "type", "button");
                        builder.AddAttribute(151, "title", "Anmerkung ausblenden");
                        builder.AddAttribute(152, "class", "td-icon-btn active");
                        // Hides the empty note field of this row again.
                        builder.AddAttribute(153, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _editModel.BemerkungTextFieldActive[row] = false));
                        builder.AddMarkupContent(154, NoteIcon);
                        builder.CloseElement();
                    }

                    if (hasDescr)
                    {
                        builder.OpenElement(155, "button");
                        builder.AddAttribute(156, "type", "button");
                        builder.AddAttribute(157, "class", "td-icon-btn " + (descrOpen ? "active" : ""));
                        // detail is declared inside the loop body, so each handler already
                        // captures its own criterion.
                        builder.AddAttribute(158, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleDescr(detail.PflegeStufePunktId)));
                        builder.AddContent(159, "?");
                        builder.CloseElement();
                    }

                    builder.OpenElement(160, "div");
                    builder.AddAttribute(161, "class", "td-stepper flex-shrink-0");
                    builder.OpenElement(162, "button");
                    builder.AddAttribute(163, "type", "button");
                    builder.AddAttribute(164, "class", "td-stepper__btn disabled:opacity-40 disabled:cursor-not-allowed");
                    builder.AddAttribute(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AdjustPunkte(detail, -1)));
                    builder.AddAttribute(166, "disabled", !_canEdit);
                    builder.AddMarkupContent(167, "−");
                    builder.CloseElement();
                    // min and max are only HTML attributes on the input; typed values beyond them
                    // are clamped in OnFieldChanged.
                    builder.OpenComponent<InputNumber<short>>(169);
                    builder.AddComponentParameter(170, "min", "0");
                    builder.AddComponentParameter(171, "max", detail.PflegeStufePunkt.MaxPunkte);
                    builder.AddComponentParameter(172, "disabled", !_canEdit);
                    builder.AddComponentParameter(173, "class", "td-stepper__val focus:outline-none");
                    builder.AddComponentParameter(174, "Value", detail.Punkte);
                    builder.AddComponentParameter(175, "ValueChanged", EventCallback.Factory.Create<short>(this, value => detail.Punkte = value));
                    // This expression makes the field identifier the detail with field Punkte,
                    // which is what OnFieldChanged matches on.
                    builder.AddComponentParameter(176, "ValueExpression", (Expression<Func<short>>)(() => detail.Punkte));
                    builder.CloseComponent();
                    builder.OpenElement(178, "button");
                    builder.AddAttribute(179, "type", "button");
                    builder.AddAttribute(180, "class", "td-stepper__btn disabled:opacity-40 disabled:cursor-not-allowed");
                    builder.AddAttribute(181, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AdjustPunkte(detail, 1)));
                    builder.AddAttribute(182, "disabled", !_canEdit);
                    builder.AddContent(183, "+");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(185, "span");
                    builder.AddAttribute(186, "class", "text-[12px] min-w-[44px] text-right flex-shrink-0");
                    builder.AddAttribute(187, "style", "color:var(--muted);");
                    builder.AddContent(188, "max. ");
                    builder.AddContent(189, detail.PflegeStufePunkt.MaxPunkte);
                    builder.CloseElement();
                    builder.CloseElement();

                    if (descrOpen && hasDescr)
                    {
                        builder.OpenElement(190, "div");
                        builder.AddAttribute(191, "class", "px-3.5 pb-2.5 pt-2 pl-[46px] border-b");
                        builder.AddAttribute(192, "style", "background:var(--surface); border-color:var(--line);");
                        builder.OpenElement(193, "p");
                        builder.AddAttribute(194, "class", "text-[12.5px] leading-relaxed whitespace-pre-wrap");
                        builder.AddAttribute(195, "style", "color:var(--muted);");
                        builder.AddContent(196, detail.PflegeStufePunkt.Bemerkung);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    // bemerkungActive already includes BemerkungPunkt, so the note textarea only
                    // appears where the system has notes per criterion.
                    if (bemerkungActive)
                    {
                        builder.OpenElement(197, "div");
                        builder.AddAttribute(198, "class", "px-3.5 pb-2 pt-1 pl-[46px]");
                        builder.OpenComponent<InputTextArea>(199);
                        builder.AddComponentParameter(200, "class", "td-textarea resize-none w-full");
                        builder.AddComponentParameter(201, "disabled", !_canEdit);
                        builder.AddComponentParameter(202, "Value", detail.Bemerkung);
                        builder.AddComponentParameter(203, "ValueChanged", EventCallback.Factory.Create<string>(this, value => detail.Bemerkung = value));
                        builder.AddComponentParameter(204, "ValueExpression", (Expression<Func<string>>)(() => detail.Bemerkung));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (SeniorPflegeStufeId != 0)
            {
                builder.OpenElement(205, "div");
                builder.AddAttribute(206, "class", "td-fgroup");
                builder.OpenElement(207, "button");
                builder.AddAttribute(208, "type", "button");
                builder.AddAttribute(209, "class", "td-btn");
                // The button is disabled when read-only, and CreateEinstufungDetail checks the
                // permission again on click.
                builder.AddAttribute(210, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateEinstufungDetail));
                builder.AddAttribute(211, "disabled", !_canEdit);
                builder.AddContent(212, "Detaileinstufung erstellen");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Only LoadEntry fills this list, so the history table appears for existing entries
            // with earlier assessments.
            if (_bisherige.Length != 0)
            {
                builder.OpenElement(213, "div");
                builder.AddAttribute(214, "class", "td-fgroup");
                builder.AddMarkupContent(215, "<div class=\"td-fgroup__title\">Bisherige Einstufungen</div>");
                builder.OpenElement(216, "div");
                builder.AddAttribute(217, "class", "border rounded-[10px] overflow-hidden");
                builder.AddAttribute(218, "style", "border-color:var(--line);");
                builder.OpenElement(219, "table");
                builder.AddAttribute(220, "class", "w-full border-collapse");
                builder.AddMarkupContent(221, "<thead><tr class=\"border-b\" style=\"border-color:var(--line); background:var(--surface);\"><th class=\"td-form-label px-3.5 py-2 text-left\">PS</th>\n<th class=\"td-form-label px-3.5 py-2 text-left\">Datum</th></tr></thead>");
                builder.OpenElement(222, "tbody");
                for (var index = 0; index < _bisherige.Length; index++)
                {
                    var bisherige = _bisherige[index];
                    var isLast = index == _bisherige.Length - 1;
                    builder.OpenElement(223, "tr");
                    builder.AddAttribute(224, "class", !isLast ? "border-b" : "");
                    builder.AddAttribute(225, "style", "border-color:var(--line);");
                    builder.OpenElement(226, "td");
                    builder.AddAttribute(227, "class", "font-mono font-semibold text-[13px] px-3.5 py-[7px]");
                    builder.AddAttribute(228, "style", "color:var(--ink);");
                    builder.AddContent(229, bisherige.PflegeStufe.Ps);
                    builder.CloseElement();
                    builder.OpenElement(231, "td");
                    builder.AddAttribute(232, "class", "text-[13px] px-3.5 py-[7px]");
                    builder.AddAttribute(233, "style", "color:var(--ink);");
                    // Earlier assessments show their start date with a two-digit year.
                    builder.AddContent(234, bisherige.VonDatum.ToString("dd.MM.yy"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The audit block shows only for existing entries, which have an author and change
            // history.
            if (SeniorPflegeStufeId != 0)
            {
                builder.OpenElement(235, "div");
                builder.AddAttribute(236, "class", "text-xs mb-2");
                builder.AddAttribute(237, "style", "color:var(--muted);");
                builder.OpenElement(238, "div");
                builder.AddMarkupContent(239, "Letzte Änderung: ");
                builder.AddContent(240, _editModel.PflegerEintragName);
                builder.CloseElement();
                // The timestamp line is omitted when LetzteÄnderung has no value.
                if (_editModel.LetzteÄnderung.HasValue)
                {
                    builder.OpenElement(241, "div");
                    builder.AddContent(242, _editModel.LetzteÄnderung.Value.ToString("dd.MM.yyyy HH:mm"));
                    builder.CloseElement();
                }
                // The original entry line is shown only when the last change differs from the
                // creation in time or person.
                if (_editModel.LetzteÄnderung != _editModel.EintragAmDatum || _editModel.PflegerEintragName != _editModel.PflegerName)
                {
                    builder.OpenElement(243, "div");
                    builder.AddAttribute(244, "class", "mt-0.5");
                    builder.AddContent(245, "Eintrag: ");
                    builder.AddContent(246, _editModel.PflegerName);
                    builder.AddContent(247, " ");
                    builder.AddContent(248, _editModel.EintragAmDatum?.ToString("dd.MM.yyyy HH:mm"));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders, in order, the optional delete button, a spacer, Abbrechen and the optional
        /// Speichern button.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            // Deleting is only offered for the open-ended existing entry and only to users allowed
            // to edit.
            if (_canEdit && _editModel.BisDatum == new DateTime(2077, 12, 31) && SeniorPflegeStufeId != 0)
            {
                // The delete button asks for confirmation in DeleteEntry before removing anything.
                builder.OpenElement(4, "button");
                builder.AddAttribute(5, "type", "button");
                builder.AddAttribute(6, "class", "td-btn td-btn--ghost");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteEntry));
                builder.AddMarkupContent(8, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-4 w-4\" fill=\"none\" viewBox=\"0 0 24 24\" stroke=\"currentColor\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M19 7l-.867 12.142A2 2 0 0116.138 21H7.862a2 2 0 01-1.995-1.858L5 7m5 4v6m4-6v6m1-10V4a1 1 0 00-1-1h-4a1 1 0 00-1 1v3M4 7h16\"></path></svg>\nLöschen");
                builder.CloseElement();
            }
            builder.AddMarkupContent(9, "<span style=\"flex:1;\"></span>");
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "td-btn td-btn--ghost");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Abbrechen));
            builder.AddContent(14, "Abbrechen");
            builder.CloseElement();
            // Read-only dialogs show only Abbrechen, so they cannot save.
            if (_canEdit)
            {
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "type", "button");
                builder.AddAttribute(17, "class", "td-btn");
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Speichern));
                // Saving is disabled while validation messages are pending.
                builder.AddAttribute(19, "disabled", _editContext?.GetValidationMessages().Any() ?? false);
                builder.AddContent(20, "Speichern");
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Markup shared by the add-note and hide-note buttons.
        /// </summary>
        private const string NoteIcon =
            "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\" style=\"width:13px;height:13px;\"><path d=\"M14 3H6a2 2 0 0 0-2 2v14a2 2 0 0 0 2 2h12a2 2 0 0 0 2-2V8z\"></path>\n<path d=\"M14 3v5h5\"></path>\n<path d=\"M8 13h8M8 17h5\"></path></svg>";

        /// <summary>
        /// Interactive server render mode with prerendering switched off, so OnInitializedAsync and
        /// the data loads run once on the live circuit rather than twice.
        /// </summary>
        private sealed class InteractiveServerNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
