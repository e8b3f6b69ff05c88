// Stand-in for Microsoft.Data.SqlClient.SqlConnection: an Npgsql connection (own or borrowed) reached with a SQL Server connection string.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Microsoft.Data.SqlClient;

public class SqlConnection : DbConnection
{
    NpgsqlConnection _inner;
    bool _owns, _openedHere;
    string _cs;

    public SqlConnection() { }
    public SqlConnection(string connectionString) { ConnectionString = connectionString; }

    /// <summary>Borrows an Npgsql connection (e.g. EF's): closing this closes it only when this opened it.</summary>
    internal SqlConnection(NpgsqlConnection borrowed) { _inner = borrowed; }

    internal NpgsqlConnection Inner => _inner ?? throw new InvalidOperationException("The ConnectionString property has not been initialized.");

    public override string ConnectionString
    {
        get => _cs ?? _inner?.ConnectionString ?? "";
        set
        {
            // Setting the string here drops the owned connection and makes a new one, even while
            // it is open; SqlClient instead throws InvalidOperationException while the connection
            // is open.
            if (_owns) _inner?.Dispose();
            _cs = value;
            _inner = new NpgsqlConnection(SqlServerStandIn.ToNpgsql(value));
            _owns = true;
        }
    }

    public override string Database => Inner.Database;
    public override string DataSource => _cs != null ? new SqlConnectionStringBuilder(_cs).DataSource : Inner.DataSource;
    public override string ServerVersion => Inner.ServerVersion;
    public override ConnectionState State => _inner?.State ?? ConnectionState.Closed;
    public override int ConnectionTimeout => Inner.ConnectionTimeout;

    public override void Open()
    {
        // Opening a connection that is already open does nothing here; SqlClient throws
        // InvalidOperationException.
        if (Inner.State != ConnectionState.Open) { Inner.Open(); _openedHere = true; }
        BuiltIns.Ensure(Inner);
    }

    public override async Task OpenAsync(CancellationToken cancellationToken)
    {
        if (Inner.State != ConnectionState.Open) { await Inner.OpenAsync(cancellationToken); _openedHere = true; }
        BuiltIns.Ensure(Inner);
    }

    public override void Close()
    {
        if (_inner != null && (_owns || _openedHere)) _inner.Close();
        _openedHere = false;
    }

    public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);
    protected override DbCommand CreateDbCommand() => new SqlCommand { Connection = this };
    public new SqlCommand CreateCommand() => new SqlCommand { Connection = this };

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Close();
            if (_owns) _inner?.Dispose();
        }
        base.Dispose(disposing);
    }
}
