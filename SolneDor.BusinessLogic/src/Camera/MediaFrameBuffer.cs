/*
 * Buffers media frames between a producer calling AddImageArray and a consumer calling
 * ConsumeImage, or, in live mode, passes each frame straight to a callback without storing it.
 * Stored frames are wrapped with first-of-request and last-of-request flags. ActualBufferSize
 * tracks their summed DataLength, so the producer waits while it exceeds MaximumBufferSize until
 * consumption lowers it. After each stored frame, the non-null next-frame and single-frame
 * callbacks are started asynchronously, and the consumer pulls frames in arrival order. A private
 * lock object guards the list and the size counter in AddImageArray, ConsumeImage and the indexer.
 */
#region Import

using System;
using System.Collections;
using SolneDor.Base;
#endregion

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Pairs a frame with flags telling the consumer whether it opened or closed the request;
    /// AddImageArray sets them, and ConsumeImage or the indexer can mark the last one later.
    /// </summary>
    public class BufferedMediaFrame
    {
        public SolneDor.Base.MediaFrame MediaFrame;
        public bool LastFrameOfRequest;
        public bool FirstFrameOfRequest;

        public BufferedMediaFrame(SolneDor.Base.MediaFrame mediaFrame)
        {
            MediaFrame = mediaFrame;
        }

        public BufferedMediaFrame(SolneDor.Base.MediaFrame mediaFrame, bool firstFrameOfRequest, bool lastFrameOfRequest):this(mediaFrame)
        {
            FirstFrameOfRequest = firstFrameOfRequest;
            LastFrameOfRequest = lastFrameOfRequest;
        }
    }

    public class MediaFrameBuffer : CollectionBase, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaFrameBuffer));

        /// <summary>
        /// Running sum of DataLength over stored frames, raised in AddImageArray and lowered in
        /// ConsumeImage; the producer blocks while it is above MaximumBufferSize.
        /// </summary>
        public long ActualBufferSize = 0L;
        public long MaximumBufferSize = 104857600L;
        /// <summary>
        /// Once true, ConsumeImage returns null on every later call, which is how the consumer sees
        /// the request has ended.
        /// </summary>
        public bool LastFrameConsumed = false;
        /// <summary>
        /// Set by the first accepted frame; until then ConsumeImage returns null, and in
        /// single-frame mode it makes AddImageArray drop every further frame.
        /// </summary>
        public bool FirstFrameReceived = false;
        private bool _getOnlyOneFrame = false;
        /// <summary>
        /// When true, frames are never stored and each goes only to the single-frame callback.
        /// </summary>
        private bool _liveWithNoStorage = false;
        public delegate void NextFrameReadyCallback();
        private Action<Error> _errorCallback;

        private NextFrameReadyCallback _myNextFrameReadyCallback;
        private Action<MediaFrame> _mySingleFrameReadyCallback;
        private object _myLockObject = new object();

        #region IDisposable Member

        /// <summary>
        /// Dropping the callbacks stops further notifications, and Clear empties the stored frames.
        /// </summary>
        public void Dispose()
        {
            _myNextFrameReadyCallback = null;
            _mySingleFrameReadyCallback = null;
            this.Clear();
        }
        #endregion

        /// <summary>
        /// Buffer for MediaFrames
        /// </summary>
        /// <param name="maximumBufferSize"></param>
        /// <param name="nextFrameReadyCallback"></param>
        public MediaFrameBuffer(long maximumBufferSize, NextFrameReadyCallback nextFrameReadyCallback, Action<Error> errorCallback)
        {
            this.MaximumBufferSize = maximumBufferSize;
            _myNextFrameReadyCallback = nextFrameReadyCallback;
            _errorCallback = errorCallback;
        }


        public MediaFrameBuffer(NextFrameReadyCallback nextFrameReadyCallback, Action<Error> errorCallback)
        {
            _myNextFrameReadyCallback = nextFrameReadyCallback;
            _errorCallback = errorCallback;
        }

        /// <summary>
        /// Live mode is chosen here only when no next-frame callback is given; otherwise frames are
        /// stored and both callbacks fire.
        /// </summary>
        public MediaFrameBuffer(Action<MediaFrame> singleFrameReadyCallback, NextFrameReadyCallback nextFrameReadyCallback, bool getOnlyOneFrame, Action<Error> errorCallback)
        {
            _myNextFrameReadyCallback = nextFrameReadyCallback;
            _mySingleFrameReadyCallback = singleFrameReadyCallback;
            _getOnlyOneFrame = getOnlyOneFrame;
            _errorCallback = errorCallback;
            if (nextFrameReadyCallback == null)
            {
                _liveWithNoStorage = true;
            }
        }

        /// <summary>
        /// Always live: frames go to the single-frame callback, and since nothing is stored
        /// ConsumeImage keeps returning null.
        /// </summary>
        public MediaFrameBuffer(Action<MediaFrame> singleFrameReadyCallback, Action<Error> errorCallback)
        {
            _myNextFrameReadyCallback = null;
            _mySingleFrameReadyCallback = singleFrameReadyCallback;
            _errorCallback = errorCallback;
            _getOnlyOneFrame = false;
            _liveWithNoStorage = true;
        }

        /// <summary>
        /// Adds all ImageFrames of in a MediaFrame to the Buffer
        /// </summary>
        /// <param name="mediaFrame"></param>
        public void AddImageArray(MediaFrame mediaFrame)
        {
            try
            {
                // In single-frame mode only the first frame is kept; later frames return here
                // without being stored or notified.
                if (_getOnlyOneFrame && FirstFrameReceived)
                {
                    return;
                }

                if (_liveWithNoStorage)
                {
                    if (_mySingleFrameReadyCallback != null)
                    {
                        _mySingleFrameReadyCallback.BeginInvoke(mediaFrame, this.EndSingleFrameReady, null);
                        FirstFrameReceived = true;
                    }
                    return;
                }

                // When total managed memory, read without forcing a collection, passes the fixed
                // limit, a forced generation-0 collection runs before more frames are buffered.
                if (GC.GetTotalMemory(false) > 838860800)
                {
                    GC.Collect(0, GCCollectionMode.Forced);
                }

                // The producer polls every 5 ms until ConsumeImage lowers ActualBufferSize. The
                // check runs outside the lock so the consumer can proceed, and since it happens
                // before the add, one frame can push the size past the limit.
                while (ActualBufferSize > MaximumBufferSize)
                {
                    System.Threading.Thread.Sleep(5);
                }

                lock (_myLockObject)
                {
                    // The first stored frame is flagged first-of-request. A frame is flagged last
                    // when its LastFrame is set or in single-frame mode, where that one frame is
                    // the whole request.
                    base.List.Add(new BufferedMediaFrame(mediaFrame, !FirstFrameReceived, (mediaFrame.LastFrame || _getOnlyOneFrame)));

                    if (!FirstFrameReceived)
                        FirstFrameReceived = true;

                    this.ActualBufferSize = this.ActualBufferSize + mediaFrame.DataLength;
                }

                Log.Debug("AddImageArray", "Adding Image to Buffer,  BufferSize for ImageCollection: " + this.ActualBufferSize.ToString() + " an contains " + this.List.Count.ToString() + " images");

                if (this._myNextFrameReadyCallback != null)
                {
                    // Both callbacks start on thread-pool threads, so AddImageArray returns
                    // without waiting for the consumer.
                    this._myNextFrameReadyCallback.BeginInvoke(null, null);
                }

                if (this._mySingleFrameReadyCallback != null)
                {
                    this._mySingleFrameReadyCallback.BeginInvoke(mediaFrame, this.EndSingleFrameReady, null);
                }
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory is reported through the error callback; any other failure is only
                // logged and the frame is lost.
                if (_errorCallback != null)
                {
                    _errorCallback(new Error(ErrorCodes.OutOfMemoryException));
                }
            }
            catch (Exception ex)
            {
                Log.Error("AddImageArray", "[Renderer.ImageCollection] Error in AddImageArray: " + ex);
            }
        }

        /// <summary>
        /// Completes the asynchronous single-frame call; EndInvoke rethrows, on this callback
        /// thread, any exception the callback raised.
        /// </summary>
        private void EndSingleFrameReady(IAsyncResult iar)
        {
            var ar = (iar as System.Runtime.Remoting.Messaging.AsyncResult);
            Action<MediaFrame> d = (Action<MediaFrame>)ar.AsyncDelegate;
            d.EndInvoke(iar);
        }

        /// <summary>
        /// THREADSAVE access to Element of ImageCollection
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new BufferedMediaFrame this[Int32 index]
        {
            // An out-of-range index yields null instead of throwing. In single-frame mode the
            // returned frame is marked last-of-request, since that frame is the whole request.
            get
            {
                BufferedMediaFrame myImage = null;

                lock (this._myLockObject)
                {
                    if (index > -1 & index < this.List.Count)
                    {
                        myImage = (BufferedMediaFrame)this.List[index];
                    }
                }
                if (_getOnlyOneFrame)
                {
                    if (myImage != null)
                    {
                        myImage.LastFrameOfRequest = true;
                    }
                    else
                    {
                        Log.Error("index array operator", "This is bad an should not happen");
                    }
                }
                return (myImage);
            }

            set
            {
                lock (this._myLockObject)
                {
                    this.List[index] = value;
                }
            }
        }

        /// <summary>
        /// Removes and returns the oldest frame. For example, with frames of DataLength 1000 and
        /// 500 and ActualBufferSize 1500, it returns the 1000-byte frame and leaves 500. It returns
        /// null before the first frame arrives, after the last one was consumed, or when the list
        /// is empty.
        /// </summary>
        public BufferedMediaFrame ConsumeImage()
        {
            BufferedMediaFrame buffMediaFrame;

            lock (this._myLockObject)
            {
                if (this.LastFrameConsumed == false & FirstFrameReceived)
                {
                    if (this.List.Count != 0)
                    {
                        buffMediaFrame = (BufferedMediaFrame)this.List[0];
                        Log.Debug("ConsumeImage", "Consuming Image from Buffer,  BufferSize for ImageCollection: " + this.ActualBufferSize.ToString() + " an contains " + this.List.Count.ToString() + " images");
                    }
                    else
                    {
                        Log.Debug("ConsumeImage", "Trying to Consume Image from Buffer,  BufferSize for ImageCollection: " + this.ActualBufferSize.ToString() + " an contains " + this.List.Count.ToString() + " images");
                        return null;
                    }
                }
                else
                {
                    return null;
                }

                if (buffMediaFrame != null)
                {
                    this.ActualBufferSize = this.ActualBufferSize - buffMediaFrame.MediaFrame.DataLength;
                }
                if (this.List.Count > 0 && this.List[0] != null)
                {
                    this.List.RemoveAt(0);
                }
            }

            // Marking happens outside the lock; once LastFrameConsumed is set, all further
            // consumption returns null.
            if (buffMediaFrame != null)
            {
                if (buffMediaFrame.MediaFrame.LastFrame || _getOnlyOneFrame)
                {
                    buffMediaFrame.LastFrameOfRequest = true;
                    LastFrameConsumed = true;
                }
            }

            return buffMediaFrame;
        }
    }
}
