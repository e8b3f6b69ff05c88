// Stand-in for SQL Server's built-in functions and operators that PostgreSQL lacks: created once per database per process.
using System.Collections.Concurrent;
using Npgsql;

namespace Microsoft.Data.SqlClient;

internal static class BuiltIns
{
    const int Version = 2;
    static readonly ConcurrentDictionary<string, bool> Done = new();

    /// <summary>
    /// A unit that ss_unit does not list, such as microsecond, nanosecond or iso_week, maps to NULL
    /// here, so dateadd, datediff and datepart fall back to days, whereas SQL Server accepts those
    /// units and rejects unknown ones. ss_char gives an empty string for 0 and no NULL outside 0 to
    /// 255, unlike SQL Server's CHAR, which returns the NUL character for 0 and NULL outside that
    /// range. ss_identity returns lastval(), the last value any sequence produced in the session,
    /// so a nextval call outside an insert changes it too.
    /// </summary>
    static readonly string[] Script =
    {
        """
        CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT statement_timestamp()::timestamp'
        """,
        """
        CREATE OR REPLACE FUNCTION ss_unit(u text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
        SELECT CASE lower(u)
          WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'year' THEN 'year'
          WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter' WHEN 'quarter' THEN 'quarter'
          WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'month' THEN 'month'
          WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear' WHEN 'dayofyear' THEN 'dayofyear'
          WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'day' THEN 'day'
          WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week' WHEN 'week' THEN 'week'
          WHEN 'dw' THEN 'weekday' WHEN 'w' THEN 'weekday' WHEN 'weekday' THEN 'weekday'
          WHEN 'hh' THEN 'hour' WHEN 'hour' THEN 'hour'
          WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute' WHEN 'minute' THEN 'minute'
          WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'second' THEN 'second'
          WHEN 'ms' THEN 'millisecond' WHEN 'millisecond' THEN 'millisecond' END $$
        """,
        """
        CREATE OR REPLACE FUNCTION dateadd(u text, n double precision, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
        SELECT d + CASE ss_unit(u)
          WHEN 'year' THEN make_interval(years => trunc(n)::int)
          WHEN 'quarter' THEN make_interval(months => 3 * trunc(n)::int)
          WHEN 'month' THEN make_interval(months => trunc(n)::int)
          WHEN 'week' THEN make_interval(days => 7 * trunc(n)::int)
          WHEN 'hour' THEN make_interval(hours => trunc(n)::int)
          WHEN 'minute' THEN make_interval(mins => trunc(n)::int)
          WHEN 'second' THEN make_interval(secs => trunc(n))
          WHEN 'millisecond' THEN make_interval(secs => trunc(n) / 1000)
          ELSE make_interval(days => trunc(n)::int) END $$
        """,
        """
        CREATE OR REPLACE FUNCTION datediff(u text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
        SELECT CASE ss_unit(u)
          WHEN 'year' THEN extract(year FROM b)::int - extract(year FROM a)::int
          WHEN 'quarter' THEN (extract(year FROM b)::int * 4 + extract(quarter FROM b)::int) - (extract(year FROM a)::int * 4 + extract(quarter FROM a)::int)
          WHEN 'month' THEN (extract(year FROM b)::int * 12 + extract(month FROM b)::int) - (extract(year FROM a)::int * 12 + extract(month FROM a)::int)
          WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
          WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
          WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
          WHEN 'second' THEN floor(extract(epoch FROM date_trunc('second', b) - date_trunc('second', a)))::int
          WHEN 'millisecond' THEN floor(extract(epoch FROM b - a) * 1000)::int
          ELSE b::date - a::date END $$
        """,
        """
        CREATE OR REPLACE FUNCTION datepart(u text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
        SELECT CASE ss_unit(u)
          WHEN 'year' THEN extract(year FROM d) WHEN 'quarter' THEN extract(quarter FROM d)
          WHEN 'month' THEN extract(month FROM d) WHEN 'dayofyear' THEN extract(doy FROM d)
          WHEN 'week' THEN (extract(doy FROM d)::int + extract(dow FROM date_trunc('year', d))::int - 1) / 7 + 1
          WHEN 'weekday' THEN extract(dow FROM d) + 1
          WHEN 'hour' THEN extract(hour FROM d) WHEN 'minute' THEN extract(minute FROM d)
          WHEN 'second' THEN floor(extract(second FROM d)) WHEN 'millisecond' THEN floor(extract(milliseconds FROM d))::int % 1000
          ELSE extract(day FROM d) END::int $$
        """,
        "CREATE OR REPLACE FUNCTION year(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM d)::int'",
        "CREATE OR REPLACE FUNCTION month(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM d)::int'",
        "CREATE OR REPLACE FUNCTION day(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM d)::int'",
        "CREATE OR REPLACE FUNCTION len(s text) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT length(rtrim(s, ' '))$$",
        "CREATE OR REPLACE FUNCTION ss_char(n int) RETURNS text LANGUAGE sql IMMUTABLE AS $$SELECT CASE WHEN n = 0 THEN '' ELSE chr(n) END$$",
        """
        CREATE OR REPLACE FUNCTION ss_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
        BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END $$
        """,
        "CREATE OR REPLACE FUNCTION session_context(k text) RETURNS text LANGUAGE sql STABLE AS $$SELECT NULLIF(current_setting('ixletor.' || lower(k), true), '')$$",
        "CREATE OR REPLACE FUNCTION ss_booleq(a boolean, b int) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a = (b <> 0)'",
        "CREATE OR REPLACE FUNCTION ss_boolne(a boolean, b int) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT a <> (b <> 0)'",
        """
        DO $$ BEGIN
          IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
            CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
          END IF;
          IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'boolean'::regtype AND oprright = 'int'::regtype) THEN
            CREATE OPERATOR public.= (LEFTARG = boolean, RIGHTARG = int, FUNCTION = ss_booleq, NEGATOR = <>);
            CREATE OPERATOR public.<> (LEFTARG = boolean, RIGHTARG = int, FUNCTION = ss_boolne, NEGATOR = =);
          END IF;
        END $$
        """,
        // SUM keeps SQL Server's result types: int for tinyint/smallint/int, bigint for bigint.
        "CREATE OR REPLACE FUNCTION ss_sum_i(s int, v int) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN v IS NULL THEN s ELSE coalesce(s, 0) + v END'",
        "CREATE OR REPLACE FUNCTION ss_sum_s(s int, v smallint) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN v IS NULL THEN s ELSE coalesce(s, 0) + v END'",
        "CREATE OR REPLACE AGGREGATE ss_sum(smallint) (SFUNC = ss_sum_s, STYPE = int)",
        "CREATE OR REPLACE AGGREGATE ss_sum(int) (SFUNC = ss_sum_i, STYPE = int)",
        "CREATE OR REPLACE AGGREGATE ss_sum(bigint) (SFUNC = int8pl, STYPE = bigint)",
        "CREATE OR REPLACE AGGREGATE ss_sum(numeric) (SFUNC = numeric_add, STYPE = numeric)",
        "CREATE OR REPLACE AGGREGATE ss_sum(double precision) (SFUNC = float8pl, STYPE = double precision)",
        "DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET datestyle = %L', current_database(), 'ISO, DMY'); END $$",
        $"CREATE OR REPLACE FUNCTION ss_builtins_v{Version}() RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT {Version}'",
    };

