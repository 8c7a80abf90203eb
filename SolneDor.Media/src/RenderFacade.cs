/*
 * Declares the contract for a renderer of one stream. It reports format and sizes, accepts media
 * frames through OnNewMediaFrame and hands decoded frames to registered callbacks, optionally in a
 * requested target format. It also carries privacy masking, analytics overlay toggles, dewarping,
 * mouse and relative PTZ input, and a decoded-image cache looked up by timestamp. Init has three
 * overloads, one of them taking export setup data, and Stop and SoftStop are two separate ways to
 * halt it.
 */
using System;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.DirectShowRenderer;

using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace SolneDor.Media
{
    /// <summary>
    /// Contract for a per-stream renderer: initialisation, decoded-frame callbacks, privacy,
    /// dewarping, PTZ and a decoded-image cache. It is disposable, so callers must dispose it.
    /// </summary>
    public interface RenderFacade : IDisposable
    {
        string StreamFormat { get; }
        int ImageWidth { get; }
        int ImageHeight { get; }
        int PreferedWidth { get; }
        int PreferedHeight { get; }
        VsPrivacyMask PrivacyMask { get; set; }
        Privacy PrivacyApplicator { get; }
        bool PrivacyMaskSuppressed { get; set; }

        bool ShowTrackingData { set; get; }
        bool ShowRules { set; get; }
        bool ShowCounts { set; get; }
        bool ShowClassification { set; get; }
        bool ShowPath { set; get; }

        /// <summary>
        /// FrameTimeChanged is a settable delegate, so assigning it replaces the handler unless
        /// callers combine delegates themselves.
        /// </summary>
        Action<long> FrameTimeChanged { get; set; }

        TranscodingStream TranscodingStream { get; set; }
        AudioSettings MyAudioSettings { get; set; }

        BitmapSource GetCurrentImage();
        /// <summary>
        /// Rectangle resolves to the WPF shape from System.Windows.Shapes, since no System.Drawing
        /// namespace is imported here.
        /// </summary>
        Rectangle GetSolneDorPictureZoom(int ImageWidth);
        void Init(HeavyweightEntity ent, DeviceDefinition deviceDefinition, StreamMode streamType, AudioSettings audioSettings);
        void Init(HeavyweightEntity entity, DeviceDefinition deviceDefinition, StreamMode streamType);
        /// <summary>
        /// The export overload takes a VideoSourceEntity and ExportVideoSetupData instead of a
        /// HeavyweightEntity.
        /// </summary>
        void Init(VideoSourceEntity VideoSourceEntity, DeviceDefinition deviceDefinition, StreamMode streamType, ExportVideoSetupData exportVideoSetupData);
        void ClearBuffers();
        void ToggleAudio(bool p);
        void SignalSingleStep();
        bool Selected { get; set; }
        void Stop();
        /// <summary>
        /// The callback takes two frames and a flag and returns the frame that will be used.
        /// </summary>
        void RegisterForChangeDecodedImageCallback(Func<MediaFrame, MediaFrame, bool, MediaFrame> testcallback);
        void RegisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback);
        void RegisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback, MediaFrameTargetFormat targetFormat);
        void DeregisterForDecodedFrames(Action<MediaFrame> decodedFramesCallback);
        /// <summary>
        /// The result of handling each incoming frame is returned as an ErrorCode.
        /// </summary>
        ErrorCode OnNewMediaFrame(MediaFrame newMediaFrame);
        void SetDewarpingOptions(VsDewarping dewarpingOptions);
        /// <summary>
        /// Sets the dewarping position directly, while RelativePTZ moves by x, y and z offsets.
        /// </summary>
        void SetDewarpingPositionAbsolute(DewarpingPosition dewarpingPosition);
        void SoftStop();
        VsDewarping GetDewarpingOptions();
        Dewarping Dewarping { get; }
        void MouseWheel(int delta);
        void MouseMove(bool mousebutton, int x, int y);
        void MouseDown(int x, int y);
        void MouseUp(int x, int y);
        void RelativePTZ(int x, int y, int z);
        bool Rotate180 { get; }
        bool IsTranscoded { get; set; }

        void SetRendererProxy(RenderWindowViewModel renderWindowViewModel);
        /// <summary>
        /// The bool reports a cache hit and the long is a timestamp.
        /// </summary>
        Tuple<bool, long> CheckDecodedImageCacheForTimestamp(long timestamp);
        /// <summary>
        /// DecodeToCache, the timestamp lookup above and ClearDecodedImageCache work together on
        /// one decoded-image cache.
        /// </summary>
        void DecodeToCache(MediaFrame frame);
        void ClearDecodedImageCache();
        bool IsResolutionChanged(MediaFrame frame);
    }
}
