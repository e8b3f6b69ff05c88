// Stand-in for Microsoft.Data.SqlClient.SqlDataReader: an Npgsql reader whose column names and bit columns come back as SQL Server returns them.
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Microsoft.Data.SqlClient;

public sealed class SqlDataReader : DbDataReader
{
    readonly DbDataReader _r;
    readonly IDisposable _owner;
    readonly Written _written;
    readonly NpgsqlConnection _con;
    Dictionary<string, string> _schema;
    bool[] _bit;

    /// <param name="written">Result column names as the statements write them.</param>
    /// <param name="con">The connection <paramref name="r"/> reads from (an Npgsql reader), to learn its bit columns.</param>
    internal SqlDataReader(DbDataReader r, IDisposable owner, Written written, NpgsqlConnection con = null)
    { _r = r; _owner = owner; _written = written; _con = con; }

    /// <summary>Column names per result set, when the reader runs over buffered results.</summary>
    internal List<string[]> Names { get; init; }
    int _set;

    /// <summary>
    /// PostgreSQL returns unquoted names folded to lower case; SQL Server names a column as the select list writes it
    /// (alias, or the name after the last dot), the columns of a * as the table declares them (the schema scripts' words;
    /// for a temporary or derived table, as a select list of the batch names them).
    /// </summary>
    public override string GetName(int i)
    {
        if (Names is { Count: > 0 }) return Names[_set][i];
        string n = _r.GetName(i);
        return _written.Name(_set, i, FieldCount, n)
            ?? ((_schema ??= Schema.Spellings).TryGetValue(n, out var s) || _written.Anywhere.TryGetValue(n, out s) ? s : n);
    }

    public override int GetOrdinal(string name)
    {
        for (int i = 0; i < FieldCount; i++) if (string.Equals(GetName(i), name, StringComparison.Ordinal)) return i;
        for (int i = 0; i < FieldCount; i++) if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
        throw new IndexOutOfRangeException(name);
    }

