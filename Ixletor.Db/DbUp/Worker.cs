using global::DbUp;
using Ixletor.Db;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace DbUp;

/// <summary>Brings every tenant database to the current schema at program start: the PostgreSQL scripts
/// embedded under Schema/ run once each, in name order, journaled in the database's table schemaversions.
/// Nothing is created outside the given databases.</summary>
public class Worker : IHostedService
{
    private readonly string[] _connectionStrings;
    private readonly ILogger<Worker> _logger;

    public Worker(string[] connectionStrings, ILogger<Worker> logger)
    {
        _connectionStrings = connectionStrings;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        foreach (string cs in _connectionStrings)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                Upgrade(cs, _logger);
            }
            catch (Exception e)
            {
                // One broken tenant must not keep the others from starting.
                _logger.LogError(e, "Database upgrade failed for {Database}", DatabaseName(cs));
            }
        }
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <summary>Upgrades one database (connection string in SQL Server form); throws when a script fails.</summary>
    public static void Upgrade(string connectionString, ILogger? logger = null)
    {
        string cs = Microsoft.Data.SqlClient.SqlServerStandIn.ToNpgsql(connectionString);
        // Programs (or tests) starting together on one database take turns: a session advisory lock of
        // that database, released when done.
        using var lockConnection = new Npgsql.NpgsqlConnection(cs);
        lockConnection.Open();
        using (var cmd = new Npgsql.NpgsqlCommand("SELECT pg_advisory_lock(7007001)", lockConnection))
            cmd.ExecuteNonQuery();
        try
        {
            Apply(cs, connectionString, logger);
        }
        finally
        {
            using var cmd = new Npgsql.NpgsqlCommand("SELECT pg_advisory_unlock(7007001)", lockConnection);
            cmd.ExecuteNonQuery();
        }
    }

    private static void Apply(string cs, string connectionString, ILogger? logger)
    {
        var upgrader = DeployChanges.To
            .PostgresqlDatabase(cs)
            .WithScriptsEmbeddedInAssembly(typeof(Worker).Assembly, name => name.Contains(".Schema.") && name.EndsWith(".sql"))
            .WithTransactionPerScript()
            .WithVariablesDisabled()
            .LogToNowhere()
            .Build();
        var result = upgrader.PerformUpgrade();
        if (!result.Successful)
            throw new InvalidOperationException($"Upgrade of {DatabaseName(connectionString)} failed in {result.ErrorScript?.Name}", result.Error);
        foreach (var script in result.Scripts)
            logger?.LogInformation("{Database}: applied {Script}", DatabaseName(connectionString), script.Name);
    }

    private static string DatabaseName(string connectionString)
        => new Npgsql.NpgsqlConnectionStringBuilder(Microsoft.Data.SqlClient.SqlServerStandIn.ToNpgsql(connectionString)).Database ?? "";
}
