// Stand-in for the QuestPDF library: only the members Ixletor.Reporting calls (settings, units, colours, sizes, images).
using QuestPDF.Elements;
using SkiaSharp;

namespace QuestPDF
{
    /// <summary>
    /// Leaving License null does not stop rendering in this stub, unlike QuestPDF, which throws
    /// when a document is generated with no licence set.
    /// </summary>
    public static class Settings
    {
        /// <summary>Kept for the caller's licence line; the stand-in renders the same either way.</summary>
        public static Infrastructure.LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType { Community, Professional, Enterprise }

    public enum Unit { Point, Millimetre, Centimetre }

    public readonly record struct Size(float Width, float Height);

    public readonly record struct ImageSize(int Width, int Height);

    /// <summary>Hex colour ("#RRGGBB" or "#AARRGGBB"); converts to and from string.</summary>
    public readonly struct Color
    {
        public string Hex { get; }
        public Color(string hex) => Hex = hex;
        public static implicit operator Color(string hex) => new(hex);
        public static implicit operator string(Color c) => c.Hex;
        public override string ToString() => Hex;
        internal SKColor ToSk() => SKColor.Parse(Hex);
    }

    public class PageSize
    {
        public float Width { get; }
        public float Height { get; }
        public PageSize(float width, float height) { Width = width; Height = height; }
        public PageSize Portrait() => new(Math.Min(Width, Height), Math.Max(Width, Height));
        public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
    }

    public interface IContainer { }

    public interface IDocumentContainer
    {
        void Page(Action<Fluent.PageDescriptor> handler);
    }

    public class DocumentMetadata
    {
        public string? Title { get; set; }
        public string? Author { get; set; }
        public string? Subject { get; set; }
        public string? Keywords { get; set; }
        public string? Language { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;
        public DateTimeOffset ModifiedDate { get; set; } = DateTimeOffset.Now;
    }

    public class GenerateDynamicImageDelegatePayload
    {
        public Size AvailableSpace { get; init; }
        public ImageSize ImageSize { get; init; }
        public int Dpi { get; init; }
    }

    /// <summary>An encoded JPEG/PNG/... picture; invalid data throws on creation.</summary>
    public class Image
    {
        internal SKImage Sk { get; }
        private Image(SKImage sk) => Sk = sk;

        public static Image FromBinaryData(byte[] data) =>
            new(SKImage.FromEncodedData(data) ?? throw new ArgumentException("Die Bilddaten sind kein lesbares Bild."));

        public static Image FromStream(Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return FromBinaryData(ms.ToArray());
        }
    }
}

namespace QuestPDF.Helpers
{
    using QuestPDF.Infrastructure;

    public static class PageSizes
    {
        public static PageSize A4 => new(595.4f, 842f);
    }

    public static class Colors
    {
        public static Color White => "#FFFFFF";
        public static Color Black => "#000000";

        public static class Grey
        {
            public static Color Lighten1 => "#BDBDBD";
            public static Color Lighten2 => "#E0E0E0";
            public static Color Lighten3 => "#EEEEEE";
            public static Color Lighten4 => "#F5F5F5";
        }
    }
}

namespace QuestPDF.Drawing
{
    public static class FontManager
    {
        /// <summary>Makes the font in the stream available under the given family name.</summary>
        public static void RegisterFontWithCustomName(string fontName, Stream stream) => FontCache.Register(fontName, stream);
    }
}
