using DirectShowLib;
using SolneDor.Base;
using SolneDor.Media.DirectShowRenderer;

namespace SolneDor.Media
{
    /// <summary>
    /// What the renderer factory and the image processors need of the graph agent that owns them: its graph, render
    /// window and dewarping, the error to report, and a way to tell it the decoder's output size.
    /// </summary>
    public interface IGraphAgentApplicator
    {
        IFilterGraph2 FilterGraph { get; }

        RenderWindowViewModel RenderWindowViewModel { get; }

        Renderer ConcreteRenderer { get; }

        Dewarping Dewarping { get; }

        ErrorCode MyErrorCode { get; set; }

        void SetDecoderOutputResolution(int videoWidth, int videoHeight);
    }
}
