using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

/// <summary>
/// Loads the address with its type, contacts and Kostenträger entry for the read-only card; PersonId 0
/// or an unknown id shows the hint to pick an address.
/// </summary>
public partial class BPersonDetailView : ComponentBase, IDisposable
{
    private UnitOfWork? _uow;
    private TblBezugspersonen? _person;
    private TblBezugspersonKostenträgerInfo? _kt;

    [Inject] private DataContext DataContext { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    [Parameter] public int PersonId { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        _uow ??= await DataContext.GetUow();
        _person = null;
        _kt = null;
        if (PersonId == 0) return;
        _person = await _uow.GetTdLock(() => _uow.Context.TblBezugspersonens.AsNoTracking()
            .Include(x => x.BezugsTyp).Include(x => x.TblBezugspersonKontakts)
            .FirstOrDefaultAsync(x => x.BpersonId == PersonId));
        _kt = await _uow.GetTdLock(() => _uow.Context.TblBezugspersonKostenträgerInfos.AsNoTracking()
            .FirstOrDefaultAsync(x => x.BpersonId == PersonId));
    }

    public void Dispose() => _uow?.Dispose();
}
