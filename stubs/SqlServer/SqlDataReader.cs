// Stand-in for Microsoft.Data.SqlClient.SqlDataReader: an Npgsql reader whose column names come back spelled as SQL Server returns them.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Npgsql;

namespace Microsoft.Data.SqlClient;

public sealed class SqlDataReader : DbDataReader
{
    readonly DbDataReader _r;
    readonly IDisposable _owner;
    readonly Dictionary<string, string> _aliases, _words;
    Dictionary<string, string> _schema;

    internal SqlDataReader(DbDataReader r, IDisposable owner, (Dictionary<string, string> Aliases, Dictionary<string, string> Words) spellings)
    { _r = r; _owner = owner; (_aliases, _words) = spellings; }

    /// <summary>
    /// PostgreSQL returns unquoted names folded to lower case; SQL Server returns them as written (aliases)
    /// or as the table declares them. Aliases of the statement come first, then its other words (SQL Server names a column as the query writes it),
    /// then the schema scripts' words (for the columns of a *).
    /// </summary>
    /// <summary>Column names per result set, when the reader runs over buffered results.</summary>
    internal List<string[]> Names { get; init; }
    int _set;

    public override string GetName(int i)
    {
        if (Names is { Count: > 0 }) return Names[_set][i];
        string n = _r.GetName(i);
        if (_aliases.TryGetValue(n, out var s) || _words.TryGetValue(n, out s) || (_schema ??= Schema.Spellings).TryGetValue(n, out s)) return s;
        return n;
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

    public override object this[int ordinal] => GetValue(ordinal);
    public override object this[string name] => GetValue(GetOrdinal(name));
    public override int Depth => _r.Depth;
    public override int FieldCount => _r.FieldCount;
    public override bool HasRows => _r.HasRows;
    public override bool IsClosed => _r.IsClosed;
    public override int RecordsAffected => _r.RecordsAffected;
    public override bool GetBoolean(int i) => _r.GetBoolean(i);
    public override byte GetByte(int i) => _r.GetByte(i);
    public override long GetBytes(int i, long o, byte[] b, int bo, int l) => _r.GetBytes(i, o, b, bo, l);
    public override char GetChar(int i) => _r.GetChar(i);
    public override long GetChars(int i, long o, char[] b, int bo, int l) => _r.GetChars(i, o, b, bo, l);
    public override string GetDataTypeName(int i) => _r.GetDataTypeName(i);
    public override DateTime GetDateTime(int i) => _r.GetDateTime(i);
    public override decimal GetDecimal(int i) => _r.GetDecimal(i);
    public override double GetDouble(int i) => _r.GetDouble(i);
    public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    public override Type GetFieldType(int i) => Ansi(i) ? typeof(string) : _r.GetFieldType(i);
    public override float GetFloat(int i) => _r.GetFloat(i);
    public override Guid GetGuid(int i) => _r.GetGuid(i);
    public override short GetInt16(int i) => _r.GetInt16(i);
    public override int GetInt32(int i) => _r.GetInt32(i);
    public override long GetInt64(int i) => _r.GetInt64(i);
    public override string GetString(int i) => Ansi(i) ? Cp1252.GetString(_r.GetFieldValue<byte[]>(i)) : _r.GetString(i);
    public override object GetValue(int i) => Ansi(i) && !_r.IsDBNull(i) ? GetString(i) : _r.GetValue(i);
    public override int GetValues(object[] values)
    {
        int n = Math.Min(values.Length, FieldCount);
        for (int i = 0; i < n; i++) values[i] = GetValue(i);
        return n;
    }
    public override bool IsDBNull(int i) => _r.IsDBNull(i);
    public override T GetFieldValue<T>(int i) => typeof(T) == typeof(object) ? (T)GetValue(i) : typeof(T) == typeof(string) && Ansi(i) ? (T)(object)GetString(i) : _r.GetFieldValue<T>(i);
    public override Task<T> GetFieldValueAsync<T>(int i, CancellationToken ct) => Task.FromResult(GetFieldValue<T>(i));
    public override Task<bool> IsDBNullAsync(int i, CancellationToken ct) => _r.IsDBNullAsync(i, ct);
    public override bool NextResult() { bool more = _r.NextResult(); if (more) _set++; return more; }
    public override async Task<bool> NextResultAsync(CancellationToken ct) { bool more = await _r.NextResultAsync(ct); if (more) _set++; return more; }
    public override bool Read() => _r.Read();
    public override Task<bool> ReadAsync(CancellationToken ct) => _r.ReadAsync(ct);
    public override DataTable GetSchemaTable() => _r.GetSchemaTable();
    public override void Close() { _r.Close(); _owner?.Dispose(); }
    protected override void Dispose(bool disposing) { if (disposing) { _r.Dispose(); _owner?.Dispose(); } base.Dispose(disposing); }
    public override async ValueTask DisposeAsync() { await _r.DisposeAsync(); _owner?.Dispose(); }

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

    /// <summary>Aliases (after AS, or a bare name after an expression) and all other words of a T-SQL text.</summary>
    internal static (Dictionary<string, string>, Dictionary<string, string>) SpellingsOf(List<Tok> t)
    {
        var aliases = new Dictionary<string, string>(StringComparer.Ordinal);
        var words = new Dictionary<string, string>(StringComparer.Ordinal);
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].Kind != K.Word) continue;
            Prefer(words, t[i].Text);
            bool afterAs = i > 0 && t[i - 1].Is("as");
            bool bare = i > 0 && t[i - 1].Kind is K.RP or K.Str or K.Num && (i + 1 == t.Count || t[i + 1].Kind == K.Comma || t[i + 1].Is("from"));
            if (afterAs || bare) aliases.TryAdd(TSql.FoldName(t[i].Text), t[i].Text);
        }
        return (aliases, words);
    }

    static bool Mixed(string w) => w.Any(char.IsUpper) && w.Any(char.IsLower);
}
