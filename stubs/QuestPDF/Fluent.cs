// Stand-in for the QuestPDF library: the fluent descriptors and container extensions Ixletor.Reporting calls.
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public interface ITableCellContainer : IContainer { }

public class TextStyle
{
    internal float? Size;
    internal string? Family;
    internal bool? IsBold, IsItalic, IsUnderline;
    internal string? ColorHex;

    TextStyle With(Action<TextStyle> change)
    {
        var copy = (TextStyle)MemberwiseClone();
        change(copy);
        return copy;
    }

    public TextStyle FontSize(float value) => With(s => s.Size = value);
    public TextStyle FontFamily(string value) => With(s => s.Family = value);

    internal TextStyle Merge(TextStyle over) => With(s =>
    {
        s.Size = over.Size ?? Size;
        s.Family = over.Family ?? Family;
        s.IsBold = over.IsBold ?? IsBold;
        s.IsItalic = over.IsItalic ?? IsItalic;
        s.IsUnderline = over.IsUnderline ?? IsUnderline;
        s.ColorHex = over.ColorHex ?? ColorHex;
    });
}

public class TextSpanDescriptor
{
    internal readonly TextStyle Style = new();
    internal string? Content;
    internal char PageKind; // 'c' current page, 't' total pages
    internal TextSpanDescriptor(string? content) => Content = content;
}

public class TextPageNumberDescriptor : TextSpanDescriptor
{
    internal TextPageNumberDescriptor(char kind) : base(null) => PageKind = kind;
}

public class TextBlockDescriptor : TextSpanDescriptor
{
    readonly TextEl _text;
    internal TextBlockDescriptor(TextEl text, string? content) : base(content) => _text = text;
    public TextBlockDescriptor AlignLeft() { _text.Align = HAlign.Left; return this; }
    public TextBlockDescriptor AlignCenter() { _text.Align = HAlign.Center; return this; }
    public TextBlockDescriptor AlignRight() { _text.Align = HAlign.Right; return this; }
}

public static class TextSpanDescriptorExtensions
{
    public static T FontSize<T>(this T d, float value) where T : TextSpanDescriptor { d.Style.Size = value; return d; }
    public static T FontFamily<T>(this T d, string value) where T : TextSpanDescriptor { d.Style.Family = value; return d; }
    public static T Bold<T>(this T d) where T : TextSpanDescriptor { d.Style.IsBold = true; return d; }
    public static T Italic<T>(this T d) where T : TextSpanDescriptor { d.Style.IsItalic = true; return d; }
    public static T Underline<T>(this T d) where T : TextSpanDescriptor { d.Style.IsUnderline = true; return d; }
}

public class TextDescriptor
{
    internal readonly TextEl Text;
    internal TextDescriptor(TextEl text) => Text = text;
    T Add<T>(T span) where T : TextSpanDescriptor { Text.Spans.Add(span); return span; }
    public TextSpanDescriptor Span(string? text) => Add(new TextSpanDescriptor(text));
    public TextPageNumberDescriptor CurrentPageNumber() => Add(new TextPageNumberDescriptor('c'));
    public TextPageNumberDescriptor TotalPages() => Add(new TextPageNumberDescriptor('t'));
}

public class ColumnDescriptor
{
    internal readonly ColumnEl Column = new();
    public IContainer Item()
    {
        var item = new Container();
        Column.Items.Add(item);
        return item;
    }
}

public class RowDescriptor
{
    internal readonly RowEl Row = new();
    IContainer Add(char kind, float size)
    {
        var item = new Container();
        Row.Items.Add((kind, size, item));
        return item;
    }
    public IContainer RelativeItem(float size = 1) => Add('r', size);
    public IContainer AutoItem() => Add('a', 0);
}

public class TableColumnsDefinitionDescriptor
{
    internal readonly TableEl Table;
    internal TableColumnsDefinitionDescriptor(TableEl table) => Table = table;
    public void RelativeColumn(float size = 1) => Table.Columns.Add((false, size));
    public void ConstantColumn(float size, Unit unit = Unit.Point) => Table.Columns.Add((true, size.ToPoints(unit)));
}

public class TableCellDescriptor
{
    readonly List<CellEl> _cells;
    internal TableCellDescriptor(List<CellEl> cells) => _cells = cells;
    public ITableCellContainer Cell()
    {
        var cell = new CellEl();
        _cells.Add(cell);
        return cell;
    }
}

