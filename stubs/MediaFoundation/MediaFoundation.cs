// Stand-in for MediaFoundation.NET, the managed declarations of Windows Media Foundation: only the types and
// members that SolneDor.Media's EVR renderer calls. Media Foundation is a Windows media engine that can't run
// here; these are plain declarations, and no object implements the interfaces (the EVR filter that hands them
// out can't be created).
using System;
using System.Runtime.InteropServices;

namespace MediaFoundation
{
    public static class MFServices
    {
        public static readonly Guid MR_VIDEO_RENDER_SERVICE = new Guid("1092A86C-AB1A-459A-A336-831FBC4D11FF");
    }

    public interface IMFGetService
    {
        int GetService(Guid guidService, Guid riid, out object service);
    }
}

namespace MediaFoundation.Misc
{
    [StructLayout(LayoutKind.Sequential)]
    public class MFSize
    {
        public int cx;
        public int cy;

        public MFSize() { }

        public MFSize(int width, int height)
        {
            cx = width;
            cy = height;
        }

        public int Width { get => cx; set => cx = value; }

        public int Height { get => cy; set => cy = value; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class MFRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public MFRect() { }

        public MFRect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public MFRect(System.Drawing.Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom) { }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }
}

namespace MediaFoundation.EVR
{
    using MediaFoundation.Misc;

    [Flags]
    public enum MFVideoRenderPrefs
    {
        None = 0, DoNotRenderBorder = 0x1, DoNotClipToDevice = 0x2, AllowOutputThrottling = 0x4,
        ForceOutputThrottling = 0x8, ForceBatching = 0x10, AllowBatching = 0x20, ForceScaling = 0x40, AllowScaling = 0x80
    }

    [Flags]
    public enum MFVideoAspectRatioMode { None = 0, PreservePicture = 0x1, PreservePixel = 0x2, NonLinearStretch = 0x4 }

    [StructLayout(LayoutKind.Sequential)]
    public class MFVideoNormalizedRect
    {
        public float left;
        public float top;
        public float right;
        public float bottom;

        public MFVideoNormalizedRect() { }

        public MFVideoNormalizedRect(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    public interface IMFVideoDisplayControl
    {
        int GetNativeVideoSize(MFSize videoSize, MFSize aspectRatio);
        int SetVideoWindow(IntPtr window);
        int SetVideoPosition(MFVideoNormalizedRect sourceRect, MFRect destinationRect);
        int SetAspectRatioMode(MFVideoAspectRatioMode mode);
        int RepaintVideo();
        int GetCurrentImage(BitmapInfoHeader bitmapInfo, out IntPtr dib, out int dibSize, out long timeStamp);
        int SetRenderingPrefs(MFVideoRenderPrefs renderFlags);
    }
}
