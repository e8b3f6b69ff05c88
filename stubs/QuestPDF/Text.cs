// Stand-in for the QuestPDF library: text layout (styled spans, word wrapping, page numbers, lines continued on the next page)
// and the font lookup (system fonts through fontconfig, fallback per word for missing glyphs).
using System.Collections.Concurrent;
using QuestPDF.Fluent;
using SkiaSharp;

namespace QuestPDF.Elements;

internal static class FontCache
{
    static readonly ConcurrentDictionary<string, SKTypeface> Custom = new(StringComparer.OrdinalIgnoreCase);
    static readonly ConcurrentDictionary<(string, bool, bool, float), SKFont> Fonts = new();

    public static void Register(string name, Stream stream) =>
        Custom[name] = SKTypeface.FromStream(stream) ?? throw new ArgumentException("Keine lesbare Schrift.", nameof(stream));

    public static SKFont Get(string family, bool bold, bool italic, float size) => Fonts.GetOrAdd((family, bold, italic, size), k =>
    {
        var style = new SKFontStyle(bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal,
            italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
        var tf = Custom.TryGetValue(family, out var c) ? c : SKTypeface.FromFamilyName(family, style) ?? SKTypeface.Default;
        // a family that is not installed falls back to a default face of regular style: take its bold/italic face
        if (tf.IsBold != bold || tf.IsItalic != italic) tf = SKFontManager.Default.MatchFamily(tf.FamilyName, style) ?? tf;
        return new SKFont(tf, size)
        {
            Embolden = bold && !tf.IsBold,
            SkewX = italic && !tf.IsItalic ? -0.2f : 0,
            Subpixel = true,
        };
    });

    /// <summary>The font itself when it has every glyph of the text, else a system font that has the first missing one.</summary>
    public static SKFont For(SKFont font, string text)
    {
        if (font.Typeface.ContainsGlyphs(text)) return font;
        var missing = text.EnumerateRunes().First(r => !font.Typeface.ContainsGlyph(r.Value));
        var tf = SKFontManager.Default.MatchCharacter(font.Typeface.FamilyName, font.Typeface.FontStyle, null, missing.Value);
        return tf == null ? font : Fonts.GetOrAdd((tf.FamilyName + "\u0001", font.Embolden || font.Typeface.IsBold, false, font.Size),
            _ => new SKFont(tf, font.Size) { Embolden = font.Embolden, SkewX = font.SkewX, Subpixel = true });
    }
}

internal sealed class TextEl(PageDescriptor? page) : Element
{
    public readonly List<TextSpanDescriptor> Spans = [];
    public HAlign Align;
    int _line;
    (float W, int Page, int Total, List<Line> Lines)? _cache;

    sealed record Piece(string Text, SKFont Font, SKColor Color, bool Underline, float X, float Width);
    sealed class Line
    {
        public readonly List<Piece> Runs = [];
        public float Width, Ascent, Descent;
        public float Height => Ascent + Descent;
    }

    public override object? State { get => _line; set => _line = (int)value!; }

    (SKFont Font, SKColor Color, bool Underline) Style(TextStyle s)
    {
        var st = (page?.TextStyleDefault ?? new TextStyle()).Merge(s);
        return (FontCache.Get(st.Family ?? "Arial", st.IsBold ?? false, st.IsItalic ?? false, st.Size ?? 12),
            SKColor.Parse(st.ColorHex ?? "#000000"), st.IsUnderline ?? false);
    }

