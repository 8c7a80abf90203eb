/*
 * Loads a PDF from a byte array into a PdfiumViewer document at construction. The render methods
 * draw only page index 0 at 96 DPI, either at a requested pixel size or at the page's own size,
 * and Dispose releases the document.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using PdfiumViewer;

namespace SolneDor.Media
{
	public class PdfRenderer : IDisposable
	{
		private readonly PdfDocument _pdfDocument;

		private const int DPI = 96;

		public PdfRenderer(byte[] pdfBytes)
		{
			var stream = new MemoryStream(pdfBytes);
			_pdfDocument = PdfDocument.Load(stream);
		}

		public BitmapSource RenderPdf(int width, int height)
		{
			// The GDI+ bitmap is disposed as soon as it has been converted; callers receive only
			// the converted BitmapSource.
			using (var image = (System.Drawing.Bitmap)_pdfDocument.Render(0, width, height, DPI, DPI, PdfRenderFlags.None))
			{
				return ImageProcessing.ConvertBitmapToBitmapSource(image);
			}
		}

		public BitmapSource RenderPdf()
		{
			using (var image = (System.Drawing.Bitmap)_pdfDocument.Render(0, DPI, DPI, PdfRenderFlags.None))
			{
				return ImageProcessing.ConvertBitmapToBitmapSource(image);
			}
		}

		public System.Drawing.Image RenderPdfToBitmap()
		{
			// Unlike the other render methods, this one hands the image itself to the caller, who
			// then owns it and must dispose it.
			return _pdfDocument.Render(0, DPI, DPI, PdfRenderFlags.None);
		}

		public void Dispose()
		{
			_pdfDocument?.Dispose();
		}
	}
}
