/*
 * Creates the video renderer for graphs whose destination is the screen; other destinations return
 * SOK without touching the renderer. Hardware rendering (EVR or VMR7, as configured) is used
 * unless the WPF renderer is forced and the forced-WPF view limit has not been reached. A hardware
 * attempt that produces no renderer falls back to WPF. NumberOfSoftwareRendererInstances is static
 * and shared by all factories: it is incremented whenever the WPF path is chosen and decremented
 * when that creation fails or through DecrementNumberOfSoftwareRendererInstances.
 */
using System.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Media.DirectShowRenderer;

namespace SolneDor.Media
{
	public class RendererFactory
	{
		private readonly IGraphAgentApplicator _graphAgent;
		private readonly VideoGraphSetupData _videoGraphSetupData;
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RendererFactory));
		private static long NumberOfSoftwareRendererInstances = 0;

		public RendererFactory(IGraphAgentApplicator graphAgent, VideoGraphSetupData videoGraphSetupData)
		{
			_graphAgent = graphAgent;
			_videoGraphSetupData = videoGraphSetupData;
		}

		internal static void DecrementNumberOfSoftwareRendererInstances()
		{
			Interlocked.Decrement(ref NumberOfSoftwareRendererInstances);
		}

		private void GetConcreteHardwareRenderer(ref Renderer concreteRenderer)
		{
			if (ConfigurationManager.Conf.UseEVRRenderer)
			{
				Log.Info("GetConcreteHardwareRenderer", _videoGraphSetupData.LogString, "Try create EVR_Renderer");
				concreteRenderer = new EVRWindowlessRenderer(_graphAgent.RenderWindowViewModel);
			}
			else if (ConfigurationManager.Conf.UseVMR7Renderer)
			{
				Log.Info("GetConcreteHardwareRenderer", _videoGraphSetupData.LogString, "Try create VMR7_Renderer");
				concreteRenderer = new VMR7WindowlessRenderer(_graphAgent.RenderWindowViewModel);
			}
		}

		private bool CreateHardwareRenderer(ref Renderer? concreteRenderer, int canvasWidth, int canvasHeight, ref bool rendererCreated, out ErrorCode errorCode)
		{
			// A hardware renderer is tried only when a view model exists and its grid object is
			// visible; GetConcreteHardwareRenderer makes no new renderer when neither EVR nor VMR7
			// is configured.
			if (_graphAgent.RenderWindowViewModel != null && !_graphAgent.RenderWindowViewModel.GridObjectHidden)
			{
				GetConcreteHardwareRenderer(ref concreteRenderer);

				if (concreteRenderer != null)
				{
					rendererCreated = concreteRenderer.Create(_graphAgent.FilterGraph, canvasWidth, canvasHeight);
				}

				if (!rendererCreated)
				{
					concreteRenderer?.Dispose();
					concreteRenderer = null;
				}
			}

			// Returning true with rendererCreated still false, including when there is no view
			// model, lets the caller fall back to WPF. Returning false means the window is hidden
			// or disposing, and creation stops with RendererAbortedError.
			if (_graphAgent.RenderWindowViewModel != null && (_graphAgent.RenderWindowViewModel.GridObjectHidden || _graphAgent.RenderWindowViewModel.Disposing))
			{
				Log.Info("CreateHardwareRenderer", _videoGraphSetupData.LogString, "Abort Create, Window is hidden or disposing");
				errorCode = ErrorCode.RendererAbortedError;
				return false;
			}

			errorCode = ErrorCode.SOK;
			return true;
		}

		/// <summary>
		/// For example, with WPF forced and a view limit of 4, counts 0 to 3 use WPF, and from 4 on
		/// the test 4 &gt; 3 switches to hardware; with a limit of 0, every view uses WPF.
		/// </summary>
		private static bool UseHardwareRendering => !ConfigurationManager.Conf.ForceUseWPFRenderer ||
																							 (ConfigurationManager.Conf.ForceWPFRendererViewLimit > 0 && NumberOfSoftwareRendererInstances > ConfigurationManager.Conf.ForceWPFRendererViewLimit - 1);

		public ErrorCode CreateConcreteRenderer(ref Renderer? concreteRenderer)
		{
			if (_videoGraphSetupData.VideoDestination == VideoDestination.Screen)
			{
				// The canvas is the sample size plus padding; for example, a width of 704 with
				// left and right padding of 8 gives 720.
				int canvasWidth = _videoGraphSetupData.SampleWidth + _videoGraphSetupData.Padding.Left + _videoGraphSetupData.Padding.Right;
				int canvasHeight = _videoGraphSetupData.SampleHeight + _videoGraphSetupData.Padding.Top + _videoGraphSetupData.Padding.Bottom;

				bool useHardwareRendering;
				if (UseHardwareRendering)
				{
					useHardwareRendering = true;
				}
				else
				{
					useHardwareRendering = false;
					// Counted when the WPF path is chosen; released again below if its creation fails.
					Interlocked.Increment(ref NumberOfSoftwareRendererInstances);
				}

				var rendererCreated = false;
				if (useHardwareRendering && !CreateHardwareRenderer(ref concreteRenderer, canvasWidth, canvasHeight, ref rendererCreated, out ErrorCode errorCodeHardware))
				{
					return errorCodeHardware;
				}

				// WPF is also tried when hardware was chosen but no hardware renderer was created;
				// the counter is released only if this call incremented it.
				if (!rendererCreated && !CreateWPFRenderer(ref concreteRenderer, canvasWidth, canvasHeight, out ErrorCode errorCodeWpf))
				{
					if (!useHardwareRendering)
					{
						DecrementNumberOfSoftwareRendererInstances();
					}
					return errorCodeWpf;
				}
			}

			return ErrorCode.SOK;
		}

		private bool CreateWPFRenderer(ref Renderer? concreteRenderer, int canvasWidth, int canvasHeight, out ErrorCode errorCode)
		{
			// Only a hidden grid object skips WPF creation; Disposing is not checked on this path.
			if (_graphAgent.RenderWindowViewModel != null && _graphAgent.RenderWindowViewModel.GridObjectHidden)
			{
				Log.Info("CreateWPFRenderer", _videoGraphSetupData.LogString, "Skip Create, Window is hidden");
				errorCode = ErrorCode.RendererAbortedError;
				return false;
			}

			Log.Info("CreateWPFRenderer", _videoGraphSetupData.LogString, "Try create WPF Renderer");
			concreteRenderer = new WPFRenderer(_graphAgent.RenderWindowViewModel);

			if (!concreteRenderer.Create(_graphAgent.FilterGraph, canvasWidth, canvasHeight))
			{
				concreteRenderer?.Dispose();
				concreteRenderer = null;
				errorCode = ErrorCode.SWCouldNotCreateVideoRendererError;
				return false;
			}

			errorCode = ErrorCode.SOK;
			return true;
		}
	}
}
