// Stand-in for the FileSignatures library: only the members Ixletor.Server, Ixletor.App and Ixletor.AppV call.
using FileSignatures.Formats;

namespace FileSignatures
{
    /// <summary>A file format known by the magic bytes at the start of its content.</summary>
    public abstract class FileFormat
    {
        protected FileFormat(byte[][] signatures, string mediaType, string extension)
        {
            Signatures = signatures;
            MediaType = mediaType;
            Extension = extension;
        }

        /// <summary>Alternative leading byte sequences; one of them must match.</summary>
        public IReadOnlyList<byte[]> Signatures { get; }
        public string MediaType { get; }
        public string Extension { get; }

        public int HeaderLength => Signatures.Max(s => s.Length);

        public virtual bool IsMatch(ReadOnlySpan<byte> header)
        {
            foreach (var signature in Signatures)
                if (header.Length >= signature.Length && header[..signature.Length].SequenceEqual(signature))
                    return true;
            return false;
        }
    }

    /// <summary>Finds the format of a stream from its leading bytes.</summary>
    public class FileFormatInspector
    {
        private readonly FileFormat[] _formats;

        public FileFormatInspector() : this(new FileFormat[] { new Jpeg(), new Png(), new Bmp(), new Tiff(), new Gif() }) { }

        public FileFormatInspector(IEnumerable<FileFormat> formats) => _formats = formats.ToArray();

        /// <summary>
        /// Reads the header from the start of a seekable stream (the callers hand over a stream they
        /// have just written to) and puts the position back; null when no known format matches.
        /// </summary>
        public FileFormat? DetermineFileFormat(Stream stream)
        {
            ArgumentNullException.ThrowIfNull(stream);
            var header = new byte[_formats.Length == 0 ? 0 : _formats.Max(f => f.HeaderLength)];
            long? position = stream.CanSeek ? stream.Position : null;
            if (position is not null) stream.Position = 0;
            int read = 0, n;
            while (read < header.Length && (n = stream.Read(header, read, header.Length - read)) > 0)
                read += n;
            if (position is not null) stream.Position = position.Value;
            var got = header[..read];
            // The longest matching signature wins, so a more specific format beats a shorter one.
            return _formats.Where(f => f.IsMatch(got)).OrderByDescending(f => f.HeaderLength).FirstOrDefault();
        }
    }
}

namespace FileSignatures.Formats
{
    public abstract class Image : FileFormat
    {
        protected Image(byte[][] signatures, string mediaType, string extension) : base(signatures, mediaType, extension) { }
    }

    public class Jpeg : Image
    {
        public Jpeg() : base([[0xFF, 0xD8, 0xFF]], "image/jpeg", "jpg") { }
    }

    public class Png : Image
    {
        public Png() : base([[0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]], "image/png", "png") { }
    }

    public class Bmp : Image
    {
        public Bmp() : base([[0x42, 0x4D]], "image/bmp", "bmp") { }
    }

    public class Tiff : Image
    {
        public Tiff() : base([[0x49, 0x49, 0x2A, 0x00], [0x4D, 0x4D, 0x00, 0x2A]], "image/tiff", "tif") { }
    }

    public class Gif : Image
    {
        public Gif() : base([[0x47, 0x49, 0x46, 0x38, 0x37, 0x61], [0x47, 0x49, 0x46, 0x38, 0x39, 0x61]], "image/gif", "gif") { }
    }
}
