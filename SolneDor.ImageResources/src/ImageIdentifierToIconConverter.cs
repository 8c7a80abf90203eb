using System;
using System.Windows.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolneDor.ImageResources
{    
    /// <summary>This converter converts an object of type ImageIdentifier 
    /// to an <see cref="Icon"/> object.
    /// </summary>
    [ValueConversion(typeof(ImageIdentifier), typeof(Icon))]
    public class ImageIdentifierToIconConverter : IValueConverter {
        // The image cache manager is asked for the image with a width of
        // 16 pixels. The image is scaled to 16x16, saved as PNG and wrapped
        // into an icon.
        /// <summary>Converts an <see cref="ImageIdentifier"/> to an 
        /// <see cref="Icon"/> of size 16x16. The icon is created from the
        /// cached image requested with a width of 16 pixel.
        /// </summary>
        /// <param name="value">The identifier for the image part of the icon.
        /// </param>
        /// <param name="targetType">not evaluated</param>
        /// <param name="parameter">not evaluated</param>
        /// <param name="culture">not evaluated</param>
        /// <returns>
        /// A converted value. If the method returns null, then the valid
        /// null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, 
                              System.Globalization.CultureInfo culture)
        {
            // Any value that is not an ImageIdentifier, including null, yields null.
            ImageIdentifier ii = value as ImageIdentifier;
            if( ii != null ) {
                Icon icon = null;
                // This outer stream is never written; the icon is built from iconStream below.
                using (MemoryStream ms = new MemoryStream()) {
                    Image img = 
                        ImageCacheManager.GetImage(ii.InstallationID, 
                                                   ii.MediaID, 16);
                    // A missing cache entry yields null, not an empty icon.
                    if (img != null) {
                        // Scaling forces 16x16 whatever width the cache returned, so the bytes
                        // written to the header at indexes 6 and 7 always fit.
                        using (Bitmap image = new Bitmap(img, new System.Drawing.Size(16, 16)))
                        {
                            byte[] imageData;

                            using (MemoryStream tmpStream = new MemoryStream())
                            {
                                image.Save(tmpStream, ImageFormat.Png);
                                tmpStream.Position = 0;

                                imageData = tmpStream.ToArray();

                                // These 22 bytes are a 6-byte ICO file header with an image count
                                // of 1, followed by one 16-byte directory entry; the size and
                                // offset fields are filled in below.
                                var icoHeader = new byte[]
                                  { 0, 0, 1, 0, 1, 0, 0, 0, 0, 0, 1, 0, 24, 0,
                                    0, 0, 0, 0, 0, 0, 0, 0 };

                                using (MemoryStream iconStream = new MemoryStream())
                                {
                                    icoHeader[6] = (byte)image.Width;
                                    icoHeader[7] = (byte)image.Height;

                                    // Only the two low bytes of the PNG length are written, so the
                                    // stored size is correct only while the PNG stays below 65536
                                    // bytes; a 16x16 PNG is normally far smaller.
                                    icoHeader[14] = (byte)(imageData.Length & 0xff);
                                    icoHeader[15] = (byte)(imageData.Length >> 8);
                                    // The image data starts right after the header, so its offset
                                    // is the header length, 22.
                                    icoHeader[18] = (byte)icoHeader.Length;

                                    iconStream.Write(icoHeader, 0, icoHeader.Length);
                                    iconStream.Write(imageData, 0, imageData.Length);

                                    iconStream.Position = 0;
                                    // Icon reads the stream inside this using block, before
                                    // iconStream is disposed.
                                    icon = new Icon(iconStream);
                                }
                            }
                        }
                    }
                }
                return icon; 
            }
            return null;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Nothing; the method always throws.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, 
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }
    }
}
