/*
 * Decodes MJPEG frames into uncompressed pixels for a DirectShow generic sample source. GetImage
 * dequeues one compressed frame from SampleQueue and wraps its bytes in a MemoryStream. It then
 * calls CreateBitmapSourceFromStream, which always runs on the handler's own
 * WorkerThreadDispatcher thread. That method decodes the JPEG, widens Gray8 to Rgb24, and copies
 * tightly packed rows straight into the filter's output buffer. The advertised media type is
 * RGB24, top-down and fixed-size, so output bytes per frame are width * height * 3. The dispatcher
 * is started in the constructor and must not be used after Dispose stops and nulls it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShowLib;
using SolneDor.Base;
using SolneDor.Media.GSSFClasses;

namespace SolneDor.Media
{
    public class ImageHandlerMJPEGDecoding : ImageHandler
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(typeof(ImageHandlerMJPEGDecoding));

        /// <summary>
        /// Every decode is marshalled onto this thread. It is created and started in the
        /// constructor, then stopped and set to null in Dispose.
        /// </summary>
        public WorkerThreadDispatcher WorkerThreadDispatcher;

        /// <summary>
        /// Raw cdecl memcpy from msvcrt; length is a byte count and there are no bounds checks.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint length);

        public ImageHandlerMJPEGDecoding(VideoGraphSetupData videoGraphSetupData) : base(videoGraphSetupData)
        {
            WorkerThreadDispatcher = new WorkerThreadDispatcher();
            WorkerThreadDispatcher.Start();

            GSSFInputBufferSizeFactor = 3;
        }

        public override void Dispose()
        {
            if (this.WorkerThreadDispatcher != null)
            {
                this.WorkerThreadDispatcher.Stop();
                this.WorkerThreadDispatcher = null;
            }
            base.Dispose();
        }

        public override int SetMediaType(GenericSampleConfig psc, int bufferSize)
        {
            // The negative height requests a top-down bitmap, following the BITMAPINFOHEADER
            // convention. The override below forces a negative height anyway.
            AMMediaType mediaType = GetVideoMediaType(MediaCodec.RGB24.MediaSubTypeGuid, 24, VideoGraphSetupData.SampleWidth, VideoGraphSetupData.SampleHeight, -VideoGraphSetupData.SampleHeight);
            DataBufferSize = bufferSize;
            int hResult = psc.SetMediaTypeEx(mediaType, bufferSize);
            CheckForError(hResult, "SetMediaType,Error Setting Media Type");
            // A failing HRESULT is handed back to the caller as is. On success the media type is
            // freed and 0 is returned.
            if (hResult < 0)
            {
                return hResult;
            }
            DsUtils.FreeAMMediaType(mediaType);
            return 0;
        }

        protected override AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bitmapHeaderHeight)
        {
            // -Math.Abs makes the header height negative whatever sign is passed. For example, 480
            // and -480 both become -480.
            AMMediaType mediaType = base.GetVideoMediaType(mediaSubType, bitCount, width, height, -Math.Abs(bitmapHeaderHeight));
            mediaType.fixedSizeSamples = true;
            // Example: 640 x 480 at 24 bits gives 640 * 480 * (24 / 8) = 921,600 bytes. bitCount /
            // 8 is integer division.
            mediaType.sampleSize = width * height * (bitCount / 8);
            return mediaType;
        }

        protected int CreateBitmapSourceFromStream(MemoryStream memoryStream, IntPtr dataPointer, long dataBufferSize)
        {
            // Called from any other thread, the method re-enters itself synchronously through
            // Dispatcher.Invoke and returns that result. The JPEG decoding and pixel copy
            // therefore always run on the worker thread.
            if (!WorkerThreadDispatcher.DispatcherInstance.CheckAccess())
            {
                return WorkerThreadDispatcher.DispatcherInstance.Invoke(() => { return CreateBitmapSourceFromStream(memoryStream, dataPointer, dataBufferSize); });
            }
            BitmapSource decoderFrame = null;
            int convertedBitmapDataSize = 0;
            try
            {
                JpegBitmapDecoder decoder = null;
                try
                {
                    // OnLoad decodes the whole image here, which is why GetImage can close the
                    // stream right after this returns. PreservePixelFormat keeps the decoder's
                    // native format, which drives the bytes-per-pixel choice below.
                    decoder = new JpegBitmapDecoder(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                }
                catch (Exception e)
                {
                    Log.Info("CreateBitmapSourceFromStream", "Jpeg Decoder Exception: " + e + e.StackTrace);
                }
                // A stream that could not be decoded yields 0 bytes written.
                if (decoder == null)
                {
                    return 0;
                }
                decoderFrame = decoder.Frames[0];

                decoderFrame.Freeze();
                BitmapSource currentFrame = decoderFrame;


                // Bytes per pixel are 3 by default, 4 for Bgr32, and 3 for Gray8 once it has been
                // converted to Rgb24.
                var bytesPerPixel = 3;

                if (decoderFrame.Format == PixelFormats.Bgr32)
                {
                    bytesPerPixel = 4;
                }

                if (decoderFrame.Format == PixelFormats.Gray8)
                {
                    bytesPerPixel = 3;

                    var gray24Bmp = new FormatConvertedBitmap();
                    gray24Bmp.BeginInit();
                    gray24Bmp.Source = decoderFrame;
                    gray24Bmp.DestinationFormat = PixelFormats.Rgb24;
                    gray24Bmp.EndInit();

                    currentFrame = gray24Bmp;
                }

                int imageHeight = currentFrame.PixelHeight;
                int imageWidth = currentFrame.PixelWidth;
                // Example: a 640 x 480 Bgr24 frame needs 921,600 bytes with stride 1,920. If
                // dataBufferSize is smaller, the frame is dropped and 0 is returned.
                convertedBitmapDataSize = imageHeight * imageWidth * bytesPerPixel;
                int actualStride = imageWidth * bytesPerPixel;
                if ((long)convertedBitmapDataSize > dataBufferSize)
                {
                    //Skip because we'll overflow the STRM3 buffer.
                    Log.Error("GetImage", "Error Decoding JPEG Image, DataBufferLength is smaller than the decoder.frames.size. Drop Frame.");

                    return 0;
                }
                else
                {
                    // Int32Rect.Empty copies the whole frame. The stride has no row padding, so
                    // the buffer receives exactly convertedBitmapDataSize bytes.
                    currentFrame.CopyPixels(Int32Rect.Empty, dataPointer, convertedBitmapDataSize, actualStride);
                    currentFrame = null;

                    decoderFrame = null;
                }
            }
            catch (Exception e)
            {
                // After an exception the method returns whatever convertedBitmapDataSize held.
                // That is 0 if the failure came before the size was computed.
                Log.Info("CreateBitmapSourceFromStream", "Exception: " + e + e.StackTrace);
            }
            return convertedBitmapDataSize;
        }

        protected override int GetBmiHeaderCompression(Guid mediaSubType)
        {
            // The same compression value is returned for every subtype, and mediaSubType is
            // ignored.
            return int.Parse("424752", NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// The out parameters are set before anything can fail. Continue is always true, and the
        /// method always returns 0. A dropped or failed frame shows up as a readLength of 0.
        /// </summary>
        protected override int GetImage(IntPtr dataPointer, int dataBufferSize, out int readLength, out bool Continue, out bool seiEndMessage, out bool setDiscontinuityExplicit, out long timestamp)
        {
            var sampleHandlerMediaFrame = SampleQueue.Dequeue();

            setDiscontinuityExplicit = false;
            Continue = true;
            seiEndMessage = false;

            timestamp = sampleHandlerMediaFrame.TimeStamp;
            // readLength first holds the compressed size, which bounds the MemoryStream. It is
            // then overwritten with the decoded byte count.
            readLength = sampleHandlerMediaFrame.MediaFrame.MediaFrameDataArraySegment.Count;

            MemoryStream memoryStream = null;

            try
            {
                // The MemoryStream wraps the frame's array segment at its offset without copying
                // it.
                memoryStream = new MemoryStream(sampleHandlerMediaFrame.MediaFrame.MediaFrameDataArraySegment.Array, sampleHandlerMediaFrame.MediaFrame.MediaFrameDataArraySegment.Offset, readLength);
            }
            catch (Exception e)
            {
                Log.Error("GetImage", "GetImage error: " + e + e.StackTrace);

                //Skip
                return 0;
            }
            try
            {
                readLength = this.CreateBitmapSourceFromStream(memoryStream, dataPointer, dataBufferSize);

                // Image effects run only for the Pseudo sample grabber and only when a delegate is
                // set. They receive the decoded length, which can be 0.
                if(VideoGraphSetupData.SampleGrabberType == SampleGrabberType.Pseudo && VideoGraphSetupData.ApplyImageEffets != null)
                {
                    VideoGraphSetupData.ApplyImageEffets(sampleHandlerMediaFrame.TimeStamp, dataPointer, readLength, false);
                }

                // readLength is clamped so it never reports more than the output buffer holds.
                if (readLength > dataBufferSize)
                {
                    Log.Error("GetImage", "[Renderer.Imagehandler]Buffer length longer than expected" + VideoGraphSetupData.LogString);
                    readLength = dataBufferSize;
                }
            }
            catch (Exception e)
            {
                Log.Error("GetImage", "Error Decoding JPEG Image, maybe a corrupt image? proceeding with next image..." + e.Message + e.StackTrace);
            }
            finally
            {
                // memoryStream is non-null here, because a failed construction already returned
                // above.
                memoryStream.Close();
                memoryStream.Dispose();
                memoryStream = null;
            }

            return 0;
        }
    }
}
