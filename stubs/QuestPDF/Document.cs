// Stand-in for the QuestPDF library: documents and pages, paged out into a PDF with SkiaSharp's PDF backend.
using QuestPDF.Elements;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent;

public class PageDescriptor
{
    [ThreadStatic] internal static PageDescriptor? Current;
    internal PageSize PageSizeValue = new(595.4f, 842f);
    internal float Left, Top, Right, Bottom;
    internal Color Color = "#FFFFFF";
    internal TextStyle TextStyleDefault = new();
    internal readonly Container HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

    public void Size(PageSize size) => PageSizeValue = size;
    public void Margin(float value, Unit unit = Unit.Point) => Left = Top = Right = Bottom = value.ToPoints(unit);
    public void PageColor(Color color) => Color = color;
    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => TextStyleDefault = handler(TextStyleDefault);
    public IContainer Header() => HeaderSlot;
    public IContainer Content() => ContentSlot;
    public IContainer Footer() => FooterSlot;
}

public class Document
{
    readonly Action<IDocumentContainer> _handler;
    DocumentMetadata? _metadata;

    Document(Action<IDocumentContainer> handler) => _handler = handler;

    public static Document Create(Action<IDocumentContainer> handler) => new(handler);

    public Document WithMetadata(DocumentMetadata metadata)
    {
        _metadata = metadata;
        return this;
    }

    sealed class DocumentContainer : IDocumentContainer
    {
        public readonly List<PageDescriptor> Pages = [];
        public void Page(Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            var outer = PageDescriptor.Current;
            PageDescriptor.Current = page;
            try { handler(page); } finally { PageDescriptor.Current = outer; }
            Pages.Add(page);
        }
    }

    /// <summary>Lays the pages out twice: a dry run counts the pages for TotalPages, the second run draws.</summary>
    public byte[] GeneratePdf()
    {
        var container = new DocumentContainer();
        _handler(container);
        var roots = container.Pages.SelectMany(p => new Element[] { p.HeaderSlot, p.ContentSlot, p.FooterSlot }).ToList();
        var start = Element.Save(roots);
        int total = Render(container.Pages, null, 0);
        Element.Restore(roots, start);

        using var stream = new MemoryStream();
        var m = _metadata;
        // The Producer is fixed text here, whatever the metadata holds. QuestPDF takes the
        // producer from DocumentMetadata.Producer.
        var meta = new SKDocumentPdfMetadata
        {
            Title = m?.Title, Author = m?.Author, Subject = m?.Subject, Keywords = m?.Keywords,
            Creation = (m?.CreationDate ?? DateTimeOffset.Now).DateTime, Modified = (m?.ModifiedDate ?? DateTimeOffset.Now).DateTime,
            Producer = "Ixletor.Reporting", RasterDpi = 144,
        };
        using (var pdf = SKDocument.CreatePdf(stream, meta))
        {
            Render(container.Pages, pdf, total);
            pdf.Close();
        }
        return stream.ToArray();
    }

    static int Render(List<PageDescriptor> pages, SKDocument? pdf, int total)
    {
        int number = 0;
        Ctx.Total = total;
        try
        {
            foreach (var page in pages)
            {
                while (true)
                {
                    Ctx.Page = ++number;
                    if (number > 10000) throw new InvalidOperationException("Der Bericht bricht nicht ab (mehr als 10000 Seiten).");
                    float w = page.PageSizeValue.Width, h = page.PageSizeValue.Height;
                    float cw = w - page.Left - page.Right, ch = h - page.Top - page.Bottom;
                    float hh = Height(page.HeaderSlot.Measure(cw, ch));
                    float fh = Height(page.FooterSlot.Measure(cw, ch - hh));
                    float avail = ch - hh - fh;
                    var plan = page.ContentSlot.Measure(cw, avail);
                    // Content that fits on no empty page throws InvalidOperationException here.
                    // QuestPDF reports such content with its own DocumentLayoutException.
                    if (plan.Kind == Fit.Wrap)
                        throw new InvalidOperationException($"Der Inhalt passt auf Seite {number} nicht auf eine leere Seite.");
                    Ctx.Canvas = pdf?.BeginPage(w, h);
                    Ctx.Canvas?.Clear(page.Color.ToSk());
                    page.HeaderSlot.Draw(page.Left, page.Top, cw, hh);
                    page.ContentSlot.Draw(page.Left, page.Top + hh, cw, avail);
                    page.FooterSlot.Draw(page.Left, page.Top + hh + avail, cw, fh);
                    if (pdf != null) pdf.EndPage();
                    Ctx.Canvas = null;
                    if (plan.Kind == Fit.Full) break;
                }
            }
        }
        finally { Ctx.Canvas = null; }
        return number;
    }

    static float Height(Plan p) => p.Kind == Fit.Wrap ? 0 : p.Height;
}
