// Stand-in for DirectShowLib, the managed declarations of the Windows DirectShow interfaces: only the types and
// members that SolneDor.Media calls. DirectShow is a Windows media engine that can't run here, so its COM classes
// (filter graph, sample grabber, renderers) fail to be created as on a machine where they are not registered, and
// the device enumerator finds no devices. The interfaces are plain declarations for the project's own filters and
// callbacks.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public enum PinDirection { Input, Output }

    public enum FilterState { Stopped, Paused, Running }

    public enum AMRenderExFlags { None = 0, RenderToExistingRenderers = 1 }

    public enum VMRMode { Windowed = 1, Windowless = 2, Renderless = 4 }

    public enum VMR9Mode { Windowed = 1, Windowless = 2, Renderless = 4 }

    [Flags]
    public enum VMRRenderPrefs { None = 0, PreferAGPMemWhenMixing = 0x10 }

    public enum VMRAspectRatioMode { None, LetterBox }

    public enum VMR9AspectRatioMode { None, LetterBox }

    public enum VfwCompressDialogs { Config = 1, About = 2, QueryConfig = 4, QueryAbout = 8 }

    public enum InterleavingMode { None, Capture, Full, NoneBuffered }

    /// <summary>The graph events that the project's event loop handles (values of the DirectShow EC_ codes).</summary>
    public enum EventCode
    {
        Complete = 0x01, UserAbort = 0x02, ErrorAbort = 0x03, VideoSizeChanged = 0x0A, QualityChange = 0x0B,
        Paused = 0x0E, ClockChanged = 0x0D, VMRRenderDeviceSet = 0x53
    }

    /// <summary>A 64-bit value that may be left out (null), as the time arguments of a media sample.</summary>
    public class DsLong
    {
        private readonly long _value;

        public DsLong(long value) { _value = value; }

        public static implicit operator DsLong(long value) => new DsLong(value);

        public static implicit operator long(DsLong value) => value._value;

        public long ToInt64() => _value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DsRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public DsRect() { }

        public DsRect(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public DsRect(System.Drawing.Rectangle rectangle) : this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom) { }

        public bool IsEmpty => right <= left || bottom <= top;

        public static implicit operator DsRect(System.Drawing.Rectangle rectangle) => new DsRect(rectangle);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DsCAUUID
    {
        public int cElems;
        public IntPtr pElems;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FilterInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string achName;
        public IFilterGraph pGraph;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public bool fixedSizeSamples;
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatEx
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;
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

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public DsRect SrcRect = new DsRect();
        public DsRect TargetRect = new DsRect();
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader = new BitmapInfoHeader();
    }

    /// <summary>The DirectShow GUIDs of the media types and formats that the project sets on its pins.</summary>
    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");
    }

    public static class MediaSubType
    {
        public static readonly Guid PCM = new Guid("00000001-0000-0010-8000-00AA00389B71");
        public static readonly Guid MJPG = new Guid("47504A4D-0000-0010-8000-00AA00389B71");
        public static readonly Guid RGB24 = new Guid("E436EB7D-524F-11CE-9F53-0020AF0BA770");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
        public static readonly Guid WaveEx = new Guid("05589F81-C356-11CE-BF01-00AA0055595A");
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoCompressorCategory = new Guid("33D9A760-90C8-11D0-BD43-00A0C911CE86");
        public static readonly Guid LegacyAmFilterCategory = new Guid("083863F1-70DE-11D0-BD40-00A0C911CE86");
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }

    public static class DsUtils
    {
        /// <summary>Frees the format block and the reference that a media type holds.</summary>
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType == null)
            {
                return;
            }
            if (mediaType.formatSize != 0 && mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
            }
            mediaType.formatSize = 0;
            mediaType.formatPtr = IntPtr.Zero;
            if (mediaType.unkPtr != IntPtr.Zero)
            {
                Marshal.Release(mediaType.unkPtr);
                mediaType.unkPtr = IntPtr.Zero;
            }
        }
    }

    /// <summary>A registered DirectShow filter of a category, as the system device enumerator lists them.</summary>
    public class DsDevice
    {
        public DsDevice(IMoniker moniker, string name)
        {
            Mon = moniker;
            Name = name;
        }

        public IMoniker Mon { get; }

        public string Name { get; }

        /// <summary>No DirectShow filters are registered on this machine, so every category is empty.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            return new DsDevice[0];
        }
    }

    public static class DsFindPin
    {
        /// <summary>The first pin of the filter in the given direction (the index-th one), or null.</summary>
        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
        {
            if (filter == null || filter.EnumPins(out var pins) < 0 || pins == null)
            {
                return null;
            }
            foreach (var pin in pins)
            {
                if (pin.QueryDirection(out var pinDirection) >= 0 && pinDirection == direction && index-- == 0)
                {
                    return pin;
                }
            }
            return null;
        }
    }

    public interface IReferenceClock { }

    public interface IPersist { }

    public interface IMediaFilter
    {
        int Stop();
        int Pause();
        int Run(long start);
        int GetState(int milliSecsTimeout, out FilterState filterState);
        int SetSyncSource(IReferenceClock clock);
    }

    public interface IBaseFilter : IMediaFilter
    {
        int EnumPins(out IPin[] pins);
        int QueryFilterInfo(out FilterInfo filterInfo);
    }

    public interface IPin
    {
        int ConnectedTo(out IPin pin);
        int ConnectionMediaType(AMMediaType mediaType);
        int QueryDirection(out PinDirection direction);
    }

    public interface IFilterGraph
    {
        int AddFilter(IBaseFilter filter, string name);
        int EnumFilters(out IBaseFilter[] filters);
        int RemoveFilter(IBaseFilter filter);
        int Disconnect(IPin pin);
        int Reconnect(IPin pin);
    }

    public interface IGraphBuilder : IFilterGraph
    {
        int Connect(IPin pinOut, IPin pinIn);
        int Render(IPin pinOut);
        int Abort();
        int AddSourceFilter(string fileName, string filterName, out IBaseFilter filter);
    }

    public interface IFilterGraph2 : IGraphBuilder
    {
        int RenderEx(IPin pinOut, AMRenderExFlags flags, IntPtr context);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        int GetState(int msTimeout, out FilterState filterState);
    }

    public interface IMediaEvent
    {
        int GetEvent(out EventCode eventCode, out IntPtr param1, out IntPtr param2, int msTimeout);
        int WaitForCompletion(int msTimeout, out EventCode eventCode);
        int FreeEventParams(EventCode eventCode, IntPtr param1, IntPtr param2);
    }

    public interface IBasicAudio
    {
        int put_Volume(int volume);
        int get_Volume(out int volume);
    }

    public interface IVideoWindow { }

    public interface IQualProp
    {
        int get_FramesDrawn(out int framesDrawn);
        int get_AvgFrameRate(out int avgFrameRate);
    }

    public interface IQualityControl { }

    public interface IMediaSample
    {
        int GetPointer(out IntPtr buffer);
        int GetSize();
        int SetTime(DsLong timeStart, DsLong timeEnd);
        int SetSyncPoint(bool isSyncPoint);
        int SetPreroll(bool isPreroll);
        int GetActualDataLength();
        int SetActualDataLength(int length);
        int SetDiscontinuity(bool discontinuity);
        int SetMediaTime(DsLong timeStart, DsLong timeEnd);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double sampleTime, IMediaSample sample);
        int BufferCB(double sampleTime, IntPtr buffer, int bufferLength);
    }

    public interface ISampleGrabber
    {
        int SetOneShot(bool oneShot);
        int SetMediaType(AMMediaType mediaType);
        int GetConnectedMediaType(AMMediaType mediaType);
        int SetBufferSamples(bool bufferThem);
        int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback);
    }

    public interface IFileSinkFilter
    {
        int SetFileName(string fileName, AMMediaType mediaType);
        int GetCurFile(out string fileName, AMMediaType mediaType);
    }

    public interface IConfigInterleaving
    {
        int put_Mode(InterleavingMode mode);
    }

    public interface IConfigAviMux
    {
        int SetMasterStream(int stream);
        int SetOutputCompatibilityIndex(bool oldIndex);
    }

    public interface IAMVfwCompressDialogs
    {
        int ShowDialog(VfwCompressDialogs dialog, IntPtr window);
    }

    public interface ISpecifyPropertyPages
    {
        int GetPages(out DsCAUUID pages);
    }

    public interface IVMRFilterConfig
    {
        int SetRenderingPrefs(VMRRenderPrefs renderFlags);
        int SetRenderingMode(VMRMode mode);
    }

    public interface IVMRFilterConfig9
    {
        int SetRenderingMode(VMR9Mode mode);
    }

    public interface IVMRWindowlessControl
    {
        int SetVideoPosition(DsRect sourceRect, DsRect destinationRect);
        int SetAspectRatioMode(VMRAspectRatioMode mode);
        int SetVideoClippingWindow(IntPtr window);
        int RepaintVideo(IntPtr window, IntPtr deviceContext);
        int DisplayModeChanged();
        int GetCurrentImage(out IntPtr dib);
        int SetBorderColor(int color);
    }

    public interface IVMRWindowlessControl9
    {
        int SetVideoPosition(DsRect sourceRect, DsRect destinationRect);
        int SetAspectRatioMode(VMR9AspectRatioMode mode);
        int SetVideoClippingWindow(IntPtr window);
        int RepaintVideo(IntPtr window, IntPtr deviceContext);
        int DisplayModeChanged();
        int GetCurrentImage(out IntPtr dib);
        int SetBorderColor(int color);
    }

    /// <summary>
    /// Base of the DirectShow COM classes: DirectShow is not registered here, so creating one fails as CoCreateInstance
    /// does for a class that is not registered.
    /// </summary>
    public abstract class DsComClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        protected DsComClass()
        {
            throw new COMException(GetType().Name + ": DirectShow is not available on this machine.", REGDB_E_CLASSNOTREG);
        }
    }

    public class FilterGraph : DsComClass { }

    public class SampleGrabber : DsComClass { }

    public class NullRenderer : DsComClass { }

    public class VideoMixingRenderer : DsComClass { }

    public class VideoMixingRenderer9 : DsComClass { }

    public class EnhancedVideoRenderer : DsComClass { }

    public class FileWriter : DsComClass { }

    public class AviMux : DsComClass { }
}

namespace DirectShowLib.DES
{
    public static class DESError
    {
        /// <summary>The text of an HRESULT: the system's message for it, with its value.</summary>
        public static string GetErrorText(int hr)
        {
            var exception = Marshal.GetExceptionForHR(hr);
            return string.Format("0x{0:X8} {1}", hr, exception == null ? string.Empty : exception.Message);
        }
    }
}