    /// <summary>
    /// Columns that SQL Server holds as varchar of code page 1252 and the schema as bytea (NUL bytes):
    /// tblBLOB.BLOB. They read as strings, one character per byte, as from SQL Server.
    /// </summary>
    static readonly HashSet<string> AnsiBytea = new(StringComparer.OrdinalIgnoreCase) { "blob" };
    static readonly System.Text.Encoding Cp1252 = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1252);

    bool Ansi(int i) => AnsiBytea.Contains(_r.GetName(i)) && _r.GetFieldType(i) == typeof(byte[]);

    /// <summary>A column of SQL Server type bit (of the schema's domain sqlbit): read as bool, as SQL Server gives it.</summary>
    bool Bit(int i) => (_bit ??= BitColumns.Of(_r, _con))[i];

    public override object this[int ordinal] => GetValue(ordinal);
    public override object this[string name] => GetValue(GetOrdinal(name));
    public override int Depth => _r.Depth;
    public override int FieldCount => _r.FieldCount;
    public override bool HasRows => _r.HasRows;
    public override bool IsClosed => _r.IsClosed;
    public override int RecordsAffected => _r.RecordsAffected;
    public override bool GetBoolean(int i) => Bit(i) ? _r.GetInt16(i) != 0 : _r.GetBoolean(i);
    public override byte GetByte(int i) => _r.GetByte(i);
    public override long GetBytes(int i, long o, byte[] b, int bo, int l) => _r.GetBytes(i, o, b, bo, l);
    public override char GetChar(int i) => _r.GetChar(i);
    public override long GetChars(int i, long o, char[] b, int bo, int l) => _r.GetChars(i, o, b, bo, l);
    public override string GetDataTypeName(int i) => Bit(i) ? "bit" : _r.GetDataTypeName(i);
    public override DateTime GetDateTime(int i) => _r.GetDateTime(i);
    public override decimal GetDecimal(int i) => _r.GetDecimal(i);
    public override double GetDouble(int i) => _r.GetDouble(i);
    public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    public override Type GetFieldType(int i) => Bit(i) ? typeof(bool) : Ansi(i) ? typeof(string) : _r.GetFieldType(i);
    public override float GetFloat(int i) => _r.GetFloat(i);
    public override Guid GetGuid(int i) => _r.GetGuid(i);
    public override short GetInt16(int i) => _r.GetInt16(i);
    public override int GetInt32(int i) => _r.GetInt32(i);
    public override long GetInt64(int i) => _r.GetInt64(i);
    public override string GetString(int i) => Ansi(i) ? Cp1252.GetString(_r.GetFieldValue<byte[]>(i)) : _r.GetString(i);
    public override object GetValue(int i) => Bit(i) ? (_r.GetValue(i) is short b ? b != 0 : DBNull.Value) : Ansi(i) && !_r.IsDBNull(i) ? GetString(i) : _r.GetValue(i);
    public override int GetValues(object[] values)
    {
        int n = Math.Min(values.Length, FieldCount);
        for (int i = 0; i < n; i++) values[i] = GetValue(i);
        return n;
    }
    public override bool IsDBNull(int i) => _r.IsDBNull(i);
    public override T GetFieldValue<T>(int i) => typeof(T) == typeof(object) ? (T)GetValue(i) : typeof(T) == typeof(bool) && Bit(i) ? (T)(object)GetBoolean(i)
        : typeof(T) == typeof(string) && Ansi(i) ? (T)(object)GetString(i) : _r.GetFieldValue<T>(i);
    public override Task<T> GetFieldValueAsync<T>(int i, CancellationToken ct) => Task.FromResult(GetFieldValue<T>(i));
    public override Task<bool> IsDBNullAsync(int i, CancellationToken ct) => _r.IsDBNullAsync(i, ct);
    public override bool NextResult() { bool more = _r.NextResult(); if (more) _set++; _bit = null; return more; }
    public override async Task<bool> NextResultAsync(CancellationToken ct) { bool more = await _r.NextResultAsync(ct); if (more) _set++; _bit = null; return more; }
    public override bool Read() => _r.Read();
    public override Task<bool> ReadAsync(CancellationToken ct) => _r.ReadAsync(ct);
    public override DataTable GetSchemaTable() => _r.GetSchemaTable();
    public override void Close() { _r.Close(); _owner?.Dispose(); }
    protected override void Dispose(bool disposing) { if (disposing) { _r.Dispose(); _owner?.Dispose(); } base.Dispose(disposing); }
    public override async ValueTask DisposeAsync() { await _r.DisposeAsync(); _owner?.Dispose(); }

    /// <summary>
    /// Which result columns are SQL Server bit columns: those taken straight from a table or view column of the schema's domain
    /// sqlbit (PostgreSQL sends a domain as its base type, smallint, but names the column's table and attribute number).
    /// The columns of each relation are looked up once per database, on a connection of their own (the reader's is busy).
    /// </summary>
    static class BitColumns
    {
        static readonly ConcurrentDictionary<(string Db, uint Rel), short[]> Known = new();

        public static bool[] Of(DbDataReader r, NpgsqlConnection con)
        {
            var bit = new bool[r.FieldCount];
            if (r is not NpgsqlDataReader n || con == null || bit.Length == 0) return bit;
            var cols = n.GetColumnSchema();
            string db = $"{con.Host}:{con.Port}/{con.Database}";
            var missing = cols.Where((c, i) => c.TableOID != 0 && n.GetFieldType(i) == typeof(short) && !Known.ContainsKey((db, c.TableOID)))
                .Select(c => c.TableOID).Distinct().ToArray();
            if (missing.Length > 0)
            {
                using var own = (NpgsqlConnection)((ICloneable)con).Clone();
                own.Open();
                using var cmd = new NpgsqlCommand(
                    "SELECT c.oid, ARRAY(SELECT a.attnum FROM pg_attribute a WHERE a.attrelid = c.oid AND a.atttypid = to_regtype('sqlbit') AND NOT a.attisdropped) FROM pg_class c WHERE c.oid = ANY($1)", own);
                cmd.Parameters.Add(new NpgsqlParameter { Value = missing, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Oid });
                using var q = cmd.ExecuteReader();
                while (q.Read()) Known[(db, q.GetFieldValue<uint>(0))] = q.GetFieldValue<short[]>(1);
            }
            for (int i = 0; i < bit.Length; i++)
                bit[i] = n.GetFieldType(i) == typeof(short) && Known.TryGetValue((db, cols[i].TableOID), out var a) && a.Contains(cols[i].ColumnAttributeNumber ?? 0);
            return bit;
        }
    }

    /// <summary>Names as the schema scripts (*.sql resources of the loaded assemblies) write them, keyed by PostgreSQL's folded form.</summary>
    static class Schema
    {
        static Dictionary<string, string> _map;
        static int _asmCount;

        public static Dictionary<string, string> Spellings
        {
            get
            {
                var asms = AppDomain.CurrentDomain.GetAssemblies();
                if (_map != null && asms.Length == _asmCount) return _map;
                var map = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var a in asms)
                {
                    if (a.IsDynamic) continue;
                    string[] names;
                    try { names = a.GetManifestResourceNames(); } catch { continue; }
                    foreach (var rn in names.Where(x => x.EndsWith(".sql", StringComparison.OrdinalIgnoreCase)))
                    {
                        using var s = a.GetManifestResourceStream(rn);
                        if (s == null) continue;
                        foreach (var t in TSql.Tokenize(new StreamReader(s).ReadToEnd()))
                            if (t.Kind == K.Word) Prefer(map, t.Text);
                    }
                }
                _asmCount = asms.Length;
                return _map = map;
            }
        }
    }

    /// <summary>Keeps the first mixed-case spelling of a word (a mixed-case one beats an all-lower or all-upper one).</summary>
    internal static void Prefer(Dictionary<string, string> map, string word)
    {
        string key = TSql.FoldName(word);
        if (!map.TryGetValue(key, out var old) || (!Mixed(old) && Mixed(word))) map[key] = word;
    }

    static bool Mixed(string w) => w.Any(char.IsUpper) && w.Any(char.IsLower);
}
