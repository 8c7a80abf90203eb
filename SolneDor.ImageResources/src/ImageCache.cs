using System.Collections.Generic;

namespace SolneDor.ImageResources
{
    /// <summary>
    /// One cache per installation; holds every stored size of each picture number. All list changes
    /// go through one lock per instance.
    /// </summary>
    internal class ImageCache<T>
    {
        internal List<ImageCacheEntry<T>> Entries;
        private object _entiresLock = null;

        internal ImageCache()
        {
            this._entiresLock = new object();
            Entries = new List<ImageCacheEntry<T>>();
        }

        internal void Clear()
        {
            lock (this._entiresLock)
            {
                this.Entries.Clear();
            }
        }

        /// <summary>
        /// When the picture number is unknown, a new empty list is returned without being added, so
        /// adding to it does not reach the cache. A found list is copied under the lock and the
        /// copy is handed out.
        /// </summary>
        internal List<T> GetImages(long mediaID)
        {
            lock (this._entiresLock)
            {
                ImageCacheEntry<T> entry = this.Entries.Find(e => e.MediaID == mediaID);

                if (entry == null)
                {
                    entry = new ImageCacheEntry<T>(mediaID);
                }

                return new List<T>(entry.Images);
            }
        }

        /// <summary>
        /// Replaces every image of the picture number; an empty list leaves no entry at all.
        /// AddImage takes the same lock again, which is allowed because Monitor locks are
        /// reentrant.
        /// </summary>
        internal void SetImages(long mediaID, List<T> images)
        {
            lock (this._entiresLock)
            {
                Entries.RemoveAll(e => e.MediaID == mediaID);
                images.ForEach(img => AddImage(mediaID, img));
            }
        }

        internal void AddImage(long mediaID, T image)
        {
            lock (this._entiresLock)
            {
                ImageCacheEntry<T> entry = Entries.Find(e => e.MediaID == mediaID);

                if (entry == null)
                {
                    entry = new ImageCacheEntry<T>(mediaID);
                    Entries.Add(entry);
                }

                entry.Images.Add(image);
            }
        }
    }

    internal class ImageCacheEntry<T>
    {
        internal long MediaID;
        internal List<T> Images;

        internal ImageCacheEntry(long id)
        {
            MediaID = id;
            Images = new List<T>();
        }
    }
}
