// Stand-in for Microsoft.Data.SqlClient.SqlCommand: runs T-SQL batches, stored procedures and output parameters on PostgreSQL through Npgsql.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Microsoft.Data.SqlClient;

public class SqlCommand : DbCommand
{
    enum Mode { Reader, NonQuery, Scalar }

    readonly SqlParameterCollection _params = new();
    readonly bool _raw;
    DbConnection _connection;
    DbTransaction _transaction;
    NpgsqlBatch _running;

    public SqlCommand() { }
    public SqlCommand(string cmdText) { CommandText = cmdText; }
    public SqlCommand(string cmdText, SqlConnection connection) { CommandText = cmdText; _connection = connection; }

    /// <summary>Raw SQL of EF (FromSqlRaw/ExecuteSqlRaw): translated, reader handed back as Npgsql gives it.</summary>
    internal SqlCommand(DbCommand efCommand) { _raw = true; _connection = efCommand.Connection; _transaction = efCommand.Transaction; efCommand.Dispose(); }

    public override string CommandText { get; set; } = "";
    public override int CommandTimeout { get; set; } = 30;
    public override CommandType CommandType { get; set; } = CommandType.Text;
    /// <summary>
    /// Starts false, and UpdatedRowSource starts at None here, whereas SqlClient's SqlCommand
    /// defaults DesignTimeVisible to true and UpdatedRowSource to Both.
    /// </summary>
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public new SqlConnection Connection { get => _connection as SqlConnection; set => _connection = value; }
    protected override DbConnection DbConnection { get => _connection; set => _connection = value; }
    protected override DbTransaction DbTransaction { get => _transaction; set => _transaction = value; }
    public new SqlParameterCollection Parameters => _params;
    protected override DbParameterCollection DbParameterCollection => _params;
    protected override DbParameter CreateDbParameter() => new SqlParameter();
    public new SqlParameter CreateParameter() => new SqlParameter();
    /// <summary>
    /// Does nothing here, whereas SqlClient's Prepare creates a prepared version of the command on
    /// the server.
    /// </summary>
    public override void Prepare() { }
    public override void Cancel() => _running?.Cancel();

