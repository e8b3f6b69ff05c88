/*
 * Shows and edits the related-person links of the currently selected senior or caregiver. The type
 * of the injected DbStrategy decides whether SeniorId or PflegerId from the state container is
 * used. On initialisation it opens its own unit of work, listens for entity changes, loads the
 * sorted relationship labels and then the links. Changes to either id in the state container
 * reload the list. The selected row drives an EditContext and the shared PersonId. Links are added
 * by dropping a person or by creating a placeholder person, and removing a link can also delete
 * the address once nothing else refers to it.
 */
using Dapper;

using Microsoft.FluentUI.AspNetCore.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;

using Ixletor.App.Features.SfrmSeniorVerwaltung;
using Ixletor.App.Features.Shared;
using Ixletor.App.Legacy;
using Ixletor.App.Services;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;


public partial class VerwaltungAdresseComponent : StateFullComponentBase, IHandleUpdate<TblBezugspersonen>
{


    /// <summary>
    /// Relationship labels read once from tblBeziehungsBezeichnung in alphabetical order; empty
    /// until initialisation has loaded them.
    /// </summary>
    string[] OptBeziehung = [];

    /// <summary>
    /// Opened in OnInitializedAsync and disposed in OnDispose, so every query and commit in this
    /// component goes through this one instance.
    /// </summary>
    UnitOfWork _uow;
    List<ITblXXXBezugspersonen> b_personen;
    ITblXXXBezugspersonen _currentEditEntity;

    EditContext _editContext;

    [Inject]
    DataContext DataContext { get; set; }

    [Inject]
    IJSRuntime JSRuntime { get; set; }

    [Inject]
    public frmPersonAuswahl frmPersonAuswahl { get; set; }

    [Parameter] public IVerwaltungAdresseDbStrategy DbStrategy { get; set; }

    [CascadingParameter]
    public IDialogManager DialogManager { get; set; }

    InputDataList InputFiled { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The null check keeps a second pass from opening another unit of work and attaching the
        // handlers twice.
        if (_uow == null)
        {
            _uow = await DataContext.GetUow(Debug.FindSourcePath());
            _uow.Context.EntityChanged += Context_EntityChanged;

            DataContext.Subscribe<TblBezugspersonen>(this);

            OptBeziehung = await _uow.GetTdLock2(async c =>
            {
                const string qry = """
                    SELECT Bezeichnung FROM tblBeziehungsBezeichnung ORDER BY Bezeichnung
                    """;

                var r = await c.QueryAsync(qry);

                return r.Select(x => $"{x.Bezeichnung}").ToArray();
            });
        }

        await LoadData();
    }

    /// <summary>
    /// The setter moves the OnFieldChanged handler from the old context to the new one, so a
    /// replaced context no longer calls into this component.
    /// </summary>
    private Microsoft.AspNetCore.Components.Forms.EditContext EditContext
    {
        get => _editContext;
        set
        {
            if (_editContext != null)
            {
                _editContext.OnFieldChanged -= _editContext_OnFieldChanged;
            }
            _editContext = value;
            if (_editContext != null)
            {
                _editContext.OnFieldChanged += _editContext_OnFieldChanged;
            }
        }
    }

    private IQueryable<ITblXXXBezugspersonen> BPersonenDataGrid => b_personen.AsQueryable();

    /// <summary>
    /// A senior strategy reads SeniorId and a caregiver strategy reads PflegerId; any other
    /// strategy type yields 0, which makes LoadData return without querying.
    /// </summary>
    private int BezugZuId
        => DbStrategy switch
        {
            VerwaltungAdresseDbSeniorStrategy => stateContainer.SeniorId,
            VerwaltungAdresseDbPflegerStrategy => stateContainer.PflegerId,
            _ => 0
        }
        ;

    private ITblXXXBezugspersonen CurrentEditEntity
    {
        get => _currentEditEntity;
        set
        {
            if (value != _currentEditEntity)
            {
                _currentEditEntity = value;
                // A new EditContext is created only when a different entity is chosen; setting
                // null drops the context, which also detaches its field handler.
                EditContext = _currentEditEntity != null ? new EditContext(_currentEditEntity) : null;
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // person_added is set at the end of AddBPerson; the first render afterwards waits 100 ms
        // and then clears it.
        if (person_added)
        {
            await Task.Delay(100);
            person_added = false;
        }
    }

    protected override void stateContainerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(StateContainer.SeniorId) or nameof(StateContainer.PflegerId))
        {
            // The reload is started without awaiting it, so the base handler runs while the query
            // may still be in progress.
            LoadData();
        }
        base.stateContainerPropertyChanged(sender, e);
    }

    private async Task LoadData()
    {
        if (BezugZuId == 0)
        {
            return;
        }

        b_personen = await DbStrategy.Query(_uow, BezugZuId);
        // Replacing the list clears the selection, because the previously selected entity is not
        // part of the new list.
        CurrentEditEntity = null;

        StateHasChanged();
    }

    private void _editContext_OnFieldChanged(object? sender, Microsoft.AspNetCore.Components.Forms.FieldChangedEventArgs e)
    {
    }

    private void Context_EntityChanged(object sender, EntityChangedEventArgs e)
    {
        // Only changes to these three entity types trigger a re-render; all others are ignored.
        if (e.Entity is ITblXXXBezugspersonen || e.Entity is PersonNameEditModel || e.Entity is TblBezugspersonen)
        {
            StateHasChanged();
        }
    }

