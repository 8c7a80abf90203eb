/*
 * Keeps decoded images in memory, keyed first by installation GUID and then by media ID, in two
 * parallel forms: WPF ImageSource and System.Drawing Image. The Guid.Empty slot is filled from
 * embedded assembly resources by CreateCacheForMediaIDImages, while other installations are filled
 * from byte arrays through SetImages, which replaces, or AddImages, which appends. Both decode
 * outside CachesLock and then store under it. A lookup by width first looks for an exact width
 * among the built-in images, then among the installation's own, then falls back to the closest
 * width. GetImage and GetImageSource then rescale that result to a square of the requested width.
 * WPF bitmaps are created on one chosen dispatcher thread and frozen so that other threads can
 * read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Size = System.Drawing.Size;

namespace SolneDor.ImageResources
{
    public static class ImageCacheManager
    {
        /// <summary>
        /// Manifest resources whose names start with this prefix, compared case-insensitively, are
        /// loaded as built-in images, and the text after it up to the first dot is taken as the
        /// media ID.
        /// </summary>
        private const string RESOURCE_NAME_PREFIX = "SolneDor.ImageResources.MediaID.";

        /// <summary>
        /// Guards both dictionaries below, while each ImageCache also has its own lock for its
        /// entry list.
        /// </summary>
        private static readonly object CachesLock = new object();

        /// <summary>
        /// Guid.Empty holds the images from embedded resources, and any other key holds the images
        /// set or added for that installation.
        /// </summary>
        private static readonly Dictionary<Guid, ImageCache<ImageSource>> ImageSourceCaches =
            new Dictionary<Guid, ImageCache<ImageSource>>();

        private static readonly Dictionary<Guid, ImageCache<System.Drawing.Image>> ImageCaches =
            new Dictionary<Guid, ImageCache<System.Drawing.Image>>();

        /// <summary>
        /// Set to true only after the built-in caches are stored under Guid.Empty, so the
        /// Dictionary.Add calls in CreateCacheForMediaIDImages do not run a second time for the
        /// same key.
        /// </summary>
        public static bool StaticCachesInitialized { get; private set; }

        /// <summary>
        /// Optional sink that takes a method name and a message; while it is null, log messages are
        /// dropped.
        /// </summary>
        public static Action<string, string> LogFunction { get; set; }

        /// <summary>
        /// The thread on which WPF bitmaps are built, chosen either explicitly by
        /// SetDispatcherThread or lazily by CheckAccess.
        /// </summary>
        private static Dispatcher Dispatcher { get; set; }

        private static void Log(string method, string message)
        {
            if (LogFunction != null)
            {
                LogFunction(method, message);
            }
        }

        /// <summary>
        /// Makes the calling thread the one that all later CheckAccess calls compare against,
        /// replacing any dispatcher chosen lazily before.
        /// </summary>
        public static void SetDispatcherThread()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        private static bool CheckAccess()
        {
            // Without an explicit dispatcher, the main window's dispatcher is preferred.
            if (Dispatcher == null && Application.Current != null && Application.Current.MainWindow != null)
            {
                Dispatcher = Application.Current.MainWindow.Dispatcher;
            }

            if (Dispatcher == null)
            {
                // As a last resort, CurrentDispatcher belongs to whichever thread gets here first,
                // so that thread becomes the owner for all later calls.
                Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            }

            // True when the caller already runs on the chosen dispatcher thread; false means the
            // work has to be marshalled through Invoke.
            return Dispatcher.CheckAccess();
        }

        public static void CreateCacheForMediaIDImages()
        {
            if (!CheckAccess())
            {
                // Invoke is synchronous, so when it returns the caches have already been built on
                // the dispatcher thread.
                Dispatcher.Invoke(CreateCacheForMediaIDImages);
                return;
            }

            lock (CachesLock)
            {
                // Only the first call loads resources, and later calls do nothing until
                // ClearCacheForMediaIDImages resets the flag.
                if (!StaticCachesInitialized)
                {
                    // create ImageSource cache
                    ImageCache<ImageSource> imageSourceCache = new ImageCache<ImageSource>();
                    ImageCache<System.Drawing.Image> imageCache = new ImageCache<Image>();

                    // The assembly is found through the converter type, so resources are read from
                    // the assembly that defines it.
                    Assembly asm = typeof(ImageIdentifierToImageSourceConverter).Assembly;

                    string[] resourceNames = asm.GetManifestResourceNames();
                    
                    foreach (string name in resourceNames)
                    {
                        if (name.StartsWith(RESOURCE_NAME_PREFIX, StringComparison.OrdinalIgnoreCase))
                        {
                            // Example: for the prefix followed by "20.icon.png", mediaIDAndName is
                            // "20.icon.png", firstDotPosition is 2 and the parsed ID is 20.
                            // Resources whose leading segment is not an int are skipped.
                            string mediaIDAndName = name.Substring(RESOURCE_NAME_PREFIX.Length);
                            int firstDotPosition = mediaIDAndName.IndexOf('.');
                            int mediaID;

                            if (int.TryParse(mediaIDAndName.Substring(0, firstDotPosition), out mediaID))
                            {
                                // add BitmapImage
                                BitmapImage bmp = new BitmapImage();
                                bmp.BeginInit();
                                bmp.StreamSource = asm.GetManifestResourceStream(name);
                                bmp.EndInit();
                                // Freezing makes the bitmap read-only, so threads other than the
                                // dispatcher can use it.
                                bmp.Freeze();
                                imageSourceCache.AddImage(mediaID, bmp);

                                // add Image source
                                Image img = Image.FromStream(asm.GetManifestResourceStream(name));
                                imageCache.AddImage(mediaID, img);
                            }
                        }
                    }

                    // Stored only after every resource has been read, so a lookup never sees a
                    // half-filled built-in cache.
                    ImageSourceCaches.Add(Guid.Empty,imageSourceCache);
                    ImageCaches.Add(Guid.Empty, imageCache);

                    StaticCachesInitialized = true;
                }
            }
        }

        internal static void ClearCacheForMediaIDImages()
        {
            lock (CachesLock)
            {
                // Once both Guid.Empty entries are removed, lookups find no built-in images until
                // CreateCacheForMediaIDImages runs again.
                ImageCaches.Remove(Guid.Empty);
                ImageSourceCaches.Remove(Guid.Empty);
            }

            StaticCachesInitialized = false;
        }

        /// <summary>
        /// Callers hold CachesLock around this, because the dictionary check and the add must not
        /// interleave with other changes.
        /// </summary>
        private static ImageCache<ImageSource> GetOrCreateImageSourceCache(Guid installationID)
        {
            ImageCache<ImageSource> cache;

            if (!ImageSourceCaches.TryGetValue(installationID, out cache))
            {
                cache = new ImageCache<ImageSource>();
                ImageSourceCaches.Add(installationID, cache);
            }

            return cache;
        }

        private static ImageCache<System.Drawing.Image> GetOrCreateImageCache(Guid installationID)
        {
            ImageCache<System.Drawing.Image> cache;

            if (!ImageCaches.TryGetValue(installationID, out cache))
            {
                cache = new ImageCache<System.Drawing.Image>();
                ImageCaches.Add(installationID, cache);
            }

            return cache;
        }

        /// <summary>
        /// Decoding failures are logged and then rethrown, so a BitmapImage that never finished
        /// initialising is not returned.
        /// </summary>
        private static ImageSource CreateImageSourceFromByteArray(byte[] data)
        {
            if (!CheckAccess())
            {
                // When called off the dispatcher thread, the method is re-entered there with the
                // same data, and an exception raised while decoding comes back out of Invoke to
                // this caller.
                return (ImageSource)Dispatcher.Invoke(new Func<byte[], ImageSource>(CreateImageSourceFromByteArray), data);
            }

            BitmapImage bmp = new BitmapImage();
            try
            {
                bmp.BeginInit();
                // The stream stays assigned as StreamSource, and ScaleImageSource later reuses it
                // to decode again at another size.
                bmp.StreamSource = new MemoryStream(data);
                bmp.EndInit();
                bmp.Freeze();
            }
            catch (Exception ex)
            {
                Log(@"CreateImageSourceFromByteArray", ex.Message);
                throw;
            }

            return bmp;
        }

        /// <summary>
        /// GDI+ normally needs the source stream kept open for an Image's lifetime, so this one is
        /// left open after FromStream.
        /// </summary>
        private static System.Drawing.Image CreateImageFromByteArray(byte[] data)
        {
            Image img;
            MemoryStream ms = new MemoryStream(data);
            img = Image.FromStream(ms);

            return img;
        }

        public static void SetImages(Guid installationID, long mediaID, List<byte[]> images)
        {
            // GDI+ images are stored first, then the WPF ones, and each list replaces whatever the
            // installation had for this media ID.
            SetSystemDrawingImages(installationID, mediaID, images);
            SetImageSources(installationID, mediaID, images);
        }

        private static void SetImageSources(Guid installationID, long mediaID, List<byte[]> imageData)
        {
            List<ImageSource> images = new List<ImageSource>();
            foreach (byte[] data in imageData)
            {
                // Null or empty arrays are skipped silently, and an array that fails to decode is
                // logged and skipped, so the stored list can be shorter than the input.
                if (data == null || data.Length == 0)
                {
                    continue;
                }

                try
                {
                    images.Add(CreateImageSourceFromByteArray(data));
                }
                catch(Exception ex)
                {
                    Log(@"SetImageSources", $"Cannot create image for mediaID {mediaID}: {ex.Message}");
                }
            }

            // Decoding happens before this point, so CachesLock is held only for the cache update.
            lock (CachesLock)
            {
                ImageCache<ImageSource> cache = GetOrCreateImageSourceCache(installationID);
                // ImageCache.SetImages removes the old entry first, so with an empty list the
                // media ID ends up with no entry at all.
                cache.SetImages(mediaID, images);
            }
        }

        private static void SetSystemDrawingImages(Guid installationID, long mediaID, List<byte[]> imageData)
        {
            List<System.Drawing.Image> images = new List<System.Drawing.Image>();
            foreach (byte[] data in imageData)
            {
                if (data == null || data.Length == 0)
                {
                    continue;
                }

                try
                {
                    images.Add(CreateImageFromByteArray(data));
                }
                catch (Exception ex)
                {
                    Log(@"SetSystemDrawingImages", $"Cannot create image for mediaID {mediaID}: {ex.Message}");
                }
            }

            lock (CachesLock)
            {
                ImageCache<System.Drawing.Image> cache = GetOrCreateImageCache(installationID);
                cache.SetImages(mediaID, images);
            }
        }

        /// <summary>
        /// Unlike SetImages, this appends to whatever is already cached for the media ID, so the
        /// same data added twice is stored twice.
        /// </summary>
        public static void AddImages(Guid installationID, long mediaID, List<byte[]> images)
        {
            AddSystemDrawingImages(installationID, mediaID, images);
            AddImageSources(installationID, mediaID, images);
        }

        private static void AddImageSources(Guid installationID, long mediaID, List<byte[]> imageData)
        {
            var imgs = new List<ImageSource>();
            foreach (byte[] data in imageData)
            {
                if (data == null || data.Length == 0)
                {
                    continue;
                }

                try
                {
                    imgs.Add(CreateImageSourceFromByteArray(data));
                }
                catch (Exception ex)
                {
                    Log(@"AddImageSources", $"Cannot create image for mediaID {mediaID}: {ex.Message}");
                }
            }

            lock (CachesLock)
            {
                ImageCache<ImageSource> cache = GetOrCreateImageSourceCache(installationID);
                foreach (ImageSource img in imgs)
                {
                    cache.AddImage(mediaID, img);
                }
            }
        }

        private static void AddSystemDrawingImages(Guid installationID, long mediaID, List<byte[]> imageData)
        {
            List<System.Drawing.Image> images = new List<System.Drawing.Image>();
            foreach (byte[] data in imageData)
            {
                if (data == null || data.Length == 0)
                {
                    continue;
                }

                try
                {
                    images.Add(CreateImageFromByteArray(data));
                }
                catch (Exception ex)
                {
                    Log(@"AddSystemDrawingImages", $"Cannot create image for mediaID {mediaID}: {ex.Message}");
                }
            }

            lock (CachesLock)
            {
                ImageCache<System.Drawing.Image> cache = GetOrCreateImageCache(installationID);
                foreach (System.Drawing.Image img in images)
                {
                    cache.AddImage(mediaID, img);
                }
            }
        }
        
        /// <summary>
        /// The returned list is a copy, so it can be enumerated after the lock is released.
        /// </summary>
        public static List<ImageSource> GetImageSources(Guid installationID, long mediaID)
        {
            List<ImageSource> images;
            lock (CachesLock)
            {
                // An installation that has no cache yields an empty list, never null.
                if (ImageSourceCaches.TryGetValue(installationID, out var cache))
                {
                    images = cache.GetImages(mediaID);
                }
                else
                {
                    images = new List<ImageSource>();
                }
            }

            return images;
        }

        public static List<System.Drawing.Image> GetImages(Guid installationID, long mediaID)
        {
            List<System.Drawing.Image> images;
            lock (CachesLock)
            {
                if (ImageCaches.TryGetValue(installationID, out var cache))
                {
                    images = cache.GetImages(mediaID);
                }
                else
                {
                    images = new List<System.Drawing.Image>();
                }
            }

            return images;
        }

        /// <summary>
        /// scales the given ImageSource to the given size
        /// </summary>
        /// <remarks>
        /// this recreates the ImageSource from the underlying stream
        /// </remarks>
        internal static ImageSource ScaleImageSource(ImageSource img, Size destinationSize)
        {
            // Setting both DecodePixelWidth and DecodePixelHeight decodes to exactly that size,
            // without keeping the aspect ratio.
            BitmapImage bmp = new BitmapImage();
            try
            {
                bmp.BeginInit();
                bmp.DecodePixelHeight = destinationSize.Height;
                bmp.DecodePixelWidth = destinationSize.Width;
                // The cast sits inside the try, so a source that is not a BitmapImage is logged
                // and the original is returned, the same as for a decoding failure.
                bmp.StreamSource = ((BitmapImage) img).StreamSource;
                bmp.EndInit();
                bmp.Freeze();
            }
            catch (Exception ex)
            {
                Log(@"ScaleImageSource", ex.Message);
                return img; // return the unscaled image
            }

            return bmp;
        }

        /// <summary>
        /// Ties keep the earlier image because the comparison is strict. Example: widths 16, 32 and
        /// 48 with preferredWidth 40 give deviations 24, 8 and 8, so the 32-wide image is returned.
        /// ImageSource.Width is a double, so the cast drops the fraction of each deviation.
        /// </summary>
        private static ImageSource FindBestMatchingImageSource(List<ImageSource> images, int preferredWidth)
        {
            if (images == null || images.Count == 0)
            {
                return null;
            }

            ImageSource result = images[0];
            int deviation = (int)Math.Abs(result.Width - preferredWidth);

            for (int i = 1; i < images.Count; ++i)
            {
                int deviationI = (int)Math.Abs(images[i].Width - preferredWidth);

                if (deviationI < deviation)
                {
                    result = images[i];
                    deviation = deviationI;
                }
            }

            return result;
        }

        public static ImageSource GetUnscaledImageSource(Guid installationID, long mediaID, int width)
        {
            // Built-in images under Guid.Empty are always searched before the installation's own
            // ones.
            List<ImageSource> sources = GetImageSources(Guid.Empty, mediaID);
            if (sources != null && sources.Count > 0)
            {
                // Don't scale
                foreach (ImageSource source in sources)
                {
                    // An exact width wins over everything else, and the first exact match in list
                    // order is returned.
                    if (source.Width == width)
                    {
                        return source;
                    }
                }
            }

            // Ok, try #2 with custom image
            List<ImageSource> customImgs = GetImageSources(installationID, mediaID);
            if (customImgs != null && customImgs.Count > 0)
            {
                foreach (ImageSource source in customImgs)
                {
                    if (source.Width == width)
                    {
                        return source;
                    }
                }
            }

            // Ok, we can't find exact size... go with FindBestMatching
            var imageSource = FindBestMatchingImageSource(sources, width);
            // Any built-in image, however far its width is off, wins over the installation's
            // images, so custom images are chosen by closest width only when there are no
            // built-ins for this media ID.
            if (imageSource != null)
            {
                return imageSource;
            }

            imageSource = FindBestMatchingImageSource(customImgs, width);
            // Null when neither cache holds any image for this media ID.
            return imageSource;
        }

        public static ImageSource GetImageSource(Guid installationID, long mediaID, int width)
        {
            // Scaling decodes to a square of width by width pixels, because the same value is
            // passed for both sides, and a failed rescale returns the unscaled image.
            var imageSource = GetUnscaledImageSource(installationID, mediaID, width);

            // all hope is lost
            if (imageSource == null)
            {
                return null;
            }

            // No scaling needed
            if (imageSource.Width == width)
            {
                return imageSource;
            }

            // return scaled image
            return ScaleImageSource(imageSource, new Size(width, width));
        }

        /// <summary>
        /// Serialises GetUnscaledImage and is separate from CachesLock, which GetImages takes while
        /// this lock is held.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// scales the given Image to the given size
        /// </summary>
        private static Image ScaleImage(Image img, Size destinationSize)
        {
            // A zero or negative side would make the Bitmap constructor throw, so such sizes
            // return the same instance.
            if (destinationSize.Width > 0 && destinationSize.Height > 0)
            {
                // The new Bitmap is the source stretched to exactly this size, and the input image
                // is left as it is.
                var image = new Bitmap(img, destinationSize);

                return image;
            }

            return img;
        }

        private static Image FindBestMatchingImage(List<Image> images, int preferredWidth)
        {
            if (images == null || images.Count == 0)
            {
                return null;
            }

            Image result = images[0];
            int deviation = Math.Abs(result.Width - preferredWidth);

            for (int i = 1; i < images.Count; ++i)
            {
                int deviationI = Math.Abs(images[i].Width - preferredWidth);

                if (deviationI < deviation)
                {
                    result = images[i];
                    deviation = deviationI;
                }
            }

            return result;
        }

        public static Image GetUnscaledImage(Guid installationID, long mediaID, int width)
        {
            lock (LockObject)
            {
                // GetImages returns an empty list rather than null, so this loop needs no check.
                List<Image> images = GetImages(Guid.Empty, mediaID);

                foreach (var image in images)
                {
                    if (image.Width == width)
                    {
                        // Every returned image is a clone, so the caller owns it and may dispose
                        // or scale it without touching the cached instance.
                        return (Image)image.Clone();
                    }
                }

                List<Image> customImgs = GetImages(installationID, mediaID);
                if (customImgs != null && customImgs.Count > 0)
                {
                    foreach (Image source in customImgs)
                    {
                        if (source.Width == width)
                        {
                            return (Image) source.Clone();
                        }
                    }
                }

                Image img = FindBestMatchingImage(images, width);
                if (img != null)
                {
                    return (Image) img.Clone();
                }

                img = FindBestMatchingImage(customImgs, width);
                // Null only when neither cache holds any image for this media ID.
                return (Image) img?.Clone();
            }
        }

        public static Image GetImage(Guid installationID, long mediaID, int width)
        {
            var image = GetUnscaledImage(installationID, mediaID, width);

            // all hope is lost
            if (image == null)
            {
                return null;
            }

            // No scaling needed
            if (image.Width == width)
            {
                return image;
            }

            // Leave it unchanged if the width is zero or less.
            // This happens if bounds are queried which are not set yet.
            if (width >= 0)
            {
                // return scaled image
                Image scaled = ScaleImage(image, new Size(width, width));
                // ScaleImage hands back the same object when width is 0, so the clone is disposed
                // only when a new Bitmap has replaced it. Example: with a 32-wide best match and
                // width 24, a 24 by 24 Bitmap is returned and the 32-wide clone is disposed.
                if (!ReferenceEquals(scaled, image))
                {
                    image.Dispose();
                }

                return scaled;
            }
            
            // A negative width skips scaling, and the closest-width clone is returned as it is.
            return image;
        }
    }
}
