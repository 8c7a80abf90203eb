// Stand-in for the COM interop assembly of the fisheye dewarping SDK (GEISDKLib): only the members that
// SolneDor.Media's Dewarping calls. The SDK is a Windows COM server that can't be had here, so creating its API or
// view object fails as for a COM class that is not registered.
using System.Runtime.InteropServices;

namespace GEISDKLib
{
    public enum OrientationEnum
    {
        Ceiling = 90,
        Wall = 0,
        Floor = -90
    }

    public enum LButtonCode : byte
    {
        Released = 0,
        Pressed = 1
    }

    public interface IGEIView
    {
        void SetViewType(int viewType);
        void GetPTZ(ref float pan, ref float tilt, ref float zoom);
        void AbsolutePTZ(float pan, float tilt, float zoom);
        void RelativePTZ(float pan, float tilt, float zoom);
        void RenderFrame(ref byte source, uint sourceLength, uint sourceWidth, uint sourceHeight, uint sourceFormat, ref byte target, uint targetWidth, uint targetHeight, uint targetOrigin);
        void UseAutoWB(int enable);
        void MouseWheelScroll(int delta);
        void MouseMoved(int x, int y);
        void LMBChanged(byte state, int x, int y);
    }

    public interface IGEIAPI
    {
        void AddView(IGEIView view);
        void SetWallAngle(int wallAngle);
        void GetWallAngle(ref int wallAngle);
    }

    public abstract class GEIComClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        protected GEIComClass()
        {
            throw new COMException("The fisheye dewarping SDK is not installed.", REGDB_E_CLASSNOTREG);
        }
    }

    public class GEIAPIClass : GEIComClass, IGEIAPI
    {
        public void AddView(IGEIView view) { }
        public void SetWallAngle(int wallAngle) { }
        public void GetWallAngle(ref int wallAngle) { }
    }

    public class GEIViewClass : GEIComClass, IGEIView
    {
        public void SetViewType(int viewType) { }
        public void GetPTZ(ref float pan, ref float tilt, ref float zoom) { }
        public void AbsolutePTZ(float pan, float tilt, float zoom) { }
        public void RelativePTZ(float pan, float tilt, float zoom) { }
        public void RenderFrame(ref byte source, uint sourceLength, uint sourceWidth, uint sourceHeight, uint sourceFormat, ref byte target, uint targetWidth, uint targetHeight, uint targetOrigin) { }
        public void UseAutoWB(int enable) { }
        public void MouseWheelScroll(int delta) { }
        public void MouseMoved(int x, int y) { }
        public void LMBChanged(byte state, int x, int y) { }
    }
}
