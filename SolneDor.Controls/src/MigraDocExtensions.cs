using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Image = MigraDocCore.DocumentObjectModel.Shapes.Image;

namespace SolneDor.Controls
{
    /// <summary>
    /// MigraDoc's adding of an image file to a section, which MigraDocCore takes as an image source: the file is read
    /// through ImageSharp.
    /// </summary>
    public static class MigraDocExtensions
    {
        public static Image AddImage(this Section section, string fileName)
        {
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }
            return section.AddImage(ImageSource.FromFile(fileName));
        }
    }
}
