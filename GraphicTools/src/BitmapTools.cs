using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace GraphicTools
{
    /// <summary>
    /// Contains simple methods for manipulating bitmaps
    /// </summary>
    public class BitmapTools
    {
        /// <summary>
        /// Rescales a bitmap to retain aspect
        /// </summary>
        /// <param name="bmpSource">Bitmap to rescale</param>
        /// <param name="width">Horizontal size of rescaled image</param>
        /// <param name="height">Vertical size of rescaled image</param>
        /// <param name="bPad">True to pad image to given width/height, or false to return a Bitmap sized to retain aspect</param>
        /// <returns>A resized Bitmap instance</returns>
        public static Bitmap ScaleKeepAspect(Bitmap bmpSource, int width, int height, bool bPad)
        {
            Bitmap bmpRet = null;

            // Get our new dimensions
            Size newSize = GetAspectSize(bmpSource.Width, bmpSource.Height, width, height);

            // Offsets for padding
            int offsetX = 0;
            int offsetY = 0;

            // Create new ims
            if (bPad)
            {
                // Integer division centres the image; any odd leftover pixel ends up on the right
                // or bottom, e.g. (100 - 99) / 2 = 0.
                offsetX = (width - newSize.Width) / 2;
                offsetY = (height - newSize.Height) / 2;

                // The margins around the drawn image are never filled, so they keep the new
                // bitmap's initial pixels.
                bmpRet = new Bitmap(width, height);
            }
            else
            {
                bmpRet = new Bitmap(newSize.Width, newSize.Height);
            }

            // Create our graphics and render onto our new Bitmap
            using (Graphics g = Graphics.FromImage(bmpRet))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                g.DrawImage(bmpSource, offsetX, offsetY, newSize.Width, newSize.Height);
            }

            return bmpRet;
        }

        /// <summary>
        /// Determines rescale for source bitmap depending on pad options
        /// </summary>
        /// <param name="iWidth">Source bitmap width</param>
        /// <param name="iHeight">Source bitmap height</param>
        /// <param name="iDestWidth">Destination bitmap width</param>
        /// <param name="iDestHeight">Destination bitmap height</param>
        /// <returns>Size structure representing our new rescaled size</returns>
        public static Size GetAspectSize(int iWidth, int iHeight, int iDestWidth, int iDestHeight)
        {
            float w1 = (float)iWidth / (float)iHeight;
            float w2 = (float)iDestWidth / (float)iDestHeight;

            Size sz = new Size();

            // A larger source ratio means the source is relatively wider, so width fills the
            // target and height shrinks; e.g. 400x200 into 100x100 gives 100x50.
            if (w1 > w2)
            {
                // Scale by width
                sz.Width = iDestWidth;
                // The cast truncates, so the scaled side can come out a pixel short of the exact
                // ratio.
                sz.Height = (int)(iDestWidth / w1);
            }
            else
            {
                // Scale by height
                sz.Width = (int)(iDestHeight * w1);
                sz.Height = iDestHeight;
            }

            return sz;
        }
    }
}