    List<Line> Layout(float maxWidth)
    {
        if (_cache is { } c && c.W == maxWidth && c.Page == Ctx.Page && c.Total == Ctx.Total) return c.Lines;
        var lines = new List<Line>();
        var line = new Line();
        bool wrapped = false;
        void Add(string text, SKFont font, SKColor color, bool underline)
        {
            font = FontCache.For(font, text);
            float width = font.MeasureText(text);
            line.Runs.Add(new Piece(text, font, color, underline, line.Width, width));
            line.Width += width;
            line.Ascent = Math.Max(line.Ascent, -font.Metrics.Ascent);
            line.Descent = Math.Max(line.Descent, font.Metrics.Descent);
        }
        void Finish(SKFont font)
        {
            while (line.Runs.Count > 0 && string.IsNullOrWhiteSpace(line.Runs[^1].Text) && wrapped)
            {
                line.Width -= line.Runs[^1].Width;
                line.Runs.RemoveAt(line.Runs.Count - 1);
            }
            if (line.Height == 0) { line.Ascent = -font.Metrics.Ascent; line.Descent = font.Metrics.Descent; }
            lines.Add(line);
            line = new Line();
        }
        SKFont last = Style(new TextStyle()).Font;
        foreach (var span in Spans)
        {
            var (font, color, underline) = Style(span.Style);
            last = font;
            string text = span.PageKind switch { 'c' => $"{Ctx.Page}", 't' => $"{Math.Max(Ctx.Total, Ctx.Page)}", _ => span.Content ?? "" };
            foreach (var token in Tokens(text.Replace("\r\n", "\n").Replace('\t', ' ')))
            {
                if (token == "\n") { wrapped = false; Finish(font); continue; }
                if (token[0] == ' ')
                {
                    if (!(wrapped && line.Runs.Count == 0)) Add(token, font, color, underline);
                    continue;
                }
                float width = FontCache.For(font, token).MeasureText(token);
                if (line.Runs.Any(r => r.Text[0] != ' ') && line.Width + width > maxWidth + Ctx.Eps)
                {
                    wrapped = true;
                    Finish(font);
                }
                if (width > maxWidth + Ctx.Eps && line.Runs.Count == 0)
                {
                    // a word wider than the line is broken between characters
                    var part = "";
                    foreach (var ch in token.EnumerateRunes().Select(r => r.ToString()))
                    {
                        if (part.Length > 0 && FontCache.For(font, part + ch).MeasureText(part + ch) > maxWidth)
                        {
                            Add(part, font, color, underline);
                            wrapped = true;
                            Finish(font);
                            part = "";
                        }
                        part += ch;
                    }
                    Add(part, font, color, underline);
                }
                else Add(token, font, color, underline);
            }
        }
        Finish(last);
        _cache = (maxWidth, Ctx.Page, Ctx.Total, lines);
        return lines;
    }

    static IEnumerable<string> Tokens(string text)
    {
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] == '\n') { yield return "\n"; i++; continue; }
            int j = i;
            bool space = text[i] == ' ';
            while (j < text.Length && text[j] != '\n' && (text[j] == ' ') == space) j++;
            yield return text[i..j];
            i = j;
        }
    }

    Plan Run(float x, float y, float w, float h, bool draw)
    {
        var lines = Layout(w);
        float used = 0, width = 0;
        int i = _line;
        for (; i < lines.Count && used + lines[i].Height <= h + Ctx.Eps; i++)
        {
            var line = lines[i];
            if (draw && Ctx.Canvas is { } canvas)
            {
                float dx = Align switch { HAlign.Center => (w - line.Width) / 2, HAlign.Right => w - line.Width, _ => 0 };
                float baseline = y + used + line.Ascent;
                foreach (var run in line.Runs)
                {
                    using var paint = new SKPaint { Color = run.Color, IsAntialias = true };
                    canvas.DrawText(run.Text, x + dx + run.X, baseline, SKTextAlign.Left, run.Font, paint);
                    if (run.Underline) canvas.DrawRect(x + dx + run.X, baseline + run.Font.Size * 0.12f, run.Width, run.Font.Size * 0.06f, paint);
                }
            }
            used += line.Height;
            width = Math.Max(width, line.Width);
        }
        if (Align != HAlign.None && !float.IsInfinity(w)) width = w;
        if (i == lines.Count)
        {
            if (draw) _line = 0;
            return Plan.Full(width, used);
        }
        bool progress = i > _line;
        if (draw) _line = i;
        return progress ? Plan.Part(width, used) : Plan.Wrap;
    }

    public override Plan Measure(float w, float h) => Run(0, 0, w, h, false);
    public override void Draw(float x, float y, float w, float h) => Run(x, y, w, h, true);
}
