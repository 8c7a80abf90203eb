/*
 * One-way WPF binding converter that turns an ImageIdentifier into the cached ImageSource whose
 * width is exact or closest to Size, with no rescaling.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SolneDor.ImageResources
{
    [ValueConversion(typeof(ImageIdentifier), typeof(ImageSource))]
    public class ImageIdentifierToImageSourceConverter : IValueConverter
    {
        private const long WaitStateBackgroundMediaID = 11004;
        private const long WaitStateBackgroundNightMediaID = 11009;
        private const long NotFoundMediaID = 20;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ImageIdentifier imgIdentifier)
            {
                // In OEM builds, two media IDs are replaced with OEM images before any cache
                // lookup.
                if (OemResources.IsOemVersion)
                {
                    if (imgIdentifier.MediaID == WaitStateBackgroundMediaID)
                    {
                        return OemResources.BackgroundImageWaiting;
                    }
                    else if (imgIdentifier.MediaID == WaitStateBackgroundNightMediaID)
                    {
                        return OemResources.BackgroundDarkImageWaiting;
                    }
                }
                ImageSource resultImage = ImageCacheManager.GetUnscaledImageSource(imgIdentifier.InstallationID,
                    imgIdentifier.MediaID, imgIdentifier.Size);
                // return the unknown image if our image is null
                if (resultImage == null)
                {
                    // Falls back to media ID 20 at the same size, and returns null when that image
                    // is missing too.
                    return ImageCacheManager.GetUnscaledImageSource(imgIdentifier.InstallationID, NotFoundMediaID, imgIdentifier.Size);
                }

                return resultImage;
            }

            // Any other value, including null, yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
