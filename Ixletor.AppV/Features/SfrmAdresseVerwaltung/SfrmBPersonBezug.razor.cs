/*
 * Shows the link rows between a reference person and either carers or seniors, chosen by Type.
 * OnInitializedAsync fetches a unit of work once. Each parameter update then queries through
 * GetTdLock the link table that matches Type, filtered by PersonId and loaded with its linked
 * carer or senior, and requests a re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Features.SfrmSeniorVerwaltung;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmAdresseVerwaltung;

public partial class SfrmBPersonBezug : ComponentBase
{
    [Inject] private DataContext dataContext { get; set; } = null!;
    [Inject] public IDialogService DialogService { get; set; } = null!;
    private UnitOfWork _uow = null!;

    [Parameter] public BPersonBezugType Type { get; set; }
    [Parameter] public Int32 PersonId { get; set; }

    private List<TblPflegerBezugspersonen> _pflger { get; set; } = [];
    private List<TblSeniorBezugspersonen> _seniors { get; set; } = [];

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _uow ??= await dataContext.GetUow();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Blazor finishes OnInitializedAsync before this runs, so _uow is already set here.
        await LoadData();
        await base.OnParametersSetAsync();
    }

    private async Task LoadData()
    {
        // Only the list for the current Type is replaced; the other list keeps its earlier rows,
        // and any other Type value leaves both unchanged.
        switch (Type)
        {
            case BPersonBezugType.Pfleger:
                _pflger = await _uow.GetTdLock(() =>
                    _uow.Context.TblPflegerBezugspersonens
                        .Where(x => x.BpersonId == PersonId)
                        .Include(x => x.Pfleger)
                        .ToListAsync());
                break;
            case BPersonBezugType.Senior:
                _seniors = await _uow.GetTdLock(() =>
                    _uow.Context.TblSeniorBezugspersonens
                        .Where(x => x.BpersonId == PersonId)
                        .Include(x => x.Senior)
                        .ToListAsync());
                break;
        }

        // InvokeAsync runs StateHasChanged on the renderer's dispatcher after the awaited query.
        await InvokeAsync(StateHasChanged);
    }
}
