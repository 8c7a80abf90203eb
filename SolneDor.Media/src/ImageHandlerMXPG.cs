/*
 * Decodes queued MxPEG frames into RGB24 samples for a generic DirectShow source filter, using a
 * hidden ActiveX decoder control. The control is created, primed, used and disposed only on a
 * dedicated worker dispatcher thread. GetImage runs under MxPegLock: it dequeues a frame, stores
 * the frame, its length and the destination pointer in fields, then invokes DoMexPegStuff on the
 * worker. DoMexPegStuff decodes the frame to BGR32, converts it to BGR24 straight into the
 * destination, and leaves the byte count in OutLength for GetImage to report. Dispose takes the
 * same lock, so it cannot run between those steps.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;
using SolneDor.Base;
using DirectShowLib;
using SolneDor.Media.GSSFClasses;
using AxMXPEG_ACTIVEXLib;
using DataOnDemand;
using System.Windows;

namespace SolneDor.Media
{
    public class ImageHandlerMXPG : ImageHandler
    {
        /// <summary>
        /// Created on the worker thread, and only touched there afterwards.
        /// </summary>
        private AxMxPEG_ActiveX MxPEGDecoder;
        /// <summary>
        /// Filled by the decoder through ref arguments on each PushStreamPart call, and checked
        /// against the configured sample size.
        /// </summary>
        private int OutResX;
        private int OutResY;
        /// <summary>
        /// Byte count of the frame being decoded, set by GetImage from the frame's array segment.
        /// </summary>
        private int InLength;
        /// <summary>
        /// Bytes written to SamplePointer by the last decode; GetImage returns it as readLength.
        /// When a frame is skipped, it keeps whatever value was last assigned.
        /// </summary>
        private int OutLength;
        private bool Disposed;
        /// <summary>
        /// Destination sample buffer passed to the latest GetImage; DoMexPegStuff copies the
        /// converted pixels into it.
        /// </summary>
        private IntPtr SamplePointer = IntPtr.Zero;
        /// <summary>
        /// Unmanaged copy of the JPEG used to prime the decoder in InitMxPegStuff.
        /// </summary>
        private IntPtr InitInIntPtr = IntPtr.Zero;
        private IntPtr InitOutIntPtr = IntPtr.Zero;
        /// <summary>
        /// Separate from the base DataBufferSize set in SetMediaType; holds the buffer size given
        /// to the latest GetImage.
        /// </summary>
        private int DatabufferSize;
        /// <summary>
        /// Frame handed from GetImage to DoMexPegStuff across threads; the lock in GetImage keeps
        /// it stable during the invoke.
        /// </summary>
        private SampleHandlerMediaFrame MxPegFrame;
        private object MxPegLock = new object();
        private WorkerThreadDispatcher WorkingThreadDispatcher = new WorkerThreadDispatcher();

        private static readonly SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(ImageHandlerMXPG));

        #region Public Constructors

        public ImageHandlerMXPG(VideoGraphSetupData videoGraphSetupData)
            : base(videoGraphSetupData)
        {
            GSSFInputBufferSizeFactor = 3;
            // The worker has to be running before Invoke. The decoder is created on it, so every
            // later decoder call is marshalled there as well.
            WorkingThreadDispatcher.Start();
            WorkingThreadDispatcher.DispatcherInstance.Invoke(InitMxPegStuff);
        }

        #endregion Public Constructors
        public override void Dispose()
        {
            try
            {
                lock (MxPegLock)
                {
                    // Set before any cleanup, so a GetImage waiting on the lock returns 1 and a
                    // queued DoMexPegStuff returns at once.
                    Disposed = true;
                    base.Dispose();

                    // The control is disposed on the thread that created it, and only then is that
                    // thread stopped.
                    WorkingThreadDispatcher.DispatcherInstance.Invoke(DisposeMxPegStuff);
                    WorkingThreadDispatcher.Stop();
                }
            }
            catch (Exception ex)
            {
                Log.Info("Dispose", "Exception: " + ex);
                // Set here too, so GetImage refuses frames even if cleanup threw part way.
                Disposed = true;
            }
        }

        private void InitMxPegStuff()
        {
            try
            {
                MxPEGDecoder = new AxMxPEG_ActiveX();
                MxPEGDecoder.CreateControl();
                string scaleimage = "Fill Container";
                // The control stays hidden, with drawing, timers, audio and input disabled, so it
                // only serves as a decoder.
                MxPEGDecoder.Visible = false;
                MxPEGDecoder.EnableClickInterface = false;
                MxPEGDecoder.EnablePopupmenu = false;
                MxPEGDecoder.Audio = false;
                MxPEGDecoder.EnableDraw = 0;
                MxPEGDecoder.UseMMTimer = false;
                MxPEGDecoder.NoTimerDraw = true;
                MxPEGDecoder.GoodRender = 1;
                MxPEGDecoder.ScaleImage = scaleimage;
                MxPEGDecoder.DisplayStrategy = "minimum delay";
                MxPEGDecoder.Enabled = false;

                // Builds a 320x240 black JPEG with white text and pushes it through the decoder
                // once; all of its outputs are discarded.
                Image testImage = new Bitmap(320, 240);
                Graphics gr = Graphics.FromImage(testImage);
                using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black))
                {
                    gr.FillRectangle(brush, 0, 0, testImage.Width, testImage.Height);
                }
                using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
                {
                    gr.DrawString("dumdidum", new Font("Arial", 12), brush, 25, testImage.Height / 2);
                }

                var ms = new System.IO.MemoryStream();
                testImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] imageBytes = ms.ToArray();
                int InLen = 0;
                int OutLen = 0;
                int tempInLength = imageBytes.Length;
                {
                    InitInIntPtr = Marshal.AllocHGlobal(tempInLength);
                    Marshal.Copy(imageBytes, 0, InitInIntPtr, tempInLength);
                    testImage.Dispose();
                    testImage = null;
                    ms.Dispose();
                    ms = null;
                    gr.Dispose();
                    gr = null;
                    int x = 0;
                    int y = 0;
                    // In this call the last two refs receive what DoMexPegStuff reads as
                    // resolution, and x and y receive the output pointer and size.
                    MxPEGDecoder.PushStreamPart(InitInIntPtr.ToInt32(), tempInLength, ref x, ref y, ref InLen, ref OutLen);
                }
            }
            catch (Exception ex)
            {
                Log.Error("InitMxPegStuff", "Exception in InitMxPegStuff: " + ex);
            }
        }

        private void DisposeMxPegStuff()
        {
            try
            {
                if (MxPEGDecoder != null)
                {
                    MxPEGDecoder.Dispose();
                    MxPEGDecoder = null;

                    GC.Collect();
                    if (InitOutIntPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(InitOutIntPtr);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("DisposeMxPegStuff", "Exception: " + ex);
            }
        }

        private void DoMexPegStuff()
        {
            // After Dispose the decoder may already be gone, so nothing is pushed.
            if (Disposed)
            {
                return;
            }
            try
            {
                // The control takes a raw address, so the frame bytes are copied into unmanaged
                // memory first and freed right after the push.
                IntPtr tempPtrIn = Marshal.AllocHGlobal(InLength);
                int maxSize = 0;
                Marshal.Copy(
                    MxPegFrame.MediaFrame.MediaFrameDataArraySegment.Array,
                    MxPegFrame.MediaFrame.MediaFrameDataArraySegment.Offset,
                    tempPtrIn,
                    MxPegFrame.MediaFrame.MediaFrameDataArraySegment.Count);
                IntPtr OutIntPtr = IntPtr.Zero;
                int res = -1;
                int pOut = 0;
                int pOutSize = 0;
                // The decoder returns the output address and size in pOut and pOutSize, and the
                // picture size in OutResX and OutResY.
                res = MxPEGDecoder.PushStreamPart(tempPtrIn.ToInt32(), InLength, ref pOut, ref pOutSize, ref OutResX, ref OutResY);
                Marshal.FreeHGlobal(tempPtrIn);
                // A zero size or address means no picture came out; the log suggests the first
                // I-frame. Nothing is written to the sample buffer.
                if (pOutSize == 0 || pOut == 0)
                {
                    Log.Info("DoMexPegStuff", "Skip frame. Possible first I-Frame");
                    return;
                }
                maxSize = pOutSize;
                OutIntPtr = new IntPtr(pOut);
                // A nonzero result is only logged; the output is still used if the checks below
                // pass.
                if (res != 0)
                {
                    Log.Info("DoMexPegStuff", "mxpeg result = " + res);
                }
                if (OutIntPtr == IntPtr.Zero)
                {
                    Log.Warn("DoMexPegStuff", " Invalid out int pointer : " + OutIntPtr.ToString());
                    Marshal.FreeHGlobal(OutIntPtr);
                    GC.Collect();
                    return;
                }
                if (OutResX <= 0 || OutResY <= 0)
                {
                    Log.Warn("DoMexPegStuff", " Invalid Image Resolution : " + OutResX + " x " + OutResY);
                    Marshal.FreeHGlobal(OutIntPtr);
                    GC.Collect();
                    return;
                }
                // The media type was built from SampleWidth and SampleHeight, so a picture of any
                // other size is dropped instead of written into the sample buffer.
                if (OutResX != VideoGraphSetupData.SampleWidth || OutResY != VideoGraphSetupData.SampleHeight)
                {
                    Log.Warn("DoMexPegStuff", " Invalid Image Resolution : " + OutResX + " x " + OutResY +
                        " but expected" +
                        VideoGraphSetupData.SampleWidth.ToString() + "x" + VideoGraphSetupData.SampleHeight.ToString());
                    Marshal.FreeHGlobal(OutIntPtr);
                    GC.Collect();
                    return;
                }
                // Decoder output is 4 bytes per pixel; for example, 640x480 gives 1,228,800 bytes,
                // which must equal pOutSize.
                OutLength = OutResX * OutResY * 4;
                if (maxSize != OutLength)
                {
                    Log.Warn("DoMexPegStuff", "Invalid Outlength : mxpeg imagesize: " + maxSize + " Calculated image size : " + OutLength);
                    Marshal.FreeHGlobal(OutIntPtr);
                    GC.Collect();
                    return;
                }
                {
                    int stride = OutResX * 4; //4 bytes per pixel
                    BitmapSource src = BitmapSource.Create(OutResX, OutResY, 96, 96, PixelFormats.Bgr32, null, OutIntPtr, (Int32)OutLength, stride);
                    src.Freeze();
                    {
                        // The BGR24 result is 3 bytes per pixel with an unpadded stride; for
                        // example, 640x480 gives stride 1920 and 921,600 bytes. This becomes the
                        // length GetImage reports.
                        OutLength = OutResX * OutResY * 3;
                        stride = OutResX * 3;
                        var tempFormatConverter = new FormatConvertedBitmap(src, PixelFormats.Bgr24, null, 0);
                        tempFormatConverter.Freeze();
                        // Int32Rect.Empty copies the whole image directly into the DirectShow
                        // sample buffer.
                        tempFormatConverter.CopyPixels(Int32Rect.Empty, SamplePointer, OutLength, stride);

                        Marshal.FreeHGlobal(OutIntPtr);
                        GC.Collect();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("DoMexPegStuff", "Exception: " + ex);
            }
        }

        public override int SetMediaType(GSSFClasses.GenericSampleConfig psc, int bufferSize)
        {
            // Create a structure for the media type
            AMMediaType mt = GetVideoMediaType(MediaCodec.RGB24.MediaSubTypeGuid, 24, VideoGraphSetupData.SampleWidth, VideoGraphSetupData.SampleHeight, VideoGraphSetupData.SampleHeight);
            DataBufferSize = bufferSize;
            int hr = psc.SetMediaTypeEx(mt, bufferSize);
            ImageHandler.CheckForError(hr, "SetMediaType,Error Setting Media Type");
            if (hr < 0)
            {
                return hr;
            }
            DsUtils.FreeAMMediaType(mt);

            return 0;
        }

        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bitmapHeaderHeight)
        {
            AMMediaType mt = base.GetVideoMediaType(mediaSubType, bitCount, width, height, bitmapHeaderHeight);
            // Each decoded sample has the same width x height x 3 byte size, so samples are
            // declared fixed-size.
            mt.fixedSizeSamples = true;
            return mt;
        }

        /// <summary>
        /// Returns 0 on success, 1 when disposed or when taking or decoding a frame throws, and -1
        /// when the output is longer than the buffer. The out values are assigned first, so every
        /// return path has them.
        /// </summary>
        protected override int GetImage(IntPtr dataPointer, int dataBufferSize, out int readLength, out bool Continue, out bool discontinuitiy, out bool setDiscontinuityExplicit, out long timestamp)
        {
            lock (MxPegLock)
            {
                readLength = 0;
                Continue = true;
                discontinuitiy = false;
                setDiscontinuityExplicit = false;
                timestamp = -1;
                if (Disposed)
                {
                    return 1;
                }
                try
                {
                    // Any exception while taking a frame is logged and returns 1 with readLength
                    // 0.
                    MxPegFrame = SampleQueue.Dequeue();
                    timestamp = MxPegFrame.TimeStamp;
                    InLength = MxPegFrame.MediaFrame.MediaFrameDataArraySegment.Count;
                    SamplePointer = dataPointer;
                    DatabufferSize = dataBufferSize;
                }
                catch (Exception ex)
                {
                    Log.Info("GetImage", "Exception: " + ex);
                    return 1;
                }
                try
                {
                    // Blocks for up to five seconds while the worker decodes into dataPointer.
                    WorkingThreadDispatcher.DispatcherInstance.Invoke(new Action(DoMexPegStuff), TimeSpan.FromMilliseconds(5000));
                    readLength = OutLength;
                    
                    // Effects are applied in place on the sample buffer, only for the Pseudo
                    // grabber type and only when a callback is set.
                    if (VideoGraphSetupData.SampleGrabberType == SampleGrabberType.Pseudo && VideoGraphSetupData.ApplyImageEffets != null)
                    {
                        VideoGraphSetupData.ApplyImageEffets(MxPegFrame.TimeStamp, dataPointer, readLength, true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("GetImage", " Mobotix exception" + ex);
                    return 1;
                }
                // readLength is cut to the buffer size, but -1 is still returned.
                if (readLength > dataBufferSize)
                {
                    Log.Error("GetImage", "[Renderer.Imagehandler]Buffer length longer than expected" + VideoGraphSetupData.LogString);
                    readLength = dataBufferSize;
                    return -1;
                }
                return 0;
            }
        }
    }
}
