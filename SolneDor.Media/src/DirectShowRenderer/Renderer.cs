using DirectShowLib;
using SolneDor.Base;
using System;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace SolneDor.Media.DirectShowRenderer
{

	/// <summary>
	/// rendering interface
	/// </summary>
	/// <remarks>this is an abstract class</remarks>
	public abstract class Renderer : IDisposable
	{
		/// <summary>Logger for the class.</summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Renderer));

		/// <summary>Event indicating that the video size changed.</summary>
		public System.Action<int, int> VideoImageSizeChanged;

		/// <summary>Indicates the renderer is disposing.</summary>
		protected bool Disposing;

		/// <summary>Indicates the renderer is disposed.</summary>
		protected bool Disposed;

		/// <summary>
		/// Gets an enum value indicating the type of render window involved.
		/// </summary>
		public abstract RenderWindowType RenderWindowType { get; }

		/// <summary>
		/// Get/Set the type of renderer interface instance
		/// (video mixing renderer or enhanced video renderer).
		/// This is usually detected during the construction process.
		/// </summary>
		public abstract RendererType RendererType { get; protected set; }

		/// <summary>
		/// Sets or sets a value indicating whether the video aspect ratio should be
		/// preserved on resize.
		/// </summary>
		public abstract bool KeepAspectRatio { get; set; }

		/// <summary>
		/// Gets the number of frames rendered by the video renderer.
		/// </summary>
		public abstract long FramesRendered { get; }

		/// <summary>
		/// Returns the video renderer as an IBaseFilter, so it can be
		/// added to a filter graph.
		/// </summary>
		/// <returns>The video renderer an IBaseFilter</returns>
		public abstract IBaseFilter RendererFilter { get; }

		/// <summary>
		/// This method creates an instance of a video renderer within the filter graph.
		/// </summary>
		/// <param name="graph">The filter graph into which the renderer is to be inserted.</param>
		/// <param name="videoWidth">The width of the video image within the media file.</param>
		/// <param name="videoHeight">The height of the video image within the media file.</param>
		/// <returns>Returns a value indicating the success or failure of the method.</returns>
		public abstract bool Create(IFilterGraph2 graph, int videoWidth, int videoHeight);

		/// <summary>
		/// Releases the resources held by the renderer.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Image width of the video within the media file.
		/// </summary>
		public int VideoWidth { get; protected set; }


		/// <summary>
		/// Image height of the video within the media file.
		/// </summary>
		public int VideoHeight { get; protected set; }


		/// <summary> 
		/// Configures a renderer prior to running the filter graph.
		/// </summary>
		/// <param name="graph">the filter graph object</param>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool Configure(IFilterGraph2 graph)
		{
			// The base class has nothing to set up, so a renderer that needs no preparation before
			// the graph runs reports success.
			return true;
		}

		/// <summary>
		/// Called when the video destination window/control is painted.
		/// </summary>
		/// <remarks>
		/// Don't override to take wm_paint messages, but override to take
		/// direct notification that the video is being repainted. This is typically used
		/// when the renderer hasn't received a frame and displayed it for some time.
		/// The default handler (if this isn't overridden) is to call IVideoWindow's
		/// BeginPaint(HDC) / EndPaint() functions. The EndPaint() method may
		/// ask the renderer to recopy out the DDraw surface before painting is fixed.
		/// You should note that this API is inherently asynchronous. It takes
		/// a HDC and does not overlap the BeginPaint..EndPaint window because each
		/// of those calls is processed in a GUI thread whereas this executes in
		/// application threads. There is no defined order and the window may be
		/// gone by the time you call it
		/// </remarks>
		/// <param name="handleWindow">The video window that needs to be repainted</param>
		/// <param name="handleDc">The video device context</param>
		/// <returns>Returns true on success; or false on failure</returns>
		public virtual bool RepaintVideo(IntPtr handleWindow, IntPtr handleDc)
		{
			// The default reports success without painting anything, so only renderers that draw
			// by themselves need to override this.
			return true;
		}


		/// <summary>
		/// Sets a new video destination window size.
		/// </summary>
		/// <param name="handleWindow">The video window that needs to be repainted</param>
		/// <param name="rect">Rectangle representing the new size of the video window.</param>
		/// <returns>Returns true on success; or false on failure</returns>
		public virtual bool UpdateVideoWindow(IntPtr handleWindow, Rectangle rect)
		{
			// The default ignores the new size and still returns true. Returning false is left to
			// subclasses that can fail to resize.
			return true;
		}

		/// <summary>
		/// Removes a renderer from the filter graph prior to running the filter graph.
		/// </summary>
		/// <param name="graph">the filter graph object</param>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool RemoveFilter(IFilterGraph2 graph)
		{
			// The default removes nothing from the graph yet returns true, so callers can treat
			// every renderer the same way.
			return true;
		}

		/// <summary>
		/// Called when the filter graph is paused.
		/// </summary>
		/// <remarks>
		/// we have to wait until paused state when our timer is active for Renderers 
		/// because it passes a window handle to a message loop which doesn't have a 
		/// call to DispatchMessage in it until we are paused (for VMR renderers)
		/// </remarks>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool OnGraphPauseEvent()
		{
			// The default does no work on pause. Renderers that must wait for the paused state, as
			// the remarks describe, override this.
			return true;
		}

		/// <summary>
		/// Called when the display mode changes.
		/// </summary>
		/// <remarks>
		/// Resets the video size. Renderer.UpdateVideoWindow() should be called
		/// somewhere after this method.
		/// </remarks>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool DisplayModeChanged()
		{
			// The default leaves the video size unchanged and returns true.
			return true;
		}

		/// <summary>
		/// Sends a frame to the renderer.
		/// </summary>
		/// <param name="frame">Frame with video.</param>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool SendFrameToRenderer(MediaFrame frame)
		{
			// This is logged at info level instead of throwing, so sending frames to a renderer
			// without frame support does not stop the caller.
			Log.Info("SendFrameToRenderer", "SendFrameToRenderer not implemented yet");
			// Returns true even though the frame was not shown, so the result cannot tell a caller
			// that the frame was dropped.
			return true;
		}

		/// <summary>
		/// Sets the zoom range.
		/// </summary>
		/// <param name="srcRect">Source rectangle.</param>
		/// <param name="destRect">Destination rectangle.</param>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool SetZoom(
			System.Windows.Rect? srcRect,
			System.Windows.Rect? destRect)
		{
			// Null and non-null rectangles are accepted here and both are ignored.
			Log.Info("SetZoom", "SetZoom not implemented yet");
			return true;
		}

		/// <summary>
		/// Returns if renderer is zoomable.
		/// </summary>
		/// <returns>true on success; or false on failure</returns>
		public virtual bool CanZoom()
		{
			// Check this before calling SetZoom, because the base SetZoom returns true without
			// zooming.
			return false;
		}
	}
}