public class TableDescriptor : TableCellDescriptor
{
    internal readonly TableEl Table;
    internal TableDescriptor(TableEl table) : base(table.Cells) => Table = table;
    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new TableColumnsDefinitionDescriptor(Table));
    /// <summary>Cells of the header, drawn again at the top of every page the table continues on.</summary>
    public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(Table.HeaderCells));
}

public class MultiColumnDescriptor
{
    internal readonly MultiColumnEl Multi = new();
    public void Columns(int count) => Multi.Count = Math.Max(1, count);
    public void Spacing(float value, Unit unit = Unit.Point) => Multi.Spacing = value.ToPoints(unit);
    public IContainer Content() => Multi.Content;
}

public class ImageDescriptor
{
    readonly ImageEl _image;
    internal ImageDescriptor(ImageEl image) => _image = image;
    public ImageDescriptor FitHeight() { _image.Fit = ImageFit.Height; return this; }
    public ImageDescriptor FitArea() { _image.Fit = ImageFit.Area; return this; }
}

public class LineDescriptor
{
    readonly LineEl _line;
    internal LineDescriptor(LineEl line) => _line = line;
    public LineDescriptor LineColor(Color color) { _line.Color = color; return this; }
}

public static class ContainerExtensions
{
    internal static float ToPoints(this float value, Unit unit) => unit switch
    {
        Unit.Millimetre => value * 72f / 25.4f,
        Unit.Centimetre => value * 72f / 2.54f,
        _ => value,
    };

    /// <summary>
    /// Each call replaces whatever child the container already holds, so a second content call on
    /// the same container silently drops the first; QuestPDF instead throws when a single-child
    /// container is given another child.
    /// </summary>
    static T Set<T>(this IContainer container, T element) where T : Element
    {
        ((Container)container).Child = element;
        return element;
    }

