/*
 * Blazor component that edits the cost-bearer info row of the person held in the shared state
 * container. Initialisation gets a unit of work and loads that person's row, and a PersonId change
 * reloads it. Without a row, the form stays hidden until createEntry adds and commits one;
 * disposal releases the unit of work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public partial class SfrmBPersonKTInfo : StateFullComponentBase
{
	[Inject] private DataContext dataContext { get; set; }

	private UnitOfWork _uow;
	private EditContext editContext { get; set; }
	private TblBezugspersonKostenträgerInfo editmodel { get; set; }

	private int PersonId
	{
		get => stateContainer.PersonId;
	}

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		_uow ??= await dataContext.GetUow();
		await LoadData();
	}

	protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if(e.PropertyName == nameof(PersonId))
		{
			// Not awaited, so the handler returns before loading finishes; LoadData calls
			// StateHasChanged itself.
			LoadData();
		}
		base.stateContainerPropertyChanged(sender, e);
	}

	private async Task LoadData()
	{
		// Cleared first so PersonId 0 or a person without a row shows no stale form.
		editmodel = null;
		editContext = null;

		if(PersonId != 0)
		{
			// SingleOrDefaultAsync gives null when no row matches and throws when several share
			// this BpersonId.
			var entry = await _uow.GetTdLock<TblBezugspersonKostenträgerInfo>(async () => await _uow.Context.TblBezugspersonKostenträgerInfos.Where(x => x.BpersonId == PersonId).SingleOrDefaultAsync());
			if(entry != null)
			{
				editmodel = entry;
				editContext = new EditContext(editmodel);
			}
		}
		StateHasChanged();
	}

	private async Task createEntry()
	{
		editmodel = new TblBezugspersonKostenträgerInfo() { BpersonId = PersonId };
		_uow.Context.TblBezugspersonKostenträgerInfos.Add(editmodel);
		await _uow.Commit();
		// Built only after Commit succeeds, so the form appears once the new row is saved.
		editContext = new EditContext(editmodel);
	}

	protected override void OnDispose()
	{
		_uow?.Dispose();
		base.OnDispose();
	}
}
