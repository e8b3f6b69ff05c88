/*
 * Loads one TblPfleger1 record by PflegerId into an EditContext for editing, and loads insurer
 * names for a typeahead. OnInitializedAsync gets a unit of work once, reads the names, then calls
 * LoadData. Each query runs inside _uow.GetTdLock. A PflegerId of 0 loads nothing and leaves
 * Entity null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmPflegerVerwaltung;

public partial class SfrmPflegerStammdaten : ComponentBase
{
    [Inject]
    private DataContext dataContext
    {
        get;
        set;
    } = default!;

    [Inject]
    private CountryProvider countryProvider
    {
        get;
        set;
    } = default!;

    [Inject]
    public IDialogService DialogService { get; set; } = default!;

    [Parameter]
    public int PflegerId { get; set; }

    private UnitOfWork? _uow;
    private EditContext? editContext;
    private TblPfleger1? _entity;

    private TblPfleger1? Entity
    {
        get => _entity;
        set
        {
            // A new EditContext is built only when a different instance is assigned, so
            // reassigning the same object keeps its tracked edit state. Assigning null clears the
            // EditContext.
            if (!ReferenceEquals(_entity, value))
            {
                _entity = value;
                editContext = _entity != null ? new EditContext(_entity) : null;
            }
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // ??= fetches the unit of work only once. LoadData depends on it being set, which is why
        // it uses the ! operator.
        _uow ??= await dataContext.GetUow();

        // The insurer names feed the Krankenversicherung typeahead.
        OptVersicherung = await _uow.GetTdLock(() => _uow.Context.TblVersicherungs.Select(x => x.Versicherung).ToArrayAsync());

        await LoadData();
    }

    private async Task LoadData()
    {
        // SingleAsync throws if no row, or more than one row, matches the id.
        if (PflegerId != 0)
            Entity = await _uow!.GetTdLock(() =>
                _uow.Context.TblPfleger1s
                    .Where(x => x.PflegerId == PflegerId)
                    .SingleAsync());

        StateHasChanged();
    }

    private async Task OpenVersicherungEdit()
    {
        await DialogService.Show(
            new DialogComponentContent<VersicherungEditDialog>());
    }

    /// <summary>
    /// Stays empty until OnInitializedAsync fills it.
    /// </summary>
    private string[] OptVersicherung { get; set; } = [];

    private string[] OptFamilienstand { get; } =
    [
        "ledig",
        "verheiratet",
        "geschieden",
        "verwitwet"
    ];
}
