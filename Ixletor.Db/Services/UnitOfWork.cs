using System.Data.Common;
using Dapper;
using Ixletor.Db.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using OneOf;

namespace Ixletor.Db.Services;

/// <summary>
/// A handle on the shared <see cref="TdContext"/> of a <see cref="DataContext"/>. Disposing it
/// leaves the context alone; every use of the context goes through the DataContext's lock.
/// </summary>
public class UnitOfWork : IDisposable
{
    private readonly DataContext _dataContext;

    internal UnitOfWork(DataContext dataContext, TdContext context)
    {
        _dataContext = dataContext;
        Context = context;
    }

    public TdContext Context { get; }

    public Task<T> GetTdLock<T>(Func<Task<T>> f) => _dataContext.Locked(Context, f);

    public Task<T> GetTdLock<T>(Func<T> f) => _dataContext.Locked(Context, () => Task.FromResult(f()));

    public Task GetTdLock(Func<Task> f) => _dataContext.Locked(Context, async () => { await f(); return true; });

    /// <summary>The delegate gets the context's open connection, wrapped for T-SQL. The second argument is not used.</summary>
    public Task<T> GetTdLock2<T>(Func<DbConnection, Task<T>> f, object? x = null)
        => _dataContext.Locked(Context, () => f(Connection()));

    public Task<T> GetTdLock2<T>(Func<DbConnection, T> f, object? x = null)
        => _dataContext.Locked(Context, () => Task.FromResult(f(Connection())));

    // The connection handed to the GetTdLock2 delegates: T-SQL via Dapper/DbCommand goes through the SQL Server stand-in.
    private DbConnection Connection() => Microsoft.Data.SqlClient.SqlServerStandIn.Wrap(Context.Database.GetDbConnection());

    /// <summary>
    /// Saves the pending changes of the shared context. T0 true: saved (or nothing to save); T0
    /// false: not saved because a pending edit is invalid (see DataContext.Validator); T1: the
    /// database refused the changes. After a save the subscribers of the changed types are called.
    /// </summary>
    public async Task<OneOf<bool, Exception>> Commit()
    {
        List<object> changed = [];
        var result = await GetTdLock<OneOf<bool, Exception>>(async () =>
        {
            if (!_dataContext.UpdateState(Context))
                return false;
            changed = Context.ChangeTracker.Entries()
                .Where(x => x.State is EntityState.Added or EntityState.Modified)
                .Select(x => x.Entity).ToList();
            try
            {
                await Context.SaveChangesAsync();
            }
            catch (Exception e)
            {
                _dataContext.Logger?.LogError(e, "Commit");
                return e;
            }
            _dataContext.UpdateState(Context);
            return true;
        });
        if (result.IsT0 && result.AsT0)
            await _dataContext.Notify(changed);
        return result;
    }

    /// <summary>
    /// Undoes every pending change: added entities are dropped, changed and deleted ones get their
    /// original values back. Each reverted entity is then published as changed, so the forms showing
    /// it show its restored values.
    /// </summary>
    public Task Revert() => GetTdLock(() =>
    {
        var reverted = Context.ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList();
        foreach (var entry in reverted)
        {
            switch (entry.State)
            {
                case EntityState.Added:
                    entry.State = EntityState.Detached;
                    break;
                case EntityState.Modified:
                case EntityState.Deleted:
                    entry.CurrentValues.SetValues(entry.OriginalValues);
                    entry.State = EntityState.Unchanged;
                    break;
            }
        }
        foreach (var entry in reverted)
            Context.PublishFieldChangedEvent(this, entry.Entity, string.Empty);
        return _dataContext.UpdateState(Context);
    });

    /// <summary>Forgets every tracked entity (after raw SQL changed rows the context may hold).</summary>
    public void ClearCache()
    {
        Context.ChangeTracker.Clear();
        _ = _dataContext.RefreshState();
    }

