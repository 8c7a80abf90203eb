/*
 * Extends the audio grid object into an audio-only object that is bound to a device definition and
 * a stream mode. It is set up through one of several Init overloads, and it reports recording
 * state, device disabling, playback, initialisation and statistics through callbacks. It can also
 * start and stop alarm recordings, request archive frames for a time range and track, and carry a
 * transcoding channel and stream.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.GridObjects
{
    public interface IAudioOnlyGridObject : IAudioGridObject, IGridObject, IDisposable
    {
        void Play();

        DeviceDefinition DeviceDefinition { get; }

        StreamMode StreamMode { get; set; }

        IRenderFacade RenderFacade { get; }

        DateTime LastFrameRealtime { get; }

        bool IsHidden { get; set; }

        string Codec { get; }

        string AudioCodec { get; }

        RecordingState CurrentRecordingState { get; }

        /// <summary>
        /// Unlike RecordingStateChanged and DeviceDisabledChanged, this and the other Action
        /// members are delegate properties, not events, so any holder of the interface can read,
        /// replace or invoke them.
        /// </summary>
        Action<StreamMode> StreamModeChanged { get; set; }

        event EventHandler<RecordingState> RecordingStateChanged;

        event EventHandler<bool> DeviceDisabledChanged;


        Action<bool> IsAudioPlaying { get; set; }

        Action Initialized { get; set; }

        Action InitializeFinished { get; set; }

        Error Goto(GotoMode mode);

        Action<MediaFrame> StatisticInfo { get; set; }

        long InitializationTimeStamp { get; set; }

        void StartAlarmRecording(string commentName, string commentText);

        void StopAlarmRecording(string commentName, string commentText);

        AlarmRecordingEventInfo StartAlarmRecording();

        AlarmRecordingEventInfo StopAlarmRecording();

        /// <summary>
        /// The info is passed by ref, so an implementation may replace the caller's variable and
        /// not only change the value it refers to.
        /// </summary>
        void SetAlarmRecordingComment(ref AlarmRecordingEventInfo info);

        /// <summary>
        /// maxPacketSize is 0 when the caller omits it.
        /// </summary>
        Error RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to, float speed, long maxPacketSize = 0);

        Error Init();

        Error Init(IToken token);

        /// <summary>
        /// A call such as Init(5000) with one long binds to the next overload, with
        /// detailedAlarmviewType defaulting to Raw, because this overload needs an explicit speed.
        /// </summary>
        Error Init(long time, float playbackspeed);

        Error Init(long time, DetailedAlarmviewType detailedAlarmviewType = DetailedAlarmviewType.Raw);

        void CheckEntityStatus();

        TransCodingGatewayChannelSolneDorEntity TranscodingChannel { get; }

        TranscodingStream TranscodingStream { get; set; }

        void MouseWheel(int delta);

        bool IsConfigMode { get; set; }

        Action EntityChanged { get; set; }

        VideoSourceEntity VideoSourceEntity { get; }
        IUserInformationProvider UserInformationProvider { get; }
    }
}
