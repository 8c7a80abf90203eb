using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using System.Drawing;

namespace SolneDor.ImageResources
{    
    /// <summary>This converter converts a long object containing an ImageID 
    /// to an <see cref="ImageSource"/> object with minimum 16 pixels width.
    /// </summary>
    [ValueConversion(typeof(long),typeof(ImageSource))]
    public class MediaIDToImageSourceConverter16Pixel : System.Windows.Data.IValueConverter {
        /// <summary>Converts a long value containing an ImageID to an 
        /// <see cref="ImageSource"/> with minimum 16 pixels width.
        /// </summary>
        /// <param name="value">The ImageID as long.</param>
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
            // An image source with a width of exactly 16 pixels is returned
            // if the cache holds one. Otherwise the first image source in the
            // cache is used.
            // Since bitmaps with an installation ID of Guid.Empty belong to the size 
            // set name No Size, Guid.Empty is used. 
            if (value is long) {
                // Guid.Empty selects the size-set entries that are not tied to an installation, as
                // the comment above explains.
                long mediaID = (long)value;
                List<ImageSource> lImageSources = 
                            ImageCacheManager.GetImageSources(Guid.Empty, mediaID);
                foreach (ImageSource img in lImageSources) {
                    // Width is in device-independent units, so an exact 16 matches only a source
                    // whose size resolves to 16 at 96 DPI.
                    if ((img.Width) == 16) {
                        return img;
                    }
                }
                // If no source is exactly 16 wide, the first cached source is used whatever its
                // size; an empty list yields null.
                if (lImageSources.Count > 0) {
                    return lImageSources[0];
                }
            }            
            return null; 
        }

        /// <summary>Converting back is not supported. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">not evaluated</param>
        /// <param name="parameter">not evaluated</param>
        /// <param name="culture">not evaluated</param>
        /// <returns>Nothing; the method always throws.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, 
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }
    }
}
