// Stand-in for Microsoft.EntityFrameworkCore.SqlServer: UseSqlServer hands on to Npgsql and translates EF's raw T-SQL.
using System.Data.Common;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Microsoft.EntityFrameworkCore;

public static class SqlServerDbContextOptionsExtensions
{
    /// <summary>
    /// PostgreSQL with the converted connection string; a string that is no SQL Server connection string
    /// (the code passes "none" and sets the tenant's later) configures Npgsql without one.
    /// </summary>
    public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
    {
        string cs = null;
        try { cs = SqlServerStandIn.ToNpgsql(connectionString); } catch (ArgumentException) { }
        if (string.IsNullOrEmpty(cs)) optionsBuilder.UseNpgsql();
        else optionsBuilder.UseNpgsql(cs);
        return optionsBuilder.AddInterceptors(RawSqlInterceptor.Instance);
    }
}

/// <summary>
/// Raw T-SQL of the code reaches PostgreSQL translated, EF's own SQL untouched: FromSqlRaw's text is translated in
/// the query expression (so it also works when EF composes it, e.g. with FirstOrDefault or Include), and
/// ExecuteSqlRaw commands run through <see cref="SqlCommand"/>.
/// </summary>
internal sealed class RawSqlInterceptor : DbCommandInterceptor, IQueryExpressionInterceptor
{
    public static readonly RawSqlInterceptor Instance = new();

    public override DbCommand CommandCreated(CommandEndEventData eventData, DbCommand result)
        => eventData.CommandSource == CommandSource.ExecuteSqlRaw ? new SqlCommand(result) : result;

    public Expression QueryCompilationStarting(Expression queryExpression, QueryExpressionEventData eventData)
        => new FromSqlTranslator().Visit(queryExpression);

#pragma warning disable EF1001 // FromSqlQueryRootExpression is EF's node for FromSqlRaw
    sealed class FromSqlTranslator : ExpressionVisitor
    {
        protected override Expression VisitExtension(Expression node)
            => node is FromSqlQueryRootExpression f
                ? new FromSqlQueryRootExpression(f.QueryProvider, f.EntityType, SqlServerStandIn.Translate(f.Sql), f.Argument)
                : base.VisitExtension(node);
    }
#pragma warning restore EF1001
}
