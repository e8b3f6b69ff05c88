/*
 * Loads the reference-person links for the person selected in the shared state container, either
 * caretaker links or senior links depending on Type. Initialization obtains a unit of work and
 * loads once, and each later change of the container's PersonId reloads the list. Each query runs
 * through the unit of work's GetTdLock wrapper and ends with a redraw.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Ixletor.App.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmAdresseVerwaltung;

public partial class SfrmBPersonBezug : StateFullComponentBase
{
    /// <summary>
    /// Set in OnInitializedAsync before the first load; LoadData uses it without a null check.
    /// </summary>
    UnitOfWork _uow;

    [Inject] DataContext dataContext { get; set; }

    [CascadingParameter]
    public IDialogManager DialogManager { get; set; }

    [Parameter]
    public BPersonBezugType Type { get; set; }

    /// <summary>
    /// Only the list matching Type is ever filled; the other stays empty.
    /// </summary>
    List<TblPflegerBezugspersonen> _pflger = new();
    List<TblSeniorBezugspersonen> _seniors = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Reuses an existing unit of work, so a second initialization does not open another one.
        _uow ??= await dataContext.GetUow();

        await LoadData();
    }

    protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(StateContainer.PersonId))
        {
            // Not awaited, so the event handler returns before the query finishes; LoadData
            // redraws itself through InvokeAsync once the list arrives.
            LoadData();
        }

        base.stateContainerPropertyChanged(sender, e);
    }

    async Task LoadData()
    {
        // Daten für Bezugspersonen-Tabelle abfragen
        switch (Type)
        {
            case BPersonBezugType.Pfleger:
                // Include fetches each row's Pfleger in the same query.
                _pflger = await _uow.GetTdLock(() => _uow.Context.TblPflegerBezugspersonens
                    .Where(x => x.BpersonId == stateContainer.PersonId)
                    .Include(x => x.Pfleger)
                    .ToListAsync());
                break;
            case BPersonBezugType.Senior:
                _seniors = await _uow.GetTdLock(() => _uow.Context.TblSeniorBezugspersonens
                    .Where(x => x.BpersonId == stateContainer.PersonId)
                    .Include(x => x.Senior)
                    .ToListAsync());
                break;
        }

        // InvokeAsync puts the redraw on the renderer's context, because LoadData also runs from
        // the unawaited property-changed handler.
        await InvokeAsync(() => StateHasChanged());
    }
}
