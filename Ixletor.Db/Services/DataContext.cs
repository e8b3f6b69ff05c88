using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using FluentValidation;
using Ixletor.Db.RestApi;
using Ixletor.Db.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Ixletor.Db.Services;

/// <summary>
/// The data access of one circuit or request: one <see cref="TdContext"/> shared by every
/// <see cref="UnitOfWork"/> handed out by <see cref="GetUow"/>, one open connection carrying the
/// carer id (SESSION_CONTEXT N'PflegerId'), a lock that serializes the use of both, the dirty flag,
/// the validation state of the pending edits and the update subscriptions.
/// </summary>
public class DataContext : IDisposable
{
    private readonly IServiceProvider _sp;
    private readonly IDbContextFactory<TdContext> _factory;
    private readonly Func<Task<string>> _getDbAsync;
    private readonly Func<Task<ClaimsPrincipal>> _getPrincipal;
    private readonly ILogger<DataContext>? _logger;
    private readonly SemaphoreSlim _createLock = new(1, 1);
    private readonly SemaphoreSlim _tdLock = new(1, 1);
    private readonly AsyncLocal<bool> _lockHeld = new();
    private readonly Dictionary<Type, List<object>> _subscribers = new();
    private TdContext? _context;
    private string? _connectionString;

    public DataContext(IServiceProvider sp, IDbContextFactory<TdContext> factory, Func<Task<string>> getDbAsync,
        Func<Task<ClaimsPrincipal>> getPrincipal, ILogger<DataContext> logger)
    {
        _sp = sp;
        _factory = factory;
        _getDbAsync = getDbAsync;
        _getPrincipal = getPrincipal;
        _logger = logger;
    }

    public DataContext(IServiceProvider sp, IDbContextFactory<TdContext> factory, Func<Task<string>> getDbAsync,
        IAuthenticationContext auth, ILogger<DataContext> logger)
        : this(sp, factory, getDbAsync, () => auth.GetPrincipal(), logger)
    {
    }

    /// <summary>True while the shared context holds changes that are not committed.</summary>
    public DirtyFlag IsDirtyFlag { get; } = new();

    /// <summary>Validation state of the pending edits (the FluentValidation validators registered for the entity types).</summary>
    public ValidatorState Validator { get; } = new();

    /// <summary>The tenant connection string (SQL Server form), "" when nobody is signed in.</summary>
    public async Task<string> GetConnectionString()
    {
        if (string.IsNullOrEmpty(_connectionString))
            _connectionString = await _getDbAsync() ?? string.Empty;
        return _connectionString;
    }

    /// <summary>The carer id of the signed-in user (0 when there is none).</summary>
    public async Task<int> GetPflegerId() => ClaimsHelper.SplitSubject(await _getPrincipal()).Id;

    /// <summary>A handle on the shared context; the caller path is only logged.</summary>
    public async Task<UnitOfWork> GetUow(string? callerPath = null)
    {
        if (callerPath != null)
            _logger?.LogTrace("GetUow from {caller}", callerPath);
        return new UnitOfWork(this, await GetContext());
    }

    public void Subscribe<T>(IHandleUpdate<T> handler)
    {
        lock (_subscribers)
        {
            if (!_subscribers.TryGetValue(typeof(T), out var list))
                _subscribers[typeof(T)] = list = new List<object>();
            if (!list.Contains(handler))
                list.Add(handler);
        }
    }

    public void UnSubscribe<T>(IHandleUpdate<T> handler)
    {
        lock (_subscribers)
        {
            if (_subscribers.TryGetValue(typeof(T), out var list))
                list.Remove(handler);
        }
    }

    private async Task<TdContext> GetContext()
    {
        if (_context != null)
            return _context;
        await _createLock.WaitAsync();
        try
        {
            if (_context == null)
            {
                var context = await NewContext();
                context.EntityChanged += (_, _) => _ = RefreshState();
                _context = context;
            }
            return _context;
        }
        finally
        {
            _createLock.Release();
        }
    }

    /// <summary>A context of its own on the tenant database, for work that must not commit the shared context's pending edits.</summary>
    internal async Task<TdContext> NewContext()
    {
        var context = _factory.CreateDbContext();
        context.ConnectionString = await GetConnectionString();
        return context;
    }