    public override int ExecuteNonQuery() => (int)Run(Mode.NonQuery, CommandBehavior.Default, false, default).GetAwaiter().GetResult();
    public override object ExecuteScalar() => Run(Mode.Scalar, CommandBehavior.Default, false, default).GetAwaiter().GetResult();
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => (DbDataReader)Run(Mode.Reader, behavior, false, default).GetAwaiter().GetResult();
    public override async Task<int> ExecuteNonQueryAsync(CancellationToken ct) => (int)await Run(Mode.NonQuery, CommandBehavior.Default, true, ct);
    public override Task<object> ExecuteScalarAsync(CancellationToken ct) => Run(Mode.Scalar, CommandBehavior.Default, true, ct);
    protected override async Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken ct) => (DbDataReader)await Run(Mode.Reader, behavior, true, ct);
    public new SqlDataReader ExecuteReader() => (SqlDataReader)ExecuteDbDataReader(CommandBehavior.Default);
    public new async Task<SqlDataReader> ExecuteReaderAsync() => (SqlDataReader)await ExecuteDbDataReaderAsync(CommandBehavior.Default, default);

    /// <summary>
    /// The message names ExecuteReader for every execute method here, where SqlClient names the
    /// method that was called; the same holds for the closed-connection message below.
    /// </summary>
    NpgsqlConnection Npg => _connection switch
    {
        SqlConnection s => s.Inner,
        NpgsqlConnection n => n,
        _ => throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized."),
    };

    NpgsqlTransaction _batchTx;
    NpgsqlTransaction Tx => _batchTx ?? _transaction as NpgsqlTransaction;

    async Task<object> Run(Mode mode, CommandBehavior behavior, bool async, CancellationToken ct)
    {
        var con = Npg;
        if (con.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is closed.");
        BuiltIns.Ensure(con);
        var toks = TSql.Tokenize(CommandText);
        if (CommandType == CommandType.StoredProcedure)
        {
            int p = 0;
            string name = TSql.ReadName(toks, ref p);
            // A parameter of direction ReturnValue is left out and never set here, whereas
            // SqlClient fills it with the procedure's return status.
            var args = _params.Cast<DbParameter>().Where(x => x.Direction != ParameterDirection.ReturnValue).Select(x => new ProcArg(
                x.ParameterName.TrimStart('@'), x.Direction != ParameterDirection.Input,
                ps => Add(ps, SqlParameter.ToNpgsql(x, x.Direction == ParameterDirection.Output ? DBNull.Value : x.Value)),
                v => x.Value = v)).ToList();
            await CallProc(con, name, args, async, ct);
            // ExecuteReader on a stored procedure gets one empty result set here and ExecuteScalar
            // gets -1, whereas SqlClient gives the result sets the procedure selects and, for
            // ExecuteScalar, the first column of their first row.
            return mode == Mode.Reader ? await Plain(new List<PlainStmt> { new(TSql.Tokenize("SELECT 1 WHERE 1 = 0")) }, null, mode, behavior, async, ct) : -1;
        }
        var stmts = TSql.ParseBatch(toks);
        if (stmts.All(s => s is PlainStmt))
            return await Plain(stmts.Cast<PlainStmt>().ToList(), null, mode, behavior, async, ct, new Written(toks, stmts.Select(s => ((PlainStmt)s).Toks)));

        var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        var state = new BatchState { Toks = toks };
        try
        {
            await RunList(stmts, vars, state, async, ct);
            // result sets kept in memory; their column names as the statements gave them (DataTable wants unique ones)
            var reader = new SqlDataReader(new DataTableReader(state.Results.Count > 0 ? state.Results.ToArray() : new[] { new DataTable() }), null, Written.None)
            { Names = state.Results.Select(x => x.Columns.Cast<DataColumn>().Select(c => c.Caption).ToArray()).ToList() };
            switch (mode)
            {
                case Mode.NonQuery: return state.Affected;
                case Mode.Scalar: using (reader) return state.Results.Count > 0 && reader.Read() ? reader.GetValue(0) : null;
                default: return reader;
            }
        }
        catch when (_batchTx != null)
        {
            // as SQL Server ends the batch's transaction when the batch fails
            try { _batchTx.Rollback(); } catch (NpgsqlException) { }
            throw;
        }
        finally
        {
            _batchTx?.Dispose();
            _batchTx = null;
        }
    }

    sealed class BatchState
    {
        public int Affected;
        public List<DataTable> Results = new();
        public List<Tok> Toks;
    }

    /// <summary>
    /// Runs statements one by one (a batch with IF, DECLARE, EXEC or BEGIN TRAN). Result sets are kept in memory
    /// in their order, as SQL Server streams them: a reader gives the first one first.
    /// </summary>
    async Task RunList(List<Stmt> list, Dictionary<string, object> vars, BatchState st, bool async, CancellationToken ct)
    {
        foreach (var stmt in list)
        {
            switch (stmt)
            {
                case DeclareStmt d:
                    vars[d.Var.TrimStart('@')] = DBNull.Value;
                    break;
                case IfStmt f:
                {
                    var cond = TSql.Tokenize("SELECT CASE WHEN");
                    cond.AddRange(f.Cond);
                    cond.AddRange(TSql.Tokenize("THEN 1 ELSE 0 END"));
                    bool yes = Convert.ToInt32(await Plain(new List<PlainStmt> { new(cond) }, vars, Mode.Scalar, CommandBehavior.Default, async, ct)) == 1;
                    await RunList(yes ? f.Then : f.Else, vars, st, async, ct);
                    break;
                }
                case ExecStmt e:
                {
                    var args = e.Args.Select(a => new ProcArg(null, a.Output,
                        ps => TSql.Emit(TSql.Expression(a.Expr), n => Bind(ps, n, vars)),
                        v => { if (a.Expr.Count == 1 && a.Expr[0].Kind == K.Param) vars[a.Expr[0].Text.TrimStart('@')] = v; })).ToList();
                    await CallProc(Npg, e.Proc, args, async, ct);
                    break;
                }
                case TranStmt t:
                    // BEGIN/COMMIT/ROLLBACK TRAN inside a batch: a transaction of the batch's own (none when the caller has one)
                    if (t.Verb == "begin" && Tx == null) _batchTx = async ? await Npg.BeginTransactionAsync(ct) : Npg.BeginTransaction();
                    else if (t.Verb != "begin" && _batchTx != null)
                    {
                        if (t.Verb == "commit") { if (async) await _batchTx.CommitAsync(ct); else _batchTx.Commit(); }
                        else { if (async) await _batchTx.RollbackAsync(ct); else _batchTx.Rollback(); }
                        _batchTx.Dispose();
                        _batchTx = null;
                    }
                    break;
                case PlainStmt p:
                {
                    using var r = (SqlDataReader)await Plain(new List<PlainStmt> { p }, vars, Mode.Reader, CommandBehavior.Default, async, ct, new Written(st.Toks, new[] { p.Toks }));
                    if (r.FieldCount > 0)
                    {
                        var table = new DataTable();
                        for (int i = 0; i < r.FieldCount; i++) table.Columns.Add("c" + i, r.GetFieldType(i)).Caption = r.GetName(i);
                        var row = new object[r.FieldCount];
                        while (async ? await r.ReadAsync(ct) : r.Read()) { r.GetValues(row); table.Rows.Add(row); }
                        st.Results.Add(table);
                    }
                    else st.Affected += Math.Max(0, r.RecordsAffected);
                    break;
                }
            }
        }
    }

    /// <summary>Plain statements as one Npgsql batch, each with its own positional parameters.</summary>
    async Task<object> Plain(List<PlainStmt> stmts, Dictionary<string, object> vars, Mode mode, CommandBehavior behavior, bool async, CancellationToken ct, Written spell = null)
    {
        var batch = new NpgsqlBatch(Npg) { Transaction = Tx, Timeout = CommandTimeout };
        foreach (var s in stmts)
        {
            var bc = new NpgsqlBatchCommand();
            var ps = new List<(string, NpgsqlParameter)>();
            bc.CommandText = TSql.Emit(TSql.Statement(s.Toks), n => Bind(ps, n, vars));
            foreach (var (_, np) in ps) bc.Parameters.Add(np);
            batch.BatchCommands.Add(bc);
        }
        _running = batch;
        try
        {
            switch (mode)
            {
                case Mode.NonQuery:
                    using (batch) return async ? await batch.ExecuteNonQueryAsync(ct) : batch.ExecuteNonQuery();
                case Mode.Scalar:
                {
                    // through the reader, so values read as SQL Server gives them (see SqlDataReader)
                    using var r = new SqlDataReader(async ? await batch.ExecuteReaderAsync(behavior, ct) : batch.ExecuteReader(behavior), batch, Written.None, Npg);
                    return r.FieldCount > 0 && (async ? await r.ReadAsync(ct) : r.Read()) ? r.GetValue(0) : null;
                }
                default:
                    var reader = async ? await batch.ExecuteReaderAsync(behavior, ct) : batch.ExecuteReader(behavior);
                    if (_raw) return reader;
                    return new SqlDataReader(reader, batch, spell ?? Written.None, Npg);
            }
        }
        catch (PostgresException ex)
        {
            if (mode == Mode.Reader) batch.Dispose();
            throw new SqlException(ex, string.Join(";\n", batch.BatchCommands.Cast<NpgsqlBatchCommand>().Select(b => b.CommandText)));
        }
        finally { _running = null; }
    }

    /// <summary>Turns @name into $n: a declared batch variable or a parameter of the command (name without @, any case).</summary>
    string Bind(List<(string Name, NpgsqlParameter P)> ps, string name, Dictionary<string, object> vars)
    {
        int at = ps.FindIndex(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        if (at >= 0) return "$" + (at + 1);
        NpgsqlParameter np;
        if (vars != null && vars.TryGetValue(name, out var v))
            np = v is DBNull ? new NpgsqlParameter { Value = DBNull.Value, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text } : new NpgsqlParameter { Value = v };
        else
        {
            int i = _params.IndexOf(name);
            if (i < 0) throw new SqlException($"Must declare the scalar variable \"@{name}\".");
            var p = (DbParameter)_params[i];
            np = SqlParameter.ToNpgsql(p, p.Value);
        }
        ps.Add((name, np));
        return "$" + ps.Count;
    }

    static string Add(List<(string, NpgsqlParameter)> ps, NpgsqlParameter p) { ps.Add(("", p)); return "$" + ps.Count; }

    // ---------------------------------------------------------------- procedures
    sealed record ProcArg(string Name, bool Output, Func<List<(string, NpgsqlParameter)>, string> Sql, Action<object> Assign);
    sealed record ProcInfo(char Kind, char[] Modes, string[] Names);
    static readonly ConcurrentDictionary<string, ProcInfo> Procs = new();

    async Task<ProcInfo> Info(NpgsqlConnection con, string name, bool async, CancellationToken ct)
    {
        string key = $"{con.Host}:{con.Port}/{con.Database}/{name}";
        if (Procs.TryGetValue(key, out var info)) return info;
        using var cmd = new NpgsqlCommand(
            "SELECT p.prokind::text, p.proargmodes::text[], p.proargnames, p.pronargs FROM pg_proc p WHERE p.proname = $1 AND pg_function_is_visible(p.oid) LIMIT 1", con, Tx);
        cmd.Parameters.Add(new NpgsqlParameter { Value = name });
        using var r = async ? await cmd.ExecuteReaderAsync(ct) : cmd.ExecuteReader();
        if (!(async ? await r.ReadAsync(ct) : r.Read())) throw new SqlException($"Could not find stored procedure '{name}'.");
        int n = r.GetInt16(3);
        var modes = r.IsDBNull(1) ? Enumerable.Repeat('i', n).ToArray() : r.GetFieldValue<string[]>(1).Select(x => x[0]).ToArray();
        var names = r.IsDBNull(2) ? new string[modes.Length] : r.GetFieldValue<string[]>(2);
        return Procs[key] = new ProcInfo(r.GetString(0)[0], modes, names);
    }

    /// <summary>
    /// CALL proc(...) for a procedure (OUT arguments passed as NULL), SELECT * FROM fn(...) for a function;
    /// the row that comes back holds the OUT/INOUT values in declaration order.
    /// </summary>
    async Task CallProc(NpgsqlConnection con, string name, List<ProcArg> args, bool async, CancellationToken ct)
    {
        var info = await Info(con, name, async, ct);
        bool byName = args.Count > 0 && args.All(a => a.Name != null && info.Names.Any(n => string.Equals(n, a.Name, StringComparison.OrdinalIgnoreCase)));
        var ps = new List<(string, NpgsqlParameter)>();
        var sqlArgs = new List<string>();
        var outs = new List<ProcArg>();
        for (int k = 0; k < info.Modes.Length; k++)
        {
            char m = info.Modes[k];
            var a = byName ? args.FirstOrDefault(x => string.Equals(x.Name, info.Names[k], StringComparison.OrdinalIgnoreCase)) : k < args.Count ? args[k] : null;
            bool isOut = m is 'o' or 'b' or 't';
            if (isOut) outs.Add(a);
            if (info.Kind != 'p' && m is 'o' or 't') continue;
            sqlArgs.Add(m == 'o' || a == null ? "NULL" : a.Sql(ps));
        }
        string sql = (info.Kind == 'p' ? "CALL " : "SELECT * FROM ") + "\"" + name.Replace("\"", "\"\"") + "\"(" + string.Join(", ", sqlArgs) + ")";
        using var cmd = new NpgsqlCommand(sql, con, Tx) { CommandTimeout = CommandTimeout };
        foreach (var (_, p) in ps) cmd.Parameters.Add(p);
        try
        {
            using var r = async ? await cmd.ExecuteReaderAsync(ct) : cmd.ExecuteReader();
            bool row = r.FieldCount > 0 && (async ? await r.ReadAsync(ct) : r.Read());
            for (int j = 0; j < outs.Count; j++)
                outs[j]?.Assign(row && j < r.FieldCount && !r.IsDBNull(j) ? r.GetValue(j) : DBNull.Value);
        }
        catch (PostgresException ex) { throw new SqlException(ex, sql); }
    }
}

/// <summary>Stand-in for SqlException: carries PostgreSQL's message and the SQL sent.</summary>
public sealed class SqlException : DbException
{
    internal SqlException(string message) : base(message) { }
    internal SqlException(PostgresException inner, string sql) : base(inner.MessageText + " [PostgreSQL " + inner.SqlState + "] in: " + sql, inner) { }
    /// <summary>
    /// Always 50000 here, whereas SqlClient's SqlException.Number gives the error number the server
    /// reported.
    /// </summary>
    public int Number => 50000;
}