    public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);
    public static IContainer Element(this IContainer container, Func<IContainer, IContainer> handler) => handler(container);

    public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
    {
        var d = new ColumnDescriptor();
        handler(d);
        container.Set(d.Column);
    }

    public static void Row(this IContainer container, Action<RowDescriptor> handler)
    {
        var d = new RowDescriptor();
        handler(d);
        container.Set(d.Row);
    }

    public static void Table(this IContainer container, Action<TableDescriptor> handler)
    {
        var d = new TableDescriptor(new TableEl());
        handler(d);
        container.Set(d.Table);
    }

    public static void MultiColumn(this IContainer container, Action<MultiColumnDescriptor> handler)
    {
        var d = new MultiColumnDescriptor();
        handler(d);
        container.Set(d.Multi);
    }

    // table cell position and spans
    public static ITableCellContainer ColumnSpan(this ITableCellContainer cell, uint value) { ((CellEl)cell).ColumnSpan = (int)value; return cell; }
    public static ITableCellContainer ColumnSpan(this ITableCellContainer cell, int value) => cell.ColumnSpan((uint)Math.Max(1, value));
    public static ITableCellContainer RowSpan(this ITableCellContainer cell, uint value) { ((CellEl)cell).RowSpan = (int)value; return cell; }
    public static ITableCellContainer Row(this ITableCellContainer cell, uint value) { ((CellEl)cell).Row = (int)value; return cell; }
    public static ITableCellContainer Column(this ITableCellContainer cell, uint value) { ((CellEl)cell).Column = (int)value; return cell; }

    // spacing and size
    public static IContainer Padding(this IContainer c, float value, Unit unit = Unit.Point) { var v = value.ToPoints(unit); return c.Set(new PaddingEl(v, v, v, v)); }
    public static IContainer PaddingVertical(this IContainer c, float value, Unit unit = Unit.Point) { var v = value.ToPoints(unit); return c.Set(new PaddingEl(0, v, 0, v)); }
    public static IContainer PaddingHorizontal(this IContainer c, float value, Unit unit = Unit.Point) { var v = value.ToPoints(unit); return c.Set(new PaddingEl(v, 0, v, 0)); }
    public static IContainer PaddingLeft(this IContainer c, float value, Unit unit = Unit.Point) => c.Set(new PaddingEl(value.ToPoints(unit), 0, 0, 0));
    public static IContainer PaddingRight(this IContainer c, float value, Unit unit = Unit.Point) => c.Set(new PaddingEl(0, 0, value.ToPoints(unit), 0));
    public static IContainer PaddingTop(this IContainer c, float value, Unit unit = Unit.Point) => c.Set(new PaddingEl(0, value.ToPoints(unit), 0, 0));
    public static IContainer PaddingBottom(this IContainer c, float value, Unit unit = Unit.Point) => c.Set(new PaddingEl(0, 0, 0, value.ToPoints(unit)));
    public static IContainer Height(this IContainer c, float value, Unit unit = Unit.Point) => c.Set(new HeightEl(value.ToPoints(unit)));

    // alignment: consecutive calls share one element
    static AlignEl Align(IContainer c) => c is AlignEl { Child: null } a ? a : c.Set(new AlignEl());
    public static IContainer AlignLeft(this IContainer c) { var a = Align(c); a.H = HAlign.Left; return a; }
    public static IContainer AlignCenter(this IContainer c) { var a = Align(c); a.H = HAlign.Center; return a; }
    public static IContainer AlignRight(this IContainer c) { var a = Align(c); a.H = HAlign.Right; return a; }
    public static IContainer AlignMiddle(this IContainer c) { var a = Align(c); a.V = VAlign.Middle; return a; }
    public static IContainer AlignBottom(this IContainer c) { var a = Align(c); a.V = VAlign.Bottom; return a; }

    // borders: consecutive calls share one element
    static BorderEl Border(IContainer c) => c is BorderEl { Child: null } b ? b : c.Set(new BorderEl());
    public static IContainer Border(this IContainer c, float value) { var b = Border(c); b.L = b.T = b.R = b.B = value; return b; }
    public static IContainer BorderTop(this IContainer c, float value) { var b = Border(c); b.T = value; return b; }
    public static IContainer BorderBottom(this IContainer c, float value) { var b = Border(c); b.B = value; return b; }
    public static IContainer BorderLeft(this IContainer c, float value) { var b = Border(c); b.L = value; return b; }
    public static IContainer BorderRight(this IContainer c, float value) { var b = Border(c); b.R = value; return b; }
    public static IContainer BorderColor(this IContainer c, Color color) { var b = Border(c); b.Color = color; return b; }

    public static IContainer Background(this IContainer c, Color color) => c.Set(new BackgroundEl(color));

    // paging
    public static IContainer ShowOnce(this IContainer c) => c.Set(new ShowOnceEl());
    public static IContainer ShowEntire(this IContainer c) => c.Set(new ShowEntireEl());
    public static IContainer EnsureSpace(this IContainer c, float minHeight = 150) => c.Set(new EnsureSpaceEl(minHeight));
    /// <summary>False: whatever is built on the returned container is left out.</summary>
    public static IContainer ShowIf(this IContainer c, bool condition) => condition ? c : new Container();
    public static void PageBreak(this IContainer c) => c.Set(new PageBreakEl());
    public static IContainer ScaleToFit(this IContainer c) => c.Set(new ScaleToFitEl());

    // content
    public static LineDescriptor LineHorizontal(this IContainer c, float thickness, Unit unit = Unit.Point) =>
        new(c.Set(new LineEl(thickness.ToPoints(unit))));

    public static ImageDescriptor Image(this IContainer c, Image image) => new(c.Set(new ImageEl(image)));

    public static void Image(this IContainer c, Func<GenerateDynamicImageDelegatePayload, byte[]> source) =>
        c.Set(new GeneratedEl((size, dpi) => source(new GenerateDynamicImageDelegatePayload
        {
            AvailableSpace = size,
            Dpi = (int)dpi,
            ImageSize = new ImageSize((int)Math.Ceiling(size.Width * dpi / 72), (int)Math.Ceiling(size.Height * dpi / 72)),
        }), null));

    public static void Svg(this IContainer c, Func<Size, string> svg) => c.Set(new GeneratedEl(null, svg));

    public static TextBlockDescriptor Text(this IContainer c, string? text)
    {
        var el = c.Set(new TextEl(PageDescriptor.Current));
        var d = new TextBlockDescriptor(el, text);
        el.Spans.Add(d);
        return d;
    }

    public static void Text(this IContainer c, Action<TextDescriptor> content)
    {
        var el = c.Set(new TextEl(PageDescriptor.Current));
        content(new TextDescriptor(el));
    }
}
