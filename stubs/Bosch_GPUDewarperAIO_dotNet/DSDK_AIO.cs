// Stand-in for the camera maker's .NET wrapper of its GPU fisheye dewarper: only the members that SolneDor.Media's
// BoschDewarping calls. The wrapper drives a native Windows GPU library that can't be had here, so creating the
// dewarper fails as the wrapper does when its native library is missing.
using System;

namespace Bosch_GPUDewarperAIO_dotNet
{
    public enum E_AIOD_DewarpingMode { AIOD_DM_EPTZ, AIOD_DM_DUAL_PANORAMA }

    public enum E_AIOD_CameraMounting { AIOD_CM_FLOOR, AIOD_CM_CEILING, AIOD_CM_WALL }

    public enum E_AIOD_CameraModel { AIOD_LC_IVA, AIOD_CM_FISHEYE_7000_180, AIOD_CM_FISHEYE_7000_360 }

    public enum E_AIOD_MouseEvent { AIOD_ME_MOUSEDOWN, AIOD_ME_MOUSEUP, AIOD_ME_MOUSE_MOVE, AIOD_ME_ZOOM }

    public class DSDK_AIO : IDisposable
    {
        public DSDK_AIO(bool useSoftwareRendering)
        {
            throw new DllNotFoundException("The GPU dewarper library is not installed.");
        }

        public void Init(IntPtr window, E_AIOD_DewarpingMode mode, E_AIOD_CameraModel model, E_AIOD_CameraMounting mounting) { }

        public void Destroy() { }

        public void AddFrame(IntPtr frame, uint width, uint height, uint pitch) { }

        public bool Dewarp(IntPtr target, uint width, uint height, uint pitch) => false;

        public void MouseEvent(E_AIOD_MouseEvent mouseEvent, int x, int y, int delta) { }

        public void GetAbsolutePTZ(int view, ref float pan, ref float tilt, ref float zoom) { }

        public void SetAbsolutePTZ(int view, float pan, float tilt, float zoom) { }

        public void Dispose() { }
    }
}
