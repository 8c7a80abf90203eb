using SolneDor.Base;

namespace SolneDor.Media.Dewarpers
{
    /// <summary>
    /// The dewarper of panomorph lenses (four perspectives, single panorama). It runs on the lens maker's native
    /// dewarping library, which this installation does not hold: it reports that the library could not be loaded and
    /// passes the frames on unchanged, like the dewarper of cameras without dewarping.
    /// </summary>
    public class ImmerVisionDewarping : NothingDewarper, IDewarper
    {
        public ImmerVisionDewarping(RenderFacadeImpl renderFacadeInstance) : base(renderFacadeInstance)
        {
        }

        public new Error DewarpingError => new Error(ErrorCode.DewarpingErrorLoadingPlugin);
    }
}
