/*
 * Loads rows from a multiple-occupancy check query, joined twice to the senior table, and shows
 * each as a room with two names and two date ranges. The unit of work is opened at initialization,
 * used for the query and disposed with the component.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Ixletor.Db;
using Ixletor.Db.Entities;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public partial class PfmrCheckSeniorBelegungMehrfachbelegung : ComponentBase, IDisposable
{
    [Inject]
    private DataContext dataContext { get; set; } = null!;

    /// <summary>
    /// Assigned in OnInitializedAsync and released in Dispose.
    /// </summary>
    private UnitOfWork _uow = null!;

    /// <summary>
    /// Suffix 0 and 1 pair each name with its own from/to dates.
    /// </summary>
    private class EntryMultiRoom
    {
        public string Zimmer { get; set; }
        public string KName0 { get; set; }
        public string KName1 { get; set; }

        public DateTime vonDatum0 { get; set; }

        public DateTime vonDatum1 { get; set; }

        public DateTime bisDatum0 { get; set; }

        public DateTime bisDatum1 { get; set; } 

    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Must run before LoadData, which queries through this unit of work.
        _uow = await dataContext.GetUow();

        await LoadData();
    }

    private async Task LoadData()
    {
        // Inner joins drop rows whose SeniorID or SeniorID1 match no senior; a null name part
        // becomes empty, so a missing first name leaves a trailing space.
        const string strSQL =
            "SELECT sb.Zimmer, COALESCE(s0.Nachname, '') + ' ' + COALESCE(s0.Vorname, '') AS KName0, sb.vonDatum, sb.bisDatum, COALESCE(s1.Nachname, '') + ' ' + COALESCE(s1.Vorname, '') AS KName1, sb.vonDatum1, sb.bisDatum1 FROM qryCheckSeniorBelegungMehrfachbelegung sb INNER JOIN tblSenior s0 ON sb.SeniorID = s0.SeniorID INNER JOIN tblSenior s1 ON sb.SeniorID1 = s1.SeniorID";
        // Select EntryMultiRoom
        Entries = await _uow.GetTdLock2((async c =>
        {
            // Dapper returns dynamic rows; the unsuffixed vonDatum and bisDatum fill the 0 fields.
            var dbquery = await c.QueryAsync(strSQL);
            return dbquery
#pragma warning disable CS8073
                .Select(x => new EntryMultiRoom
                {
                    Zimmer = x.Zimmer,
                    KName0 = x.KName0,
                    KName1 = x.KName1,
                    vonDatum0 = x.vonDatum  ,
                    bisDatum0 = x.bisDatum,
                    vonDatum1 = x.vonDatum1,     
                    bisDatum1 = x.bisDatum1
                })
#pragma warning restore CS8073
                .ToArray();
        }));

        // Force rerendering
        StateHasChanged();
    }

    /// <summary>
    /// Starts empty so the markup can render before the query completes.
    /// </summary>
    private EntryMultiRoom[] Entries { get; set; } = Array.Empty<EntryMultiRoom>();

    public void Dispose()
    {
        _uow.Dispose();
    }
}
