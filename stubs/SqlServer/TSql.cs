// Stand-in for SQL Server's T-SQL dialect: a small tokenizer-based rewriter from the T-SQL the code sends to PostgreSQL.
using System.Text;

namespace Microsoft.Data.SqlClient;

internal enum K { Word, Ident, Str, Num, Param, Var, Op, LP, RP, Comma, Semi, Dot }

internal sealed record Tok(K Kind, string Text)
{
    public bool Is(string word) => Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
    public override string ToString() => Text;
}

/// <summary>One statement of a batch: plain SQL, IF/ELSE, DECLARE or EXEC of a procedure.</summary>
internal abstract record Stmt;
internal sealed record PlainStmt(List<Tok> Toks) : Stmt;
internal sealed record IfStmt(List<Tok> Cond, List<Stmt> Then, List<Stmt> Else) : Stmt;
internal sealed record DeclareStmt(string Var) : Stmt;
internal sealed record TranStmt(string Verb) : Stmt;
internal sealed record ExecStmt(string Proc, List<(List<Tok> Expr, bool Output)> Args) : Stmt;

internal static class TSql
{
    // ---------------------------------------------------------------- tokenizer
    public static List<Tok> Tokenize(string sql)
    {
        var r = new List<Tok>();
        int i = 0, n = sql.Length;
        while (i < n)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            // An N prefix on a literal is dropped, so N'abc' and 'abc' give the same string token.
            if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; continue; }
            if (c == '\'')
            {
                int j = i + 1;
                while (j < n) { if (sql[j] == '\'') { if (j + 1 < n && sql[j + 1] == '\'') { j += 2; continue; } break; } j++; }
                r.Add(new Tok(K.Str, sql.Substring(i, Math.Min(j + 1, n) - i))); i = j + 1; continue;
            }
            if (c == '[')
            {
                int j = sql.IndexOf(']', i + 1); if (j < 0) j = n;
                r.Add(Bracket(sql.Substring(i + 1, j - i - 1))); i = j + 1; continue;
            }
            if (c == '"')
            {
                int j = sql.IndexOf('"', i + 1); if (j < 0) j = n - 1;
                r.Add(new Tok(K.Ident, sql.Substring(i, j - i + 1))); i = j + 1; continue;
            }
            if (c == '@' || c == '#' || IsWordStart(c))
            {
                int j = i + 1;
                if (c == '@' && j < n && sql[j] == '@') j++;
                while (j < n && IsWordChar(sql[j])) j++;
                string w = sql.Substring(i, j - i);
                r.Add(new Tok(w.StartsWith("@@") ? K.Var : c == '@' ? K.Param : K.Word, w)); i = j; continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
            {
                int j = i;
                while (j < n && (char.IsDigit(sql[j]) || sql[j] == '.')) j++;
                r.Add(new Tok(K.Num, sql.Substring(i, j - i))); i = j; continue;
            }
            if (c == '{' && i + 1 < n && char.IsDigit(sql[i + 1]) && sql.IndexOf('}', i) is var close and > 0 && sql.Substring(i + 1, close - i - 1).All(char.IsDigit))
            {
                // FromSqlRaw's {0} placeholders stay for EF
                r.Add(new Tok(K.Word, sql.Substring(i, close - i + 1))); i = close + 1; continue;
            }
            if (c == '$' && i + 1 < n && char.IsDigit(sql[i + 1]))
            {
                int j = i + 1; while (j < n && char.IsDigit(sql[j])) j++;
                r.Add(new Tok(K.Word, sql.Substring(i, j - i))); i = j; continue;
            }
            switch (c)
            {
                case '(': r.Add(new Tok(K.LP, "(")); i++; continue;
                case ')': r.Add(new Tok(K.RP, ")")); i++; continue;
                case ',': r.Add(new Tok(K.Comma, ",")); i++; continue;
                case ';': r.Add(new Tok(K.Semi, ";")); i++; continue;
                case '.': r.Add(new Tok(K.Dot, ".")); i++; continue;
            }
            string two = i + 1 < n ? sql.Substring(i, 2) : "";
            if (two is "<>" or "!=" or ">=" or "<=" or "::" or "||") { r.Add(new Tok(K.Op, two)); i += 2; continue; }
            r.Add(new Tok(K.Op, c.ToString())); i++;
        }
        return r;
    }

    static bool IsWordStart(char c) => char.IsLetter(c) || c == '_';
    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';

    static readonly HashSet<string> PgReserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "all","analyse","analyze","and","any","array","as","asc","asymmetric","both","case","cast","check","collate","column",
        "constraint","create","current_date","current_role","current_time","current_timestamp","current_user","default",
        "deferrable","desc","distinct","do","else","end","except","false","fetch","for","foreign","from","grant","group",
        "having","in","initially","intersect","into","lateral","leading","limit","localtime","localtimestamp","not","null",
        "offset","on","only","or","order","placing","primary","references","returning","select","session_user","some",
        "symmetric","table","then","to","trailing","true","union","unique","user","using","variadic","when","where","window","with"
    };

    /// <summary>[name]: a plain name stays unquoted (PostgreSQL folds it like the schema's names); others get double quotes, lower-cased.</summary>
    static Tok Bracket(string name)
    {
        bool plain = name.Length > 0 && IsWordStart(name[0]) && name.All(IsWordChar) && !PgReserved.Contains(name);
        return plain ? new Tok(K.Word, name) : new Tok(K.Ident, "\"" + FoldName(name).Replace("\"", "\"\"") + "\"");
    }

    /// <summary>The name PostgreSQL stores for an unquoted identifier: ASCII letters lower-cased, others kept.</summary>
    public static string FoldName(string name)
    {
        var sb = new StringBuilder(name.Length);
        foreach (char ch in name) sb.Append(ch is >= 'A' and <= 'Z' ? (char)(ch + 32) : ch);
        return sb.ToString();
    }

    // ---------------------------------------------------------------- batches
    static readonly HashSet<string> StmtStart = new(StringComparer.OrdinalIgnoreCase)
    { "select", "insert", "update", "delete", "declare", "exec", "execute", "if", "else", "drop", "create", "truncate", "begin", "commit", "rollback" };

    public static List<Stmt> ParseBatch(List<Tok> t)
    {
        int i = 0;
        var res = new List<Stmt>();
        while (i < t.Count)
        {
            if (t[i].Kind == K.Semi) { i++; continue; }
            // SET XACT_ABORT ON|OFF: an error always ends a PostgreSQL transaction, so the setting has nothing to translate.
            if (t[i].Is("set") && i + 2 < t.Count && t[i + 1].Is("xact_abort")) { i += 3; continue; }
            res.Add(ParseOne(t, ref i));
        }
        return res;
    }

    static Stmt ParseOne(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].Kind == K.Semi) i++;
        // A bare BEGIN counts as a transaction verb only when TRAN or TRANSACTION follows, while
        // COMMIT and ROLLBACK count on their own.
        if ((t[i].Is("begin") || t[i].Is("commit") || t[i].Is("rollback")) && (t[i].Is("commit") || t[i].Is("rollback") || (i + 1 < t.Count && (t[i + 1].Is("tran") || t[i + 1].Is("transaction")))))
        {
            // BEGIN TRAN[SACTION] [name] / COMMIT [TRAN[SACTION]] [name] / ROLLBACK ...
            string verb = t[i].Text.ToLowerInvariant();
            i++;
            if (i < t.Count && (t[i].Is("tran") || t[i].Is("transaction"))) i++;
            if (i < t.Count && t[i].Kind == K.Word && !StmtStart.Contains(t[i].Text)) i++;
            return new TranStmt(verb);
        }
        if (t[i].Is("if"))
        {
            int s = ++i;
            int d = 0;
            // The condition runs to the first statement keyword outside parentheses: in IF EXISTS
            // (SELECT 1 FROM t) DELETE FROM t, the SELECT is at depth 1, so the condition is
            // EXISTS (...) and DELETE begins the branch.
            while (i < t.Count && !(d == 0 && i > s && t[i].Kind == K.Word && StmtStart.Contains(t[i].Text)))
            { if (t[i].Kind == K.LP) d++; else if (t[i].Kind == K.RP) d--; i++; }
            var cond = t.GetRange(s, i - s);
            var then = new List<Stmt> { ParseOne(t, ref i) };
            while (i < t.Count && t[i].Kind == K.Semi) i++;
            var els = new List<Stmt>();
            if (i < t.Count && t[i].Is("else")) { i++; els.Add(ParseOne(t, ref i)); }
            return new IfStmt(cond, then, els);
        }
        int start = i;
        bool insert = t[i].Is("insert"), seenBody = false;
        int depth = 0;
        i++;
        for (; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Kind == K.LP) depth++;
            else if (k.Kind == K.RP) depth--;
            else if (depth == 0 && k.Kind == K.Semi) break;
            else if (depth == 0 && k.Kind == K.Word && StmtStart.Contains(k.Text))
            {
                if (k.Is("select"))
                {
                    var prev = t[i - 1];
                    if (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect")) continue;
                    // In INSERT ... SELECT the first top-level SELECT is the insert's source; a
                    // later one, or one after VALUES, starts the next statement.
                    if (insert && !seenBody) { seenBody = true; continue; }
                }
                if (k.Is("else") && InCase(t, start, i)) continue;
                break;
            }
            else if (depth == 0 && insert && k.Is("values")) seenBody = true;
        }
        var toks = t.GetRange(start, i - start);
        if (toks[0].Is("declare"))
            return new DeclareStmt(toks[1].Text);
        if ((toks[0].Is("exec") || toks[0].Is("execute")) && !toks[1].Text.Contains("sp_set_session_context", StringComparison.OrdinalIgnoreCase))
        {
            int p = 1;
            string proc = ReadName(toks, ref p);
            var args = SplitTop(toks, p, toks.Count).Select(a =>
            {
                bool output = a.Count > 1 && (a[^1].Is("output") || a[^1].Is("out"));
                return (output ? a.GetRange(0, a.Count - 1) : a, output);
            }).ToList();
            return new ExecStmt(proc, args);
        }
        return new PlainStmt(toks);
    }

    // ELSE at depth 0 inside an open CASE belongs to it, not to an IF.
    static bool InCase(List<Tok> t, int start, int i)
    {
        int open = 0;
        for (int j = start; j < i; j++) { if (t[j].Is("case")) open++; else if (t[j].Is("end")) open--; }
        return open > 0;
    }

    /// <summary>Reads a possibly qualified name (dbo.x, [x]) and gives the name PostgreSQL stores.</summary>
    public static string ReadName(List<Tok> t, ref int p)
    {
        string name = t[p++].Text;
        while (p + 1 < t.Count && t[p].Kind == K.Dot) { name = t[p + 1].Text; p += 2; }
        return name.StartsWith('"') ? name.Trim('"') : FoldName(name);
    }

    public static List<List<Tok>> SplitTop(List<Tok> t, int from, int to)
    {
        var res = new List<List<Tok>>();
        var cur = new List<Tok>();
        int d = 0;
        for (int i = from; i < to; i++)
        {
            var k = t[i];
            if (k.Kind == K.LP) d++; else if (k.Kind == K.RP) d--;
            if (d == 0 && k.Kind == K.Comma) { res.Add(cur); cur = new List<Tok>(); continue; }
            cur.Add(k);
        }
        if (cur.Count > 0) res.Add(cur);
        return res;
    }

    // ---------------------------------------------------------------- statements
    /// <summary>Rewrites one plain T-SQL statement into PostgreSQL tokens.</summary>
    public static List<Tok> Statement(List<Tok> t)
    {
        if (t.Count > 0 && t[0].Is("select")) t = SelectInto(t);
        t = Normalize(t);
        if (t.Count == 0) return t;
        EmptyInList(t);
        if (t[0].Is("delete") && t.Count > 2 && t[2].Is("from"))
            t.RemoveAt(1); // DELETE alias FROM tbl alias WHERE ...: PostgreSQL's DELETE FROM tbl alias
        else if (t[0].Is("delete") && t.Count > 1 && !t[1].Is("from"))
            t.Insert(1, new Tok(K.Word, "FROM"));
        else if (t[0].Is("insert") && t.Count > 1 && !t[1].Is("into"))
            t.Insert(1, new Tok(K.Word, "INTO"));
        else if (t[0].Is("update"))
            t = UpdateFrom(t);
        else if ((t[0].Is("exec") || t[0].Is("execute")) && t.Count > 1)
        {
            // EXEC sp_set_session_context N'Key', @value
            int a0 = t.FindIndex(x => x.Text.Contains("sp_set_session_context", StringComparison.OrdinalIgnoreCase)) + 1;
            var args = SplitTop(t, a0, t.Count).Select(a => a.Count > 2 && a[0].Kind == K.Param && a[1].Text == "=" ? a.GetRange(2, a.Count - 2) : a).ToList();
            var r = Toks("SELECT set_config ( 'ixletor.' || lower (");
            r.AddRange(args[0]);
            r.AddRange(Toks(") , CAST ("));
            r.AddRange(args[1]);
            r.AddRange(Toks("AS text ) , false )"));
            t = r;
        }
        return Expr(t);
    }

    static List<Tok> Toks(string s) => Tokenize(s);

    /// <summary>Dapper's empty list "IN (SELECT @p WHERE 1 = 0)": "= ANY ('{}')", whose array takes the column's type.</summary>
    static void EmptyInList(List<Tok> t)
    {
        for (int i = 0; i + 8 < t.Count; i++)
            if (t[i].Is("in") && t[i + 1].Kind == K.LP && t[i + 2].Is("select") && t[i + 3].Kind == K.Param && t[i + 4].Is("where")
                && t[i + 5].Text == "1" && t[i + 6].Text == "=" && t[i + 7].Text == "0" && t[i + 8].Kind == K.RP)
            {
                bool not = i > 0 && t[i - 1].Is("not");
                t.RemoveRange(i, 9);
                // An empty array makes = ANY false and <> ALL true, as an empty IN and NOT IN are;
                // the NOT is removed because <> ALL already negates.
                t.InsertRange(i, Toks(not ? "<> ALL ( '{}' )" : "= ANY ( '{}' )"));
                if (not) t.RemoveAt(i - 1);
            }
    }

    /// <summary>Rewrites an expression (an EXEC argument).</summary>
    public static List<Tok> Expression(List<Tok> t) => Expr(Normalize(t));

    /// <summary>
    /// SELECT identity(int,1,1) AS ID, ... INTO #t FROM ... ORDER BY o  ->
    /// SELECT (row_number() OVER (ORDER BY o))::int AS ID, ... INTO TEMP t FROM ... ORDER BY o
    /// </summary>
    static List<Tok> SelectInto(List<Tok> t)
    {
        int into = FindTop(t, 1, "into");
        if (into < 0) return t;
        if (into + 1 < t.Count && t[into + 1].Text.StartsWith('#'))
        {
            t = new List<Tok>(t);
            t[into + 1] = new Tok(K.Word, t[into + 1].Text.TrimStart('#'));
            t.Insert(into + 1, new Tok(K.Word, "TEMP"));
        }
        int id = t.FindIndex(x => x.Is("identity"));
        if (id > 0 && id + 1 < t.Count && t[id + 1].Kind == K.LP)
        {
            int order = FindTop(t, 1, "order");
            var over = Toks("(row_number() OVER (");
            // The identity column is numbered in the SELECT's own ORDER BY order, copied into the
            // window; with no ORDER BY the window is OVER ().
            if (order > 0) over.AddRange(t.GetRange(order, t.Count - order));
            over.AddRange(Toks("))::int"));
            int e = Match(t, id + 1);
            t = t.Take(id).Concat(over).Concat(t.Skip(e + 1)).ToList();
        }
        return t;
    }

    /// <summary>Drops dbo. and COLLATE names, turns @@IDENTITY into a call, #temp names into plain (temporary) names.</summary>
    static List<Tok> Normalize(List<Tok> t)
    {
        var r = new List<Tok>(t.Count);
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Is("dbo") && i + 1 < t.Count && t[i + 1].Kind == K.Dot) { i++; continue; }
            // The collation name after COLLATE is dropped along with the keyword, so comparisons
            // fall back to the collation PostgreSQL has for the operands.
            if (k.Is("collate") && i + 1 < t.Count) { i++; continue; }
            if (k.Kind == K.Word && k.Text.StartsWith('#')) { r.Add(new Tok(K.Word, k.Text.TrimStart('#'))); continue; }
            if (k.Kind == K.Var && (k.Text.Equals("@@identity", StringComparison.OrdinalIgnoreCase)))
            { r.AddRange(Toks("ss_identity()")); continue; }
            r.Add(k);
        }
        return r;
    }

    /// <summary>
    /// UPDATE alias SET ... FROM tbl alias JOIN ... WHERE w  ->
    /// UPDATE tbl AS ss_u SET ... FROM tbl alias JOIN ... WHERE ss_u.ctid = alias.ctid AND (w)
    /// </summary>
    static List<Tok> UpdateFrom(List<Tok> t)
    {
        int from = FindTop(t, 1, "from");
        if (from < 0) return t;
        string target = t[1].Text;
        int where = FindTop(t, from, "where");
        int fromEnd = where < 0 ? t.Count : where;
        // UPDATE t SET ... FROM tbl t [WHERE]: the FROM names only the target -> UPDATE tbl AS t SET ... [WHERE]
        var fromList = t.GetRange(from + 1, fromEnd - from - 1).Where(x => !x.Is("as")).ToList();
        if (fromList.Count == 2 && fromList[1].Text.Equals(target, StringComparison.OrdinalIgnoreCase))
        {
            // Example: UPDATE c SET x = 1 FROM Customer c WHERE y = 2 becomes UPDATE Customer AS c
            // SET x = 1 WHERE y = 2.
            var u = new List<Tok> { t[0], fromList[0], new(K.Word, "AS"), fromList[1] };
            u.AddRange(t.GetRange(2, from - 2));
            u.AddRange(t.GetRange(fromEnd, t.Count - fromEnd));
            return u;
        }
        string table = null;
        for (int i = from + 1; i < fromEnd; i++)
        {
            if (t[i].Kind != K.Word) continue;
            if (t[i].Text.Equals(target, StringComparison.OrdinalIgnoreCase) && (i + 1 >= fromEnd || !IsAliasAfter(t, i + 1)))
            { table = t[i].Text; break; }
            int a = i + 1;
            if (a < fromEnd && t[a].Is("as")) a++;
            if (a < fromEnd && t[a].Kind == K.Word && t[a].Text.Equals(target, StringComparison.OrdinalIgnoreCase) && !t[i].Is("as") && !t[i].Is("on"))
            { table = t[i].Text; break; }
        }
        if (table == null) return t;
        var r = new List<Tok> { t[0], new(K.Word, table), new(K.Word, "AS"), new(K.Word, "ss_u") };
        // SET list: the targets lose a leading "alias." (PostgreSQL allows no qualified SET column)
        for (int i = 2; i < from; i++)
        {
            if (t[i].Kind == K.Word && t[i].Text.Equals(target, StringComparison.OrdinalIgnoreCase) && i + 3 < from && t[i + 1].Kind == K.Dot && t[i + 3].Text == "=" && (t[i - 1].Is("set") || t[i - 1].Kind == K.Comma))
            { i++; continue; }
            r.Add(t[i]);
        }
        r.AddRange(t.GetRange(from, fromEnd - from));
        // The target is renamed ss_u and tied to the FROM alias by ctid, PostgreSQL's physical row
        // id, so only rows that the joins produce are updated, e.g. ... WHERE ss_u.ctid = a.ctid
        // AND (a.n > 0).
        r.AddRange(Toks($"WHERE ss_u.ctid = {target}.ctid"));
        if (where >= 0)
        {
            r.AddRange(Toks("AND ("));
            r.AddRange(t.GetRange(where + 1, t.Count - where - 1));
            r.Add(new Tok(K.RP, ")"));
        }
        return r;
    }

    static bool IsAliasAfter(List<Tok> t, int i) => t[i].Kind == K.Word && !(t[i].Is("inner") || t[i].Is("left") || t[i].Is("right") || t[i].Is("cross") || t[i].Is("join") || t[i].Is("where") || t[i].Is("on") || t[i].Is("full") || t[i].Is("outer"));

    static int FindTop(List<Tok> t, int start, string word)
    {
        int d = 0;
        for (int i = start; i < t.Count; i++)
        {
            if (t[i].Kind == K.LP) d++; else if (t[i].Kind == K.RP) d--;
            else if (d == 0 && t[i].Is(word)) return i;
        }
        return -1;
    }

    // ---------------------------------------------------------------- expressions
    /// <summary>Rewrites one level of tokens (recursing into parentheses): functions, TOP, LIKE.</summary>
    static List<Tok> Expr(List<Tok> t)
    {
        var parts = SplitSetOps(t);
        if (parts.Count > 1)
        {
            var r = new List<Tok>();
            // When any branch has TOP, every branch is parenthesized, since PostgreSQL accepts a
            // LIMIT inside a UNION branch only in parentheses.
            bool anyTop = parts.Any(p => p.Toks.Count > 2 && p.Toks[0].Is("select") && (p.Toks[1].Is("top") || (p.Toks[1].Is("distinct") && p.Toks[2].Is("top"))));
            foreach (var (op, toks) in parts)
            {
                if (op != null) r.Add(op);
                var x = Level(toks);
                if (anyTop) { r.Add(new Tok(K.LP, "(")); r.AddRange(x); r.Add(new Tok(K.RP, ")")); }
                else r.AddRange(x);
            }
            return r;
        }
        return Level(t);
    }

    static List<(Tok Op, List<Tok> Toks)> SplitSetOps(List<Tok> t)
    {
        var res = new List<(Tok, List<Tok>)>();
        var cur = new List<Tok>();
        Tok op = null;
        int d = 0;
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Kind == K.LP) d++; else if (k.Kind == K.RP) d--;
            if (d == 0 && (k.Is("union") || k.Is("except") || k.Is("intersect")))
            {
                res.Add((op, cur)); cur = new List<Tok>();
                op = k;
                if (i + 1 < t.Count && t[i + 1].Is("all")) { op = new Tok(K.Word, k.Text + " ALL"); i++; }
                continue;
            }
            cur.Add(k);
        }
        res.Add((op, cur));
        return res;
    }

    static List<Tok> Level(List<Tok> t)
    {
        var r = new List<Tok>();
        string limit = null;
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Is("top") && i > 0 && (t[i - 1].Is("select") || t[i - 1].Is("distinct")) && i + 1 < t.Count)
            {
                // TOP n or TOP (n) is removed and becomes LIMIT n at the end of this level, e.g.
                // SELECT TOP 5 a FROM t ORDER BY a gives SELECT a FROM t ORDER BY a LIMIT 5.
                if (t[i + 1].Kind == K.LP) { int e = Match(t, i + 1); limit = string.Join(" ", t.GetRange(i + 2, e - i - 2)); i = e; }
                else { limit = t[i + 1].Text; i++; }
                continue;
            }
            if (k.Kind == K.LP)
            {
                int e = Match(t, i);
                r.Add(k); r.AddRange(Expr(t.GetRange(i + 1, e - i - 1))); r.Add(t[e]);
                i = e; continue;
            }
            if (k.Kind == K.Word && i + 1 < t.Count && t[i + 1].Kind == K.LP && !(i > 0 && t[i - 1].Kind == K.Dot))
            {
                int e = Match(t, i + 1);
                var args = SplitTop(t, i + 2, e);
                var f = Function(k.Text, args);
                if (f != null) { r.AddRange(f); i = e; continue; }
            }
            if (k.Is("like"))
            {
                bool cls = i + 1 < t.Count && t[i + 1].Kind == K.Str && t[i + 1].Text.Contains('[');
                // LIKE becomes ILIKE to match without case; a pattern containing [ uses SIMILAR
                // TO, since PostgreSQL's LIKE has no bracket classes.
                r.Add(new Tok(K.Word, cls ? "SIMILAR TO" : "ILIKE"));
                continue;
            }
            r.Add(k);
        }
        if (limit != null) { r.Add(new Tok(K.Word, "LIMIT")); r.Add(new Tok(K.Num, limit)); }
        return r;
    }

    static int Match(List<Tok> t, int lp)
    {
        int d = 0;
        for (int i = lp; i < t.Count; i++)
        {
            if (t[i].Kind == K.LP) d++;
            else if (t[i].Kind == K.RP && --d == 0) return i;
        }
        return t.Count - 1;
    }

    static List<Tok> Call(string name, IEnumerable<List<Tok>> args)
    {
        var r = new List<Tok> { new(K.Word, name), new(K.LP, "(") };
        bool first = true;
        foreach (var a in args) { if (!first) r.Add(new Tok(K.Comma, ",")); r.AddRange(Expr(a)); first = false; }
        r.Add(new Tok(K.RP, ")"));
        return r;
    }

    static List<Tok> Lit(string s) => new() { new Tok(K.Str, "'" + s.Replace("'", "''") + "'") };

    /// <summary>SQL Server functions with a form PostgreSQL lacks; null leaves the call as written.</summary>
    static List<Tok> Function(string name, List<List<Tok>> args)
    {
        switch (name.ToLowerInvariant())
        {
            case "dateadd":
            case "datediff":
            case "datepart":
                // The datepart keyword becomes a lower-case string literal: DATEADD(Day, 1, d)
                // gives dateadd('day', 1, d), for a PostgreSQL function of that name.
                return Call(name.ToLowerInvariant(), new[] { Lit(args[0][0].Text.Trim('\'').ToLowerInvariant()) }.Concat(args.Skip(1)));
            case "convert":
            {
                var type = MapType(args[0]);
                if (args.Count > 2 && IsText(type))
                {
                    string fmt = args[2][0].Text switch
                    {
                        "104" => "DD.MM.YYYY", "112" => "YYYYMMDD", "103" => "DD/MM/YYYY", "108" => "HH24:MI:SS",
                        "120" => "YYYY-MM-DD HH24:MI:SS", "121" => "YYYY-MM-DD HH24:MI:SS.MS", "23" => "YYYY-MM-DD", _ => "YYYY-MM-DD HH24:MI:SS"
                    };
                    // CONVERT to a text type with a style maps the style number to a to_char
                    // format: CONVERT(varchar(10), d, 104) gives to_char(d, 'DD.MM.YYYY'); an
                    // unknown style gives the ISO form.
                    return Call("to_char", new[] { args[1], Lit(fmt) });
                }
                return Cast(args[1], type);
            }
            case "cast":
            {
                var a = args[0];
                int asAt = -1, d = 0;
                for (int j = 0; j < a.Count; j++) { if (a[j].Kind == K.LP) d++; else if (a[j].Kind == K.RP) d--; else if (d == 0 && a[j].Is("as")) asAt = j; }
                if (asAt < 0) return null;
                return Cast(a.GetRange(0, asAt), MapType(a.GetRange(asAt + 1, a.Count - asAt - 1)));
            }
            case "char": return Call("ss_char", args);
            case "stdev": return Call("stddev_samp", args);
            case "sum": return Call("ss_sum", args);
            case "scope_identity": return Toks("ss_identity()");
            case "count":
            {
                var r = Call("count", args);
                // PostgreSQL's count returns bigint while SQL Server's COUNT returns int, hence
                // the ::int cast.
                r.Insert(0, new Tok(K.LP, "(")); r.AddRange(Toks(")::int"));
                return r;
            }
            case "session_context": return Call("session_context", args);
            case "object_id":
            {
                // object_id('tempdb..#t') / object_id('dbo.x'): the table's regclass or NULL
                string n = args[0][0].Text.Trim('\'');
                bool temp = n.Contains('#');
                // object_id('tempdb..#t') becomes to_regclass('pg_temp.t'), which yields NULL when
                // no such table exists, as object_id does.
                n = FoldName(n.Substring(n.LastIndexOf('.') + 1).TrimStart('#'));
                return Call("to_regclass", new[] { Lit(temp ? "pg_temp." + n : n) });
            }
        }
        return null;
    }

    static List<Tok> Cast(List<Tok> expr, string type)
    {
        var r = Toks("CAST (");
        r.AddRange(Expr(expr));
        r.Add(new Tok(K.Word, "AS"));
        r.AddRange(Toks(type));
        r.Add(new Tok(K.RP, ")"));
        return r;
    }

    static bool IsText(string pgType) => pgType.StartsWith("varchar") || pgType == "text";

    static string MapType(List<Tok> t)
    {
        string b = t[0].Text.ToLowerInvariant();
        string size = t.Count > 2 && t[1].Kind == K.LP ? "(" + string.Join("", t.Skip(2).TakeWhile(x => x.Kind != K.RP).Select(x => x.Text)) + ")" : "";
        if (size.Equals("(max)", StringComparison.OrdinalIgnoreCase)) return b.Contains("binary") ? "bytea" : "text";
        return b switch
        {
            "varchar" or "nvarchar" or "char" or "nchar" => size.Length > 0 ? "varchar" + size : "varchar(30)",
            "text" or "ntext" or "sysname" => "text",
            "datetime" or "datetime2" => "timestamp",
            "smalldatetime" => "timestamp(0)",
            "date" => "date",
            "time" => "time",
            "tinyint" or "smallint" => "smallint",
            "int" or "integer" => "int",
            "bigint" => "bigint",
            "bit" => "boolean",
            "decimal" or "numeric" => "numeric" + size,
            "money" => "numeric(19,4)",
            "float" => "float8",
            "real" => "real",
            "uniqueidentifier" => "uuid",
            "varbinary" or "binary" or "image" => "bytea",
            _ => b + size,
        };
    }

    // ---------------------------------------------------------------- output
    /// <summary>Writes tokens as PostgreSQL text; @name parameters go through <paramref name="param"/>.</summary>
    public static string Emit(List<Tok> t, Func<string, string> param)
    {
        var sb = new StringBuilder();
        Tok prev = null;
        foreach (var k in t)
        {
            string s = k.Kind == K.Param ? param(k.Text.Substring(1)) : k.Text;
            if (prev != null && NeedSpace(prev, k)) sb.Append(' ');
            sb.Append(s);
            prev = k;
        }
        return sb.ToString();
    }

    static bool NeedSpace(Tok a, Tok b)
    {
        if (b.Kind is K.Comma or K.RP or K.Dot or K.Semi || a.Kind is K.Dot or K.LP) return false;
        if (a.Text == "::" || b.Text == "::") return false;
        // A function name touches its parenthesis, while keywords such as IN or AND keep a space
        // before it.
        if (b.Kind == K.LP && a.Kind == K.Word && !IsKeywordBeforeParen(a.Text)) return false;
        return true;
    }

    static bool IsKeywordBeforeParen(string w) => w.ToLowerInvariant() is "in" or "and" or "or" or "not" or "exists" or "as" or "on" or "from" or "join" or "values" or "select" or "where" or "then" or "else" or "when" or "into" or "set" or "is" or "by" or "union" or "all" or "ilike" or "like" or "between";

    /// <summary>Translation with @name parameters kept (Npgsql accepts them as named placeholders).</summary>
    public static string Translate(string tsql)
    {
        var stmts = ParseBatch(Tokenize(tsql));
        var sb = new StringBuilder();
        foreach (var s in stmts)
        {
            if (s is not PlainStmt p)
                throw new NotSupportedException("IF/DECLARE/EXEC batches run only through SqlCommand: " + tsql);
            if (sb.Length > 0) sb.Append(";\n");
            sb.Append(Emit(Statement(p.Toks), n => "@" + n));
        }
        return sb.ToString();
    }
}
