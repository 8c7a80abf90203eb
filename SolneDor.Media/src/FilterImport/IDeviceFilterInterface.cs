/*
 * Declares the COM interfaces through which managed code configures native DirectShow filters.
 * They cover decoder settings (logging, output resolution, rotation, padding, a frame cache and a
 * version query), encoder settings, registration of managed callbacks that receive YUV, RGB or
 * encoded buffers, and an image transform filter's masks, flips and callbacks. Each interface is
 * bound to its native counterpart by its Guid and uses an IUnknown-based vtable, so the order of
 * methods in each declaration must match the native vtable order. Callback interfaces work the
 * other way round: managed code implements them and passes them to the matching Register method
 * for native code to call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using DirectShowLib;

namespace SolneDor.Media.FilterImport
{
    [Guid("5EE7EC04-046E-4E1B-823E-909D0F850338"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowCodecInterface
    {
        /// <summary>
        /// Without PreserveSig the int is the native method's final out value, and a failing
        /// HRESULT is thrown as a COMException; the other members of this interface follow the same
        /// rule.
        /// </summary>
        int RegisterLogHandler(IffDirectShowLogCallback callbackHandler);
        void SetBosch4CIFInterlacedWorkaround(bool enabled);
        void SetLogLevel(int newLogLevel);
        void ForceDeinterlaceMode(bool enabled);
    }

    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each call into
    /// native code.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7EC8D-94E8-41C8-8FD5-A20491920459"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowCodecInterfaceResolution
    {
        /// <summary>
        /// PreserveSig returns the native int directly, so a failure arrives as a value the caller
        /// must check rather than as an exception.
        /// </summary>
        [PreserveSig]
        int SetOutputResolution(int width, int height);
    }

    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7EC8D-94E8-41C8-8FD5-A20491920458"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowCodecInterfaceRotation
    {
        /// <summary>
        /// PreserveSig on a void method discards any status the native side returns, and no
        /// exception is raised.
        /// </summary>
        [PreserveSig]
        void SetRotation(int degree);
    }

    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7EC8D-94E8-41C8-8FD5-A20491920457"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowCodecInterfacePadding
    {
        [PreserveSig]
        void SetPaddingSize(int left, int right, int top, int bottom);
    }

    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7EC8D-410E-F873-1E87-91AB1A66F74F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowCodecInterfaceCache
    {
        /// <summary>
        /// The answer comes back directly as a bool; oldestTimestamp is passed by reference so the
        /// native side can write a timestamp back into the caller's variable.
        /// </summary>
        [PreserveSig]
        bool DoesCacheContainFrame(long timestamp, ref long oldestTimestamp);

        /// <summary>
        /// buffer is a raw pointer, so the memory behind it must stay allocated and in place for
        /// the duration of the call; dataLength and maxReadSize travel separately because the
        /// pointer carries no size.
        /// </summary>
        [PreserveSig]
        void DecodeToCache(bool isKeyFrame, IntPtr buffer, long dataLength, int maxReadSize, long timestamp);

        [PreserveSig]
        void ClearCache();

        [PreserveSig]
        void FlushDecoderContext();
    }


    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7EC8C-410E-F873-1E87-91AB1A66F74E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowCodecInterfaceVersion
    {
        [PreserveSig]
        int GetVersion();
    }

    /// <summary>
    /// This interface mixes both styles: RegisterLogHandler and SetLogLevel throw on a failing
    /// HRESULT, while GetVersion returns its int as-is.
    /// </summary>
    [Guid("5EE7EC04-046E-4E1B-823E-909D0F850339"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowEncoderInterface
    {
        int RegisterLogHandler(IffDirectShowEncoderLogCallback callbackHandler);
        void SetLogLevel(int newLogLevel);

        [PreserveSig]
        int GetVersion();
    }

    /// <summary>
    /// Callback interface for directshow smart transcoder encoder.
    /// </summary>
    [Guid("5EE7ECE0-A73F-4BD6-AAE6-74B1EC91CABC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEncoderRegisterCallback
    {
        /// <summary>
        /// Takes a managed IEncoderSampleCallback; with no PreserveSig, the int is the native out
        /// value.
        /// </summary>
        int RegisterEncoderSampleCallback(IEncoderSampleCallback callback);
    }

    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7ECE0-A73F-4BD6-AAE6-74B1EC91CABB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowEncoderInterfaceResolution
    {
        [PreserveSig]
        int SetInputResolution(int width, int height);
    }

    /// <summary>
    /// Serving the encoded data to c# for further processing if wanted
    /// </summary>
    [SuppressUnmanagedCodeSecurity, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEncoderSampleCallback
    {
        /// <summary>
        /// Called with a pointer and a byte count; PreserveSig sends the returned int back to
        /// native code unchanged. The interface has no Guid attribute, so the runtime generates its
        /// interface ID.
        /// </summary>
        [PreserveSig]
        int OnEncoderSample(IntPtr videoFrame, int numBytes);
    }

    /// <summary>
    /// Serving the yuv data to c# for further processing if wanted
    /// </summary>
    [SuppressUnmanagedCodeSecurity, Guid("4DF7E111-B0D5-4C23-829F-E15CA5C69301"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IYUVCallback
    {
        /// <summary>
        /// Same pattern as the encoder callback, but carries a fixed Guid and reports the buffer
        /// size in bytes.
        /// </summary>
        [PreserveSig]
        int OnNewYUVSample(IntPtr videoFrame, int sizeInBytes);
    }

    /// <summary>
    /// Serving the rgb data to c# for further processing if wanted
    /// </summary>
    [SuppressUnmanagedCodeSecurity, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRGBCallback
    {
        [PreserveSig]
        int OnRGBSample(IntPtr videoFrame, int numBytes);
    }

    /// <summary>
    /// Callback interface for directshow YUV decoder
    /// </summary>
    [Guid("BBFAF594-DCFA-4B6E-B6ED-7C5DB157CEDC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IYUVRegisterCallback
    {
        int RegisterYUVCallback(IYUVCallback callback);
    }

    /// <summary>
    /// Callback interface for directshow RGB decoder
    /// </summary>
    [Guid("8A4FC72A-9767-4084-AE06-0A344888C4F5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRGBRegisterCallback
    {
        /// <summary>
        /// Like RegisterYUVCallback, but for RGB output.
        /// </summary>
        int RegisterRGBCallback(IRGBCallback callback);
    }

    [Guid("D163EA6C-DDBF-4BCC-AA19-990D0C736433"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRGBLastFrame
    {
        /// <summary>
        /// The frame is not a return value; the only channel for pixel data in this signature is
        /// the supplied IRGBCallback, and the int status is returned directly.
        /// </summary>
        [PreserveSig]
        int GetLastFrame(IRGBCallback callback);
    }

    [SuppressUnmanagedCodeSecurity]
    [Guid("D852850B-8341-48cd-8FCB-A967F13311F3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImageTransformFilterCallback
    {
        [PreserveSig] //This is important
        int GetTrackingData([MarshalAs(UnmanagedType.LPArray)] out byte[] trackingData, out int numBytesTrackingData);

        /// <summary>
        /// Receives a whole DirectShowLib IMediaSample, while BufferCallback below receives only a
        /// raw pointer and a length.
        /// </summary>
        [PreserveSig] //This is important
        int SampleCallback(double SampleTime, IMediaSample sample);

        [PreserveSig] //This is important
        int BufferCallback(double SampleTime, IntPtr buffer, int bufferLen);
    }

    /// <summary>
    /// None of these members use PreserveSig, so each int is the native out value and a failing
    /// HRESULT surfaces as a COMException.
    /// </summary>
    [Guid("682BE63F-2938-47DE-A188-0083738A94D9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImageTransformFilterInterface
    {
        /// <summary>
        /// The rectangle is given by two corner points as floats passed by reference;
        /// GetRectangularMask uses the same shape so native code can fill them in.
        /// </summary>
        int SetRectangularMask(ref float x1, ref float y1, ref float x2, ref float y2);
        int GetRectangularMask(ref float x1, ref float y1, ref float x2, ref float y2);
        int SetUseRectangularMask(bool enable);
        int GetUseRectangularMask(out bool enable);
        int SetFlipY(bool enable);
        int GetFlipY(out bool enable);
        /// <summary>
        /// maskBitmapData is marshalled as an in-only C array, so native changes to it don't come
        /// back; its length is passed again in numBytesBitmap.
        /// </summary>
        int SetBitmapMask(int width, int height, int numCol, [In, MarshalAs(UnmanagedType.LPArray)] byte[] maskBitmapData, int numBytesBitmap, int redCol, int greenCol, int blueCol, int alpha);
        int SetRotate180(bool enable);
        int GetRotate180(out bool enable);
        /// <summary>
        /// Supplies the callback object; the two flags below are named after its SampleCallback and
        /// BufferCallback methods.
        /// </summary>
        int RegisterCallbackHandler(IImageTransformFilterCallback callback);
        int SetDeliverBufferCBCallback(bool enable);
        int SetDeliverSampleCBCallback(bool enable);
    }
}
