/*
 * Keeps a bounded, lock-guarded buffer of recent MediaFrame objects, oldest first, so that frames
 * from before and after a trigger can be handed on as one set. Add appends frames that carry data
 * and trims the oldest once Count passes Size. The three-value constructor derives Size from the
 * pre- and post-trigger spans and the rate. The indexer, the copy constructor and Clone all take
 * LocalLock, so a snapshot can be taken while another thread keeps adding. Export works on such a
 * snapshot and writes each frame as a JPEG into an images subfolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using SolneDor.Base;
using SolneDor.Media;


namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Summary description for ImageWithTimeStampCollection.
    /// </summary>
    public class ImageWithTimeStampCollection : CollectionBase
    {
        private Logger Log = LoggerFactory.GetLogger(typeof (ImageWithTimeStampCollection));
#pragma warning disable 414
        /// <summary>
        /// Guards the inner list in Add, the indexer getter and Clone, and on the source side in
        /// the copy constructor; it is public, so a caller can hold it across several reads.
        /// </summary>
        public object LocalLock = new object();
#pragma warning restore 414
        /// <summary>
        /// Frame count above which Add drops the oldest frame; the default is 3.
        /// </summary>
        public int Size = 3;
        /// <summary>
        /// Fps, PreDelay and PostDelay are only read to derive Size in the three-value constructor,
        /// and are copied by the copy constructor and Clone.
        /// </summary>
        public long Fps = 2;
        public long PreDelay = 500;
        public long PostDelay = 500;
        public ImageWithTimeStampCollection()
        {
        }
        public ImageWithTimeStampCollection(int capacity)
        {
            Size = capacity;
        }
        /// <summary>
        /// Copies the settings and frames of other while holding its lock; frames go straight into
        /// List and bypass Add, so frames without data are kept and nothing is trimmed, even if
        /// other holds more than Size.
        /// </summary>
        public ImageWithTimeStampCollection(ImageWithTimeStampCollection other)
        {
            Size = other.Size;
            Fps = other.Fps;
            PreDelay = other.PreDelay;
            PostDelay = other.PostDelay;

            lock (other.LocalLock)
            {
                foreach (MediaFrame o in other.List)
                {
                    List.Add(o);
                }
            }
        }
        public ImageWithTimeStampCollection(long pre, long post, long fps)
        {
            // The spans are added and divided by 1000, then multiplied by fps and divided by 1000
            // again; e.g. pre 500, post 500 and fps 25000 give 1.0 * 25 = 25 frames, while fps 2
            // gives 0.002, which rounds up to 1.
            Size = (int)Math.Ceiling((pre + post) / 1000.0 * fps / 1000.0);
            // At least one frame is kept even when both spans or the rate are zero or negative.
            if (Size < 1) 
                Size = 1;
            PreDelay = pre;
            PostDelay = post;
            Fps = fps;
        }

        /// <summary>
        /// Frames whose DataArray is null are not stored, but they still lead to the size check
        /// below.
        /// </summary>
        public void Add(MediaFrame o)
        {
            lock (LocalLock)
            {
                if (o.DataArray != null)
                {
                    List.Add(o);
                }
                // At most one frame is removed per call, and only when the oldest frame still has
                // data; otherwise Count can stay above Size.
                if (Count > Size)
                {
                    if (this[0].DataArray != null)
                    {
                        RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Each frame goes through Add, so the lock is taken and released once per frame and frames
        /// with null data are skipped.
        /// </summary>
        public void AddRange(MediaFrame[] items)
        {
            foreach (MediaFrame frame in items)
            {
                Add(frame);
            }
        }


        public MediaFrame this[int index] // Indexer declaration  
        {
            get
            {
                // An out-of-range index yields a fresh MediaFrame with null DataArray instead of
                // throwing; Export reports such a frame as disposed.
                MediaFrame my = new MediaFrame();
                my.DataArray = null;
                lock (LocalLock)
                {
                    if (index >= 0 & index < Count)
                    {
                        my = (MediaFrame)List[index];
                    }
                }
                return my;
            }

            // The setter ignores its value; the list changes only through Add, AddRange and the
            // base removal methods.
            set
            {
                // do nothing, no indexed set operation allowed
            }
        } //end indexer this[int]

        public ImageWithTimeStampCollection Clone()
        {
            // Starts from the Size derived from the settings and then forces the current Size,
            // which may have been set directly or by the capacity constructor.
            ImageWithTimeStampCollection newICA = new ImageWithTimeStampCollection(PreDelay, PostDelay, Fps);
            lock (LocalLock)
            {
                if (newICA.Size != Size)
                {
                    newICA.Size = Size;
                }
                for (int i = 0; i < Count; i++)
                {
                    // this[i] takes LocalLock again, which the same thread may re-enter; each
                    // frame is copied with GetCopy and passes through Add, so frames with null
                    // data are dropped.
                    newICA.Add((this[i]).GetCopy());
                }
            }
            return newICA;
        }

        public void Export(string path)
        {
            // Works on a snapshot, so frames added or trimmed during the export do not shift the
            // indexes.
            ImageWithTimeStampCollection newExportBuffer = new ImageWithTimeStampCollection(this);
            Directory.CreateDirectory(path + "\\images");
            Log.Info("Export", "Exporting [" + newExportBuffer.Count + "] Images to [" + path + "\\images\\*.jpg]");
            for (int i = 0; i < newExportBuffer.Count; i++)
            {
                // Names the file by frame timestamp and a suffix; if TimeStamp_0.jpg exists, the
                // suffix counts up (_1, _2, ...) until a name is free, so frames with equal
                // timestamps or files from earlier exports are not overwritten.
                string st = path + "\\images\\" + newExportBuffer[i].TimeStamp + "_" + 0 + ".jpg";
                int j = 0;
                while (File.Exists(st))
                {
                    st = path + "\\images\\" + newExportBuffer[i].TimeStamp + "_" + ++j + ".jpg";
                }
                try
                {
                    // Null data counts as disposed and is logged; an exception for one frame is
                    // logged and the loop goes on with the next frame.
                    if (newExportBuffer[i].DataArray != null)
                    {
                        ImageProcessing.ConvertBgrbyteArrayToImage(newExportBuffer[i].DataArray, false, newExportBuffer[i].Width, newExportBuffer[i].Height).Save(st, ImageFormat.Jpeg);
                    }
                    else
                    {
                        Log.Error("ExportImage", "Exporting Image [" + i + "] failed: it has been disposed !!");
                    }
                }
                catch (ArgumentException e)
                {
                    Log.Error("ExportImage", "Exporting Image [" + i + "] failed: " + e.Message);
                    Log.Info("ExportImage", "Parameter" + e.ParamName + " war ungültig. Quelle " + e.Source);
                }
                catch (Exception e)
                {
                    Log.Error("ExportImage", "Exporting Image [" + i + "] failed: " + e.Message);
                }
            }
        }
    }
}
