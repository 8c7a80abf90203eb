/*
 * Declares the media layer's core contracts and value types. The render facade receives media
 * frames and exposes options for privacy masking, overlays, dewarping, rotation, audio, a
 * decoded-image cache and decoded-frame callbacks. There is also a video-search contract and the
 * grid-object base contract for tiles. Several enums set explicit numeric values, and the flags
 * enum is built for bitwise combination. A plane-based VideoFrame struct describes raw frame
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.Media.DirectShowRenderer;
using SolneDor.Media.GridObjects;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Lanratra.Media.Contract.Interfaces;
using Lanratra.Export.Contract.Interfaces;

namespace SolneDor.Media
{
    public interface ISequenceParser
    {
        void Parse(IExportSettings exportSettings);
    }

    /// <summary>
    /// Init has three overloads: the second differs from the first only by leaving out
    /// AudioSettings, and the third takes a VideoSourceEntity plus export setup data.
    /// </summary>
    public interface IRenderFacade : IDisposable
    {
        VsPrivacyMask PrivacyMask { get; set; }
        Privacy PrivacyApplicator { get; }
        bool ShowTrackingData { get; set; }
        bool ShowRules { get; set; }
        bool ShowClassification { get; set; }
        bool ShowPath { get; set; }
        Action<long> FrameTimeChanged { get; set; }
        Action<long> AudioVolumeChanged { get; set; }
        TranscodingStream TranscodingStream { get; set; }
        AudioSettings MyAudioSettings { get; set; }
        BitmapSource GetCurrentImage();
        void Init(HeavyweightEntity ent, DeviceDefinition deviceDefinition, StreamMode streamType, AudioSettings audioSettings);
        void Init(HeavyweightEntity entity, DeviceDefinition deviceDefinition, StreamMode streamType);
        void Init(VideoSourceEntity videoSourceEntity, DeviceDefinition deviceDefinition, StreamMode streamType, ExportVideoSetupData exportVideoSetupData);
        void ClearBuffers();
        void ToggleAudio(bool p);
        void SignalSingleStep();
        bool Selected { get; set; }
        void Stop(bool stopwithoutThread = false);
        /// <summary>
        /// The callback takes two MediaFrames and a bool and returns a MediaFrame, so the
        /// registered code supplies the frame to use.
        /// </summary>
        void RegisterForChangeDecodedImageCallback(Func<MediaFrame, MediaFrame, bool, MediaFrame> changeCallback);
        void RegisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback);
        void RegisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback, MediaFrameTargetFormat targetFormat);
        /// <summary>
        /// Deregistering needs the same delegate given at registration: delegates compare by target
        /// and method, so a second lambda with the same body does not match.
        /// </summary>
        void DeregisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback);
        ErrorCode OnNewMediaFrame(MediaFrame newMediaFrame);
        void SetDewarpingPositionAbsolute(DewarpingPosition dewarpingPosition);
        void SoftStop();
        VsDewarping GetDewarpingOptions();
        Dewarping Dewarping { get; }
        void MouseWheel(int delta);
        void MouseMove(bool mousebutton, int x, int y);
        void MouseDown(int x, int y);
        void MouseUp(int x, int y);
        void RelativePTZ(int x, int y, int z);
        bool ManualRotate180 { get; set; }
        ImageRotation ImageRotation { get; set; }
        void SetRendererProxy(RenderWindowViewModel renderWindowViewModel);
        /// <summary>
        /// Returns a flag plus a timestamp, the same pair of values that
        /// IffDirectShowCodecInterfaceCache.DoesCacheContainFrame yields through its bool return
        /// and ref argument.
        /// </summary>
        Tuple<bool, long> CheckDecodedImageCacheForTimestamp(long timestamp);
        void DecodeToCache(MediaFrame frame);
        void ClearDecodedImageCache();
        bool IsResolutionChanged(MediaFrame frame);

        /// <summary>
        /// Processors are added and removed one by one; HasImageProcessors reports whether any
        /// remain.
        /// </summary>
        void AddImageProcessor(IImageProcessor imageProcessor);
        void RemoveImageProcessor(IImageProcessor imageProcessor);
        bool HasImageProcessors { get; }
        MediaFrameTargetFormat TargetFormat { get; }

    }

    public interface ISearch
    {
        void Init(long cameraID, long startTime, long endTime, UniversalShapeCollection areasOfInterests, ISearchPreferences prefs, IEntityAgent entityAgent);
        List<MediaFrame> Start();
        void Stop();
        VaProgressInformation GetProgress();
        Tuple<long, long, long> ActualSearchRange();
        /// <summary>
        /// ISearch does not extend IDisposable, so a using block can't take it and callers must
        /// call Dispose themselves.
        /// </summary>
        void Dispose();
        Action<long> JumpToPointInArchive { get; set; }
    }

    public enum ISearchMethod
    {
        FULL_FRAME,
        PARTIAL_FRAME
    }

    /// <summary>
    /// Values are single bits, so they combine with bitwise OR; for example FLIP_VERTICAL |
    /// SHOW_RULES is 0x0801, and a set flag is checked with (value &amp; FLAG) != 0.
    /// </summary>
    [Flags]
    public enum ImageEffectsFlags
    {
        NONE = 0x0000,
        FLIP_VERTICAL = 0x0001,
        FLIP_HORIZONTAL = 0x0002,
        TRACKING_DATA = 0x0400,
        SHOW_RULES = 0x0800,
        SHOW_CLASSIFICATION = 0x1000,
        SHOW_PATH = 0x8000,
        MANUAL_ROTATION = 0x10000
    }

    /// <summary>
    /// Each value equals its angle in degrees, so casting to int gives the rotation directly; for
    /// example ROTATE270 becomes 270.
    /// </summary>
    public enum ImageRotation
    {
        ROTATE0 = 0,
        ROTATE90 = 90,
        ROTATE180 = 180,
        ROTATE270 = 270
    }

    /// <summary>
    /// Every value is set explicitly and they run from 0 to 19 without gaps, so reordering the
    /// members does not change their numbers.
    /// </summary>
    public enum ImmerVisionColorFormat
    {
        E_RGB_16 = 0,
        E_RGB_24 = 1,
        E_RGB_32 = 2,
        E_RGB_16_STD = 3,
        E_RGB_24_STD = 4,
        E_RGB_32_STD = 5,
        E_YUV_YV12 = 6,
        E_YUV_IYUV = 7,
        E_YUV_I420 = 8,
        E_YUV_YV12_STD = 9,
        E_YUV_IYUV_STD = 10,
        E_YUV_I420_STD = 11,
        E_YUV_UYVY = 12,
        E_YUV_YUYV = 13,
        E_YUV_YVYU = 14,
        E_YUV_YUY2 = 15,
        E_YUV_UYVY_STD = 16,
        E_YUV_YUYV_STD = 17,
        E_YUV_YVYU_STD = 18,
        E_YUV_YUY2_STD = 19,
    };

    public enum ImmerVisionCoordinates
    {
        E_COOR_ABSOLUTE = 0,
        E_COOR_RELATIVE = 1,
    };

    public enum ImmerVisionErrorCode
    {
        /// <summary>
        /// Zero is the only success value; every other code is a failure.
        /// </summary>
        E_ERR_OK = 0,		// no error.
        E_ERR_OUTOFMEMORY = 1,		// out of memory during the creation of the dewarper.
        E_ERR_NOBUFFER = 2,		// no output buffer.
        E_ERR_VTYPEINVALID = 3,		// view type invalid.
        E_ERR_CPOSINVALID = 4,		// reference point invalid.
        E_ERR_COLORINVALID = 5,		// color format invalid.
        E_ERR_IBUFINVALID = 6,		// input buffer invalid.
        E_ERR_OBUFINVALID = 7,		// output buffer invalid.
        E_ERR_INDEXINVALID = 8,		// index invalid.
        E_ERR_NOTINITALIZED = 9,		// dewarping handle not initialized.
        E_ERR_NOTPANOMORPH = 10		// dewarping handle not panomorph	
    };

    public enum RendererType
    {
        None,
        WPFImage,
        VMR7_Windowless,
        EVR_Windowless
    }

    /// <summary>
    /// Describes a frame as up to four plane pointers, each with its own stride. Because this is a
    /// struct, copying it copies the pointer values, so both copies point at the same pixel memory.
    /// </summary>
    public struct VideoFrame
    {
        public VideoFrameType FrameType;
        public VideoFormatType FormatType;

        public int Width;
        public int Height;

        public IntPtr Plane0;
        public int Stride0;

        public IntPtr Plane1;
        public int Stride1;

        public IntPtr Plane2;
        public int Stride2;

        public IntPtr Plane3;
        public int Stride3;
    }

    public enum VideoDestination
    {
        Screen,
        NullRenderer,
        RTSPFilter,
        AVIFile
    }

    /// <summary>
    /// The numbers are not contiguous (0 to 3, then 23, 26 and 28), so they can't be used as array
    /// indexes.
    /// </summary>
    public enum VideoFormatType
    {
        YUV_420 = 0,
        YUYV422 = 1,
        RGB24 = 2,
        BGR24 = 3,
        NV12 = 23,      // Hardware Decoder Format
        RGBA = 26,
        BGRA = 28
    };

    public enum VideoFrameType
    {
        I_FRAME = 0,
        P_FRAME = 1,
    };

    /// <summary>
    /// Most change events pair with a property of the same root, for example IsSelectedChangedEvent
    /// with IsSelected and AlarmModeChangedEvent with AlarmMode.
    /// </summary>
    public interface IGridObject : IDisposable
    {
        event Action<IGridObject, bool> IsSelectedChangedEvent;
        event Action<bool> AlarmModeChangedEvent;
        event Action<bool> IsEnabledChangedEvent;
        event Action<bool> IsFocusTileChangedEvent;
        event Action<bool> VisibilityChangedEvent;
        event Action AuthGrantedChangedEvent;

        long GridObjectID { get; }
        HeavyweightEntity Entity { get; }
        LightweightEntity LightEntity { get; }
        GridPosition GridPosition { get; set; }
        bool IsArchiveMode { get; set; }
        bool IsSelected { get; set; }
        bool IsEnabled { get; set; }
        bool IsFocusTile { get; set; }
        bool IsAlarmTile { get; set; }
        bool IsAudioOnly { get; set; }
        bool Visibility { get; set; }
        bool AuthGranted { get; }
        bool AlarmMode { get; set; }

        bool IsAffected(HeavyweightEvent ev);
        void EndAlarm();
        void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs);

        /// <summary>
        /// BeginUpdate and Update take only the event type, while UpdateContent also passes the
        /// entity to refresh from.
        /// </summary>
        void BeginUpdate(EventType ev);
        void Update(EventType ev);
        void UpdateContent(HeavyweightEntity entity, EventType ev);
    }
}