    /// <summary>The shared context lives as long as the DataContext.</summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Creates a client (tblSenior with tblSenior1) at once and returns its SeniorID, 0 when that
    /// failed. The status is the dominant one of the shown clients without the bits 1 and 2, as
    /// tdSQLBenutzer does, or Klient when there is none.
    /// </summary>
    public async Task<int> CreateNewKlient(string nachname, string vorname)
    {
        try
        {
            using var ctx = await _dataContext.NewContext();
            var dominant = await ctx.TblSeniors
                .Where(s => s.Status != null && (s.Status.Value & 2) == 0)
                .GroupBy(s => s.Status)
                .OrderByDescending(g => g.Count())
                .Select(g => g.Key)
                .FirstOrDefaultAsync();
            var senior = new TblSenior
            {
                Nachname = nachname,
                Vorname = vorname,
                Status = dominant.HasValue ? (short)(dominant.Value & ~3) : (short)SeniorStatus.Klient,
                TblSenior1 = new TblSenior1(),
            };
            ctx.TblSeniors.Add(senior);
            await ctx.SaveChangesAsync();
            return senior.SeniorId;
        }
        catch (Exception e)
        {
            _dataContext.Logger?.LogError(e, "CreateNewKlient");
            return 0;
        }
    }

    /// <summary>
    /// Stores a new stay (Status vorhanden) at once, without committing other pending edits, and
    /// tracks it. BelegungId stays 0 when the client does not exist or the row was refused.
    /// </summary>
    public async Task<TblSeniorBelegung> CreateSeniorBelegung(int seniorId, string zimmer, DateTime von, DateTime bis)
    {
        var belegung = new TblSeniorBelegung
        {
            SeniorId = seniorId,
            Zimmer = string.IsNullOrEmpty(zimmer) ? null : zimmer,
            VonDatum = von,
            BisDatum = bis,
            Status = (int)Defines.TblSeniorBelegungStatus.Vorhanden,
            PflegerId = await CurrentPflegerId(),
            LetzteÄnderung = DateTime.Now,
        };
        await Insert(belegung, seniorId);
        return belegung;
    }

    /// <summary>
    /// Stores a new absence (Status vorhanden, from today for one day unless given) at once and
    /// tracks it; null when the client does not exist or the row was refused.
    /// </summary>
    public async Task<TblSeniorAbwesenheit?> CreateSeniorAbwesenheit(int seniorId, string? beschreibung = null, DateTime? von = null, DateTime? bis = null)
    {
        var vonDatum = von ?? DateTime.Today;
        var abwesenheit = new TblSeniorAbwesenheit
        {
            SeniorId = seniorId,
            Beschreibung = beschreibung,
            VonDatum = vonDatum,
            BisDatum = bis ?? vonDatum,
            Status = 1,
            PflegerId = await CurrentPflegerId(),
            LetzteÄnderung = DateTime.Now,
        };
        return await Insert(abwesenheit, seniorId) ? abwesenheit : null;
    }

    /// <summary>
    /// Soft delete: a stay that is vorhanden loses Status bit 1 and is returned; one already
    /// deleted, or never stored, is removed for good and null is returned. Written at once.
    /// </summary>
    public async Task<TblSeniorBelegung?> DeleteSeniorBelegung(TblSeniorBelegung e)
        => await Delete(e, e.BelegungId, e.Status, s => e.Status = s, "tblSeniorBelegung", "BelegungID") ? e : null;

    /// <summary>Same contract as <see cref="DeleteSeniorBelegung"/>.</summary>
    public async Task<TblSeniorAbwesenheit?> DeleteSeniorAbwesenheit(TblSeniorAbwesenheit? e)
    {
        if (e == null) return null;
        return await Delete(e, e.AbwesenheitId, e.Status, s => e.Status = (short)s, "tblSeniorAbwesenheit", "AbwesenheitID") ? e : null;
    }

    /// <summary>Writes at once a detail row (0 points) for every criterion of the assessment's system that it lacks.</summary>
    public Task CreateEinstufungDetail(int seniorPflegeStufeId) => GetTdLock2(con => con.ExecuteAsync(
        """
        INSERT INTO tblSeniorPflegeStufeDetail (SeniorPflegeStufeID, PflegeStufePunktID, Punkte)
        SELECT sps.SeniorPflegeStufeID, p.PflegeStufePunktID, 0
        FROM tblSeniorPflegeStufe sps
        INNER JOIN tblPflegeStufe ps ON ps.PflegeStufeID = sps.PflegeStufeID
        INNER JOIN tblPflegeStufePunkt p ON p.PflegeStufeSystemID = ps.PflegeStufeSystemID
        WHERE sps.SeniorPflegeStufeID = @seniorPflegeStufeId
          AND NOT EXISTS (SELECT 1 FROM tblSeniorPflegeStufeDetail d
                          WHERE d.SeniorPflegeStufeID = sps.SeniorPflegeStufeID AND d.PflegeStufePunktID = p.PflegeStufePunktID)
        """, new { seniorPflegeStufeId }));

