// Stand-in for the QuestPDF library: the layout engine behind the fluent calls Ixletor.Reporting makes.
// Every element first measures (Wrap = nothing fits, Partial = a part fits, Full) and then draws; elements that
// flow over pages (column, table, text, page break, show-once) keep their progress and start over once complete.
using QuestPDF.Infrastructure;
using SkiaSharp;
using Svg.Skia;

namespace QuestPDF.Elements;

internal enum Fit { Wrap, Partial, Full }

internal readonly record struct Plan(Fit Kind, float Width, float Height)
{
    public static readonly Plan Wrap = new(Fit.Wrap, 0, 0);
    public static Plan Full(float w, float h) => new(Fit.Full, w, h);
    public static Plan Part(float w, float h) => new(Fit.Partial, w, h);
}

/// <summary>Drawing context of the page being laid out; Canvas null means a dry run (counting pages, measuring flows).</summary>
internal static class Ctx
{
    [ThreadStatic] public static SKCanvas? Canvas;
    [ThreadStatic] public static int Page;
    [ThreadStatic] public static int Total;
    public const float Eps = 0.01f;
}

internal abstract class Element
{
    public abstract Plan Measure(float w, float h);
    public abstract void Draw(float x, float y, float w, float h);
    public virtual IEnumerable<Element> Children => [];
    public virtual object? State { get => null; set { } }

    public static List<object?> Save(IEnumerable<Element> roots)
    {
        var list = new List<object?>();
        void Walk(Element e) { list.Add(e.State); foreach (var c in e.Children) Walk(c); }
        foreach (var r in roots) Walk(r);
        return list;
    }

    public static void Restore(IEnumerable<Element> roots, List<object?> list)
    {
        int i = 0;
        void Walk(Element e) { e.State = list[i++]; foreach (var c in e.Children) Walk(c); }
        foreach (var r in roots) Walk(r);
    }

    /// <summary>Draws without output, only to advance the flow state.</summary>
    public void DryDraw(float x, float y, float w, float h)
    {
        var canvas = Ctx.Canvas;
        Ctx.Canvas = null;
        try { Draw(x, y, w, h); } finally { Ctx.Canvas = canvas; }
    }
}

/// <summary>A slot holding one child; the fluent calls fill it. Empty slots take no space.</summary>
internal class Container : Element, IContainer
{
    public Element? Child;
    public override IEnumerable<Element> Children => Child is null ? [] : [Child];
    public override Plan Measure(float w, float h) => Child?.Measure(w, h) ?? Plan.Full(0, 0);
    public override void Draw(float x, float y, float w, float h) => Child?.Draw(x, y, w, h);
}

internal sealed class PaddingEl(float l, float t, float r, float b) : Container
{
    public override Plan Measure(float w, float h)
    {
        if (h - t - b < -Ctx.Eps || w - l - r < -Ctx.Eps) return Plan.Wrap;
        var p = base.Measure(Math.Max(0, w - l - r), Math.Max(0, h - t - b));
        return p.Kind == Fit.Wrap ? p : p with { Width = p.Width + l + r, Height = p.Height + t + b };
    }

    public override void Draw(float x, float y, float w, float h) =>
        base.Draw(x + l, y + t, Math.Max(0, w - l - r), Math.Max(0, h - t - b));
}

internal sealed class HeightEl(float height) : Container
{
    /// <summary>
    /// In this stub, content that does not fit the fixed height still measures as the full height.
    /// A child that wraps is left out, and an overlong child is cut off at the height when drawn.
    /// QuestPDF's Height instead passes a child's Wrap on to its parent.
    /// </summary>
    public override Plan Measure(float w, float h)
    {
        if (height > h + Ctx.Eps) return Plan.Wrap;
        var p = base.Measure(w, height);
        return Plan.Full(p.Kind == Fit.Wrap ? 0 : p.Width, height);
    }

