/*
 * Lists one senior's absence records in read-only form, using a unit of work opened at
 * initialization. The list reloads when parameters change, when the deleted filter toggles and
 * after the edit dialog closes. The locked flag is computed once from two permission checks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.EntityFrameworkCore;
using Ixletor.AppV.Components;
using Ixletor.App.Permissions;
using Ixletor.AppV.Services;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung.Abwesenheit
{
    public partial class SfrmSeniorVerwaltungAbwesenheitView : ComponentBase, IDisposable
    {
        [Parameter] public int    SeniorId { get; set; }
        [Inject]    private DataContext                dataContext           { get; set; }
        [Inject]    private IDialogService             DialogService         { get; set; }
        [Inject]    private AuthenticationStateProvider authenticationStateProvider { get; set; }

        private UnitOfWork              _uow;
        private bool                    _locked;
        private bool                    _showDeleted;
        private List<TblSeniorAbwesenheit> _abwesenheiten = [];

        private bool ShowDeleted
        {
            get => _showDeleted;
            // Only a real change reloads, and that reload is not awaited.
            set { if (value != _showDeleted) { _showDeleted = value; LoadData(); } }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _uow    = await dataContext.GetUow();
            // Locked when the first permission is missing or the second is granted.
            _locked = !await authenticationStateProvider.HasPermission("td231KlientÄndern")
                   || await authenticationStateProvider.HasPermission("td231KlientÄndernDenyBelegung");
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await LoadData();
        }

        private async Task LoadData()
        {
            // Cleared first so a SeniorId of 0 shows an empty list instead of the previous rows.
            _abwesenheiten = [];
            // Rows whose Status is not 1 appear only when deleted ones are shown, newest start
            // date first, with Pfleger included.
            if (SeniorId != 0)
                _abwesenheiten = await _uow.GetTdLock(() =>
                    _uow.Context.TblSeniorAbwesenheits.AsNoTracking()
                        .Where(x => x.SeniorId == SeniorId && (_showDeleted || x.Status == 1))
                        .Include(x => x.Pfleger)
                        .OrderByDescending(x => x.VonDatum)
                        .ToListAsync());
            await InvokeAsync(StateHasChanged);
        }

        private async Task AddEntry() => await OpenEditDialog(0);

        private async Task OpenEditDialog(int abwesenheitId)
        {
            await DialogService.Show(new DialogComponentContent<SfrmSeniorVerwaltungAbwesenheitEditDialog>
            {
                Content = new() { SeniorId = SeniorId, AbwesenheitId = abwesenheitId }
            }, DialogResult.OK, false, "45rem", "45rem", true);
            // Reloads after the awaited Show returns, so dialog changes appear.
            await LoadData();
        }

        /// <summary>
        /// Counts inclusive days plus AbrDiffTag, then drops the first and last day unless their
        /// flags are set. For example, 1st to 3rd with neither flag gives 3 - 1 - 1 = 1, and a
        /// single day with neither flag gives 0.
        /// </summary>
        private static float CalcDifDaysAbr(TblSeniorAbwesenheit a)
        {
            var diff = (a.BisDatum.Date - a.VonDatum.Date).Days + 1 + (a.AbrDiffTag ?? 0);
            if ((a.BisDatum.Date - a.VonDatum.Date).Days > 0)
                return diff - (a.AbrErsterTag ? 0 : 1) - (a.AbrLetzterTag ? 0 : 1);
            return a.AbrErsterTag || a.AbrLetzterTag ? diff : diff - 1;
        }

        /// <summary>
        /// Null-conditional in case disposal comes before initialization has assigned _uow.
        /// </summary>
        public void Dispose() => _uow?.Dispose();
    }
}
