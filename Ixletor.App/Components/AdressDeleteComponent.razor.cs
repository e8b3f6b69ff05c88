/*
 * Lists the Bezugspersonen records whose ids a caller puts into BPersonsToDeleteID, lets the user
 * tick which ones to remove, and deletes the ticked ones when the confirm button is pressed. The
 * component gets its own unit of work during initialization and keeps it until disposal, and
 * loading, deletion and commit all go through it. Assigning BPersonsToDeleteID reloads the records
 * and selects every requested id, so the boxes start ticked. After a commit it asks
 * frmPersonAuswahl to refill its list and closes the cascaded dialog with an ok result; with
 * nothing ticked it closes the same way without deleting.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Legacy;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Components;

public class AdressDeleteComponent : ComponentBase, IDisposable
{
    /// <summary>
    /// Backing list for BPersonsToDeleteID; the property setter is what triggers a reload.
    /// </summary>
    private List<int> _bPersonsToDeleteID = new();
    /// <summary>
    /// Set once in OnInitializedAsync (the ??= keeps an existing one) and disposed in Dispose.
    /// </summary>
    private UnitOfWork uow;

    [CascadingParameter]
    public IDialogCloseEventHandler DialogHandler { get; set; }

    [Inject]
    public DataContext dataContect { get; set; }

    [Inject]
    public frmPersonAuswahl frmPersonAuswahl { get; set; }
    /// <summary>
    /// Ids currently ticked; each checkbox reads its state from this list on every render, so a
    /// change followed by a re-render updates the boxes.
    /// </summary>
    public List<int> SelectedIds { get; set; } = new();
    public List<int> BPersonsToDeleteID
    {
        get => _bPersonsToDeleteID;
        // Only assigning a new list reloads; changing the current list in place does not. The load
        // is scheduled on the renderer's dispatcher, and the setter returns without waiting for
        // it.
        set
        {
            _bPersonsToDeleteID = value;
            InvokeAsync(updateBezugspersonen);
        }
    }

    private List<TblBezugspersonen> Bezugspersonen { get; set; }

    protected override async Task OnInitializedAsync()
    {
        uow ??= await dataContect.GetUow();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Loads through uow.GetTdLock every record whose BpersonId is in BPersonsToDeleteID, then
    /// resets the selection and re-renders; it needs uow, which OnInitializedAsync sets.
    /// </summary>
    private async Task updateBezugspersonen()
    {
        Bezugspersonen = await uow.GetTdLock(
            async () =>
                await uow.Context.TblBezugspersonens.Where(x => BPersonsToDeleteID.Contains(x.BpersonId)).ToListAsync());
        selectAll();
        StateHasChanged();
    }

    /// <summary>
    /// Flips one id: with SelectedIds [3, 7], toggling 7 leaves [3] and toggling 9 gives [3, 9].
    /// </summary>
    private void toggleIdSelection(int id)
    {
        if (SelectedIds.Contains(id))
            SelectedIds.Remove(id);
        else
            SelectedIds.Add(id);
        StateHasChanged();
    }

    /// <summary>
    /// Copies the requested ids, not the loaded records' ids, so an id with no matching record is
    /// selected too. There is no StateHasChanged here; when the button calls it, the event callback
    /// re-renders the component.
    /// </summary>
    private void selectAll()
    {
        SelectedIds.Clear();
        SelectedIds.AddRange(BPersonsToDeleteID);
    }

    /// <summary>
    /// Deletes only records that are both loaded and ticked: with loaded ids [3, 7, 9] and
    /// SelectedIds [7, 9, 12], records 7 and 9 are removed and 12 is ignored. The commit finishes
    /// before frmPersonAuswahl refills its list, so the refilled list no longer contains them; the
    /// dialog closes last.
    /// </summary>
    private async Task ColseDialogDeleteBperson()
    {
        // Nothing ticked: close with ok and delete nothing.
        if (SelectedIds.Count == 0)
        {
            DialogHandler.Close(DialogResult.ok);
            return;
        }

        var toDelete = Bezugspersonen.Where(x => SelectedIds.Contains(x.BpersonId)).ToList();

        uow.Context.RemoveRange(toDelete);
        await uow.Commit();
        await frmPersonAuswahl.fillListView();
        DialogHandler.Close(DialogResult.ok);
    }

    public void Dispose()
    {
        // The null check covers disposal before initialization has set uow.
        uow?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "flex flex-col max-w-4xl");
        __builder.AddMarkupContent(2, "<label>\n        Diesem Klienten bzw. Mitarbeiter sind folgende Adressen aus der Kartei zugeordnet, \n        die zu keinem anderen Klienten bzw. Mitarbeiter einen Bezug haben. Markieren Sie die Adressen, \n        die aus der Adresskartei gelöscht werden sollen:\n    </label>\n    ");
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentListbox<int>>(3);
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            // The listbox stays empty until the records have loaded.
            if (Bezugspersonen != null && Bezugspersonen.Count() > 0)
            {
                foreach (var person in Bezugspersonen)
                {
                    __builder2.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentOption<int>>(5);
                    __builder2.AddAttribute(6, "Value", "person.BpersonId");
                    __builder2.AddAttribute(7, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.OpenElement(8, "div");
                        __builder3.OpenElement(9, "input");
                        __builder3.AddAttribute(10, "type", "checkbox");
                        __builder3.AddAttribute(11, "checked", SelectedIds.Contains(person.BpersonId));
                        __builder3.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => toggleIdSelection(person.BpersonId)));
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(13, "\n                    ");
                        __builder3.AddContent(14, person.Name);
                        __builder3.CloseElement();
                    }));
                    __builder2.CloseComponent();
                }
            }
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(15, "\n    ");
        __builder.OpenElement(16, "div");
        __builder.AddAttribute(17, "class", "flex flex-row py-1 space-x-1");
        __builder.OpenElement(18, "button");
        __builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, selectAll));
        __builder.AddAttribute(20, "class", "tdbtn1");
        __builder.AddMarkupContent(21, "alle auswählen");
        __builder.CloseElement();
        __builder.AddMarkupContent(22, "\n        ");
        __builder.OpenElement(23, "button");
        // Clears the selection; the click callback re-renders, so every box shows unticked.
        __builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedIds.Clear()));
        __builder.AddAttribute(25, "class", "tdbtn1");
        __builder.AddMarkupContent(26, "keine auswählen");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(27, "\n    ");
        __builder.OpenElement(28, "button");
        __builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ColseDialogDeleteBperson));
        __builder.AddAttribute(30, "class", "tdbtn1");
        __builder.AddMarkupContent(31, "Bestätigen");
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
