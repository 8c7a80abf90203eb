// Stand-in for PdfiumViewer, a PDF renderer: only the members that SolneDor.Media's PdfRenderer calls. A PDF renderer
// is not rebuilt here: the document is checked to be a PDF and its first page's size is read from its MediaBox, and a
// page renders as a blank white page of that size.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PdfiumViewer
{
    [Flags]
    public enum PdfRenderFlags { None = 0 }

    public class PdfDocument : IDisposable
    {
        private const double PointsPerInch = 72.0;
        private readonly SizeF _pageSize;

        private PdfDocument(SizeF pageSize)
        {
            _pageSize = pageSize;
        }

        public static PdfDocument Load(Stream stream)
        {
            var text = Encoding.ASCII.GetString(new BinaryReader(stream).ReadBytes((int)(stream.Length - stream.Position)));
            if (!text.StartsWith("%PDF-", StringComparison.Ordinal))
            {
                throw new IOException("The data is not a PDF document.");
            }
            var box = Regex.Match(text, @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]");
            if (!box.Success)
            {
                return new PdfDocument(new SizeF(612, 792));
            }
            Func<int, float> value = i => float.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture);
            return new PdfDocument(new SizeF(Math.Abs(value(3) - value(1)), Math.Abs(value(4) - value(2))));
        }

        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            return Render(page, (int)Math.Round(_pageSize.Width * dpiX / PointsPerInch), (int)Math.Round(_pageSize.Height * dpiY / PointsPerInch), dpiX, dpiY, flags);
        }

        public Image Render(int page, int width, int height, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            if (page != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(page));
            }
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            bitmap.SetResolution(dpiX, dpiY);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
            }
            return bitmap;
        }

        public void Dispose()
        {
        }
    }
}
