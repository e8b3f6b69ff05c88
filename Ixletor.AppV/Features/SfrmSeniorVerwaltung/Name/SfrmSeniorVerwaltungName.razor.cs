/*
 * Loads one senior's record and group names from the database and keeps them as component state
 * for rendering. A unit of work is taken from the injected data context on first initialization,
 * reused by each load, and disposed with the component. Data is reloaded on initialization and
 * again whenever parameters are set, so the first render triggers two loads.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Name;

public partial class SfrmSeniorVerwaltungName : ComponentBase, IDisposable
{
    private UnitOfWork _uow;

    [Inject]
    private DataContext dataContext { get; set; }
    [Inject]
    private CountryProvider countryProvider { get; set; }
    [Inject]
    private PlzLocationProvider PlzLocationProvider { get; set; }
    [Parameter]
    public int SeniorId { get; set; }
    private NameEditModel nameModel { get; set; }
    private List<string> _groups = new ();
    private bool AllowEdit { get; set; }

    protected override async Task OnInitializedAsync()
    {
        AllowEdit = true;
        await base.OnInitializedAsync();
        // The existing unit of work is kept if one is already set.
        _uow ??= await dataContext.GetUow();
        await LoadData();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await LoadData();
    }

    private async Task LoadData(bool cleanUow = false)
    {
        // State is cleared first, so a SeniorId of 0 leaves the model null and the groups empty.
        nameModel = null;
        _groups = [];
        // With cleanUow set, the shared unit of work is disposed and replaced before querying.
        if (cleanUow)
        {
            _uow.Dispose();
            _uow = await dataContext.GetUow();
        }
        if (SeniorId != 0)
        {
            // The includes run as split queries, one SQL statement per collection, and the results
            // are untracked.
            var senior = await _uow.GetTdLock(()=>_uow.Context.TblSeniors
                .AsNoTracking()
                .Where(x => x.SeniorId == SeniorId)
                .Include(x => x.TblSenior1)
                .ThenInclude(y=>y.Bild)
                .Include(x=>x.TblSeniorBelegungs)
                .ThenInclude(x=>x.ZimmerNavigation)
                .Include(x=>x.TblSeniorAbwesenheits)
                .Include(x=>x.TblSeniorPflegeStuves)
                .ThenInclude(x=>x.PflegeStufe)
                .ThenInclude(x=>x.PflegeStufeSystem)
                .AsSplitQuery().SingleAsync());
            var gruppeSeniors =
                await _uow.GetTdLock(()=> _uow.Context.TblSeniorGruppes
                    .AsNoTracking()
                    .Where(x => x.SeniorId == SeniorId)
                    .Include(x => x.GruppeSenior).ToListAsync());
            if (senior != null) nameModel = new (senior);
            // Group names are sorted, so groups named "B" and "A" become ["A", "B"].
            _groups = gruppeSeniors.Select(x => x.GruppeSenior.Bezeichnung).OrderBy(x=>x).ToList();
        }
        // InvokeAsync runs StateHasChanged on the renderer's synchronization context.
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        _uow?.Dispose();
    }

}
