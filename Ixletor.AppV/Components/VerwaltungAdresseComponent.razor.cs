/*
 * Lists and edits the links between people and either a Senior or a Pfleger record, with the
 * DbStrategy parameter deciding which kind of link is read and written. OnInitializedAsync opens
 * one unit of work, subscribes to entity changes and loads the Beziehung labels. LoadData then
 * reads the links through the strategy and makes the one matching PersonId the entity being
 * edited. Dropping an item or creating a new person both end in AddBPerson, which adds a link and
 * publishes its BpersonId to the selection service. DeleteBezP removes a link and, once the person
 * has no links left, can also delete the person after the user confirms.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;
using Ixletor.AppV.Services;
using Ixletor.Db;
using Ixletor.Db.Common;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Interfaces;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Components;

public partial class VerwaltungAdresseComponent :
    ComponentBase,
    IHandleUpdate<TblBezugspersonen>,
    IDisposable
{
    [Parameter] public int? SeniorId { get; set; }
    [Parameter] public int? PersonId { get; set; }
    [Parameter] public int? PflegerId { get; set; }
    [Inject]
    DataContext DataContext { get; set; } = null!;

    [Parameter]
    public IVerwaltungAdresseDbStrategy DbStrategy { get; set; } = null!;

    [Inject] public IDialogService DialogService { get; set; } = null!;
    [Inject] private ISelectionService SelectionService { get; set; } = null!;

    UnitOfWork? _uow;
    List<ITblXXXBezugspersonen>? b_personen;
    ITblXXXBezugspersonen? _currentEditEntity;

    Microsoft.AspNetCore.Components.Forms.EditContext? _editContext;
    /// <summary>
    /// The old context loses its handler before the new one gets it, so a replaced context never
    /// keeps calling the handler and the handler is never attached twice.
    /// </summary>
    private Microsoft.AspNetCore.Components.Forms.EditContext? EditContext
    {
        get => _editContext;
        set
        {
            if (_editContext != null)
                _editContext.OnFieldChanged -= _editContext_OnFieldChanged;

            _editContext = value;
            if (_editContext != null)
                _editContext.OnFieldChanged += _editContext_OnFieldChanged;
        }
    }

    private IQueryable<ITblXXXBezugspersonen>? BPersonenDataGrid => b_personen?.AsQueryable();

    /// <summary>
    /// The id follows the strategy's type: a Pfleger strategy with PflegerId null gives 0, and any
    /// other strategy type also gives 0, which makes LoadData skip the query.
    /// </summary>
    int BezugZuId => DbStrategy switch
    {
        VerwaltungAdresseDbSeniorStrategy => SeniorId ?? 0,
        VerwaltungAdresseDbPflegerStrategy => PflegerId ?? 0,
        _ => 0
    };

    ITblXXXBezugspersonen? CurrentEditEntity
    {
        get => _currentEditEntity;
        set
        {
            // A new EditContext is built only when a different entity is assigned, so assigning
            // the same entity keeps its existing context and field state.
            if (value != _currentEditEntity)
            {
                _currentEditEntity = value;
                EditContext = _currentEditEntity != null ? new Microsoft.AspNetCore.Components.Forms.EditContext(_currentEditEntity) : null;
            }

        }
    }

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The guard makes the unit of work, the event subscriptions and the label query run only
        // once, even though LoadData runs on every call.
        if (_uow == null)
        {
            _uow = await this.DataContext.GetUow();

            _uow.Context.EntityChanged += Context_EntityChanged;
            DataContext.Subscribe<TblBezugspersonen>(this);


            // Each label is formatted through string.Format, which turns the dynamic column value
            // into a string and a null value into an empty string.
            OptBeziehung = await _uow.GetTdLock2<string[]>(static async c =>
            {
                var sql = "SELECT Bezeichnung FROM tblBeziehungsBezeichnung ORDER BY Bezeichnung";
                var r = await c.QueryAsync<dynamic>(sql);
                return r.Select(x => (string)string.Format("{0}", x.Bezeichnung)).ToArray();
            }, default
                );
        }
        await LoadData();
    }
    /// <summary>
    /// Reloading on every parameter change keeps the list and the selected entity in step with new
    /// SeniorId, PflegerId or PersonId values.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await LoadData();
    }
    private bool person_added = false;
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The flag set by AddBPerson causes one 100 ms wait after the next render, and then it is
        // cleared.
        if (person_added)
        {
            await Task.Delay(100);
            person_added = false;
        }
    }

    private async Task LoadData()
    {
        if (BezugZuId == 0)
            return;

        b_personen = await DbStrategy.Query(_uow!, BezugZuId);
        // The entity is chosen only when PersonId matches a loaded link; if it does not match,
        // nothing is selected.
        if (PersonId.HasValue && b_personen.Any(x => x.BpersonId == PersonId))
        {
            CurrentEditEntity = b_personen.First(x => x.BpersonId == PersonId);
        }
        else
        {
            CurrentEditEntity = null;
        }
        this.StateHasChanged();
    }

    private void _editContext_OnFieldChanged(object? sender, Microsoft.AspNetCore.Components.Forms.FieldChangedEventArgs e)
    {
    }

    private void Context_EntityChanged(object? sender, EntityChangedEventArgs e)
    {
        if (e.Entity is ITblXXXBezugspersonen || e.Entity is PersonNameEditModel || e.Entity is TblBezugspersonen)
        {
            this.StateHasChanged();

        }
    }

    /// <summary>
    /// The new link is appended to the local list without a reload and becomes the edited entity;
    /// its BpersonId becomes the only selected address.
    /// </summary>
    private async Task AddBPerson(int person_id)
    {
        var bez2 = await DbStrategy.Add(_uow!, person_id, BezugZuId);
        var person = bez2;
        b_personen!.Add(person);
        int idx = b_personen.IndexOf(person);
        CurrentEditEntity = person;
        await SelectionService.SetSelectedAddressIdsAsync([person.BpersonId]);
        await InvokeAsync(() => StateHasChanged());
        person_added = true;
    }

    private async Task DeleteBezP()
    {
        if (this.EditContext != null && CurrentEditEntity != null)
        {
            // The id is taken before Remove so it can still be used for the count queries and the
            // lookup afterwards.
            var del_pid = CurrentEditEntity.BpersonId;
          
            await DbStrategy.Remove(_uow!, CurrentEditEntity);

            var senior_bez = await _uow!.GetTdLock<int>(() =>
                this._uow!.Context.TblSeniorBezugspersonens.Where(x => x.BpersonId == del_pid).CountAsync());

            var pfleger_bez = await _uow!.GetTdLock<int>(() =>
                this._uow!.Context.TblPflegerBezugspersonens.Where(x => x.BpersonId == del_pid).CountAsync());

            // Because of short-circuit evaluation, the dialog appears only when neither a Senior
            // link nor a Pfleger link still refers to the person, and the person row is deleted
            // only after the answer Yes.
            if (senior_bez == 0 && pfleger_bez == 0 &&
                (await DialogService.Show("Für diese Adresse ist sonst keine weitere Beziehung zu einem" +
                 " Klienten oder Mitarbeiter definiert. Soll der Eintrag auch aus der Adressliste entfernt werden?",
                      DialogResult.YesNo)) == DialogResult.Yes)
            {
                var p = _uow!.Context.TblBezugspersonens.Where(x => x.BpersonId == del_pid).FirstOrDefault();
                _uow!.Context.Remove(p!);
                await this._uow!.Commit();
            }
            CurrentEditEntity = null;
            await LoadData();
        }
    }

    public async Task AddNewPerson()
    {
        // Pending changes are committed first, so the following commit holds only the insert of
        // the placeholder person.
        await _uow!.Commit();
        var person = new TblBezugspersonen() { Vorname = "@Neu", Nachname = "@Neu", BezugsTypId = 3 };
        _uow!.Context.TblBezugspersonens.Add(person);
        await this._uow!.Commit();
        // A key of 0 after the commit means no id was assigned, so no link is created.
        if (person.BpersonId == 0)
            return;
        // Loading first fills b_personen, which AddBPerson needs before it can append the new
        // link.
        await this.LoadData();
        await AddBPerson(person.BpersonId);
    }

    public Task HandleUpdate(TblBezugspersonen entity)
    {
        return Task.CompletedTask;
    }
    public void Dispose()
    {
        // The unit of work stops sending events to this component before it is disposed.
        _uow!.Context.EntityChanged -= Context_EntityChanged;
        this._uow!.Dispose();
        this._editContext = null;
    }

    string[] OptBeziehung { get; set; } = [];

    private async Task OnDrop(DragEventArgs args)
    {
        // Only the first item being transferred is used, and KeyHelper reads the int id from that
        // item's Type string.
        var item = args.DataTransfer.Items[0];
        var id = KeyHelper.GetId<int>(item.Type);
        await this.AddBPerson(id);
    }
    string GetNameFromEntity(ITblXXXBezugspersonen entity)
    {
        if (entity is TblSeniorBezugspersonen seniorBezugspersonen)
        {
            return seniorBezugspersonen.Bperson.Name;
        }
        if (entity is TblPflegerBezugspersonen pflegerBezugspersonen)
        {
            return pflegerBezugspersonen.Bperson.Name;
        }
        // Any link type other than the Senior and Pfleger types shows the fixed text "????".
        return "????";
    }

    private async Task ShowAdress()
    {
        await SelectionService.ShowAddressSelection();
    }

    private ITblXXXBezugspersonen? SelectedOption
    {
        get => CurrentEditEntity;
        set
        {
            if (CurrentEditEntity != value)
            {
                // The selection service is told about the new id without being awaited, and the
                // chosen entity then becomes the one being edited.
                SelectionService.SetSelectedAddressIdsAsync([value!.BpersonId]);
                CurrentEditEntity = value;

            }
        }
    }
}
