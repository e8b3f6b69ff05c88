/*
 * A Blazor component that lists the results of a database check on senior room occupancy by
 * admission number. On initialization it gets a unit of work from the injected data context and
 * then loads the rows. The query runs through that unit of work, and its rows are mapped into
 * Entries. Dispose releases the unit of work.
 */
using Dapper;
using Microsoft.AspNetCore.Components;
using Ixletor.Db.Services;

namespace Ixletor.AppV.Features.SfrmSeniorVerwaltung;

public partial class PfrmCheckSeniorBelegungAufnahmeNr : ComponentBase, IDisposable
{
    /// <summary>
    /// Set in OnInitializedAsync before LoadData runs. Dispose uses ?. in case it was never
    /// assigned.
    /// </summary>
    private UnitOfWork _uow = null!;

    [Inject] private DataContext dataContext { get; set; } = null!;

    private EntryAufnahmeNr[] Entries { get; set; } = Array.Empty<EntryAufnahmeNr>();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _uow = await dataContext.GetUow();

        await LoadData();
    }

    private async Task LoadData()
    {
        // The inner joins drop check rows that have no matching senior, occupancy or room. Null
        // names become empty, so a null Vorname gives "Nachname ".
        var strSQL = """
                     SELECT COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS KName, sb.Zimmer, sb.AufnahmeNr, sb.vonDatum, sb.bisDatum, sb.AufnahmeArt, sb.GrundEntlassung FROM qryCheckSeniorBelegungAufnahmeNr csb INNER JOIN tblSenior s ON csb.SeniorID = s.SeniorID INNER JOIN tblSeniorBelegung sb ON csb.SeniorID = sb.SeniorID AND csb.AufnahmeNr = sb.AufnahmeNr INNER JOIN tblZimmer z ON sb.Zimmer = z.Zimmer
                     """;

        var result = await _uow.GetTdLock2(async c =>
        {
            var x = await c.QueryAsync(strSQL);

            // The rows are dynamic, so the KName column feeds Klient.
            return x.Select(x => new EntryAufnahmeNr()
            {
                Zimmer = x.Zimmer,
                Klient = x.KName,
                AufnahmeNr = x.AufnahmeNr,
                vonDatum = x.vonDatum,
                bisDatum = x.bisDatum,
                AufnahmeArt = x.AufnahmeArt,
                GrundEntalssung = x.GrundEntlassung
            }).ToArray();
        });

        // Entries stays the empty array until this completes, so the page shows the empty hint
        // meanwhile.
        Entries = result;

        StateHasChanged();
    }


    private class EntryAufnahmeNr
    {
        public string Klient { get; set; } = null!;
        public string Zimmer { get; set; } = null!;
        public string AufnahmeNr { get; set; } = null!;
        public DateTime vonDatum { get; set; }
        public DateTime bisDatum { get; set; }
        public string AufnahmeArt { get; set; } = null!;
        /// <summary>
        /// This is the only nullable field, because a discharge reason can be absent.
        /// </summary>
        public string? GrundEntalssung { get; set; }
    }


    public void Dispose()
    {
        _uow?.Dispose();
    }
}
