/*
 * Sets up a renderer whose DirectShow graph ends in a NullRenderer filter, while display relies on
 * the 2D media element that the view model provides. Create asks the view model for a fallback
 * renderer, waits for its element and then adds the filter to the graph.
 */
using DirectShowLib;
using SolneDor.Base;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace SolneDor.Media.DirectShowRenderer
{
    public class DewarpingRenderer : WPFRenderer
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DewarpingRenderer(RenderWindowViewModel proxy, ImageHandler imageHandler) : base(proxy, imageHandler)
        {
            RendererType = RendererType.Dewarping;
        }

        public override bool Create(IFilterGraph2 graph, ref IPin inputPin, int videoWidth, int videoHeight)
        {
            try
            {
                RenderWindowViewModel.CreateFallbackRenderer();
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                // Polls every 5 ms for at most 5000 ms and blocks the calling thread, because the
                // element may not be set yet when CreateFallbackRenderer returns.
                while (stopWatch.ElapsedMilliseconds < 5000 && RenderWindowViewModel.MediaElement2D == null)
                {
                    // Check in short time steps whether MediaElement is initialized.
                    Thread.Sleep(5);
                }
                stopWatch.Stop();
                MediaElement = RenderWindowViewModel.MediaElement2D;
                // If the element is still null after the timeout, this fails before any filter is
                // added, so the graph is left unchanged.
                if (MediaElement == null)
                {
                    Log.Info("Create", "Failed to create UIElement");
                    return false;
                }
                IBaseFilter rendererFilter = (IBaseFilter)new NullRenderer();
                // Renderer is assigned before AddFilter, so it stays set even when adding fails
                // and false is returned.
                Renderer = rendererFilter;
                int hr = graph.AddFilter(rendererFilter, "NullRenderer(@SolneDor GraphControl)");

                DSHelper.CheckForError(hr, "RenderGraph, Adding NullRenderer to FilterGraph: ");
                // A negative HRESULT means failure, while success codes such as S_OK are zero or
                // positive.
                if (hr < 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed COM cast, is logged and ends in false.
                Log.Warn("CreateWPFImageRenderer", "Create CreateWPFImageRenderer failed: Exception: " + ex);
            }
            return false;
        }
    }
}