    /// <summary>
    /// Runs <paramref name="f"/> alone on the shared context (a call from inside a locked delegate
    /// runs at once). The connection is opened first and carries the carer id.
    /// </summary>
    internal async Task<T> Locked<T>(TdContext context, Func<Task<T>> f)
    {
        if (_lockHeld.Value)
            return await f();
        await _tdLock.WaitAsync();
        _lockHeld.Value = true;
        try
        {
            await EnsureOpen(context);
            return await f();
        }
        finally
        {
            _lockHeld.Value = false;
            _tdLock.Release();
        }
    }

    /// <summary>
    /// Keeps the shared connection open for the DataContext's life (so session state such as
    /// @@IDENTITY and helper tables stays on one session) and sets ixletor.pflegerid on it, which
    /// the stand-in reads for SESSION_CONTEXT(N'PflegerId').
    /// </summary>
    private async Task EnsureOpen(TdContext context)
    {
        var con = context.Database.GetDbConnection();
        if (con.State == ConnectionState.Open)
            return;
        await context.Database.OpenConnectionAsync();
        using var cmd = con.CreateCommand();
        cmd.CommandText = "SELECT set_config('ixletor.pflegerid', @id, false)";
        var p = cmd.CreateParameter();
        p.ParameterName = "id";
        p.Value = (await GetPflegerId()).ToString();
        cmd.Parameters.Add(p);
        await cmd.ExecuteNonQueryAsync();
    }

    /// <summary>Recomputes the dirty flag and the validation state under the lock (after a field edit is published).</summary>
    public async Task RefreshState()
    {
        var context = _context;
        if (context == null)
            return;
        try
        {
            await Locked(context, () => Task.FromResult(UpdateState(context)));
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "RefreshState");
        }
    }

    /// <summary>Must run under the lock. Returns false when a pending edit is invalid.</summary>
    internal bool UpdateState(TdContext context)
    {
        var messages = new List<(object Entity, string Message)>();
        foreach (var entry in context.ChangeTracker.Entries()
                     .Where(x => x.State is EntityState.Added or EntityState.Modified).ToList())
        {
            var validatorType = typeof(IValidator<>).MakeGenericType(entry.Entity.GetType());
            if (_sp.GetService(validatorType) is not IValidator validator)
                continue;
            var result = validator.Validate(new ValidationContext<object>(entry.Entity));
            messages.AddRange(result.Errors.Select(e => (entry.Entity, e.ErrorMessage)));
        }
        Validator.Set(messages);
        IsDirtyFlag.IsDirty = context.ChangeTracker.HasChanges();
        return messages.Count == 0;
    }

    /// <summary>Calls the subscribers of each committed entity's type; runs outside the lock, so handlers may read again.</summary>
    internal async Task Notify(IEnumerable<object> entities)
    {
        foreach (var entity in entities)
        {
            List<object> handlers;
            lock (_subscribers)
            {
                if (!_subscribers.TryGetValue(entity.GetType(), out var list))
                    continue;
                handlers = list.ToList();
            }
            foreach (var handler in handlers)
            {
                try
                {
                    await (Task)typeof(IHandleUpdate<>).MakeGenericType(entity.GetType())
                        .GetMethod(nameof(IHandleUpdate<object>.HandleUpdate))!.Invoke(handler, [entity])!;
                }
                catch (Exception e)
                {
                    _logger?.LogError(e, "HandleUpdate {type}", entity.GetType().Name);
                }
            }
        }
    }

    internal ILogger? Logger => _logger;

    public void Dispose()
    {
        _context?.Dispose();
        _context = null;
    }
}

/// <summary>True while the shared context holds uncommitted changes.</summary>
public class DirtyFlag : INotifyPropertyChanged
{
    private bool _isDirty;

    public bool IsDirty
    {
        get => _isDirty;
        set
        {
            if (_isDirty == value) return;
            _isDirty = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDirty)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}

/// <summary>The validation messages of the pending edits: Item1 the entity, Item2 the text shown.</summary>
public class ValidatorState : INotifyPropertyChanged
{
    private IReadOnlyList<(object Entity, string Message)> _messages = [];

    public bool IsInvalid => _messages.Count > 0;

    public IEnumerable<(object Entity, string Message)> ValidationMessages => _messages;

    internal void Set(List<(object Entity, string Message)> messages)
    {
        if (messages.Count == 0 && _messages.Count == 0) return;
        _messages = messages;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ValidationMessages)));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
