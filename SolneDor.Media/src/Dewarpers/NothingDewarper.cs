using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.Dewarpers
{
    /// <summary>The dewarper of cameras that no dewarping library handles: frames pass unchanged and PTZ input is ignored.</summary>
    public class NothingDewarper : IDewarper
    {
        private readonly RenderFacadeImpl _renderFacadeInstance;

        public NothingDewarper(RenderFacadeImpl renderFacadeInstance)
        {
            _renderFacadeInstance = renderFacadeInstance;
        }

        public Error DewarpingError => Error.OK;

        public MediaFrame Dewarp(MediaFrame newMediaFrame, int targetWidth, int targetHeight) => newMediaFrame;

        public void Zoom(int zoomSpeed) { }

        public void HandleAbsolutePosition() { }

        public void DewarpingRelativeMouseMove(bool mouseButton, int width, int height) { }

        /// <summary>The position the camera's options store, as nothing moves the view.</summary>
        public DewarpingPosition GetDewarpingPosition() => _renderFacadeInstance?.DewarpingOptions?.DewarpingPosition;

        public void DewarpingMouseDown(int width, int height) { }

        public void DewarpingMouseUp(int width, int height) { }

        public void DewarpRelativePTZ(int panSpeed, int tiltSpeed, int zoomSpeed) { }

        public void Dispose() { }
    }
}
