// Stand-in for System.Data.SqlClient.SqlConnection: the same connection as Microsoft.Data.SqlClient's.
namespace System.Data.SqlClient;

public class SqlConnection : Microsoft.Data.SqlClient.SqlConnection
{
    public SqlConnection() { }
    public SqlConnection(string connectionString) : base(connectionString) { }
}