    /// <summary>Deletes at once the detail rows of an assessment and forgets them in the context.</summary>
    public Task DeleteEinstufungDetail(TblSeniorPflegeStufe e) => GetTdLock2(async con =>
    {
        if (e.SeniorPflegeStufeId != 0)
            await con.ExecuteAsync("DELETE FROM tblSeniorPflegeStufeDetail WHERE SeniorPflegeStufeID = @id", new { id = e.SeniorPflegeStufeId });
        DetachDetails(e);
        return true;
    });

    /// <summary>Deletes at once an assessment with its detail rows and forgets them in the context.</summary>
    public Task DeleteEinstufung(TblSeniorPflegeStufe e) => GetTdLock2(async con =>
    {
        if (e.SeniorPflegeStufeId != 0)
        {
            await con.ExecuteAsync("DELETE FROM tblSeniorPflegeStufeDetail WHERE SeniorPflegeStufeID = @id", new { id = e.SeniorPflegeStufeId });
            await con.ExecuteAsync("DELETE FROM tblSeniorPflegeStufe WHERE SeniorPflegeStufeID = @id", new { id = e.SeniorPflegeStufeId });
        }
        DetachDetails(e);
        Context.Entry(e).State = EntityState.Detached;
        _dataContext.UpdateState(Context);
        return true;
    });

    private void DetachDetails(TblSeniorPflegeStufe e)
    {
        foreach (var d in e.TblSeniorPflegeStufeDetails.ToList())
            Context.Entry(d).State = EntityState.Detached;
        if (e.SeniorPflegeStufeId != 0)
            foreach (var d in Context.ChangeTracker.Entries<TblSeniorPflegeStufeDetail>()
                         .Where(x => x.Entity.SeniorPflegeStufeId == e.SeniorPflegeStufeId).ToList())
                d.State = EntityState.Detached;
        e.TblSeniorPflegeStufeDetails.Clear();
        _dataContext.UpdateState(Context);
    }

    private async Task<int?> CurrentPflegerId()
    {
        var id = await _dataContext.GetPflegerId();
        return id > 0 ? id : null;
    }

    /// <summary>Inserts through a context of its own (so pending edits stay pending), then tracks the stored row in the shared context.</summary>
    private async Task<bool> Insert(object entity, int seniorId)
    {
        try
        {
            using (var ctx = await _dataContext.NewContext())
            {
                if (!await ctx.TblSeniors.AnyAsync(s => s.SeniorId == seniorId))
                    return false;
                ctx.Add(entity);
                await ctx.SaveChangesAsync();
            }
            await GetTdLock(() => Context.Attach(entity));
            return true;
        }
        catch (Exception e)
        {
            _dataContext.Logger?.LogError(e, "Insert {type}", entity.GetType().Name);
            return false;
        }
    }

    /// <summary>True: soft-deleted (row kept with Status bit 1 cleared); false: removed for good.</summary>
    private Task<bool> Delete(object entity, int id, int status, Action<int> setStatus, string table, string key)
        => GetTdLock2(async con =>
        {
            var entry = Context.Entry(entity);
            if (id != 0 && (status & 1) == 1)
            {
                int newStatus = status & ~1;
                await con.ExecuteAsync($"UPDATE {table} SET Status = @newStatus WHERE {key} = @id", new { newStatus, id });
                setStatus(newStatus);
                if (entry.State != EntityState.Detached)
                {
                    var p = entry.Property("Status");
                    p.OriginalValue = p.CurrentValue;
                    p.IsModified = false;
                }
                _dataContext.UpdateState(Context);
                return true;
            }
            if (id != 0)
                await con.ExecuteAsync($"DELETE FROM {table} WHERE {key} = @id", new { id });
            entry.State = EntityState.Detached;
            _dataContext.UpdateState(Context);
            return false;
        });
}