    public override void Draw(float x, float y, float w, float h)
    {
        if (base.Measure(w, height).Kind == Fit.Wrap) return;
        Ctx.Canvas?.Save();
        Ctx.Canvas?.ClipRect(new SKRect(x, y, x + w, y + height));
        base.Draw(x, y, w, height);
        Ctx.Canvas?.Restore();
    }
}

internal enum HAlign { None, Left, Center, Right }
internal enum VAlign { None, Top, Middle, Bottom }

internal sealed class AlignEl : Container
{
    public HAlign H;
    public VAlign V;

    public override void Draw(float x, float y, float w, float h)
    {
        var p = base.Measure(w, h);
        if (p.Kind == Fit.Wrap) return;
        float dx = H switch { HAlign.Center => (w - p.Width) / 2, HAlign.Right => w - p.Width, _ => 0 };
        float dy = V switch { VAlign.Middle => (h - p.Height) / 2, VAlign.Bottom => h - p.Height, _ => 0 };
        base.Draw(x + dx, y + dy, H == HAlign.None ? w : p.Width, V == VAlign.None ? h : p.Height);
    }
}

internal sealed class BackgroundEl(Color color) : Container
{
    public override void Draw(float x, float y, float w, float h)
    {
        using var paint = new SKPaint { Color = color.ToSk(), Style = SKPaintStyle.Fill };
        Ctx.Canvas?.DrawRect(x, y, w, h, paint);
        base.Draw(x, y, w, h);
    }
}

internal sealed class BorderEl : Container
{
    public float L, T, R, B;
    public Color Color = "#000000";

    public override void Draw(float x, float y, float w, float h)
    {
        base.Draw(x, y, w, h);
        if (Ctx.Canvas is not { } c) return;
        using var paint = new SKPaint { Color = Color.ToSk(), Style = SKPaintStyle.Fill };
        if (T > 0) c.DrawRect(x - L / 2, y - T / 2, w + (L + R) / 2, T, paint);
        if (B > 0) c.DrawRect(x - L / 2, y + h - B / 2, w + (L + R) / 2, B, paint);
        if (L > 0) c.DrawRect(x - L / 2, y - T / 2, L, h + (T + B) / 2, paint);
        if (R > 0) c.DrawRect(x + w - R / 2, y - T / 2, R, h + (T + B) / 2, paint);
    }
}

/// <summary>Draws its content on the first occasion only; afterwards it takes no space.</summary>
internal sealed class ShowOnceEl : Container
{
    bool _done;
    public override object? State { get => _done; set => _done = (bool)value!; }
    public override Plan Measure(float w, float h) => _done ? Plan.Full(0, 0) : base.Measure(w, h);

    public override void Draw(float x, float y, float w, float h)
    {
        if (_done) return;
        var p = base.Measure(w, h);
        base.Draw(x, y, w, h);
        if (p.Kind == Fit.Full) _done = true;
    }
}

/// <summary>Content that may not be split: it moves to the next page as a whole.</summary>
internal sealed class ShowEntireEl : Container
{
    public override Plan Measure(float w, float h)
    {
        var p = base.Measure(w, h);
        return p.Kind == Fit.Partial ? Plan.Wrap : p;
    }
}

/// <summary>Moves its content to the next page when it does not fit whole and less than MinHeight is left.</summary>
internal sealed class EnsureSpaceEl(float minHeight) : Container
{
    public override Plan Measure(float w, float h)
    {
        var p = base.Measure(w, h);
        return p.Kind == Fit.Partial && h < minHeight ? Plan.Wrap : p;
    }
}

/// <summary>Shrinks its content until it fits the space whole.</summary>
internal sealed class ScaleToFitEl : Container
{
    float? Scale(float w, float h)
    {
        for (float s = 1f; s > 0.05f; s *= 0.9f)
            if (base.Measure(w / s, h / s).Kind == Fit.Full) return s;
        return null;
    }

    public override Plan Measure(float w, float h)
    {
        if (Scale(w, h) is not { } s) return Plan.Wrap;
        var p = base.Measure(w / s, h / s);
        return Plan.Full(p.Width * s, p.Height * s);
    }

