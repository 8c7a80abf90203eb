using System;
using System.Collections;

using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class ImageWithTimeStampCollection : CollectionBase
    {
        // Because a hidden link is needed, the values are stored.
        private readonly int _size;
        private readonly long _fps;
        private readonly long _preDelay;
        private readonly long _postDelay;

        // Moved this lock handle to a local one, so that every different 
        // DrawObjectCollection will be locked on its own local handle---
        // a shared handle locks unnecessarily.
        private readonly object _localLock = new object();


        /// <summary>
        /// Copy-CTOR
        /// Creates a copy of the collection holding the same frames.
        /// </summary>
        public ImageWithTimeStampCollection(ImageWithTimeStampCollection other)
        {
            _size = other._size;
            _fps = other._fps;
            _preDelay = other._preDelay;
            _postDelay = other._postDelay;

            lock (other._localLock)
            {
                foreach (MediaFrame frame in other.List)
                {
                    List.Add(frame);
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ImageWithTimeStampCollection(long pre, long post, long fps)
        {
            // Both the time sum and fps are divided by 1000. For example, pre 2000, post 3000 and
            // fps 25000 give 5 × 25 = 125 frames. At least one frame is always kept.
            _size = (int)Math.Ceiling(((pre + post) / 1000.0) * (fps / 1000.0));
            if (_size < 1) _size = 1;
            _preDelay = pre;
            _postDelay = post;
            _fps = fps;

        }

        /// <summary>
        /// Adds an object to the shared list and ensures that this Array does not get longer than SIZE.
        /// </summary>
        public void Add(MediaFrame o)
        {
            lock (_localLock)
            {

                // Frames without data are dropped, so every stored frame has a DataArray.
                if (o.DataArray != null)
                    List.Add(o);

                // At most one frame is removed per call, which holds the count at the size limit
                // once it is reached.
                if (Count > _size && this[0].DataArray != null)
                    RemoveAt(0);
            }
        }

        /// <summary>
        /// Enables external objects to access objects in this collection with [index],
        /// just as an array.
        /// </summary>
        public MediaFrame this[int index]
        {
            get
            {
                // An out-of-range index returns a placeholder frame with a null DataArray instead
                // of throwing; check DataArray before use.
                var temp = new MediaFrame { DataArray = null };
                lock (_localLock)
                {
                    if (index >= 0 & index < Count)
                    {
                        temp = (MediaFrame)List[index];
                    }
                }
                return temp;
            }
        }

        /// <summary>
        /// Creates a copy of this collection and its subelements ... 
        /// </summary>
        public ImageWithTimeStampCollection Clone()
        {
            // New collection
            var result = new ImageWithTimeStampCollection(_preDelay, _postDelay, _fps);

            // Lock this collection
            lock (_localLock)
            {
                // Copy the subelements with their own copy-CTOR
                for (int i = 0; i < Count; i++)
                {
                    // The indexer re-enters the same lock, which Monitor allows on one thread.
                    // Copies pass through Add, so the clone obeys the same size limit and drops
                    // frames without data.
                    result.Add(this[i].GetCopy());
                }
            }
            // return the new object
            return result;
        }
    }

}
