/*
 * Wraps a native image-processor handle, created in the constructor and destroyed in Dispose, and
 * forwards most members to ImageProcessorAPI with that handle. The image and parameter getters
 * copy a struct from a native pointer with Marshal.PtrToStructure, while the Ptr properties return
 * the pointer itself. The constructor registers a managed callback, which native code invokes with
 * an output image, and that image is raised to ImageReady subscribers. Pan, tilt and zoom are read
 * and written on the native side, so no view state is cached here.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace _360API.NET
{
    public class ImageProcessor : IDisposable
    {
        /// <summary>
        /// Backing delegate for ImageReady; changed under a lock in add and remove, and read once
        /// per callback.
        /// </summary>
        private ImageEventHandler _imageReady;
        private IntPtr _proc;
        /// <summary>
        /// Kept in a field so the delegate stays referenced while this object lives, because native
        /// code holds only a function pointer to it and would call into a collected delegate
        /// otherwise.
        /// </summary>
        private ImageCallback _callback;

        // Properties
        public ImageProcessorParamsBase Parameters
        {
            get
            {
                var ptr = ImageProcessorAPI.GetParameters(_proc);
                // Returns a copy, so changing fields on the result does nothing until it is
                // assigned back through the setter.
                return (ImageProcessorParamsBase)Marshal.PtrToStructure(ptr, typeof(ImageProcessorParamsBase));
            }
            set { ImageProcessorAPI.SetParameters(_proc, ref value); }
        }

        public double Pan
        {
            get { return ImageProcessorAPI.GetPan(_proc); }
            set { ImageProcessorAPI.SetPan(_proc, value); }
        }

        public double Tilt
        {
            get { return ImageProcessorAPI.GetTilt(_proc); }
            set { ImageProcessorAPI.SetTilt(_proc, value); }
        }

        public double Zoom
        {
            get { return ImageProcessorAPI.GetZoom(_proc); }
            set { ImageProcessorAPI.SetZoom(_proc, value); }
        }

        public ImageDataBase InputImage
        {
            get
            {
                var ptr = ImageProcessorAPI.GetInputImageDirect(_proc);
                return (ImageDataBase)Marshal.PtrToStructure(ptr, typeof(ImageDataBase));
            }
        }

        public IntPtr InputImagePtr
        {
            // Raw native pointer with no copy, for callers that marshal or read the image
            // themselves.
            get { return ImageProcessorAPI.GetInputImageDirect(_proc); }
        }

        public ImageDataBase OutputImage
        {
            get
            {
                var ptr = ImageProcessorAPI.GetOutputImageDirect(_proc);
                return (ImageDataBase)Marshal.PtrToStructure(ptr, typeof(ImageDataBase));
            }
        }

        public IntPtr OutputImagePtr
        {
            get { return ImageProcessorAPI.GetOutputImageDirect(_proc); }
        }

        public ImageDataBase OutputPanoramaImage
        {
            get
            {
                var ptr = ImageProcessorAPI.GetOutputPanoramaImageDirect(_proc);
                return (ImageDataBase)Marshal.PtrToStructure(ptr, typeof(ImageDataBase));
            }
        }

        public IntPtr OutputPanoramaImagePtr
        {
            get { return ImageProcessorAPI.GetOutputPanoramaImageDirect(_proc); }
        }

        public event ImageEventHandler ImageReady
        {
            add
            {
                lock (this)
                {
                    _imageReady += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _imageReady -= value;
                }
            }
        }

        public ImageProcessor()
        {
            _proc = ImageProcessorAPI.Create();

            _callback = ImageCallbackProc;
            // No user parameter is passed, and ImageCallbackProc ignores the one it receives.
            ImageProcessorAPI.SetOutputImageCallback(_proc, _callback, IntPtr.Zero);
        }

        ~ImageProcessor()
        {
            // The finalizer path also destroys the native handle, so an undisposed instance is
            // still released on collection.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true, since the handle is the only resource held.
            ImageProcessorAPI.Destroy(_proc);

            // After this, members called later pass a zero handle to the native API.
            _proc = IntPtr.Zero;
        }

        public void GetPanTiltZoom(out double pan, out double tilt, out double zoom)
        {
            // Reads all three values in one native call rather than three property reads.
            ImageProcessorAPI.GetPanTiltZoom(_proc, out pan, out tilt, out zoom);
        }

        public void SetPanTilt(double pan, double tilt)
        {
            ImageProcessorAPI.SetPanTilt(_proc, pan, tilt);
        }

        public void SetPanTiltZoom(double pan, double tilt, double zoom)
        {
            ImageProcessorAPI.SetPanTiltZoom(_proc, pan, tilt, zoom);
        }

        public void SetInputImage(ImageDataBase image)
        {
            ImageProcessorAPI.InputImage(_proc, ref image);
        }

        public void GetOutputImage(ref ImageDataBase image)
        {
            // The caller's struct goes by ref so the native side can fill it in place.
            ImageProcessorAPI.OutputImage(_proc, ref image);
        }

        public void GetOutputPanoramaImage(ref ImageDataBase image)
        {
            ImageProcessorAPI.OutputPanoramaImage(_proc, ref image);
        }

        public void NotifyProcessImage()
        {
            ImageProcessorAPI.NotifyProcessImage(_proc);
        }

        public void ProcessImage()
        {
            ImageProcessorAPI.ProcessImage(_proc);
        }

        public void NotifyProcessPanoramaImage()
        {
            ImageProcessorAPI.NotifyProcessPanoramaImage(_proc);
        }

        public void ProcessPanoramaImage()
        {
            ImageProcessorAPI.ProcessPanoramaImage(_proc);
        }

        private void ImageCallbackProc(IntPtr sender, ref ImageDataBase image, bool isPanorama, IntPtr param)
        {
            // Copied to a local so a concurrent unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            var handler = _imageReady;
            if (handler != null)
            {
                var eventArgs = new ImageEventArgs();
                // The struct is copied into the event args, so handlers get a value rather than
                // the ref parameter.
                eventArgs.Image = image;
                eventArgs.IsPanorama = isPanorama;
                handler(this, eventArgs);
            }
        }
    }
}