    public override void Draw(float x, float y, float w, float h)
    {
        if (Scale(w, h) is not { } s) return;
        Ctx.Canvas?.Save();
        Ctx.Canvas?.Translate(x, y);
        Ctx.Canvas?.Scale(s);
        base.Draw(0, 0, w / s, h / s);
        Ctx.Canvas?.Restore();
    }
}

/// <summary>Ends the page: the first time it fills the rest of it, the second time it takes no space.</summary>
internal sealed class PageBreakEl : Element
{
    bool _broken;
    public override object? State { get => _broken; set => _broken = (bool)value!; }
    public override Plan Measure(float w, float h) => _broken ? Plan.Full(0, 0) : Plan.Part(0, 0);
    public override void Draw(float x, float y, float w, float h) => _broken = !_broken;
}

internal sealed class LineEl(float thickness) : Element
{
    public Color Color = "#000000";
    public override Plan Measure(float w, float h) => thickness <= h + Ctx.Eps ? Plan.Full(w, thickness) : Plan.Wrap;

    public override void Draw(float x, float y, float w, float h)
    {
        using var paint = new SKPaint { Color = Color.ToSk(), Style = SKPaintStyle.Fill };
        Ctx.Canvas?.DrawRect(x, y, w, thickness, paint);
    }
}

internal enum ImageFit { Width, Height, Area }

internal sealed class ImageEl(Image image) : Element
{
    public ImageFit Fit = ImageFit.Width;

    Size SizeIn(float w, float h)
    {
        float iw = image.Sk.Width, ih = image.Sk.Height;
        float s = Fit switch
        {
            ImageFit.Width => w / iw,
            ImageFit.Height => Math.Min(h / ih, float.IsInfinity(w) ? float.MaxValue : w / iw),
            _ => Math.Min(w / iw, h / ih),
        };
        return new Size(iw * s, ih * s);
    }

    public override Plan Measure(float w, float h)
    {
        var s = SizeIn(w, h);
        return s.Height <= h + Ctx.Eps ? Plan.Full(s.Width, s.Height) : Plan.Wrap;
    }

    public override void Draw(float x, float y, float w, float h)
    {
        var s = SizeIn(w, h);
        using var paint = new SKPaint { IsAntialias = true };
        Ctx.Canvas?.DrawImage(image.Sk, new SKRect(x, y, x + s.Width, y + s.Height), new SKSamplingOptions(SKFilterMode.Linear), paint);
    }
}

/// <summary>A picture produced for the space it gets (bitmap bytes or SVG text); it fills that space.</summary>
internal sealed class GeneratedEl(Func<Size, float, byte[]>? bitmap, Func<Size, string>? svg) : Element
{
    public override Plan Measure(float w, float h) => Plan.Full(w, h);

    public override void Draw(float x, float y, float w, float h)
    {
        if (Ctx.Canvas is not { } c || w <= 0 || h <= 0) return;
        c.Save();
        c.ClipRect(new SKRect(x, y, x + w, y + h));
        if (bitmap != null)
        {
            using var img = SKImage.FromEncodedData(bitmap(new Size(w, h), 144));
            if (img != null) c.DrawImage(img, new SKRect(x, y, x + w, y + h));
        }
        else if (svg != null)
        {
            using var doc = new SKSvg();
            doc.FromSvg(svg(new Size(w, h)));
            c.Translate(x, y);
            if (doc.Picture != null) c.DrawPicture(doc.Picture);
        }
        c.Restore();
    }
}

internal sealed class ColumnEl : Element
{
    public readonly List<Container> Items = [];
    int _index;
    public override IEnumerable<Element> Children => Items;
    public override object? State { get => _index; set => _index = (int)value!; }

