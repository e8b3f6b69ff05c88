// Stand-in for the QuestPDF library: table layout (constant/relative columns, automatic and explicit cell placement,
// row and column spans, a header repeated on every page, rows continued on the next page).
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal sealed class CellEl : Container, Fluent.ITableCellContainer
{
    public int Row, Column, RowSpan = 1, ColumnSpan = 1; // Row/Column 0: placed automatically
    public int R, C; // placement, 0-based
}

internal sealed class TableEl : Element
{
    public readonly List<(bool Constant, float Size)> Columns = [];
    public readonly List<CellEl> Cells = [], HeaderCells = [];
    List<CellEl>[]? _rows, _headerRows;
    int[]? _bandEnd;
    int _row;
    HashSet<CellEl> _done = [];

    public override IEnumerable<Element> Children => HeaderCells.Concat(Cells);
    public override object? State
    {
        get => (_row, new HashSet<CellEl>(_done));
        set { var (r, d) = ((int, HashSet<CellEl>))value!; _row = r; _done = new HashSet<CellEl>(d); }
    }

    /// <summary>Row-major placement: each automatic cell takes the next free slots wide enough for its span.</summary>
    List<CellEl>[] Place(List<CellEl> cells)
    {
        int n = Math.Max(1, Columns.Count), r = 0, c = 0, rows = 0;
        var used = new HashSet<(int, int)>();
        bool Free(int r0, int c0, CellEl cell)
        {
            for (int i = r0; i < r0 + cell.RowSpan; i++)
                for (int j = c0; j < c0 + cell.ColumnSpan; j++)
                    if (used.Contains((i, j))) return false;
            return true;
        }
        foreach (var cell in cells)
        {
            // A span wider than the table is cut down to the column count, and an explicit column
            // is pulled left so the span still fits. QuestPDF instead rejects a cell that starts
            // at or reaches past a column the table does not have.
            cell.ColumnSpan = Math.Clamp(cell.ColumnSpan, 1, n);
            cell.RowSpan = Math.Max(1, cell.RowSpan);
            if (cell.Row > 0 && cell.Column > 0)
            {
                cell.R = cell.Row - 1;
                cell.C = Math.Min(cell.Column - 1, n - cell.ColumnSpan);
            }
            else
            {
                while (c + cell.ColumnSpan > n || !Free(r, c, cell))
                {
                    if (++c + cell.ColumnSpan > n) { r++; c = 0; }
                }
                cell.R = r;
                cell.C = c;
                c += cell.ColumnSpan;
            }
            for (int i = cell.R; i < cell.R + cell.RowSpan; i++)
                for (int j = cell.C; j < cell.C + cell.ColumnSpan; j++)
                    used.Add((i, j));
            rows = Math.Max(rows, cell.R + cell.RowSpan);
        }
        var byRow = Enumerable.Range(0, rows).Select(_ => new List<CellEl>()).ToArray();
        foreach (var cell in cells) byRow[cell.R].Add(cell);
        return byRow;
    }

    void Prepare()
    {
        if (_rows != null) return;
        _headerRows = Place(HeaderCells);
        _rows = Place(Cells);
        _bandEnd = new int[_rows.Length];
        for (int r = 0; r < _rows.Length;)
        {
            int e = r;
            for (int k = r; k <= e; k++)
                foreach (var cell in _rows[k]) e = Math.Max(e, cell.R + cell.RowSpan - 1);
            for (int k = r; k <= e; k++) _bandEnd[k] = e;
            r = e + 1;
        }
    }

    float[] Widths(float w)
    {
        float fixedSum = Columns.Where(c => c.Constant).Sum(c => c.Size), relSum = Columns.Where(c => !c.Constant).Sum(c => c.Size);
        return Columns.Select(c => c.Constant ? c.Size : Math.Max(0, w - fixedSum) * c.Size / relSum).ToArray();
    }

    static (float X, float W) Span(float[] widths, CellEl cell) =>
        (widths.Take(cell.C).Sum(), widths.Skip(cell.C).Take(cell.ColumnSpan).Sum());

