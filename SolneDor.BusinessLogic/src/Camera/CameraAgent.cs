using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.DataAccess.Cameras;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// The media agent of a live camera or audio source: CameraEngine runs the connection state
    /// machine; this class turns the IMediaAgent commands into required states (picked up by
    /// the engine's DoRequests on EV_Processed), PTZ states (sent by the timed PTZ handler) or
    /// direct camera proxy requests.
    /// </summary>
    public class CameraAgent : CameraEngine, IMediaAgent
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CameraAgent));

        /// <summary>Bytes asked for in one archive packet.</summary>
        private const long MaxArchivePacketSize = 512 * 1024;

        private CamLock _camLock;
        private CamPriority _camPriority;

        public CameraAgent(HeavyweightEntity ent, IMediaStreamFactory mediaStreamFactory, IUserInformationProvider userInformationProvider)
            : base(ent, mediaStreamFactory, userInformationProvider)
        {
            SessionID = CreateNewTransactionID();
            FrameRequester = new BufferedFrameRequesterEx(this, nameof(CameraAgent)) { NewFrameEvent = OnNewFrame };
            StatusControlLockEvent += OnStatusControlLock;
            StatusControlPriorityEvent += OnStatusControlPriority;
        }

        /// <summary>PTZ and speed values travel as thousandths in integers.</summary>
        public static int FtoI(float value)
        {
            return (int)Math.Round(value * 1000);
        }

        private long MyClientID => ConfigurationManager.Conf.GetClientID(InstallationID);

        private void Process()
        {
            if (CamStateMachine != null)
            {
                CamStateMachine.SmEvent = (int)Events.EV_Processed;
            }
        }

        private static Error NotConnected => new Error(ErrorCode.NoConnection);

        #region streaming

        public StreamMode StreamType => CamStreamType;

        /// <summary>True once Init has brought the agent to its camera's service.</summary>
        public bool Initialized => Connected;

        /// <summary>Has the camera's service read the device's generic event triggers again.</summary>
        public Error ReqUpdateGenericEventTrigger()
        {
            return CamProxy.ReqUpdateGenericEventTrigger();
        }

        public bool WaitForNextFullFrame
        {
            get => MediaStream?.WaitForNextFullFrame ?? false;
            set
            {
                if (MediaStream != null)
                {
                    MediaStream.WaitForNextFullFrame = value;
                }
            }
        }

        public bool HardSynchronization
        {
            get => FrameRequester.HardSynchronisation;
            set => FrameRequester.HardSynchronisation = value;
        }

        public bool DirectDelivery
        {
            get => FrameRequester.DirectDelivery;
            set => FrameRequester.DirectDelivery = value;
        }

        public float CurrentPlaybackSpeed => FrameRequester?.CurrentPlaybackSpeed ?? 0;

        public long SynchronizedRunningTime => FrameRequester?.SynchronizedRunningTimestamp ?? 0;

        public float PlaybackSpeed => FrameRequester?.PlaybackSpeed ?? 0;

        public long RequiredBufferedStreamingMilliFps
        {
            get => RequiredState.BufferedArchiveStreamingMilliFPS;
            set => RequiredState.BufferedArchiveStreamingMilliFPS = value;
        }

        public MediaRequestResult Start()
        {
            var transactionID = CreateNewTransactionID();
            RequiredState.BufferedArchiveStreaming = false;
            RequiredState.LiveStreaming = true;
            RequiredState.TransactionIDLive = transactionID;
            Process();
            return new MediaRequestResult(Error.OK, transactionID);
        }

        public Error Stop()
        {
            RequiredState.LiveStreaming = false;
            RequiredState.BufferedArchiveStreaming = false;
            FrameRequester?.Stop();
            Process();
            return Error.OK;
        }

        public ushort Pause()
        {
            var transactionID = CreateNewTransactionID();
            RequiredState.LiveStreaming = false;
            FrameRequester?.Pause();
            Process();
            return transactionID;
        }

        public MediaRequestResult ReadFrame(GotoMode gotoMode, long timestampPosition, long precision = 1)
        {
            var transactionID = CreateNewTransactionID();
            RequiredState.LiveStreaming = false;
            RequiredState.BufferedArchiveStreaming = false;
            RequiredState.GotoModeProperty = gotoMode;
            RequiredState.ReadFramePosition = timestampPosition;
            RequiredState.ReadFramePrecision = precision;
            RequiredState.TransactionIDReadFrame = transactionID;
            Process();
            return new MediaRequestResult(Error.OK, transactionID);
        }

        public MediaRequestResult ReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, ushort transactionID, long milliFPS)
        {
            if (CamProxy == null)
            {
                return new MediaRequestResult(NotConnected, transactionID);
            }
            if (!AccessRights.Archive)
            {
                return new MediaRequestResult(new Error(ErrorCode.UserHasNoAccessRight), transactionID);
            }
            var speed = PlaybackSpeed;
            var serializedToken = UserInformationProvider.Token?.SerializedToken;
            var error = CamProxy.ReqReadMultipleFrames(mediaTypes ?? new List<FrameType>(), track, from, to, maxVolume, transactionID, milliFPS,
                speed == float.MaxValue || speed == float.MinValue ? 0 : FtoI(speed), serializedToken);
            return new MediaRequestResult(error, transactionID);
        }

        public MediaRequestResult ReadGroupOfPictures(long timestamp)
        {
            var transactionID = CreateNewTransactionID();
            SetBufferedState(transactionID, timestamp, timestamp, -1, new List<FrameType>(), MaxArchivePacketSize);
            RequiredState.BufferedArchiveStreamingReadOcularisGOP = true;
            Process();
            return new MediaRequestResult(Error.OK, transactionID);
        }

        public MediaRequestResult StartBuffered(long from)
        {
            var to = PlaybackSpeed >= 0 ? long.MaxValue - 1 : 0;
            return StartBufferedCore(from, to, -1, new List<FrameType>(), MaxArchivePacketSize, DetailedAlarmviewType.None, false);
        }

        public MediaRequestResult StartBuffered(long from, long to, bool loop)
        {
            return StartBufferedCore(from, to, -1, new List<FrameType>(), MaxArchivePacketSize, DetailedAlarmviewType.None, loop);
        }

        public MediaRequestResult StartBuffered(long alarmTime, DetailedAlarmviewType detailedAlarmviewElementType)
        {
            // As in the offline agent: the alarm loop covers the 10 s after the alarm, the other
            // views the 10 s that lead up to it; alarm playback always loops.
            return detailedAlarmviewElementType == DetailedAlarmviewType.AlarmArchiveLoop
                ? StartBufferedCore(alarmTime, alarmTime + 10000, -1, new List<FrameType>(), MaxArchivePacketSize, detailedAlarmviewElementType, true)
                : StartBufferedCore(alarmTime - 10000, alarmTime, -1, new List<FrameType>(), MaxArchivePacketSize, detailedAlarmviewElementType, true);
        }

        public MediaRequestResult StartBuffered(List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize)
        {
            return StartBufferedCore(from, to, track, mediaTypes ?? new List<FrameType>(), maxPacketSize, DetailedAlarmviewType.None, false);
        }

        public MediaRequestResult StartPrivacyWarmup(long from, long to, long requiredMilliFps)
        {
            SetPlaybackSpeed(float.MaxValue);
            RequiredState.BufferedArchiveStreamingMilliFPS = requiredMilliFps;
            FrameRequester.Stop();
            return StartBufferedCore(from, to, -1, BackwardFrameTypes, MaxArchivePacketSize, DetailedAlarmviewType.None, false);
        }

        private MediaRequestResult StartBufferedCore(long from, long to, int track, List<FrameType> mediaTypes, long packetSize, DetailedAlarmviewType detailedAlarmviewType, bool loop)
        {
            var transactionID = CreateNewTransactionID();
            FrameRequester.Loop = loop;
            FrameRequester.DetailedAlarmviewType = detailedAlarmviewType;
            SetBufferedState(transactionID, from, to, track, mediaTypes, packetSize);
            RequiredState.BufferedArchiveStreamingReadOcularisGOP = false;
            Process();
            return new MediaRequestResult(Error.OK, transactionID);
        }

        private void SetBufferedState(ushort transactionID, long from, long to, int track, List<FrameType> mediaTypes, long packetSize)
        {
            RequiredState.LiveStreaming = false;
            RequiredState.BufferedArchiveStreaming = true;
            RequiredState.TransactionIDBufferedArchive = transactionID;
            RequiredState.BufferedArchiveStreamingStartPosition = from;
            RequiredState.BufferedArchiveStreamingStopPosition = to;
            RequiredState.BufferedArchiveStreamingTrack = track;
            RequiredState.BufferedArchiveStreamingFrameTypes = mediaTypes;
            RequiredState.BufferedArchiveStreamingPacketSize = packetSize;
        }

        public MediaRequestResult SetPlaybackSpeed(float speed)
        {
            if (FrameRequester != null && speed != FrameRequester.PlaybackSpeed)
            {
                // Same rule as the offline agent: from 8x on only every n-th frame is read.
                if (speed != float.MaxValue && speed != float.MinValue)
                {
                    RequiredState.BufferedArchiveStreamingMilliFPS = Math.Abs(speed) >= 8 ? (long)Math.Abs(25000 / speed) : -1;
                }
                FrameRequester.PlaybackSpeed = speed;
            }
            return new MediaRequestResult(Error.OK, 0);
        }

        public void FireErrorEvent(Error error)
        {
            RaiseErrorEvent(error.Code);
        }

        /// <summary>
        /// Bosch and Indigo servers answer a backward step on an MPEG-2 I-frame with the frame
        /// itself; the caller then asks again.
        /// </summary>
        public bool CheckForSpecialBoschCameraFrameRequests(MediaFrame newFrame)
        {
            if (RequiredState.TransactionIDReadFrame != newFrame.TransactionID ||
                RequiredState.GotoModeProperty != GotoMode.Backward ||
                newFrame.FrameType != FrameType.MPEG2_VIDEO_I)
            {
                return false;
            }
            return IsSpecialBoschCamera();
        }

        public Error SetAlarmMode(bool alarm)
        {
            RequiredState.Alarm = alarm;
            Process();
            return Error.OK;
        }

        public Error SetSelectedMode(bool selected)
        {
            RequiredState.Selected = selected;
            Process();
            return Error.OK;
        }

        public Error TriggerRecordOnMotion()
        {
            MotionDetected();
            return Error.OK;
        }

        public Error TriggerRecordOnMotionEnd()
        {
            MotionEnd();
            return Error.OK;
        }

        #endregion

        #region audio

        public Error SendAudioData(MediaFrame mediaFrame, MediaCodec targetMediaCodec)
        {
            var stream = MediaStream;
            if (stream == null)
            {
                return NotConnected;
            }
            if (!AccessRights.Audio)
            {
                return new Error(ErrorCode.UserHasNoAccessRight);
            }
            if (mediaFrame.FrameData is byte[] pcm && mediaFrame.MediaCodec == MediaCodec.PCM)
            {
                if (targetMediaCodec == MediaCodec.G711aLaw)
                {
                    mediaFrame.FrameData = G711aLawEncoder.ALawEncode(pcm);
                    mediaFrame.MediaCodec = targetMediaCodec;
                }
                else if (targetMediaCodec == MediaCodec.G711µLaw)
                {
                    mediaFrame.FrameData = G711MuLawEncoder.MuLawEncode(pcm);
                    mediaFrame.MediaCodec = targetMediaCodec;
                }
            }
            MediaFrame.CreateAndAddMediaFrameHeader(ref mediaFrame);
            return stream.SendAudioData(mediaFrame);
        }

        public Error SendAudioData(byte[] pcmAudioData, MediaCodec targetMediaCodec)
        {
            var frame = new MediaFrame(pcmAudioData, TimeConversion.DateTimeToLong(DateTime.Now), FrameType.MPEG4_FRAME_TYPE_IFRAME, Error.OK)
            {
                MediaCodec = MediaCodec.PCM,
                Continue = true,
            };
            return SendAudioData(frame, targetMediaCodec);
        }

        public Error StartTalking(Action<Error> camCallback)
        {
            return RunCameraRequest(() => CamProxy.ReqStartTalking(SessionID), camCallback);
        }

        public Error StopTalking(Action<Error> camCallback)
        {
            return RunCameraRequest(() => CamProxy.ReqStopTalking(SessionID), camCallback);
        }

        #endregion

        #region camera requests

        /// <summary>Sends a request on a worker task and hands its result to the callback.</summary>
        private Error RunCameraRequest(Func<Error> request, Action<Error> callback)
        {
            if (CamProxy == null)
            {
                return NotConnected;
            }
            Task.Factory.StartNew(() =>
            {
                Error error;
                try
                {
                    error = request();
                }
                catch (Exception ex)
                {
                    Log.Warn(nameof(RunCameraRequest), CamName + ": " + ex.Message);
                    error = Error.Unknown;
                }
                callback?.Invoke(error);
            });
            return Error.OK;
        }

        public Error StopAllControlCommands(Action<Error> camStopControlCallback)
        {
            return RunCameraRequest(() => CamProxy.ReqStopAllControlCommands(), camStopControlCallback);
        }

        public Error StopAllControlCommandsBlocking(Action<Error> camStopControlCallback)
        {
            if (CamProxy == null)
            {
                return NotConnected;
            }
            var error = CamProxy.ReqStopAllControlCommands();
            camStopControlCallback?.Invoke(error);
            return error;
        }

        public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback)
        {
            return GetJpegSnapshot(camCallback, 0, 0);
        }

        public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback, int width, int height)
        {
            if (CamProxy == null)
            {
                return NotConnected;
            }
            Task.Factory.StartNew(() =>
            {
                var error = CamProxy.ReqGetJpegSnapshot(width, height, out JpegSnapshot snapshot);
                camCallback?.Invoke(snapshot ?? new JpegSnapshot(error, 0, 0, null));
            });
            return Error.OK;
        }

        public Error StartMotionDetectionConfiguration(Action<Error> camCallback, byte[] configData)
        {
            return RunCameraRequest(() => CamProxy.ReqStartMotionDetectionConfiguration(configData), camCallback);
        }

        public Error StopMotionDetectionConfiguration(Action<Error> camCallback)
        {
            return RunCameraRequest(() => CamProxy.ReqStopMotionDetectionConfiguration(), camCallback);
        }

        #endregion

        #region PTZ

        private Error PTZ(Action change)
        {
            if (!AccessRights.PTZ)
            {
                return new Error(ErrorCode.UserHasNoAccessRight);
            }
            change();
            DoTimedPTZ();
            return Error.OK;
        }

        public Error SetCenterPTZ(int centerX, int centerY) => PTZ(() => { RequiredPTZState.CenterX = centerX; RequiredPTZState.CenterY = centerY; });
        public Error SetAbsolutePanTilt(float pan, float tilt) => PTZ(() => { RequiredPTZState.AbsPan = FtoI(pan); RequiredPTZState.AbsTilt = FtoI(tilt); });
        public Error SetAbsoluteZoom(float zoom) => PTZ(() => RequiredPTZState.AbsZoom = FtoI(zoom));
        public Error SetRelativePanTilt(float pan, float tilt) => PTZ(() => { RequiredPTZState.RelPan = FtoI(pan); RequiredPTZState.RelTilt = FtoI(tilt); });
        public Error SetRelativeZoom(float zoom) => PTZ(() => RequiredPTZState.RelZoom = FtoI(zoom));
        public Error SetContinuousPanTilt(float panSpeed, float tiltSpeed) => PTZ(() => { RequiredPTZState.PanSpeed = FtoI(panSpeed); RequiredPTZState.TiltSpeed = FtoI(tiltSpeed); });
        public Error SetContinuousZoom(float zoomSpeed) => PTZ(() => RequiredPTZState.ZoomSpeed = FtoI(zoomSpeed));
        public Error SetAbsoluteIris(float step) => PTZ(() => RequiredPTZState.AbsIris = FtoI(step));
        public Error SetRelativeIris(float step) => PTZ(() => RequiredPTZState.RelIris = FtoI(step));
        public Error SetContinuousIris(float speed) => PTZ(() => RequiredPTZState.IrisSpeed = FtoI(speed));
        public Error SetAbsoluteFocus(float step) => PTZ(() => RequiredPTZState.AbsFocus = FtoI(step));
        public Error SetRelativeFocus(float step) => PTZ(() => RequiredPTZState.RelFocus = FtoI(step));
        public Error SetContinuousFocus(float speed) => PTZ(() => RequiredPTZState.FocusSpeed = FtoI(speed));
        public Error SetZeroLux(bool active) => PTZ(() => RequiredPTZState.ZeroLux = active);

        // The auto modes are sent as the direction of a change of a counter (see PTZEngine).
        public Error SetAutoIris(bool active) => PTZ(() => RequiredPTZState.AutoIris = RequestedPTZState.AutoIris + (active ? 1 : -1));
        public Error SetAutoFocus(bool active) => PTZ(() => RequiredPTZState.AutoFocus = RequestedPTZState.AutoFocus + (active ? 1 : -1));
        public Error SetAutoZeroLux(bool active) => PTZ(() => RequiredPTZState.AutoZeroLux = RequestedPTZState.AutoZeroLux + (active ? 1 : -1));

        public Error SetHomePosition()
        {
            if (CamProxy == null)
            {
                return NotConnected;
            }
            if (!AccessRights.PTZ)
            {
                return new Error(ErrorCode.UserHasNoAccessRight);
            }
            var profile = UserInformationProvider.GetUserProfile();
            return CamProxy.ReqSetHomePosition(profile.ID, profile.PTZPriority, profile.PTZPriorityTimeout);
        }

        public Error SetPresetPosition(string presetName)
        {
            if (CamProxy == null)
            {
                return NotConnected;
            }
            if (!AccessRights.PTZ)
            {
                return new Error(ErrorCode.UserHasNoAccessRight);
            }
            var profile = UserInformationProvider.GetUserProfile();
            return CamProxy.ReqSetPresetPosition(profile.ID, profile.PTZPriority, profile.PTZPriorityTimeout, presetName);
        }

        public Error AddHomePosition(Action<Error, byte[]> camCallback)
        {
            if (CamProxy == null)
            {
                return NotConnected;
            }
            Task.Factory.StartNew(() =>
            {
                var error = CamProxy.ReqAddHomePosition(out byte[] ptzData);
                camCallback?.Invoke(error, ptzData);
            });
            return Error.OK;
        }

        #endregion

        #region presets

        public Error IsPresetNameValid(string presetName, LightweightEntity presetEntityToExclude = null)
        {
            if (string.IsNullOrWhiteSpace(presetName))
            {
                return new Error(ErrorCode.PTZPresetNameInvalid);
            }
            var taken = PreSetPositions.Any(p => p.ID != (presetEntityToExclude?.ID ?? long.MinValue)
                                                 && string.Equals(p.Name, presetName.Trim(), StringComparison.OrdinalIgnoreCase));
            return taken ? new Error(ErrorCode.PTZPresetNameInvalid) : Error.OK;
        }

        public List<CameraPreset> GetExistingPresetsFromCamera()
        {
            var result = CamProxy?.ReqGetAllPresetsFromCamera(Ent.ID);
            var list = new List<CameraPreset>();
            if (result == null || result.Result != Error.OK || result.ReturnValue == null)
            {
                return list;
            }
            // The camera answers with the same XML list of presets that AddCameraPresets sends.
            if (result.ReturnValue.IsString && !string.IsNullOrEmpty(result.ReturnValue.AsString))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<CameraPreset>));
                using (var reader = new System.IO.StringReader(result.ReturnValue.AsString))
                {
                    list = (List<CameraPreset>)serializer.Deserialize(reader) ?? list;
                }
            }
            return list;
        }

        public Task<List<CameraPreset>> GetExistingPresetsFromCameraAsync()
        {
            return Task.Run(() => GetExistingPresetsFromCamera());
        }

        public Task BulkAddPresetEntityAsync(List<CameraPreset> names)
        {
            return CamProxy == null ? Task.CompletedTask : CamProxy.ReqAddCameraPresetsAsync(names);
        }

        public Error AddPresetPositionAndEntity(string presetName, bool isUserDefined)
        {
            var valid = IsPresetNameValid(presetName);
            if (valid != Error.OK)
            {
                return valid;
            }
            if (CamProxy == null)
            {
                return NotConnected;
            }
            var entityAgent = GetEntityAgent();
            var id = entityAgent.NextId;
            var error = CamProxy.ReqAddPresetPosition(id, presetName, out byte[] ptzData);
            if (error != Error.OK)
            {
                return error;
            }
            var preset = new PresetPositionEntity(id, presetName, ptzData)
            {
                InstallationID = InstallationID,
                IsUserDefined = isUserDefined,
                UserID = UserInformationProvider.GetUserInformation().UserId,
            };
            return entityAgent.AddEntity(preset, Ent.ID, -1, Ent.ID, -1, null);
        }

        public Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined)
        {
            var entityAgent = GetEntityAgent();
            var current = entityAgent.GetHeavyweightEntityByID<PresetPositionEntity>(entityID);
            if (current.Result != Error.OK || current.ReturnValue == null)
            {
                return current.Result;
            }
            var valid = IsPresetNameValid(newName, entityAgent.GetLightweightEntity(entityID));
            if (valid != Error.OK)
            {
                return valid;
            }
            if (CamProxy == null)
            {
                return NotConnected;
            }
            var error = CamProxy.ReqAddPresetPosition(entityID, newName, out byte[] ptzData);
            if (error != Error.OK)
            {
                return error;
            }
            var preset = current.ReturnValue;
            preset.Name = newName;
            preset.PTZData = ptzData ?? preset.PTZData;
            preset.IsUserDefined = isUserDefined;
            return entityAgent.SetEntity(preset, null);
        }

        public Error RemovePresetPosition(LightweightEntity presetEntity)
        {
            if (presetEntity == null)
            {
                return new Error(ErrorCode.PTZPresetNameInvalid);
            }
            var error = CamProxy?.ReqRemovePresetPosition(presetEntity.Name) ?? NotConnected;
            if (error != Error.OK)
            {
                Log.Warn(nameof(RemovePresetPosition), CamName + ": camera returned " + error);
            }
            return GetEntityAgent().DeleteEntity(presetEntity.ID, null);
        }

        #endregion

        #region lock and priority

        private void OnStatusControlLock(StatusControlLock status)
        {
            _camLock = new CamLock(InstallationID, EntityID, MyClientID, status.ClientID, status.User);
            OnCamLockEvent(_camLock);
        }

        private void OnStatusControlPriority(StatusControlPriority status)
        {
            var myEntityID = UserInformationProvider.GetUserProfile()?.ID ?? -1;
            _camPriority = new CamPriority(InstallationID, EntityID, myEntityID, status.EntityID);
            OnCamPriorityEvent(_camPriority);
        }

        public Error Lock(long timeout)
        {
            RequiredLockState.LockTimeout = timeout;
            RequiredLockState.SendLock = true;
            RequiredLockState.SendUnlock = false;
            Process();
            return Error.OK;
        }

        public Error Unlock()
        {
            RequiredLockState.SendUnlock = true;
            RequiredLockState.SendLock = false;
            Process();
            return Error.OK;
        }

        public long PTZLockGetMyClientID() => _camLock?.MyClientID ?? MyClientID;
        public long PTZLockGetLockingClientID() => _camLock?.LockingClientID ?? -1;
        public string PTZLockGetLockingUserName() => _camLock?.LockingUserName ?? string.Empty;
        public bool PTZLockIsLocked() => _camLock?.IsLocked ?? false;

        public long PTZPriorityGetMyEntityID() => _camPriority?.MyEntityID ?? -1;
        public long PTZPriorityGetLockingEntityID() => _camPriority?.LockingEntityID ?? -1;
        public long PTZPriorityGetMyPriority() => _camPriority?.MyPriority ?? -1;
        public long PTZPriorityGetLockingPriority() => _camPriority?.LockingPriority ?? -1;
        public string PTZPriorityGetLockingEntityName() => _camPriority?.LockingEntityName ?? string.Empty;
        public string PTZPriorityGetLockingEntityType() => _camPriority?.LockingEntityType ?? string.Empty;
        public bool PTZPriorityIsLocked() => _camPriority?.IsLocked ?? false;

        #endregion
    }
}
