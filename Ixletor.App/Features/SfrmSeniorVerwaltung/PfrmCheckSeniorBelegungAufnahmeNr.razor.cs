/*
 * Blazor component that lists occupancy records found by a check query, with client name, room,
 * admission number, dates, admission type and discharge reason. On initialization it gets a unit
 * of work from the injected data context, runs one SQL query through it, maps each row into a
 * private entry class and stores the array for rendering. The unit of work must exist before
 * LoadData runs, and Dispose releases it.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.Db;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public partial class PfrmCheckSeniorBelegungAufnahmeNr : IDisposable
{
    /// <summary>
    /// Set in OnInitializedAsync, so Dispose uses a null check.
    /// </summary>
    UnitOfWork _uow = default!;

    [Inject] private DataContext dataContext { get; set; } = null!;

    // Model für das Ergebnis
    private EntryAufnahmeNr[] Entries { get; set; } = [];

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        _uow = await dataContext.GetUow();
        await LoadData();
    }

    private async Task LoadData()
    {
        // COALESCE keeps a missing surname or first name from nulling the whole client name;
        // surname null with first name Anna gives " Anna".
        var strSQL = @"SELECT COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS KName, sb.Zimmer, sb.AufnahmeNr, sb.vonDatum, sb.bisDatum, sb.AufnahmeArt, sb.GrundEntlassung FROM qryCheckSeniorBelegungAufnahmeNr csb INNER JOIN tblSenior s ON csb.SeniorID = s.SeniorID INNER JOIN tblSeniorBelegung sb ON csb.SeniorID = sb.SeniorID AND csb.AufnahmeNr = sb.AufnahmeNr INNER JOIN tblZimmer z ON sb.Zimmer = z.Zimmer";

        // The lambda gets connection c; its array becomes Entries.
        Entries = await _uow.GetTdLock2(async c =>
        {
            IEnumerable<dynamic> result = await Dapper.SqlMapper.QueryAsync(c, strSQL);
            // Dynamic columns are read by name; GrundEntlassung fills GrundEntalssung.
            return result.Select(x => new EntryAufnahmeNr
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

        // Re-renders with the loaded rows.
        StateHasChanged();
    }

    public void Dispose()
    {
        // Ressourcen freigeben, wenn nötig
        _uow?.Dispose();
    }

    // Klasse für die Datenstruktur
    private class EntryAufnahmeNr
    {
        public string? Klient { get; set; }
        public string? Zimmer { get; set; }
        public string? AufnahmeNr { get; set; }
        public DateTime vonDatum { get; set; }
        public DateTime bisDatum { get; set; }
        public string? AufnahmeArt { get; set; }
        public string? GrundEntalssung { get; set; }
    }
}
