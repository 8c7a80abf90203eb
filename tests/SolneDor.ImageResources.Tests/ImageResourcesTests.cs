using System.Drawing;
using NUnit.Framework;
using SolneDor.ImageResources;

namespace SolneDor.ImageResources.Tests
{
    public class ImageResourcesTests
    {
        // The PDF export reads its logo by manifest name, with GDI+ and no WPF dispatcher.
        [Test]
        public void PdfExportLogoLoadsByManifestName()
        {
            using (var stream = typeof(ImageIdentifier).Assembly.GetManifestResourceStream("SolneDor.ImageResources.Images.Logo-PDFExport.png"))
            using (var logo = new Bitmap(stream))
            {
                Assert.Greater(logo.Width, 0);
            }
        }
    }
}
