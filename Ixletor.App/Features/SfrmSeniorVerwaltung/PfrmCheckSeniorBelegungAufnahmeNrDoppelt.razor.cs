/*
 * Lists every senior whose admission number (AufnahmeNr) is also used by another senior, as
 * display name and number pairs for the component to show. On initialization the component gets a
 * unit of work and then runs one SQL query through it. The query result is stored in Entries
 * before the component re-renders.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public partial class PfrmCheckSeniorBelegungAufnahmeNrDoppelt : ComponentBase, IDisposable
{
    [Inject] DataContext dataContext { get; set; }

    private UnitOfWork? _uow;



    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The unit of work must be assigned before LoadData runs, because LoadData runs its query
        // through _uow.
        _uow = await dataContext.GetUow().ConfigureAwait(true);
        await LoadData();
    }


    private async Task LoadData()
    {
        // Only non-empty numbers on rows with Status bit 1 set are counted, and each
        // SeniorID/AufnahmeNr pair counts once. For example, senior 5 on two "A1" rows and senior
        // 7 on one gives a count of 2, so "A1" is listed. The outer join then returns every row
        // carrying that number, whatever its status.
        var strSQL = @"SELECT sb.*, COALESCE (s.Nachname, '') + ' ' + COALESCE (s.Vorname, '') AS KName
                FROM tblSeniorBelegung sb
                     INNER JOIN tblSenior s ON sb.SeniorID = s.SeniorID
                     INNER JOIN (  SELECT q.AufnahmeNr, COUNT(q.SeniorID) AS AnzahlvonSeniorID
                                     FROM (  SELECT tblSeniorBelegung.SeniorID, tblSeniorBelegung.AufnahmeNr
                                               FROM  tblSeniorBelegung
                                              WHERE len(tblSeniorBelegung.AufnahmeNr) > 0
                                                AND  tblSeniorBelegung.Status & 1 = 1
                                           GROUP BY tblSeniorBelegung.SeniorID, tblSeniorBelegung.AufnahmeNr) AS q
                                 GROUP BY q.AufnahmeNr
                                   HAVING (((COUNT(q.SeniorID)) > 1))) q1
                           ON sb.AufnahmeNr = q1.AufnahmeNr";


        var a = await _uow.GetTdLock2(async c =>
        {

            var data = await Dapper.SqlMapper.QueryAsync(c, strSQL);

            // KName is never null because both name parts fall back to an empty string.
            return (from x in data select new Tuple<string, string?>(x.KName, x.AufnahmeNr)).ToArray();
        });

        Entries = a;

        // A re-render is requested so the loaded Entries appear.
        StateHasChanged();
    }

    private Tuple<string, string?>[] Entries { get; set; } = [];

    public void Dispose() => _uow.Dispose();
}
