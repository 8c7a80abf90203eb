using System;
using System.Collections.Generic;
using System.Drawing;
using DirectShowLib;
using System.Windows.Media.Imaging;
using SolneDor.Base;


namespace SolneDor.Media
{
    /// <summary>
    /// Process-wide pool of VMR7CacheEntry objects. Entries are reused instead of recreated, and
    /// their worker threads stay alive while they sit in the queue.
    /// </summary>
    public class VMR7Factory : IDisposable
    {
        VMR7Factory()
        {
        }
        static VMR7Factory Instance = null;
        static Object FactoryLock = new Object();

        object ElementListLock = new object();
        System.Collections.Generic.Queue<VMR7CacheEntry> ListElements = new System.Collections.Generic.Queue<VMR7CacheEntry>();
            
        /// <summary>
        /// Returns a pooled entry if one exists, otherwise builds a new one. Creation happens
        /// outside the lock, so concurrent callers may each build their own. Returns null if Create
        /// fails, and the half-built entry is disposed.
        /// </summary>
        public VMR7CacheEntry GetItem()
        {
            lock (ElementListLock)
            {
                if (ListElements.Count > 0)
                {
                    return ListElements.Dequeue();
                }
            }
            /// if no item is in the cache create one
            var vmr7cache = new VMR7CacheEntry();
            bool retValue = vmr7cache.Create();
            if (!retValue)
            {
                vmr7cache.Dispose();
                return null;
            }
            return vmr7cache;
        }

        /// <summary>
        /// The same entry must not be put back twice, or two renderers could later share one
        /// filter. The factory does not check for duplicates.
        /// </summary>
        public void PutBackItem(VMR7CacheEntry item)
        {
            lock (ElementListLock)
            {
                ListElements.Enqueue(item);
            }
        }

        public static VMR7Factory GetInstance()
        {
            lock (FactoryLock)
            {
                if (Instance == null)
                {
                    Instance = new VMR7Factory();
                }
                return Instance;
            }
        }

