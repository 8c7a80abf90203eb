namespace SolneDor.BusinessLogic.Camera
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
	using SolneDor.Base;

    /// <summary>
    ///   GOPCache holds finished GOP's to tackle one special situation
    ///   on VIG (former MGT): Above 24fps it is common, that I-Frames can 
    ///   come BEFORE the corresponding P frame. This is a violation of the rules,
    ///   because now the P frame references a second time to a frame in the past,
    ///   which makes monitoring the GOP start in reality impossible. Our solution
    ///   is, that as soon as an I-Frame comes in, it will be checked if a P frame
    ///   with the same timestamp is already in the GOP. If this is the case. All frames
    ///   with a bigger timestamp then the P-Frame will be stored in the temporary cache.
    ///   Then if P frame is found, it is wiped out and replaced with an new converted BR frame, the cached frames will be added directly afterords
    ///   and as last all frames from normal Cache will be added. After that this becomes
    ///   automatically a new normal cache.
    ///   
    /// </summary>
    public class GOPCache : IDisposable
    {
        /// <summary>
        /// Ordered oldest first, because eviction in Add always removes index 0.
        /// </summary>
        private List<MediaFrameList> _cache;
        private int _maxSize;

        /// <summary>
        ///   Initializes a new instance of the <see cref="GOPCache" /> class.
        /// </summary>
        /// <param name="maxSize"> Size of the max. </param>
        public GOPCache(int maxSize)
        {
            _maxSize = maxSize;
            _cache = new List<MediaFrameList>(_maxSize);
        }


        /// <summary>
        /// Reads the newest GOP.
        /// </summary>
        /// <returns>The newest GOP if availiable</returns>
        public MediaFrameList ReadNewest()
        {
            if (_cache.Count == 0)
            {
                return null;
            }
            return _cache.Last();
        }

        /// <summary>
        ///   Gets the minimum GOP time.
        /// </summary>
        /// <value> The minimum GOP time. </value>
        public long MinGopTime
        {
            get
            {

                if (_cache.Count > 0)
                {
                    var mingoptime = _cache.Min(mediaFrameList => mediaFrameList.Length);

                    return mingoptime;
                }
                else
                {
                    return 0;
                }
            }
        }


        /// <summary>
        ///   Reads the specified GopToMode and timestamp.
        /// </summary>
        /// <param name="gotoMode">GOP To Mode. </param>
        /// <param name="timestamp"> Timestamp of the GOP </param>
        public MediaFrameList Read(GotoMode gotoMode, Int64 timestamp, UInt16 transactionID)
        {
            // A GOP covers the half-open range from StartTimestamp up to, but not including,
            // StopTimestamp.
            var mediaFrameListOut =
                _cache.Find(a => (a.StartTimestamp <= timestamp) && (a.StopTimestamp > timestamp));


            if (mediaFrameListOut != null)
            {
                if (gotoMode == GotoMode.GotoFast)
                {
                    //we need to check if the following frame is an I frame, to handle multistream important skip indexes correctly
                    long nextTimestamp = mediaFrameListOut.MediaFrames.FindAll(newMediaFrame => newMediaFrame.TimeStamp >= timestamp).Min(a => a.TimeStamp);
                    var nextframe = mediaFrameListOut.MediaFrames.Find(a => a.TimeStamp == nextTimestamp);
                    if (nextframe.FrameType == FrameType.IFrame)
                    {
                        mediaFrameListOut =
                                _cache.Find(a => (a.StartTimestamp <= nextframe.TimeStamp) && (a.StopTimestamp > nextframe.TimeStamp));
                        if (mediaFrameListOut == null)
                        {
                            return null;
                        }
                    }
                }

                // Builds a new MediaFrameList for the result instead of modifying the cached list
                // object.
                mediaFrameListOut = SetTransactionID(transactionID, mediaFrameListOut);
            }

            return mediaFrameListOut;
        }

        private MediaFrameList SetTransactionID(UInt16 transactionID, MediaFrameList list)
        {
            var newList = new List<MediaFrame>();
            foreach (var currentframe in list.MediaFrames)
            {
                var tempframe = currentframe;
                tempframe.TransactionID = transactionID;
                newList.Add(tempframe);
            }
            return new MediaFrameList(newList);
        }

        /// <summary>
        ///   Clears this instance.
        /// </summary>
        public void Clear()
        {
            _cache.Clear();
        }


        /// <summary>
        /// Add the a new gop to the cache.
        /// </summary>
        /// <param name="mediaFrameList">
        /// </param>
        public void Add( MediaFrameList mediaFrameList)
        {
            // Eviction runs before the duplicate check. A full cache therefore drops its oldest
            // GOP even when the new one is a duplicate and is not added. With maxSize 0 or less
            // the cache is emptied and then holds the single new GOP.
            while (this._cache.Count > 0 && this._cache.Count > this._maxSize - 1)
            {
                _cache.RemoveAt(0);
            }


            // it's possible, that we receive GOP responses twice - this makes multimediaplayback impossible.
            // with the following code, we guarantee uniqueness in the GOP cache. if the GOP range is
            // already in it, we don't add this new GOP.
            if(!_cache.Any(x => x.StartTimestamp == mediaFrameList.StartTimestamp && x.StopTimestamp == mediaFrameList.StopTimestamp))
            {
                _cache.Add(mediaFrameList);
            }
        }

        /// <summary>
        ///   Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }


    }
}
