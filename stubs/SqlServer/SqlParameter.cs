// Stand-in for Microsoft.Data.SqlClient.SqlParameter: an NpgsqlParameter (so EF's FromSqlRaw takes it) with SQL Server's constructors and SqlDbType.
using System.Data;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;

namespace Microsoft.Data.SqlClient;

public class SqlParameter : NpgsqlParameter
{
    SqlDbType? _sqlDbType;

    public SqlParameter() { }
    public SqlParameter(string parameterName, object value) : base(parameterName, value) { }
    public SqlParameter(string parameterName, SqlDbType dbType) { ParameterName = parameterName; SqlDbType = dbType; }
    public SqlParameter(string parameterName, SqlDbType dbType, int size) : this(parameterName, dbType) { Size = size; }

    /// <summary>
    /// When unset, this reports NVarChar whatever the value is, where SqlClient infers the type
    /// from Value (Int for an int). Setting it leaves DbType untouched, where SqlClient keeps
    /// DbType and SqlDbType in step.
    /// </summary>
    public SqlDbType SqlDbType
    {
        get => _sqlDbType ?? SqlDbType.NVarChar;
        set => _sqlDbType = value;
    }

    /// <summary>A fresh positional Npgsql parameter with the value this parameter holds, typed as SQL Server would send it.</summary>
    internal static NpgsqlParameter ToNpgsql(DbParameter p, object value)
    {
        var sqlType = (p as SqlParameter)?._sqlDbType;
        if (value is string s && sqlType == SqlDbType.UniqueIdentifier) value = Guid.Parse(s);
        var n = new NpgsqlParameter { Value = value ?? DBNull.Value };
        // SQL Server converts a string to the type it is compared with or stored in; PostgreSQL does so with "unknown".
        if (value is string || value is char[]) n.NpgsqlDbType = NpgsqlDbType.Unknown;
        else if (value is DateTime) n.NpgsqlDbType = NpgsqlDbType.Timestamp;
        else if (value is DateTimeOffset) n.NpgsqlDbType = NpgsqlDbType.TimestampTz;
        else if (value is null or DBNull)
        {
            var t = sqlType != null ? FromSqlDbType(sqlType.Value) : FromDbType(p.DbType);
            n.NpgsqlDbType = t ?? NpgsqlDbType.Unknown;
        }
        return n;
    }

    static NpgsqlDbType? FromDbType(DbType t) => t switch
    {
        DbType.String or DbType.AnsiString or DbType.StringFixedLength or DbType.AnsiStringFixedLength => NpgsqlDbType.Unknown,
        DbType.Int16 or DbType.Byte => NpgsqlDbType.Smallint,
        DbType.Int32 => NpgsqlDbType.Integer,
        DbType.Int64 => NpgsqlDbType.Bigint,
        DbType.Boolean => NpgsqlDbType.Boolean,
        DbType.DateTime or DbType.DateTime2 => NpgsqlDbType.Timestamp,
        DbType.Date => NpgsqlDbType.Date,
        DbType.Decimal or DbType.Currency => NpgsqlDbType.Numeric,
        DbType.Double => NpgsqlDbType.Double,
        DbType.Single => NpgsqlDbType.Real,
        DbType.Guid => NpgsqlDbType.Uuid,
        DbType.Binary => NpgsqlDbType.Bytea,
        _ => null,
    };

    static NpgsqlDbType? FromSqlDbType(SqlDbType t) => t switch
    {
        SqlDbType.NVarChar or SqlDbType.VarChar or SqlDbType.NChar or SqlDbType.Char or SqlDbType.NText or SqlDbType.Text => NpgsqlDbType.Unknown,
        SqlDbType.Int => NpgsqlDbType.Integer,
        SqlDbType.SmallInt or SqlDbType.TinyInt => NpgsqlDbType.Smallint,
        SqlDbType.BigInt => NpgsqlDbType.Bigint,
        SqlDbType.Bit => NpgsqlDbType.Boolean,
        SqlDbType.DateTime or SqlDbType.DateTime2 or SqlDbType.SmallDateTime => NpgsqlDbType.Timestamp,
        SqlDbType.Date => NpgsqlDbType.Date,
        SqlDbType.Decimal or SqlDbType.Money => NpgsqlDbType.Numeric,
        SqlDbType.Float => NpgsqlDbType.Double,
        SqlDbType.UniqueIdentifier => NpgsqlDbType.Uuid,
        SqlDbType.VarBinary or SqlDbType.Binary or SqlDbType.Image => NpgsqlDbType.Bytea,
        _ => null,
    };
}

/// <summary>Parameters of a <see cref="SqlCommand"/>; names match without a leading @ and ignoring case, as SQL Server does.</summary>
public sealed class SqlParameterCollection : DbParameterCollection
{
    readonly List<DbParameter> _items = new();

    static string Key(string name) => (name ?? "").TrimStart('@', ':', '?');

    public SqlParameter Add(SqlParameter p) { _items.Add(p); return p; }
    public SqlParameter AddWithValue(string name, object value) => Add(new SqlParameter(name, value ?? DBNull.Value));
    public new SqlParameter this[string name] { get => (SqlParameter)GetParameter(name); set => SetParameter(name, value); }
    public new DbParameter this[int index] { get => _items[index]; set => _items[index] = value; }

    public override int Add(object value) { _items.Add((DbParameter)value); return _items.Count - 1; }
    public override void AddRange(Array values) { foreach (var v in values) Add(v); }
    public override void Clear() => _items.Clear();
    public override bool Contains(object value) => _items.Contains((DbParameter)value);
    public override bool Contains(string value) => IndexOf(value) >= 0;
    public override void CopyTo(Array array, int index) => ((System.Collections.ICollection)_items).CopyTo(array, index);
    public override int Count => _items.Count;
    public override System.Collections.IEnumerator GetEnumerator() => _items.GetEnumerator();
    public override int IndexOf(object value) => _items.IndexOf((DbParameter)value);
    public override int IndexOf(string parameterName) => _items.FindIndex(p => string.Equals(Key(p.ParameterName), Key(parameterName), StringComparison.OrdinalIgnoreCase));
    public override void Insert(int index, object value) => _items.Insert(index, (DbParameter)value);
    public override void Remove(object value) => _items.Remove((DbParameter)value);
    public override void RemoveAt(int index) => _items.RemoveAt(index);
    public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));
    public override object SyncRoot => _items;
    protected override DbParameter GetParameter(int index) => _items[index];
    protected override DbParameter GetParameter(string parameterName) => IndexOf(parameterName) is var i and >= 0 ? _items[i] : throw new IndexOutOfRangeException(parameterName);
    protected override void SetParameter(int index, DbParameter value) => _items[index] = value;
    /// <summary>
    /// An unknown name reaches the list with index -1 and throws ArgumentOutOfRangeException, where
    /// SqlClient throws IndexOutOfRangeException; RemoveAt(string) behaves the same way.
    /// </summary>
    protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = value;
}