        /// <summary>
        /// Disposes only the entries currently queued. Entries handed out and never returned are
        /// not tracked here. ElementListLock is not taken during the loop.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in ListElements)
            {
                item.Dispose();
            }
        }
    }
    
    /// <summary>
    /// Renderer that borrows a VMR7CacheEntry from VMR7Factory on Create and returns it on Dispose.
    /// Between those two calls every operation forwards to that entry.
    /// </summary>
    public class VMR7WindowlessRenderer2 : Renderer, IDisposable
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        bool KeepAspectRatioProperty = true;
        int NativeVideoWidth = -1;
        int NativeVideoHeight = -1;
        RenderWindowViewModel RenderWindowViewModel;
        VMR7CacheEntry VMR7;
        DSVideoWindow DSVideoWindow;
        
        public override event Action<int, int> VideoImageSizeChanged;
                  
        #region Properties
        public override RenderWindowType RenderWindowType
        {
            get
            {
                return RenderWindowType.Directshow;
            }
        }
        
        public RenderEngine RenderEngine
        {
            get
            {
                return RenderEngine.VMR7_Windowless;
            }
        }

        /// <summary>
        /// Property that is changed by GUI
        /// </summary>
        public override bool KeepAspectRatio
        {
            get
            {
                return KeepAspectRatioProperty;
            }
            set
            {
                // The property value is stored even if pushing it to the renderer fails, or if no
                // entry exists yet, so the UI shows the requested state.
                SetKeepAspectRatio(value);
                KeepAspectRatioProperty = value;
            }
        }

        /// <summary>
        /// Property that is updated by GUI
        /// </summary>
        public override long FramesRendered
        {
            get
            {
                return GetRenderedFrames();
            }
        }

        private long GetRenderedFrames()
        {
            if (VMR7 == null)
            {
                return 0;
            }
            return VMR7.GetRenderedFrames();
        }

        public override IntPtr WindowHandle
        {
            get;
            set;
        }
        #endregion


        public VMR7WindowlessRenderer2(RenderWindowViewModel renderWindowViewModel)
        {
            this.RenderWindowViewModel = renderWindowViewModel;
        }


        // Summary: Release all resources
        // Return the VMR7 to the factory cache
        public override void Dispose()
        {
            try
            {
                if (VMR7 != null)
                {
                    // The entry goes back to the pool without being disposed, so its COM filter
                    // and worker thread survive for the next renderer. It must be removed from the
                    // graph by the owner of the graph.
                    VMR7Factory.GetInstance().PutBackItem(VMR7);
                    VMR7 = null;
                }
            }
            catch (Exception ex)
            {
                Log.Info("Dispose","Exception: " + ex);
            }
        }

        //Summary: Add renderer to the filter graph
        // Create VMR7
        // Parameter graph, the filtergraph
        // Parameter outputPin, out, pin of VMR7 to render
        // Parameter videoWidth
        // Parameter videoHeight
        // Return: True on success, otherwise false
        public override bool Create(IFilterGraph2 graph, ref IPin outputPin, int videoWith, int videoHeight)
        {
            try
            {
                VMR7 = VMR7Factory.GetInstance().GetItem();
                if (VMR7 == null)
                {
                    Log.Info("Create", "VMR7Factory can't create VMR7Item.");
                    return false;
                }
                var createSuccess = this.RenderWindowViewModel.CreateDSVideoWindow();
                // The window is fetched even when creation failed. The failure check follows, so
                // DSVideoWindow may hold whatever GetDSVideoWindow returns in that case.
                this.DSVideoWindow = this.RenderWindowViewModel.GetDSVideoWindow();
                if (!createSuccess)
                {
                    Log.Info("Create", "RenderviewModel can't create DSVideoWindow");
                    return false;
                }
                // The clipping window has to be set before AddFilter. On any failure below, VMR7
                // stays assigned and is only returned to the pool by Dispose.
                var setSuccess = VMR7.SetVideoWindow(this.DSVideoWindow.GetHandle());
                if (!setSuccess)
                {
                    Log.Info("SetVideoWindow", "SetVideoWindow failed.");
                    return false;
                }
                int hr = graph.AddFilter(VMR7.RendererFilter, "VMR7_Windowsless");
                if (hr < 0)
                {
                    hr = DSHelper.CheckForError(hr, "CreateVMR7_Windowed, Error adding filter");
                    return false;
                }
                // These values feed the aspect-ratio calculation in UpdateImageVideoSize. They
                // stay -1 until Create succeeds.
                this.NativeVideoWidth = videoWith;
                this.NativeVideoHeight = videoHeight;
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("CreateVideoMixingRenderer7", "Exception: " + ex);
            }
            return false;
        }


        /// <summary>
        /// Configure the filtergraph
        /// Set reference clock
        /// </summary>
        public override bool Configure(IFilterGraph2 graph)
        {
            try
            {
                IMediaFilter mediaFilter = graph as IMediaFilter;
                // Passing null as the sync source on both the graph and the renderer removes the
                // reference clock. Samples are then drawn as soon as they arrive rather than at
                // their timestamps, which suits live video.
                mediaFilter.SetSyncSource(null);
                VMR7.RendererFilter.SetSyncSource(null);
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("ConfigureVMR7WindowlessRenderer", "Exception: " + ex);
            }
            return false;
        }
        
        private bool SetKeepAspectRatio(bool enable)
        {
            if (VMR7 == null)
            {
                return false;
            }
            return VMR7.SetKeepAspectRatio(enable);
        }

        /// <summary>
        /// Recalculates the video image size from the video window and raises VideoImageSizeChanged on change
        /// </summary>
        public void UpdateImageVideoSize()
        {
            int oldVideoWidth = this.VideoWidth;
            int oldVideoHeight = this.VideoHeight;
            if (!KeepAspectRatio)
            {
                this.VideoWidth = this.RenderWindowViewModel.GetDSVideoWindow().GetWidth();
                this.VideoHeight = this.RenderWindowViewModel.GetDSVideoWindow().GetHeight();
            }
            else
            {
                int newVideoWidth = this.RenderWindowViewModel.GetDSVideoWindow().GetWidth();
                // The height follows the native aspect ratio of the window width. Multiplying
                // before dividing keeps the fractional part of the ratio. A NativeVideoWidth of 0
                // would throw DivideByZeroException.
                int newVideoHeight = newVideoWidth
                    * NativeVideoHeight / NativeVideoWidth;
                if (newVideoHeight > this.RenderWindowViewModel.GetDSVideoWindow().GetHeight())
                {
                    newVideoHeight = this.RenderWindowViewModel.GetDSVideoWindow().GetHeight();
                    // This branch is reached when the height would exceed the window. The width
                    // then follows the native aspect ratio of the window height.
                    newVideoWidth = newVideoHeight
                        * NativeVideoWidth / NativeVideoHeight;
                }
                this.VideoWidth = newVideoWidth;
                this.VideoHeight = newVideoHeight;
            }
            // The event fires only when the size actually changes. Repeated calls with an
            // unchanged window size raise nothing.
            if (oldVideoWidth != this.VideoWidth || oldVideoHeight != this.VideoHeight)
            {
                if (this.VideoImageSizeChanged != null)
                {
                    this.VideoImageSizeChanged(this.VideoWidth, this.VideoHeight);
                }
            }
        }

        /// <summary>
        /// Update the native window where the video will be rendered.
        /// Essential for VMR7 windowless interface
        /// Parameter handleWindow: handle to the window
        /// Parameter rect: where the video will be drawn
        /// </summary>
        public override bool UpdateVideoWindow(IntPtr handleWindow, System.Drawing.Rectangle rect)
        {
            if (VMR7 == null)
            {
                return false;
            }
            return VMR7.UpdateVideoWindow(handleWindow, rect);
        }

        /// <summary>
        /// Gives the window an opportunity to repaint its image when the renderer is in windowless mode.
        /// </summary>
        /// <param name="handleWindow">Handle to the window</param>
        /// <param name="handleDC">The device context of the window</param>
        /// <returns>True if success, false otherwise</returns>
        public override bool RepaintVideo(IntPtr handleWindow, IntPtr handleDC)
        {
            if (VMR7 == null)
            {
                return false;
            }
            return VMR7.RepaintVideo(handleWindow, handleDC);
        }

        /// <summary>
        /// Notifies the windowless renderer of a change of resolution.
        /// </summary>
        /// <returns>True if success, false otherwise</returns>
        public override bool DisplayModeChanged()
        {
            if (VMR7 == null)
            {
                return false;
            }
            return VMR7.DisplayModeChanged();
        }

        /// <summary>
        /// Hint: Freeze the image before you use it
        /// </summary>
        /// <returns>BitmapSource width height type pixelformat</returns>
        public override BitmapSource GetCurrentImage()
        {
            if (VMR7 == null)
            {
                return null;
            }
            return VMR7.GetCurrentImage();
        }
    }

    public enum RenderEngine
    {
        None = 0,
        VMR9_CustomAllocator = 1,
        EVR_CustomAllocator = 2,
        WPFImage = 3,
        Dewarping = 4,
        VMR7_Windowed = 5,
        VMR7_Windowless = 6,
        EVR_Windowless = 7
    }
}
