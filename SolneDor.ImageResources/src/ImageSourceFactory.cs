/*
 * Builds a frozen BitmapImage from a file under this assembly's Images folder, given a path
 * relative to it; OnLoad reads the whole file at EndInit.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneDor.ImageResources
{
    public static class ImageSourceFactory
    {
        public static ImageSource CreateFromUri(string uri)
        {
            const string RESOURCE_PATH_PREFIX = "pack://application:,,,/SolneDor.ImageResources;component/Images/";
            string imgUri = RESOURCE_PATH_PREFIX + uri;
            BitmapImage img = new BitmapImage();

            img.BeginInit();
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.UriSource = new System.Uri(imgUri);
            img.EndInit();
            img.Freeze();

            return img;
        }
    }
}
