/*
 * Receives frames from a DirectShow sample grabber through its buffer callback. It forwards each
 * raw buffer to the NewBitmapEvent subscriber along with the width and height fixed at
 * construction, labelled as Bgr24 pixels.
 */
using System;
using System.Reflection;
using DirectShowLib;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Diagnostics;

namespace SolneDor.Media.DirectX
{
    public class BitmapSourceAllocator : ISampleGrabberCB
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The arguments are the buffer pointer, its byte length, the width, the height, the pixel
        /// format and a flag that is passed as true.
        /// </summary>
        public Action<IntPtr, int, int, int, System.Windows.Media.PixelFormat, bool> NewBitmapEvent;

        private int _videoWidth;
        private int _videoHeight;

        public BitmapSourceAllocator(int width, int height)
        {
            _videoWidth = width;
            _videoHeight = height;
        }

        /// <summary>
        /// Returns -1 when nothing subscribes to NewBitmapEvent and 0 otherwise. Exceptions from
        /// the subscriber are logged and also yield 0.
        /// </summary>
        public int BufferCB(double SampleTime, IntPtr buffer, int bufferLen)
        {
            try
            {
                if (!GenerateBitmapSource(buffer, bufferLen))
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                Log.Error("BufferCB", "Error in BufferCB: " + e.Message + e.StackTrace);
                return 0;
            }
            return 0;
        }

        private bool GenerateBitmapSource(IntPtr buffer, int bufferLen)
        {
            if (NewBitmapEvent != null)
            {
                // Assumes the grabber delivers 24-bit frames of the constructed size, and
                // bufferLen is passed through unchecked.
                NewBitmapEvent(buffer, bufferLen, _videoWidth, _videoHeight, System.Windows.Media.PixelFormats.Bgr24, true);
                return true;
            }
            else
            {
                return false;
            }
        }

        public int SampleCB(double sampleTime, IMediaSample sample)
        {
            // Sample-based delivery always returns -1, so frames reach subscribers only through
            // BufferCB.
            return -1;
        }
    }
}
