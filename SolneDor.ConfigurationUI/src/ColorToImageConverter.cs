/*
 * Turns a Color into a solid 16×16 bitmap for one-way bindings that show a color swatch; any other
 * input gives null.
 */
using SolneDor.Controls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    [ValueConversion(typeof(System.Windows.Media.Color), typeof(System.Windows.Media.ImageSource))]
    public class ColorToImageConverter : IValueConverter
    {
        /// <summary>
        /// The buffer and stride derive from this size: 16 × 16 × 4 = 1024 bytes, with a stride of
        /// 16 × 4 = 64 bytes per row.
        /// </summary>
        private const int BitmapSize = 16;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            WriteableBitmap b = new System.Windows.Media.Imaging.WriteableBitmap(
               BitmapSize, BitmapSize, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);

            b.Lock();

            if (value is System.Windows.Media.Color)
            {
                System.Windows.Media.Color c = (System.Windows.Media.Color)value;
                // The bytes follow the Bgr32 layout. The fourth byte (alpha) falls into the unused
                // slot of that format, so the swatch is drawn opaque.
                byte[] pixel = new byte[] { c.B, c.G, c.R, c.A };
                byte[] pixels = new byte[BitmapSize * BitmapSize * 4];
                for (int i = 0; i < pixels.Length; i++)
                {
                    // i % 4 cycles through blue, green, red and the fourth byte, repeating the
                    // same pixel across the whole buffer.
                    pixels[i] = pixel[i % 4];
                }
                System.Windows.Int32Rect rect = new System.Windows.Int32Rect(0, 0, BitmapSize, BitmapSize);
                b.WritePixels(rect, pixels, BitmapSize * 4, 0);
                b.Unlock();
                return b;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way; a color cannot be read back from an image.
            throw new NotSupportedException();
        }
    }
}
