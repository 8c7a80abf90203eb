/*
 * Exposes a render facade through the export contract, forwarding stop, dispose and incoming
 * frames and relaying the inner frame-time callback.
 */
using System;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.BusinessLogic.Camera;
using SolneDor.Base;

namespace SolneDor.Media.Adapter.Export
{
    public class ExportRenderFacade : IExportRenderFacade, IDisposable
    {
        private readonly IRenderFacade _renderFacade;

        public ExportRenderFacade(IRenderFacade renderFacade)
        {
            _renderFacade = renderFacade ?? throw new ArgumentNullException(nameof(renderFacade));

            // The lambda reads FrameTimeChanged on every call, so a handler set after construction
            // still receives the timestamps, and while none is set they are dropped.
            _renderFacade.FrameTimeChanged = timestamp => { FrameTimeChanged?.Invoke(timestamp); };
        }

        public void SoftStop()
        {
            _renderFacade.SoftStop();
        }

        public void Dispose()
        {
            _renderFacade.Dispose();
        }

        public void Stop()
        {
            _renderFacade.Stop();
        }

        public void OnNewMediaFrame(IExportMediaFrame frame)
        {
            // Only ExportMediaFrame instances can be rendered, and any other implementation fails
            // the cast. A result other than OK becomes an ExportException naming the error.
            var error = _renderFacade.OnNewMediaFrame(((ExportMediaFrame)frame).MediaFrame);
            if (error != ErrorCode.OK)
            {
                throw new ExportException($"Rendering frame failed with error '{error}'!");
            }
        }

        public Action<long> FrameTimeChanged { get; set; }
    }
}
