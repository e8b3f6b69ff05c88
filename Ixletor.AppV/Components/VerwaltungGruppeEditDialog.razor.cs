/*
 * Lists, adds and deletes groups of one kind, chosen by Type: senior groups, Pfleger teams or
 * Bezugsperson groups. On initialization it gets a unit of work from the DataContext and loads
 * only the list that matches Type, with its member links included, so the other two lists stay
 * null. Each add or delete goes through that unit of work, is committed at once and is then
 * mirrored in the in-memory list. Closing commits again and closes the dialog with OK, and Dispose
 * releases the unit of work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Components;

public partial class VerwaltungGruppeEditDialog : ComponentBase, IDisposable
{
    [Inject] public DataContext dataContext { get; set; }
    [Parameter] public GroupEditDialogType Type { get; set; }

    private UnitOfWork _uow;

    [Inject] private IDialogService DialogService { get; set; }

    private List<TblGruppeSenior> _groups;
    private List<TblGruppePflegerZr> _teams;
    private List<TblGruppeBezugsperson> _persons;
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The unit of work is held for the dialog's lifetime, and deleteGroup, newGroup, Close and
        // Dispose all use it, so they rely on initialization having finished.
        _uow = await dataContext.GetUow();
        switch (Type)
        {
            case GroupEditDialogType.Group:
                _groups = await
                    _uow.GetTdLock(() => _uow.Context.TblGruppeSeniors
                        .Include(x => x.TblSeniorGruppes).ToListAsync());
                break;
            case GroupEditDialogType.Team:
                // Only teams whose Bereich has bit 1 set are loaded: Bereich 3 qualifies and 2
                // does not. newGroup creates teams with Bereich 1, so they match this filter.
                _teams = await
                    _uow.GetTdLock(() => _uow.Context.TblGruppePflegerZrs.Where(x => (x.Bereich & 1) == 1)
                        .Include(x => x.TblPflegerGruppeZrs).ToListAsync());
                break;
            case GroupEditDialogType.Person:
                _persons = await
                    _uow.GetTdLock(() => _uow.Context.TblGruppeBezugspeople
                        .Include(x => x.TblBezugspersonGruppes).ToListAsync());
                break;
        }
    }

    async Task deleteGroup(Microsoft.AspNetCore.Components.Web.MouseEventArgs args, object entity)
    {
        if (entity == null) return;

        // The runtime type of the entity decides which table and list it is removed from; an
        // entity of any other type is ignored.
        if (entity is TblGruppeSenior)
        {
            var group = entity as TblGruppeSenior;
            _uow.Context.TblGruppeSeniors.Remove(group);
            // The commit comes before the list update, so if the commit throws, the displayed list
            // keeps the entity.
            await _uow.Commit();
            _groups.Remove(group);
        }
        
        if (entity is TblGruppePflegerZr)
        {
            var team = entity as TblGruppePflegerZr;
            _uow.Context.TblGruppePflegerZrs.Remove(team);
            await _uow.Commit();
            _teams.Remove(team);
        }   
        
        if (entity is TblGruppeBezugsperson)
        {
            var person = entity as TblGruppeBezugsperson;
            _uow.Context.TblGruppeBezugspeople.Remove(person);
            await _uow.Commit();
            _persons.Remove(person);
        }
    }

    /// <summary>
    /// Used as a binding target: assigning a non-empty name starts creating a group. The getter
    /// always returns an empty string, so the bound input reads back as empty.
    /// </summary>
    private string newGroupValue
    {
        get => string.Empty;
        set
        {
            if (string.IsNullOrEmpty(value)) return;
            newGroup(value);
        }
    }

    async Task newGroup(string value)
    {
        switch (Type)
        {
            case GroupEditDialogType.Group:
                var entity = new TblGruppeSenior() { Bezeichnung = value };
                _uow.Context.TblGruppeSeniors.Add(entity);
                await _uow.Commit();
                // A nonzero key shows that the commit gave the entity a database id; only then is
                // it added to the displayed list.
                if (entity.GruppeSeniorId != 0)
                {
                    _groups.Add(entity);
                }

                break;
            case GroupEditDialogType.Team:
                var team = new TblGruppePflegerZr() { Bezeichnung = value, Bereich = 1, Zr = false }; 
                _uow.Context.TblGruppePflegerZrs.Add(team);
                await _uow.Commit();
                if (team.GruppePflegerZrid != 0)
                {
                    _teams.Add(team);
                }

                break;
            case GroupEditDialogType.Person:
                var person = new TblGruppeBezugsperson() { Bezeichnung = value };
                _uow.Context.TblGruppeBezugspeople.Add(person);
                await _uow.Commit();
                if (person.GruppeBpersonId != 0)
                {
                    _persons.Add(person);
                }

                break;
        }

        // Asks for a re-render so that the newly added item appears.
        StateHasChanged();
    }
    
    private async Task Close()
    {
        // Commits any changes still pending in the unit of work before the dialog closes with OK.
        await _uow.Commit();
        await DialogService.CloseSelf(DialogResult.OK);
    }

    public void Dispose()
    {
        // Releases the unit of work that OnInitializedAsync obtained.
        _uow.Dispose();
    }

}
