using System.Data.Common;
using Npgsql;

namespace Ixletor.Db;

/// <summary>The programs keep connection strings in SQL Server form
/// (<c>Server=host,port;Database=..;User ID=..;Password=..</c>); PostgreSQL is reached through Npgsql.</summary>
public static class ConnectionStrings
{
    public static string ToNpgsql(string connectionString)
    {
        var src = new DbConnectionStringBuilder { ConnectionString = connectionString };
        var dst = new NpgsqlConnectionStringBuilder();
        foreach (string key in src.Keys)
        {
            string value = src[key]?.ToString() ?? "";
            switch (key.ToLowerInvariant())
            {
                case "server" or "data source" or "address" or "addr" or "network address":
                    value = value.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase) ? value[4..] : value;
                    int comma = value.IndexOf(',');
                    dst.Host = comma < 0 ? value : value[..comma];
                    if (comma >= 0) dst.Port = int.Parse(value[(comma + 1)..]);
                    break;
                case "database" or "initial catalog":
                    dst.Database = value;
                    break;
                case "user id" or "uid" or "user" or "username":
                    dst.Username = value;
                    break;
                case "password" or "pwd":
                    dst.Password = value;
                    break;
                case "connect timeout" or "connection timeout" or "timeout":
                    dst.Timeout = int.Parse(value);
                    break;
                case "application name":
                    dst.ApplicationName = value;
                    break;
                case "host":
                    dst.Host = value;
                    break;
                case "port":
                    dst.Port = int.Parse(value);
                    break;
                // SQL Server-only keys (Encrypt, TrustServerCertificate, MultipleActiveResultSets, ...) have no meaning here.
            }
        }
        return dst.ConnectionString;
    }
}