    Plan Run(float x, float y, float w, float h, bool draw)
    {
        float used = 0, width = 0;
        int i = _index;
        bool partial = false;
        for (; i < Items.Count; i++)
        {
            var p = Items[i].Measure(w, h - used);
            if (p.Kind == Fit.Wrap) break;
            if (draw) Items[i].Draw(x, y + used, w, p.Height);
            used += p.Height;
            width = Math.Max(width, p.Width);
            if (p.Kind == Fit.Partial) { partial = true; break; }
        }
        if (i == Items.Count)
        {
            if (draw) _index = 0;
            return Plan.Full(width, used);
        }
        bool progress = partial || i > _index;
        if (draw) _index = i;
        return progress ? Plan.Part(width, used) : Plan.Wrap;
    }

    public override Plan Measure(float w, float h) => Run(0, 0, w, h, false);
    public override void Draw(float x, float y, float w, float h) => Run(x, y, w, h, true);
}

internal sealed class RowEl : Element
{
    public readonly List<(char Kind, float Size, Container Item)> Items = []; // Kind: 'r' relative, 'c' constant, 'a' auto
    public override IEnumerable<Element> Children => Items.Select(i => (Element)i.Item);

    float[]? Widths(float w, float h)
    {
        var widths = new float[Items.Count];
        float fixedSum = 0, relSum = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            var (kind, size, item) = Items[i];
            if (kind == 'c') widths[i] = size;
            else if (kind == 'a')
            {
                var p = item.Measure(float.PositiveInfinity, h);
                if (p.Kind == Fit.Wrap) return null;
                widths[i] = p.Width;
            }
            else relSum += size;
            if (kind != 'r') fixedSum += widths[i];
        }
        if (fixedSum > w + Ctx.Eps) return null;
        for (int i = 0; i < Items.Count; i++)
            if (Items[i].Kind == 'r') widths[i] = (w - fixedSum) * Items[i].Size / relSum;
        return widths;
    }

    Plan Run(float x, float y, float w, float h, bool draw)
    {
        if (Widths(w, h) is not { } widths) return Plan.Wrap;
        float height = 0;
        bool partial = false;
        for (int i = 0; i < Items.Count; i++)
        {
            var p = Items[i].Item.Measure(widths[i], h);
            if (p.Kind == Fit.Wrap) return Plan.Wrap;
            partial |= p.Kind == Fit.Partial;
            height = Math.Max(height, p.Height);
        }
        if (draw)
        {
            float off = 0;
            for (int i = 0; i < Items.Count; i++) { Items[i].Item.Draw(x + off, y, widths[i], height); off += widths[i]; }
        }
        float total = Items.Any(i => i.Kind == 'r') ? w : widths.Sum();
        return partial ? Plan.Part(total, height) : Plan.Full(total, height);
    }

    public override Plan Measure(float w, float h) => Run(0, 0, w, h, false);
    public override void Draw(float x, float y, float w, float h) => Run(x, y, w, h, true);
}

/// <summary>Flows its content through several columns side by side, page after page.</summary>
internal sealed class MultiColumnEl : Element
{
    public int Count = 2;
    public float Spacing;
    public readonly Container Content = new();
    public override IEnumerable<Element> Children => [Content];

    Plan Run(float x, float y, float w, float h, bool draw)
    {
        float cw = (w - Spacing * (Count - 1)) / Count, height = 0;
        var saved = draw ? null : Save([Content]);
        var result = Plan.Wrap;
        for (int k = 0; k < Count; k++)
        {
            var p = Content.Measure(cw, h);
            if (p.Kind == Fit.Wrap) break;
            if (draw) Content.Draw(x + k * (cw + Spacing), y, cw, p.Height);
            else Content.DryDraw(0, 0, cw, p.Height);
            height = Math.Max(height, p.Height);
            result = p.Kind == Fit.Full ? Plan.Full(w, height) : Plan.Part(w, height);
            if (p.Kind == Fit.Full) break;
        }
        if (saved != null) Restore([Content], saved);
        return result;
    }

    public override Plan Measure(float w, float h) => Run(0, 0, w, h, false);
    public override void Draw(float x, float y, float w, float h) => Run(x, y, w, h, true);
}
