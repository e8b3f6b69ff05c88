/*
 * Shows two dates for the resident selected in the shared state container, derived from that
 * resident's room stays. OnInitializedAsync gets a unit of work once and loads; a change of
 * stateContainer.SeniorId starts a reload. LoadData queries the stays, sets the earliest start and
 * the start of the stay running today, then requests a render. BuildRenderTree reads only those
 * two fields, and OnDispose releases the unit of work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Ixletor.App.Components;
using Ixletor.App.Features.Shared;
using Ixletor.Db.Models;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung
{
    /// <summary>
    /// Shows first admission and current admission dates derived from the resident's room stays.
    /// </summary>
    public class SfrmSeniorVerwaltungInfo : StateFullComponentBase
    {
        private UnitOfWork _uow;
        [Inject] private DataContext dataContext { get; set; }

        #region Properties
        private DateTime? erstAuf { get; set; }
        private DateTime? aktAuf { get; set; }
        #endregion
        #region Init

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // ??= keeps one unit of work for all later reloads; OnDispose disposes that same
            // instance.
            _uow ??= await dataContext.GetUow();
            await LoadData();
        }

        protected override void stateContainerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(stateContainer.SeniorId))
            {
                // The returned task is not awaited, so the reload runs on while the handler goes
                // on to the base call.
                LoadData();
            }
            base.stateContainerPropertyChanged(sender, e);
        }
        #endregion
        #region Data
        private async Task LoadData()
        {
            // With SeniorId 0 no query runs and the previously loaded dates stay as they are; only
            // a render is requested.
            if (stateContainer.SeniorId != 0)
            {
                // Reset before loading so values from a previously selected resident are not
                // shown.
                erstAuf = default(DateTime?);
                aktAuf = default(DateTime?);
                // The stay query runs as a delegate passed to GetTdLock; AsNoTracking loads the
                // stays without change tracking, as they are only read here.
                var belegungen = await _uow.GetTdLock(
                                        () => _uow.Context.TblSeniorBelegungs
                                            .Where(x => x.SeniorId == stateContainer.SeniorId)
                                            .AsNoTracking()
                                            .ToArrayAsync());
                foreach (var belegung in belegungen)
                {
                    // Earliest start over all stays; for starts 01.03 and 15.01 the result is
                    // 15.01.
                    if (erstAuf is null || (belegung.VonDatum < erstAuf))
                    {
                        erstAuf = belegung.VonDatum;
                    }
                    // Only a stay that started today or earlier and ends after today counts; a
                    // stay ending today does not.
                    // The first match in query order wins.
                    if (aktAuf is null && (belegung.VonDatum <= DateTime.Today) && (belegung.BisDatum > DateTime.Today))
                    {
                        aktAuf = belegung.VonDatum;
                    }
                }
            }
            // InvokeAsync runs StateHasChanged on the renderer's context, which matters because
            // LoadData is also started from the property-changed handler.
            await InvokeAsync(StateHasChanged);
        }
        #endregion
        #region Disposing
        protected override void OnDispose()
        {
            // The null check covers disposal before OnInitializedAsync has assigned the unit of
            // work.
            _uow?.Dispose();
            base.OnDispose();
        }
        #endregion
        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The whole block is left out when neither date is known.
            if (erstAuf.HasValue || aktAuf.HasValue)
            {
                // The sequence numbers are fixed literals, so render diffing matches each element
                // across renders even when one of the date rows is skipped.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "m-1");
                builder.AddMarkupContent(2, "<label>Information zur Aufnahme (aus der Zimmerbelegung)</label>\n        ");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "grid grid-fit-front gap-x-1");
                if (erstAuf.HasValue)
                {
                    builder.AddMarkupContent(5, "<label class=\"text-right align-middle\">Erstaufnahme:</label>\n                ");
                    builder.OpenElement(6, "div");
                    // The format gives a two-digit day, two-digit month and four-digit year
                    // separated by dots.
                    builder.AddContent(7, erstAuf.Value.ToString("dd.MM.yyyy"));
                    builder.CloseElement();
                }
                if (aktAuf.HasValue)
                {
                    builder.AddMarkupContent(8, "<label class=\"text-right align-middle\">aktuelle Aufnahme:</label>\n                ");
                    builder.OpenElement(9, "div");
                    builder.AddContent(10, aktAuf.Value.ToString("dd.MM.yyyy"));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        #endregion
    }
}