    private async Task AddBPerson(int person_id)
    {
        ITblXXXBezugspersonen entity = await DbStrategy.Add(_uow, person_id, BezugZuId);

        // The new link is appended locally and selected, without reloading the whole list.
        b_personen.Add(entity);

        CurrentEditEntity = entity;

        // InvokeAsync schedules the render on the component's dispatcher.
        await InvokeAsync(()
            =>
        {
            StateHasChanged();
        });

        person_added = true;
    }

    private async Task DeleteBezP()
    {
        if (EditContext != null && CurrentEditEntity != null)
        {
            // The id is kept before Remove so the counts below can still find other links to the
            // same address.
            int bpersonId = CurrentEditEntity.BpersonId;

            await DbStrategy.Remove(_uow, CurrentEditEntity);

            // Both link tables are counted after the removal. For example, an address linked to
            // one senior and one caregiver leaves pfleger_bez at 1 after the senior link is
            // removed, so no prompt is shown.
            int senior_bez = await _uow.GetTdLock(() => _uow.Context.TblSeniorBezugspersonens.CountAsync(x => x.BpersonId == bpersonId));
            int pfleger_bez = await _uow.GetTdLock(() => _uow.Context.TblPflegerBezugspersonens.CountAsync(x => x.BpersonId == bpersonId));

            if (senior_bez == 0 && pfleger_bez == 0)// just one (the current removed) - nothign refers this Adress so ask to delete at all
            {
                DialogResult user_response = await DialogManager.Show("Für diese Adresse ist sonst keine weitere Beziehung zu einem Klienten oder Mitarbeiter definiert. Soll der Eintrag auch aus der Adressliste entfernt werden?", DialogResult.noYes);

                if (user_response == DialogResult.yes)
                {
                    var bezP = _uow.Context.TblBezugspersonens.Where(x => x.BpersonId == bpersonId).FirstOrDefault();
                    _uow.Context.TblBezugspersonens.Remove(bezP);

                    // After the address is deleted, the person selection list is refilled and
                    // PersonId is reset to 0, so nothing stays selected that no longer exists.
                    await _uow.Commit();
                    await frmPersonAuswahl.fillListView();

                    await stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PersonId, 0));
                }
            }

            // The selection is cleared and the list reloaded whether or not the address itself was
            // deleted.
            CurrentEditEntity = null;
            await LoadData();
        }
    }

    public async Task AddNewPerson()
    {
        // Pending changes are committed first, so the new placeholder person is saved in a commit
        // of its own.
        await _uow.Commit();

        var person = new TblBezugspersonen() { Vorname = "@Neu", Nachname = "@Neu", BezugsTypId = 3 };
        _uow.Context.TblBezugspersonens.Add(person);

        await _uow.Commit();

        // A BpersonId of 0 after the commit means no key was assigned, so no link is created.
        if (person.BpersonId == 0)
        {
            return;
        }

        await stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PersonId, person.BpersonId));
        await LoadData();

        await AddBPerson(person.BpersonId);
    }


    bool person_added = false;


    protected override void OnDispose()
    {
        // The handler is detached before the unit of work is disposed.
        _uow.Context.EntityChanged -= Context_EntityChanged;
        _uow.Dispose();
        _editContext = null;

        base.OnDispose();
    }

    public Task HandleUpdate(TblBezugspersonen entity)
    {
        // Completes immediately without acting on the entity.
        return Task.CompletedTask;
    }

    private async Task OnDrop(DragEventArgs args)
    {
        // The key of the dragged item comes from the JavaScript function window.dd.getkey and is
        // parsed by KeyHelper into a person id.
        string data = await JSRuntime.InvokeAsync<string>("window.dd.getkey");

        int id = KeyHelper.GetId<int>(data);
        await AddBPerson(id);
    }

    private string GetNameFromEntity(ITblXXXBezugspersonen entity)
    {
        // The name is taken from the linked person of the concrete link type; any other type shows
        // "????".
        if (entity is TblSeniorBezugspersonen sbezp)
        {
            return sbezp.Bperson.Name;
        }
        else if (entity is TblPflegerBezugspersonen pbezp)
        {
            return pbezp.Bperson.Name;
        }

        return "????";
    }

    private async Task ShowAdress()
    {
        // The preferred mode is always set to single-address selection, but the selection panel is
        // opened only if it is not already open.
        await stateContainer.Apply(SetPropertyAction.Create<SelectionMode>(x => x.PreferedSelctionMode, SelectionMode.AddressSingle));

        if (!stateContainer.IsSelectOpen)
        {
            await stateContainer.Apply(SetPropertyAction.Create<bool>(x => x.IsSelectOpen, true));
        }
    }

    /// <summary>
    /// Bound to the grid selection. A change also publishes the chosen person's BpersonId as
    /// PersonId, or 0 when the selection is cleared.
    /// </summary>
    private ITblXXXBezugspersonen SelectedOption
    {
        get => CurrentEditEntity;
        set
        {
            if (CurrentEditEntity != value)
            {
                CurrentEditEntity = value;
                stateContainer.Apply(SetPropertyAction.Create<int>(x => x.PersonId, CurrentEditEntity?.BpersonId ?? 0));
            }
        }
    }
}
