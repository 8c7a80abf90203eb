using DirectShowLib;
using SolneDor.Base;
using SolneDor.Media.DirectShowRenderer;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneDor.Media
{
    public  class WPFRenderer : Renderer
    {
        private static readonly ILogger Log =
            LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DirectX.BitmapSourceAllocator _imageSourceAllocator;

        protected DirectShowLib.IBaseFilter Renderer;
        protected DirectShowLib.ISampleGrabber SampleGrabber;

        protected DirectX.MediaElement2D MediaElement;
        //We use the proxy class in order to have the ability to forward the RGB Data to the proxy (which is bound in the xaml to the ImageSource)
        protected RenderWindowViewModel RenderWindowViewModel;
        private ImageHandler _imageHandler;


        public WPFRenderer(RenderWindowViewModel proxy, ImageHandler imageHandler = null)
        {
            RendererType = RendererType.WPFImage;
            RenderWindowViewModel = proxy;
            _imageHandler = imageHandler;
        }

        #region IWPFRenderer

        public override RenderWindowType RenderWindowType
        {
            get
            {
                return RenderWindowType.MediaElement2D;
            }
        }

        /// <summary>
        /// Sealed so the value set in the constructor stays WPFImage.
        /// </summary>
        public sealed override RendererType RendererType { get; protected set; }

        public override Boolean KeepAspectRatio { get; set; }

        public override long FramesRendered
        {
            get
            {
                if (MediaElement == null)
                {
                    return 0;
                }
                return MediaElement.FramesRendered;
            }
        }

        public override IBaseFilter RendererFilter
        {
            get
            {
                return Renderer;
            }
        }

        public override void Dispose()
        {
            if(_imageSourceAllocator != null)
            {
                _imageSourceAllocator.NewBitmapEvent = null;
                _imageSourceAllocator = null;
            }

            if (SampleGrabber != null)
            {
                Marshal.FinalReleaseComObject(SampleGrabber);
            }
            if (Renderer != null)
            {
                Marshal.FinalReleaseComObject(Renderer);
            }
        }

        public override bool SendFrameToRenderer(MediaFrame frame)
        {
            BitmapSource image = MediaFrameToBitmapSource(frame);
            MediaElement.OnNewAllocatorBitmapSource(image, false);
            // Always returns false, even after the frame has been handed on.
            return false;
        }

        private BitmapSource MediaFrameToBitmapSource(MediaFrame frame)
        {
            BitmapSource image;

            try
            {
                // Assumes tightly packed 24-bit BGR rows, 3 bytes per pixel with no padding: a
                // 640-wide frame gives a 1920-byte stride.
                image = BitmapSource.Create(frame.Width, frame.Height, 96, 96, PixelFormats.Bgr24, null, frame.DataArray, frame.Width * 3);
                image.Freeze();
            }
            catch (Exception ex)
            {
                Log.Error("MediaFrameToBitmapSource", "Exception converting frame: " + ex);
                return null;
            }

            return image;
        }

        private void OnCustomAllocatorNewAllocatorBitmap(IntPtr bitmapData, int dataLength, int width, int height, PixelFormat format, Boolean flip)
        {
            // Each allocator bitmap is stamped with the timestamp of the frame last delivered.
            MediaElement.OnNewAllocatorBitmap(bitmapData, dataLength, width, height, format, flip, _imageHandler?.TimestampTracker?.LastDeliveredTimestamp ?? 0);
        }


        public override bool Create(IFilterGraph2 graph, int width, int height)
        {
            try
            {
                //we need to access the outer UIElement2D to 
                //it can happen that the mediaelement is created after the render frame is created. In that case we need to wait or will get a null reference exception in the next lines!
                RenderWindowViewModel.CreateFallbackRenderer();

                //Wait until MediaElement is created, but not infinitly
                var stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start();
                // The media element may be created after this renderer on the UI thread, so this
                // polls every 5 ms for up to 5 seconds before giving up.
                while (stopWatch.ElapsedMilliseconds < 5000 && RenderWindowViewModel.MediaElement2D == null)
                {
                    Thread.Sleep(5);
                }
                stopWatch.Stop();
                //Create MediaElement2D
                MediaElement = RenderWindowViewModel.MediaElement2D;
                if (MediaElement == null)
                {
                    Log.Info("Create", "Failed to create UIElement");
                    return false;
                }

                int hr;
                _imageSourceAllocator = new DirectX.BitmapSourceAllocator(width, height);
                _imageSourceAllocator.NewBitmapEvent = OnCustomAllocatorNewAllocatorBitmap;

                // Create the SampleGrabber interface (it will be used to get a snapshot)
                DirectShowLib.ISampleGrabber sampleGrabber;
                try
                {
                    sampleGrabber = (DirectShowLib.ISampleGrabber)new DirectShowLib.SampleGrabber();
                }
                catch (Exception ex)
                {
                    Log.Error("CreateWPFImageRenderer", "Failed to add the SampleGrabber. SampleGrabber not installed!" + ex);
                    return false;
                }
                ///Map the SampleGrabber
                SampleGrabber = sampleGrabber;

                // Add the SampleGrabber filter to the graph
                hr = graph.AddFilter((DirectShowLib.IBaseFilter)sampleGrabber, "Render SampleGrabber(@SolneDor) ");
                if (hr < 0)
                {
                    DSHelper.CheckForError(hr, "CreateVMR7_Windowed, Error adding filter");
                    return false;
                }

                //Setup the sample grabber
                var errorCode = DSHelper.ConfigSampleGrabber(DirectShowLib.MediaSubType.RGB24, _imageSourceAllocator, sampleGrabber, false);
                if (errorCode != ErrorCode.NoError)
                {
                    Log.Error("CreateWPFImageRenderer", "Failed Config the SampleGrabber.");
                    return false;
                }

                // The graph agent renders its output pin to the filters in the graph, through the grabber to the
                // null renderer.
                // Create the Null renderer (the renderer outputs nowhere, so it must be the
                // last filter in the chain). Most of the time, this renderer is
                // the Video Renderer (VMR).
                var nullRenderer = (DirectShowLib.IBaseFilter)new DirectShowLib.NullRenderer();
                if (nullRenderer == null)
                {
                    Log.Error("CreateWPFImageRenderer", "Failed to add the NullRenderer.");
                    return false;
                }
                //Map the local variable to the member variable;
                Renderer = nullRenderer;

                // The NullRenderer is added but not connected here, since a later step completes
                // the graph.
                hr = graph.AddFilter(nullRenderer, "NullRenderer(@SolneDor GraphControl)");
                DSHelper.CheckForError(hr, "RenderGraph, Adding NullRenderer to FilterGraph: ");
                if (hr < 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn("CreateWPFImageRenderer", "Create CreateWPFImageRenderer failed: Exception: " + ex);
            }
            return false;


        }

        public override bool Configure(IFilterGraph2 graph)
        {
            var med = graph as IMediaFilter;
            if (med != null)
            {
                med.SetSyncSource(null);
            }

            return true;
        }

        public BitmapSource GetCurrentImage()
        {
            if (MediaElement.VideoImage.Source == null)
            {
                Log.Info("GetDirectShowImage", "Image Source is null");
                return null;
            }

            //Transform
            var currentImage = MediaElement.VideoImage.Source;

            int width = (int)currentImage.Width;
            int height = (int)currentImage.Height;

            if (width == 0 || height == 0)
            {
                return null;
            }

            //Image
            var img = new Image();
            img.BeginInit();
            img.Source = currentImage;
            img.EndInit();

            //Copy Transformation form videoimage
            img.RenderTransform = MediaElement.VideoImage.RenderTransform;
            img.RenderTransformOrigin = MediaElement.VideoImage.RenderTransformOrigin;

            // Measure and Arrange are needed because a detached element has no layout and would
            // render empty.
            img.Measure(new Size(width, height));
            img.Arrange(new Rect(new Size(width, height)));

            //Render
            var bmp = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Default);
            bmp.Render(img);

            return bmp;
        }

        #endregion

    }
}
