/*
 * Shows two lists for one senior, care worker or reference person: the groups assigned to them and
 * the groups still available, and clicking an entry moves it to the other list. LoadData reads the
 * full group catalogue and the current assignments into a baseline, and ResetDisplayState copies
 * that baseline into the working lists that AddGroup and RemoveGroup change. SaveChangesAsync
 * compares the working list with the baseline by Id and writes only the differences, then makes
 * the working state the new baseline. The unit of work is obtained once, shared by every load and
 * save, and disposed with the component.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Components;
using Ixletor.AppV.Services;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.AppV.Features.SfrmAdresseVerwaltung;
using Ixletor.AppV.Features.SfrmPflegerVerwaltung;
using Ixletor.Shared.Messages;
using Microsoft.AspNetCore.Components.Authorization;
using Ixletor.App.Permissions;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung
{
    /// <summary>
    /// Type picks the group kind, and only the matching id parameter is used for it: SeniorId,
    /// PflegerId or PersonId.
    /// </summary>
    public class SfrmXXXVerwaltungGruppe : ComponentBase, IDisposable
    {
        [Inject] private DataContext dataContext { get; set; }

        /// <summary>
        /// Assigned at most once, in OnInitializedAsync, and used by every query, insert, delete
        /// and commit until Dispose releases it.
        /// </summary>
        private UnitOfWork _uow;

        /// <summary>
        /// Group catalogue for the current Type, as last read; ReloadAllGroupsAsync replaces it
        /// without touching the baseline assignments.
        /// </summary>
        private List<Entry> _allGroups;
        /// <summary>
        /// Assignments as last loaded or saved; SaveChangesAsync diffs the working list against
        /// this.
        /// </summary>
        private List<Entry> _initialAssigned;

        /// <summary>
        /// Working copies edited by clicks; together they split the catalogue by Id into assigned
        /// and available.
        /// </summary>
        private List<Entry> _displayAssigned;
        private List<Entry> _displayAvailable;

        public class Entry
        {
            public int Id { get; set; }
            public string Name { get; set; }

            // für List.Remove
            public override bool Equals(object obj) => obj is Entry e && e.Id == Id;
            /// <summary>
            /// Hash uses only Id, matching Equals, so entries with the same Id but different Name
            /// count as one.
            /// </summary>
            public override int GetHashCode() => Id.GetHashCode();
        }

        [Parameter] public GruppeVerwaltungType Type { get; set; }
        [Parameter] public int SeniorId { get; set; }
        [Parameter] public int PersonId { get; set; }
        [Parameter] public int PflegerId { get; set; }

        [Inject]
        public IDialogService DialogService { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // ??= keeps an existing unit of work; this must run before LoadData, which
            // dereferences _uow.
            _uow ??= await dataContext.GetUow();
            await LoadData();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // Blazor calls this after OnInitializedAsync on first render and again whenever a
            // parameter changes, so each new id reloads and throws away unsaved moves.
            await LoadData();
        }

        /// <summary>
        /// Fills _allGroups and _initialAssigned for the current Type and id, then rebuilds the
        /// working lists from them.
        /// </summary>
        private async Task LoadData()
        {
            switch (Type)
            {
                // A zero id does not match this case and falls through to default, which leaves
                // both lists empty.
                case GruppeVerwaltungType.SeniorGruppe when SeniorId != 0:
                    {
                        var all = await _uow.GetTdLock(() => _uow.Context.TblGruppeSeniors.ToListAsync());
                        var assigned = await _uow.GetTdLock(() =>
                            _uow.Context.TblSeniorGruppes
                                .Where(x => x.SeniorId == SeniorId)
                                .Include(x => x.GruppeSenior)
                                .ToListAsync());

                        _allGroups = all.Select(x => new Entry { Id = x.GruppeSeniorId, Name = x.Bezeichnung }).ToList();
                        // The assigned names come from the included group row, so each entry shows
                        // the current group name.
                        _initialAssigned = assigned.Select(x => new Entry { Id = x.GruppeSeniorId, Name = x.GruppeSenior.Bezeichnung }).ToList();
                        break;
                    }

                case GruppeVerwaltungType.PflegerTeam when PflegerId != 0:
                    {
                        var all = await _uow.GetTdLock(() => _uow.Context.TblTeams.ToListAsync());
                        var assigned = await _uow.GetTdLock(() =>
                            _uow.Context.TblPflegerTeams
                                .Where(x => x.PflegerId == PflegerId)
                                .ToListAsync());

                        // TeamId is nullable on the team row, and .Value needs it to be set.
                        _allGroups = all.Select(x => new Entry { Id = x.TeamId.Value, Name = x.Teamname }).ToList();
                        // There is no Include here: the name is looked up in the team list already
                        // loaded, and it stays null when no team has that id.
                        _initialAssigned = assigned.Select(x => new Entry { Id = x.TeamId, Name = all.FirstOrDefault(y => y.TeamId == x.TeamId)?.Teamname }).ToList();
                        break;
                    }

                case GruppeVerwaltungType.BezugspersonGruppe when PersonId != 0:
                    {
                        var all = await _uow.GetTdLock(() => _uow.Context.TblGruppeBezugspeople.ToListAsync());
                        var assigned = await _uow.GetTdLock(() =>
                            _uow.Context.TblBezugspersonGruppes
                                .Where(x => x.BpersonId == PersonId)
                                .Include(x => x.GruppeBperson)
                                .ToListAsync());

                        _allGroups = all.Select(x => new Entry { Id = x.GruppeBpersonId, Name = x.Bezeichnung }).ToList();
                        _initialAssigned = assigned.Select(x => new Entry { Id = x.GruppeBpersonId, Name = x.GruppeBperson.Bezeichnung }).ToList();
                        break;
                    }

                // Also reached for an unknown Type or when the id for the chosen Type is zero.
                default:
                    _allGroups = new List<Entry>();
                    _initialAssigned = new List<Entry>();
                    break;
            }

            // Rebuilding the working lists discards any moves not yet saved before the re-render.
            ResetDisplayState();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// ToList copies the baseline so clicks never change it. Example: catalogue {1,2,3} and
        /// baseline {2} give assigned {2} and available {1,3}.
        /// </summary>
        private void ResetDisplayState()
        {
            _displayAssigned = _initialAssigned?.ToList() ?? new List<Entry>();
            _displayAvailable = _allGroups?.Where(x => !_displayAssigned.Any(y => y.Id == x.Id)).ToList() ?? new List<Entry>();
        }

        /// <summary>
        /// The entry is added to the assigned list only if it was really removed from the available
        /// one, so a repeated click cannot duplicate it. Remove finds it by Id through
        /// Entry.Equals.
        /// </summary>
        public void AddGroup(Entry entry)
        {
            if (_displayAvailable?.Remove(entry) == true)
            {
                _displayAssigned ??= new List<Entry>();
                _displayAssigned.Add(entry);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Mirror of AddGroup: the entry moves back only when it was really in the assigned list.
        /// </summary>
        public void RemoveGroup(Entry entry)
        {
            if (_displayAssigned?.Remove(entry) == true)
            {
                _displayAvailable ??= new List<Entry>();
                _displayAvailable.Add(entry);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Only the difference is written. Example: baseline {1,2} and working {2,3} give toAdd {3}
        /// and toRemove {1}. An entry moved out and back again appears in neither set.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            var currentIds = _displayAssigned?.Select(x => x.Id).ToHashSet() ?? new HashSet<int>();
            var initialIds = _initialAssigned?.Select(x => x.Id).ToHashSet() ?? new HashSet<int>();

            var toAdd = _displayAssigned?.Where(x => !initialIds.Contains(x.Id)).ToList() ?? new List<Entry>();
            var toRemove = _initialAssigned?.Where(x => !currentIds.Contains(x.Id)).ToList() ?? new List<Entry>();

            switch (Type)
            {
                // New links are tracked on the context, and existing links are loaded and marked
                // for removal; a single Commit then writes both.
                case GruppeVerwaltungType.SeniorGruppe:
                    foreach (var entry in toAdd)
                        _uow.Context.Add(new TblSeniorGruppe
                        {
                            GruppeSeniorId = entry.Id,
                            SeniorId = SeniorId
                        });

                    foreach (var entry in toRemove)
                    {
                        // SingleAsync throws if no row, or more than one row, matches the senior
                        // and group pair.
                        var toDelete = await _uow.GetTdLock(() =>
                            _uow.Context.TblSeniorGruppes.SingleAsync(x =>
                                x.SeniorId == SeniorId && x.GruppeSeniorId == entry.Id));
                        _uow.Context.Remove(toDelete);
                    }

                    await _uow.Commit();
                    break;

                // Each insert or delete is sent as its own SQL statement over the connection given
                // by GetTdLock2 through Dapper, and this branch calls no Commit.
                case GruppeVerwaltungType.PflegerTeam:
                    foreach (var entry in toAdd)
                    {
                        string sql = "insert tblPflegerTeam (PflegerID, TeamID) values (@PflegerId, @TeamId)";
                        var result = await _uow.GetTdLock2(cn => cn.QueryAsync(sql, new { PflegerId, TeamId = entry.Id }));
                    }
                    foreach (var entry in toRemove)
                    {
                        string sql = "Delete tblPflegerTeam Where PflegerID = @PflegerId And TeamID = @TeamId";
                        var result = await _uow.GetTdLock2(cn => cn.QueryAsync(sql, new { PflegerId, TeamId = entry.Id }));
                    }
                    break;

                // Same pattern as the senior case, keyed by PersonId and GruppeBpersonId, with one
                // Commit at the end.
                case GruppeVerwaltungType.BezugspersonGruppe:
                    foreach (var entry in toAdd)
                        _uow.Context.Add(new TblBezugspersonGruppe
                        {
                            GruppeBpersonId = entry.Id,
                            BpersonId = PersonId
                        });

                    foreach (var entry in toRemove)
                    {
                        // As in the senior case, SingleAsync needs exactly one matching link row.
                        var toDelete = await _uow.GetTdLock(() =>
                            _uow.Context.TblBezugspersonGruppes.SingleAsync(x =>
                                x.BpersonId == PersonId && x.GruppeBpersonId == entry.Id));
                        _uow.Context.Remove(toDelete);
                    }

                    await _uow.Commit();
                    break;
            }

            // Reached only when no write threw; otherwise the old baseline stays, and the next
            // save computes the same diff again. With no matching case, nothing is written but the
            // baseline still moves.
            _initialAssigned = _displayAssigned?.ToList() ?? new List<Entry>();
        }

        /// <summary>
        /// Restores the working lists to the last loaded or saved baseline without touching the
        /// database.
        /// </summary>
        public void CancelChanges()
        {
            ResetDisplayState();
            StateHasChanged();
        }

        /// <summary>
        /// Each Type needs its own permission, and an unknown Type yields false, so every button
        /// stays disabled.
        /// </summary>
        private bool CanEdit(System.Security.Claims.ClaimsPrincipal user) =>
            Type switch
            {
                GruppeVerwaltungType.SeniorGruppe => user.HasPermission("td231KlientÄndern"),
                GruppeVerwaltungType.PflegerTeam => user.HasPermission("td221MitarbeitÄndern"),
                GruppeVerwaltungType.BezugspersonGruppe => user.HasPermission("td211AdresseÄndern"),
                _ => false
            };

        /// <summary>
        /// Opens the catalogue dialog for the current Type, ignores its result, and then reloads
        /// the catalogue so that changes made there show up in the available list.
        /// </summary>
        private async Task openGroupEditDialog()
        {
            switch (Type)
            {
                case GruppeVerwaltungType.SeniorGruppe:
                    DialogResult _eds = await DialogService.Show(new DialogComponentContent<SfrmSeniorVerwaltungGruppeEditDialog>());
                    break;

                case GruppeVerwaltungType.PflegerTeam:
                    DialogResult _etd = await DialogService.Show(new DialogComponentContent<SfrmPflegerVerwaltungTeamEditDialog>());
                    break;

                case GruppeVerwaltungType.BezugspersonGruppe:
                    DialogResult _ebd = await DialogService.Show(new DialogComponentContent<SfrmAdresseVerwaltungGruppeEditDialog>());
                    break;
            }
            await ReloadAllGroupsAsync();
        }

        /// <summary>
        /// Refreshes only the catalogue. The assigned working list, including unsaved moves, is
        /// kept, and available is recomputed against it.
        /// </summary>
        private async Task ReloadAllGroupsAsync()
        {
            // Called before the catalogue query runs again.
            _uow.ClearCache();

            switch (Type)
            {
                case GruppeVerwaltungType.SeniorGruppe:
                    var segr = await _uow.GetTdLock(() => _uow.Context.TblGruppeSeniors.ToListAsync());
                    _allGroups = segr.Select(x => new Entry { Id = x.GruppeSeniorId, Name = x.Bezeichnung }).ToList();
                    break;

                case GruppeVerwaltungType.PflegerTeam:
                    var pftm = await _uow.GetTdLock(() => _uow.Context.TblTeams.ToListAsync());
                    _allGroups = pftm.Select(x => new Entry { Id = x.TeamId.Value, Name = x.Teamname }).ToList();
                    break;

                case GruppeVerwaltungType.BezugspersonGruppe:
                    var adgr = await _uow.GetTdLock(() => _uow.Context.TblGruppeBezugspeople.ToListAsync());
                    _allGroups = adgr.Select(x => new Entry { Id = x.GruppeBpersonId, Name = x.Bezeichnung }).ToList();
                    break;
            }

            // Assigned entries keep the name they already had, even if the group was renamed in
            // the dialog.
            _displayAvailable = _allGroups.Where(x => !_displayAssigned.Any(y => y.Id == x.Id)).ToList();
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose()
        {
            // ?. covers a component disposed before OnInitializedAsync obtained a unit of work.
            _uow?.Dispose();
        }

        /// <summary>
        /// Builds the two-column layout inside AuthorizeView, which supplies the user for CanEdit.
        /// The sequence numbers are fixed constants, so Blazor can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment<AuthenticationState>)(authContext => content =>
            {
                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "grid h-full");
                content.AddAttribute(4, "style", "grid-template-columns: 1fr 1px 1fr;");

                // zugeordnete Gruppen
                content.OpenElement(5, "div");
                content.AddAttribute(6, "class", "flex flex-col overflow-hidden");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "flex items-center gap-2 px-5 py-[14px] border-b border-td-line flex-shrink-0");
                content.AddMarkupContent(9, "<span class=\"td-field__label\">Zugeordnet</span>");
                content.OpenElement(10, "span");
                content.AddAttribute(11, "class", "grp-count");
                // The count shows the working list, so it changes with every click, before saving.
                content.AddContent(12, _displayAssigned?.Count ?? 0);
                content.CloseElement();
                content.CloseElement();

                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "flex-1 overflow-y-auto py-2");
                // A null list is treated like an empty one and shows the placeholder instead of
                // buttons.
                if (_displayAssigned == null || !_displayAssigned.Any())
                {
                    content.AddMarkupContent(15, "<div class=\"px-5 py-6 text-sm text-center text-td-label\">Keine Gruppen zugeordnet</div>");
                }
                else
                {
                    // Sorted by Name on every render, so the order does not depend on the order of
                    // clicks.
                    foreach (var entry in _displayAssigned.OrderBy(x => x.Name))
                    {
                        content.OpenElement(16, "button");
                        content.AddAttribute(17, "class", "grp-item");
                        // Without permission the buttons are still shown but disabled, so the list
                        // stays readable.
                        content.AddAttribute(18, "disabled", !CanEdit(authContext.User));
                        // The foreach variable is fresh on each pass, so every lambda removes its
                        // own entry.
                        content.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveGroup(entry)));
                        content.OpenElement(20, "span");
                        content.AddAttribute(21, "class", "grp-item__name");
                        content.AddContent(22, entry.Name);
                        content.CloseElement();
                        content.AddMarkupContent(23, "<span class=\"grp-item__action\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" style=\"width:13px;height:13px;\"><path d=\"M6 6l12 12M18 6 6 18\"></path></svg></span>");
                        content.CloseElement();
                    }
                }
                content.CloseElement();
                content.CloseElement();

                content.AddMarkupContent(24, "<div class=\"bg-td-line self-stretch\"></div>");

                // verfügbare Gruppen
                content.OpenElement(25, "div");
                content.AddAttribute(26, "class", "flex flex-col overflow-hidden");
                content.OpenElement(27, "div");
                content.AddAttribute(28, "class", "flex items-center gap-2 px-5 py-[14px] border-b border-td-line flex-shrink-0");
                content.AddMarkupContent(29, "<span class=\"td-field__label\">Verfügbar</span>");
                content.OpenElement(30, "span");
                content.AddAttribute(31, "class", "grp-count grp-count--muted");
                content.AddContent(32, _displayAvailable?.Count ?? 0);
                content.CloseElement();
                // Unlike the item buttons, the catalogue edit button is left out entirely when the
                // user lacks permission.
                if (CanEdit(authContext.User))
                {
                    content.OpenElement(33, "button");
                    content.AddAttribute(34, "class", "ml-auto btn btn-ghost btn-xs gap-1 h-5 min-h-0");
                    content.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, openGroupEditDialog));
                    content.AddAttribute(36, "title", "Gruppen bearbeiten");
                    content.AddMarkupContent(37, "<svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"1.8\" stroke-linecap=\"round\" stroke-linejoin=\"round\" style=\"width:13px;height:13px;\"><path d=\"M4 20h4l10.5-10.5a2 2 0 0 0 0-2.8l-1.2-1.2a2 2 0 0 0-2.8 0L4 16v4Z\"></path><path d=\"M13.5 6.5 17.5 10.5\"></path></svg>");
                    content.CloseElement();
                }
                content.CloseElement();

                content.OpenElement(38, "div");
                content.AddAttribute(39, "class", "flex-1 overflow-y-auto py-2");
                if (_displayAvailable == null || !_displayAvailable.Any())
                {
                    content.AddMarkupContent(40, "<div class=\"px-5 py-6 text-sm text-center text-td-label\">Alle Gruppen zugeordnet</div>");
                }
                else
                {
                    foreach (var entry in _displayAvailable.OrderBy(x => x.Name))
                    {
                        content.OpenElement(41, "button");
                        content.AddAttribute(42, "class", "grp-item");
                        content.AddAttribute(43, "disabled", !CanEdit(authContext.User));
                        // Same capture pattern as the assigned list: each button adds its own
                        // entry.
                        content.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddGroup(entry)));
                        content.OpenElement(45, "span");
                        content.AddAttribute(46, "class", "grp-item__name");
                        content.AddContent(47, entry.Name);
                        content.CloseElement();
                        content.AddMarkupContent(48, "<span class=\"grp-item__action\"><svg viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2.2\" stroke-linecap=\"round\" style=\"width:13px;height:13px;\"><path d=\"M12 5v14M5 12h14\"></path></svg></span>");
                        content.CloseElement();
                    }
                }
                content.CloseElement();
                content.CloseElement();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
