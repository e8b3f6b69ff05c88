/*
 * Dialog content that loads the reference persons whose ids are assigned to BPersonsToDeleteID and
 * preselects all of them. The user toggles single entries, and the selected rows are deleted in
 * one commit before the dialog closes. The unit of work is created on initialization and disposed
 * with the component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Components;

public partial class AdressDeleteComponent : ComponentBase, IDisposable
{
    [CascadingParameter] 
    public IDialogCloseEventHandler DialogHandler { get; set; } = null!;
    [Inject] 
    public DataContext dataContect { get; set; } = null!;
    private UnitOfWork? uow;

    private List<int> _bPersonsToDeleteID = new();
    public List<int> BPersonsToDeleteID
    {
        get => _bPersonsToDeleteID;
        set
        {
            _bPersonsToDeleteID = value;
            // Assigning the list starts a reload through the component's dispatcher, and the task
            // is not awaited.
            _ = InvokeAsync(updateBezugspersonen);
        }
    }

    private List<TblBezugspersonen> Bezugspersonen { get; set; } = null!;

    public List<int> SelectedIds { get; set; } = new();

    protected override async Task OnInitializedAsync()
    {
        uow ??= await dataContect.GetUow();
        await base.OnInitializedAsync();
    }

    private async Task updateBezugspersonen()
    {
        var bPersonsId = string.Join(",", BPersonsToDeleteID);
        // The loaded rows replace Bezugspersonen, and selectAll then resets the selection.
        Bezugspersonen = await uow.GetTdLock(() => uow.Context.TblBezugspersonens
            .Where(x => BPersonsToDeleteID.Contains(x.BpersonId)).ToListAsync());
        selectAll();
        StateHasChanged();
    }

    private void toggleIdSelection(int id)
    {
        if (SelectedIds.Contains(id))
        {
            SelectedIds.Remove(id);
        }
        else
        {
            SelectedIds.Add(id);
        }

        StateHasChanged();
    }

    private void selectAll()
    {
        SelectedIds.Clear();
        // The selection is taken from the requested ids, not from the loaded rows, so an id
        // without a row stays selected but deletes nothing.
        SelectedIds.AddRange(BPersonsToDeleteID);
    }

    private async Task ColseDialogDeleteBperson()
    { 
        // An empty selection closes the dialog without touching the database.
        if (SelectedIds.Count  ==0)
        {
            DialogHandler.Close(DialogResult.Cancel);
            return;
        }
        var bPersonToDel = Bezugspersonen.Where(x => SelectedIds.Contains(x.BpersonId)).ToList();
        uow.Context.RemoveRange(bPersonToDel);
        await uow.Commit();
        // Both this path and the empty one close with DialogResult.Cancel.
        DialogHandler.Close(DialogResult.Cancel);
    }

    public void Dispose()
    {
        uow?.Dispose();
    }

}
