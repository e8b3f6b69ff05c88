/*
 * Extension methods that let a QuestPDF container be drawn with SkiaSharp, either as vector SVG or
 * as a PNG bitmap. Each passes the caller's draw callback a canvas and the size to fill.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;
using System;
using System.IO;
using System.Text;

namespace Ixletor.Reporting.Services
{
    /// <summary>
    /// https://www.questpdf.com/advanced/skiasharp-integration.html
    /// </summary>
    public static class SkiaSharpHelpers
    {
        /// <summary>
        /// SVG based mini-chart
        /// </summary>
        public static void SkiaSharpCanvas(this IContainer container, Action<SKCanvas, Size> drawOnCanvas)
        {
            container.Svg(size =>
            {
                using var stream = new MemoryStream();
                // The canvas is disposed before the stream is read, because the SVG document is
                // only completed when the canvas closes.
                using (var skCanvas = SKSvgCanvas.Create(new SKRect(0.0f, 0.0f, size.Width, size.Height), stream))
                {
                    drawOnCanvas(skCanvas, size);
                }

                var bytes = stream.ToArray();

                return Encoding.UTF8.GetString(bytes);
            });
        }

        public static void SkiaSharpRasterized(this IContainer container, Action<SKCanvas, Size> drawOnCanvas)
        {
            container.Image(payload =>
            {
                using var bitmap = new SKBitmap(payload.ImageSize.Width, payload.ImageSize.Height, false);
                using (var canvas = new SKCanvas(bitmap))
                {
                    // The callback draws in points while the bitmap is sized in pixels, so the
                    // canvas is scaled by DPI over 72. At 144 DPI the scale is 2, and a
                    // 100-point-wide area covers 200 pixels.
                    float num = (float)payload.Dpi / 72f;
                    canvas.Scale(num);
                    drawOnCanvas(canvas, payload.AvailableSpace);
                }
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            });
        }
    }
}
