/*
 * Lets the user manage which groups one person belongs to, for one of three kinds chosen by Type:
 * senior groups, caregiver teams or contact-person groups. LoadData reads the full group list and
 * the person's current memberships into two Entry lists, using the matching id from the shared
 * state container. A change of any of the three ids triggers a reload. AddGroup and RemoveGroup
 * update the local list and the database together, through Entity Framework for two kinds and
 * through raw SQL with Dapper for teams. The unit of work is created once in OnInitializedAsync,
 * is used by every read and write, and is disposed in OnDispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;

using Ixletor.App.Components;
using Ixletor.App.Features.SfrmAdresseVerwaltung;
using Ixletor.App.Features.SfrmPflegerVerwaltung;
using Ixletor.App.Helpers.Filters;
using Ixletor.App.Permissions;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

using static Dapper.SqlMapper;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public partial class SfrmXXXVerwaltungGruppe : Shared.StateFullComponentBase
{
    [Inject] DataContext dataContext { get; set; } = null!;

    [CascadingParameter] public IDialogManager DialogManager { get; set; } = null!;
    /// <summary>
    /// Created in OnInitializedAsync; LoadData, AddGroup and RemoveGroup all query or save through
    /// it, so none of them can run before it exists.
    /// </summary>
    UnitOfWork _uow;
    /// <summary>
    /// Both lists stay null until LoadData finds a nonzero id for the current Type. AddGroup and
    /// RemoveGroup dereference them without a null check.
    /// </summary>
    List<Entry> _own_groups;
    List<Entry> _all_groups;

    [Parameter] public GruppeVerwaltungType Type { get; set; }

    private int SeniorId => stateContainer.SeniorId;
    private int PflegerId => stateContainer.PflegerId;
    private int PersonId => stateContainer.PersonId;

    /// <summary>
    /// Each read builds a new array, so the caller gets a snapshot of the list. The result is null
    /// while the list is unloaded.
    /// </summary>
    public Entry[] OwnGroups => _own_groups?.ToArray();
    public Entry[] allGroups => _all_groups?.ToArray();

    public Entry SelectedOwnGroup { get; set; }
    public Entry SelectedAllGroup { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // This must come before LoadData, which reads through _uow.
        _uow ??= await dataContext.GetUow();

        await LoadData();
    }

    protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is "SeniorId" or "PflegerId" or "PersonId")
        {
            // The handler is synchronous, so LoadData is started without awaiting it. It finishes
            // later and triggers its own re-render.
            LoadData();
        }
        base.stateContainerPropertyChanged(sender, e);
    }

    private async Task LoadData()
    {
        // The selections are cleared first so they cannot keep pointing at entries that belonged
        // to the previously loaded person.
        SelectedAllGroup = null;
        SelectedOwnGroup = null;

        List<TblSeniorGruppe> senior_group;
        switch (Type)
        {
            case GruppeVerwaltungType.SeniorGruppe:
                // With id 0 nothing is queried, and both lists keep their previous contents, or
                // stay null.
                if (SeniorId != 0)
                {
                    var all_groups = await _uow.GetTdLock(async () => await _uow.Context.TblGruppeSeniors.ToListAsync());
                    // The Include loads each linked group, so its Bezeichnung can be used as the
                    // entry name.
                    senior_group = await _uow.GetTdLock(async () => await _uow.Context.TblSeniorGruppes.Where(x => x.SeniorId == SeniorId).Include(x => x.GruppeSenior).ToListAsync());
                    if (all_groups is not null && senior_group is not null)
                    {
                        _all_groups = all_groups.Select(x => new Entry { Id = x.GruppeSeniorId, Name = x.Bezeichnung }).ToList();
                        _own_groups = senior_group.Select(x => new Entry { Id = x.GruppeSeniorId, Name = x.GruppeSenior.Bezeichnung }).ToList();
                    }
                }
                break;

            case GruppeVerwaltungType.PflegerTeam:
                if (PflegerId != 0)
                {
                    var all_groups = await _uow.GetTdLock(async () => await _uow.Context.TblTeams.ToListAsync());
                    var pfTeams = await _uow.GetTdLock(async () => await _uow.Context.TblPflegerTeams.Where(x => x.PflegerId == PflegerId).ToListAsync());
                    if (all_groups is not null && pfTeams is not null)
                    {
                        _all_groups = all_groups.Select(x => new Entry { Id = x.TeamId.Value, Name = x.Teamname }).ToList();
                        // Team names are looked up in the already loaded team list by TeamId. A
                        // membership whose team is not in that list gets a null name.
                        _own_groups = pfTeams.Select(x => new Entry { Id = x.TeamId, Name = all_groups.Where(y => y.TeamId == x.TeamId).Select(y => y.Teamname).FirstOrDefault() }).ToList();
                    }
                }
                break;

            case GruppeVerwaltungType.BezugspersonGruppe:
                if (PersonId != 0)
                {
                    var all_groups = await _uow.GetTdLock(async () => await _uow.Context.TblGruppeBezugspeople.ToListAsync());
                    var pBezGruppe = await _uow.GetTdLock(async () => await _uow.Context.TblBezugspersonGruppes.Where(x => x.BpersonId == PersonId).Include(x => x.GruppeBperson).ToListAsync());
                    if (all_groups is not null && pBezGruppe is not null)
                    {
                        _all_groups = all_groups.Select(x => new Entry { Id = x.GruppeBpersonId, Name = x.Bezeichnung }).ToList();
                        _own_groups = pBezGruppe.Select(x => new Entry { Id = x.GruppeBpersonId, Name = x.GruppeBperson.Bezeichnung }).ToList();
                    }
                }
                break;
        }

        // The re-render goes through InvokeAsync so that it runs on the renderer's context, even
        // when LoadData was started from the property-changed handler.
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    public async Task AddGroup()
    {
        // If the selected group is already a membership, nothing changes. SelectedAllGroup must be
        // set before this method is called.
        if (_own_groups.Where(x => x.Id == SelectedAllGroup.Id).Any())
        {
            return;
        }

        // Single throws unless exactly one group in the full list has the selected id.
        var group = _all_groups.Where(x => x.Id == SelectedAllGroup.Id).Single();
        if (group != null)
        {
            // The local list is updated before the database write is attempted.
            _own_groups.Add(new Entry { Id = group.Id, Name = group.Name });

            switch (Type)
            {
                case GruppeVerwaltungType.SeniorGruppe:
                    {
                        _uow.Context.Add(new TblSeniorGruppe { GruppeSeniorId = group.Id, SeniorId = SeniorId });
                        break;
                    }
                case GruppeVerwaltungType.PflegerTeam:
                    {
                        // Team memberships are written as a direct SQL insert through the
                        // connection, not through the change tracker.
                        var strSQL = "insert tblPflegerTeam (PflegerID, TeamID) values ( @PflegerId , @TeamId )";
                        await _uow.GetTdLock2(async cnx=> await cnx.QueryAsync (strSQL, new { PflegerId, TeamId = group.Id }));
                        break;
                    }
                case GruppeVerwaltungType.BezugspersonGruppe:
                    {
                        _uow.Context.Add(new TblBezugspersonGruppe { GruppeBpersonId = group.Id, BpersonId = PersonId });
                        break;
                    }
            }

            // Commit is called for every kind, including the team case whose row was already sent
            // as SQL.
            await _uow.Commit();

            if (allGroups.Length == 0)
            {
                SelectedAllGroup = null;
            }
            else
            {
                // The next selection is the first group the person is not yet in. Example: all
                // groups {1,2,3} and own groups {1,2} after adding 2 gives 3; if every group is
                // owned, the result is null.
                SelectedAllGroup = allGroups.FirstOrDefault(allgroup => OwnGroups.Where(x => x.Id == allgroup.Id).FirstOrDefault() == null);
            }
        }

        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    public async Task RemoveGroup()
    {
        if (!_own_groups.Where(x => x.Id == SelectedOwnGroup.Id).Any())
        {
            return;
        }

        var group = _own_groups.Where(x => x.Id == SelectedOwnGroup.Id).Single();
        switch (Type)
        {
            case GruppeVerwaltungType.SeniorGruppe:
                {
                    // SingleAsync throws unless exactly one membership row matches both the person
                    // and the group.
                    var gw = await _uow.GetTdLock(async () => await _uow.Context.TblSeniorGruppes.Where(x => x.SeniorId == SeniorId).Where(x => x.GruppeSeniorId == group.Id).SingleAsync());
                    _uow.Context.Remove(gw);
                    await _uow.Commit();
                    break;
                }
            case GruppeVerwaltungType.PflegerTeam:
                {
                    var strSQL = "Delete tblPflegerTeam Where PflegerID = @PflegerId And TeamID = @TeamId";
                    await _uow.GetTdLock2(async cn=> await cn.QueryAsync(strSQL, new { PflegerId, TeamId = group.Id }));
                    break;
                }
            case GruppeVerwaltungType.BezugspersonGruppe:
                {
                    var gw = await _uow.GetTdLock(async () => await _uow.Context.TblBezugspersonGruppes.Where(x => x.BpersonId == PersonId).Where(x => x.GruppeBpersonId == group.Id).SingleAsync());
                    _uow.Context.Remove(gw);
                    await _uow.Commit();
                    break;
                }
        }

        // The entry is removed locally only after the database step returns, so an exception above
        // leaves the list unchanged.
        _own_groups.Remove(group);
        if (_own_groups.Count == 0)
        {
            SelectedOwnGroup = null;
        }
        else
        {
            // After a removal, the selection moves to the first remaining membership.
            SelectedOwnGroup = _own_groups.FirstOrDefault();
        }

        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    private async Task openGroupEditDialog()
    {
        switch (Type)
        {
            case GruppeVerwaltungType.SeniorGruppe:
                await DialogManager.Show(new DialogComponentContent<SfrmSeniorVerwaltungGruppeEditDialog>());
                break;

            case GruppeVerwaltungType.PflegerTeam:
                await DialogManager.Show(new DialogComponentContent<SfrmPflegerVerwaltungTeamEditDialog>());
                break;

            case GruppeVerwaltungType.BezugspersonGruppe:
                await DialogManager.Show(new DialogComponentContent<SfrmAdresseVerwaltungGruppeEditDialog>());
                break;
        }

        // Both lists are reloaded after the dialog closes, so they show whatever the dialog left
        // in the database. Reloading also clears both selections.
        await LoadData();
    }

    protected override void OnDispose()
    {
        // The null-conditional call covers the case where initialization never created the unit of
        // work.
        _uow?.Dispose();
        base.OnDispose();
    }
}