    /// <summary>Row heights of rows a..b: the tallest cell of each row, spanning cells stretch their last row.</summary>
    (float[] Heights, Dictionary<CellEl, Plan> Plans) Band(List<CellEl>[] rows, int a, int b, float[] widths, float avail)
    {
        var heights = new float[b - a + 1];
        var plans = new Dictionary<CellEl, Plan>();
        for (int r = a; r <= b; r++)
            foreach (var cell in rows[r].Where(c => !_done.Contains(c)))
                plans[cell] = cell.Measure(Span(widths, cell).W, avail);
        foreach (var (cell, p) in plans.Where(p => p.Key.RowSpan == 1))
            heights[cell.R - a] = Math.Max(heights[cell.R - a], p.Height);
        foreach (var (cell, p) in plans.Where(p => p.Key.RowSpan > 1))
        {
            int last = Math.Min(b, cell.R + cell.RowSpan - 1) - a;
            float extra = p.Height - heights[(cell.R - a)..(last + 1)].Sum();
            if (extra > 0) heights[last] += extra;
        }
        return (heights, plans);
    }

    void DrawBand(float x, float y, float[] widths, float[] heights, int a, Dictionary<CellEl, Plan> plans, Func<CellEl, float>? height = null)
    {
        foreach (var (cell, p) in plans)
        {
            if (p.Kind == Fit.Wrap) continue;
            var (cx, cw) = Span(widths, cell);
            float top = heights[..(cell.R - a)].Sum();
            float h = height?.Invoke(cell) ?? heights[(cell.R - a)..Math.Min(heights.Length, cell.R - a + cell.RowSpan)].Sum();
            cell.Draw(x + cx, y + top, cw, h);
        }
    }

    Plan Run(float x, float y, float w, float h, bool draw)
    {
        Prepare();
        var widths = Widths(w);
        float tableWidth = Columns.Any(c => !c.Constant) ? w : widths.Sum(), used = 0;
        if (_headerRows!.Length > 0)
        {
            var (hh, hp) = Band(_headerRows, 0, _headerRows.Length - 1, widths, h);
            if (hp.Values.Any(p => p.Kind != Fit.Full) || hh.Sum() > h + Ctx.Eps) return Plan.Wrap;
            if (draw) DrawBand(x, y, widths, hh, 0, hp);
            used = hh.Sum();
        }
        var rows = _rows!;
        int r = _row;
        bool any = false, splitRow = false;
        while (r < rows.Length)
        {
            int e = _bandEnd![r];
            var (heights, plans) = Band(rows, r, e, widths, h - used);
            float bh = heights.Sum();
            if (plans.Values.All(p => p.Kind == Fit.Full) && bh <= h - used + Ctx.Eps || !any && e > r)
            {
                // the band fits (a band of several rows that is too tall for a whole page is drawn as it is)
                if (draw) { DrawBand(x, y + used, widths, heights, r, plans); _done.Clear(); }
                used += bh;
                r = e + 1;
                any = true;
                continue;
            }
            if (any) break;
            // the first row of this page does not fit whole: draw what fits of each cell, continue on the next page
            float rh = plans.Values.Where(p => p.Kind != Fit.Wrap).Select(p => p.Height).DefaultIfEmpty(0).Max();
            if (plans.Values.All(p => p.Kind == Fit.Wrap)) break;
            if (draw)
            {
                DrawBand(x, y + used, widths, [rh], r, plans, _ => rh);
                foreach (var (cell, p) in plans) if (p.Kind == Fit.Full) _done.Add(cell);
            }
            used += rh;
            any = splitRow = true;
            break;
        }
        if (r >= rows.Length && !splitRow)
        {
            if (draw) { _row = 0; _done.Clear(); }
            return Plan.Full(tableWidth, used);
        }
        if (!any) return Plan.Wrap;
        if (draw) _row = r;
        return Plan.Part(tableWidth, used);
    }

    public override Plan Measure(float w, float h) => Run(0, 0, w, h, false);

    public override void Draw(float x, float y, float w, float h)
    {
        if (Run(x, y, w, h, false).Kind != Fit.Wrap) Run(x, y, w, h, true);
    }
}