    /// <summary>Creates the built-ins in the database of <paramref name="con"/> (open), on a connection of its own.</summary>
    public static void Ensure(NpgsqlConnection con)
    {
        string key = $"{con.Host}:{con.Port}/{con.Database}";
        if (Done.ContainsKey(key)) return;
        lock (Done)
        {
            if (Done.ContainsKey(key)) return;
            using var own = (NpgsqlConnection)((ICloneable)con).Clone();
            own.Open();
            using (var check = new NpgsqlCommand($"SELECT to_regproc('ss_builtins_v{Version}') IS NOT NULL", own))
            {
                if ((bool)check.ExecuteScalar()) { Done[key] = true; return; }
            }
            using var tx = own.BeginTransaction();
            new NpgsqlCommand("SELECT pg_advisory_xact_lock(7400417)", own, tx).ExecuteNonQuery();
            foreach (var sql in Script)
            {
                new NpgsqlCommand("SAVEPOINT ss", own, tx).ExecuteNonQuery();
                try { new NpgsqlCommand(sql, own, tx).ExecuteNonQuery(); new NpgsqlCommand("RELEASE SAVEPOINT ss", own, tx).ExecuteNonQuery(); }
                catch (PostgresException) { new NpgsqlCommand("ROLLBACK TO SAVEPOINT ss", own, tx).ExecuteNonQuery(); }
            }
            tx.Commit();
            Done[key] = true;
        }
    }
}
