// Stand-in for SQL Server's result column names: how a T-SQL batch writes the columns it returns.
namespace Microsoft.Data.SqlClient;

/// <summary>
/// The select list of each statement of a batch that returns rows (in order: one per result set), and every name
/// written in the batch's select lists, for columns that a * takes from a temporary or derived table.
/// </summary>
internal sealed class Written
{
    public static readonly Written None = new(new List<Tok>(), new List<List<Tok>>());

    /// <summary>Per result set its select-list items: the name written, "" for an expression without one, "*" for a *.</summary>
    readonly List<List<string>> _sets = new();

    /// <summary>Aliases and column names written in any select list that names columns (statements, derived tables), by folded name.</summary>
    public readonly Dictionary<string, string> Anywhere = new(StringComparer.Ordinal);

    public Written(List<Tok> batch, IEnumerable<List<Tok>> statements)
    {
        Lists(batch, 0, batch.Count);
        foreach (var st in statements.Where(ReturnsRows))
            _sets.Add(st[0].Is("select") ? Items(st, 0, st.Count, out _).Select(NameOf).ToList() : new List<string>());
    }

    /// <summary>A SELECT without INTO (or the SELECT set_config an EXEC sp_set_session_context becomes).</summary>
    public static bool ReturnsRows(List<Tok> st)
    {
        if (st.Count == 0) return false;
        if (st[0].Is("exec") || st[0].Is("execute") || st[0].Kind == K.LP) return true;
        if (!st[0].Is("select")) return false;
        Items(st, 0, st.Count, out int end);
        return !(end < st.Count && st[end].Is("into"));
    }

    /// <summary>
    /// The name the select list writes for column <paramref name="i"/> of <paramref name="count"/> of result set <paramref name="set"/>
    /// (PostgreSQL calls it <paramref name="folded"/>); null for a column of a *, or one the list does not name.
    /// </summary>
    public string Name(int set, int i, int count, string folded)
    {
        if (set >= _sets.Count) return null;
        var items = _sets[set];
        int stars = items.Count(x => x == "*"), star = items.IndexOf("*"), k = count - items.Count + 1;
        string w = stars == 0 && items.Count == count ? items[i]
            : stars == 1 && k >= 0 ? (i < star ? items[i] : i < star + k ? null : items[i - k + 1])
            : items.FirstOrDefault(x => x.Length > 0 && x != "*" && TSql.FoldName(x) == folded);
        return w != null && TSql.FoldName(w) == folded ? w : null;
    }

    static readonly HashSet<string> ListEnd = new(StringComparer.OrdinalIgnoreCase)
    {
        "from", "into", "where", "group", "order", "having", "union", "except", "intersect", "option",
        "select", "insert", "update", "delete", "declare", "exec", "execute", "if", "drop", "create", "truncate", "begin", "commit", "rollback",
    };

    /// <summary>Collects the names of the select lists in t[from..to): those of statements and derived tables (FROM/JOIN (SELECT ...)).</summary>
    void Lists(List<Tok> t, int from, int to)
    {
        for (int i = from; i < to; i++)
        {
            if (t[i].Kind == K.LP)
            {
                int e = Close(t, i, to);
                if (i == from || t[i - 1].Is("from") || t[i - 1].Is("join")) Lists(t, i + 1, e);
                i = e;
            }
            else if (t[i].Is("select"))
            {
                var items = Items(t, i, to, out int end);
                foreach (var n in items.Select(NameOf).Where(n => n.Length > 0 && n != "*"))
                    Anywhere.TryAdd(TSql.FoldName(n), n);
                i = end - 1;
            }
        }
    }

    /// <summary>The items of the select list of the SELECT at t[at]; <paramref name="end"/> is where the list ends (FROM, INTO, ...).</summary>
    static List<List<Tok>> Items(List<Tok> t, int at, int to, out int end)
    {
        int j = at + 1;
        if (j < to && (t[j].Is("distinct") || t[j].Is("all"))) j++;
        if (j < to && t[j].Is("top"))
        {
            j++;
            if (j < to) j = t[j].Kind == K.LP ? Close(t, j, to) + 1 : j + 1;
            if (j < to && t[j].Is("percent")) j++;
        }
        var items = new List<List<Tok>> { new() };
        int cases = 0;
        for (; j < to; j++)
        {
            var k = t[j];
            if (k.Kind == K.Semi || (k.Kind == K.Word && cases == 0 && (ListEnd.Contains(k.Text) || k.Is("else")))) break;
            if (k.Is("case")) cases++;
            else if (k.Is("end") && cases > 0) cases--;
            if (k.Kind == K.Comma) { items.Add(new()); continue; }
            if (k.Kind == K.LP) { int e = Close(t, j, to); items[^1].AddRange(t.GetRange(j, e - j + 1)); j = e; continue; }
            items[^1].Add(k);
        }
        end = j;
        return items;
    }

    /// <summary>The name one select-list item writes: alias (expr AS a, expr a, a = expr) or column (x.Col -> Col); "*" for * and x.*; else "".</summary>
    static string NameOf(List<Tok> it)
    {
        int c = it.Count;
        if (c > 0 && it[c - 1].Text == "*" && (c == 1 || it[c - 2].Kind == K.Dot)) return "*";
        if (c >= 3 && it[0].Kind == K.Word && it[1].Text == "=") return it[0].Text;
        if (c >= 2 && it[c - 1].Kind == K.Word && !it[c - 1].Is("end")
            && (it[c - 2].Is("as") || it[c - 2].Kind is K.Word or K.RP or K.Str or K.Num && !it[c - 2].Is("collate"))) return it[c - 1].Text;
        if (c % 2 == 1 && it.Select((k, x) => x % 2 == 0 ? k.Kind == K.Word : k.Kind == K.Dot).All(ok => ok)) return it[c - 1].Text;
        return "";
    }

    static int Close(List<Tok> t, int lp, int to)
    {
        int d = 0;
        for (int i = lp; i < to; i++)
        {
            if (t[i].Kind == K.LP) d++;
            else if (t[i].Kind == K.RP && --d == 0) return i;
        }
        return to - 1;
    }
}
