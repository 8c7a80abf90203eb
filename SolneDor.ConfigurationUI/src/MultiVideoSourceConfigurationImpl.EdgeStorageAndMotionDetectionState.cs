/*
 * Presents edge-storage, audio-out and capability settings for one or more selected video sources
 * as MultiConfigEx values, and checks whether any motion detection is switched on. Each getter
 * seeds its value from the first video source and marks it undefined as soon as another source
 * differs. Each setter either writes the edited value to every source, or copies each source's
 * value back from OriginalVideoSources at the same index, depending on ChangeOnMultiConfig.
 * VideoSources must be non-empty, because every getter reads index 0, and OriginalVideoSources
 * must match it index by index. MotionDetectionDataValid relies on CheckMDActivationState, which
 * scans the children of the sources and of the video servers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using ImmerVisionWrapper;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        private static Logger Log = LoggerFactory.GetLogger(typeof(MultiVideoSourceConfigurationImpl));

        /// <summary>
        /// Native-layout struct with no padding; per their MarshalAs attributes both fields marshal
        /// as pointers to null-terminated ANSI strings, RPL first and then Name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct LensDescription
		{
			[MarshalAs(UnmanagedType.LPStr)]
			public string RPL;
			[MarshalAs(UnmanagedType.LPStr)]
			public string Name;

            /// <summary>
            /// Joins Name and RPL with " - ", so Name "A" and RPL "B" give "A - B".
            /// </summary>
            public string ToString()
            {
                return this.Name + " - " + this.RPL;
            }
		}

        public MultiVideoSourceConfigurationImpl() { }
        /// <summary>
        /// The parameterless constructor leaves the agent unset; this one stores it through
        /// ConfigModeEntityAgentProperty.
        /// </summary>
        public MultiVideoSourceConfigurationImpl(IEntityAgent entityAgent)
        {
            ConfigModeEntityAgentProperty = entityAgent;
        }

        static List<DewarpingLense> IMMERVISIONLENSES = null;

        /// <summary>
        /// Sync track shared across the selected sources; the choices offered are always the tracks
        /// 1 and 0, plus UndefinedTrack when the sources disagree.
        /// </summary>
        public MultiConfigEx<EdgeStorageSyncTrack> EdgeStorageSyncTrack
        {
            get
            {
                // The second argument is true here, while AudioOutEnabled passes a device
                // capability in that place, so this value is available for every selection.
                MultiConfigEx<EdgeStorageSyncTrack> value = new MultiConfigEx<EdgeStorageSyncTrack>(this.IsMultiConfig, true, new EdgeStorageSyncTrack(VideoSources[0].EdgeStorage.EdgeStorageSyncTrack));
                value.SupportedValues = new List<EdgeStorageSyncTrack>();
                value.SupportedValues.Add(new EdgeStorageSyncTrack(1));
                value.SupportedValues.Add(new EdgeStorageSyncTrack(0));

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // The first source is compared with itself and never triggers; e.g. tracks 1,
                    // 1, 0 stop at the third source, which sets UndefinedTrack, adds it as a third
                    // supported value and marks the value undefined.
                    if (videoSource.EdgeStorage.EdgeStorageSyncTrack != VideoSources[0].EdgeStorage.EdgeStorageSyncTrack)
                    {
                        value.Value = SolneDor.Base.EdgeStorageSyncTrack.UndefinedTrack;
                        value.SupportedValues.Add(SolneDor.Base.EdgeStorageSyncTrack.UndefinedTrack);
                        value.IsUndefined = true;
                        break;
                    }
                }

                return value;
            }
            set
            {
                // Only three outcomes: defined and changed writes to all sources, defined and
                // unchanged restores originals, and unavailable or undefined writes nothing, so
                // each source keeps its own track.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // value.Value is the EdgeStorageSyncTrack wrapper, and its own Value is
                        // the raw track stored on the source.
                        videoSource.EdgeStorage.EdgeStorageSyncTrack = value.Value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // cnt pairs each source with the original at the same position, so
                    // OriginalVideoSources needs at least as many entries as VideoSources, in the
                    // same order.
                    int cnt = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageSyncTrack = OriginalVideoSources[cnt].EdgeStorage.EdgeStorageSyncTrack;
                        cnt++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EdgeStorageCheckOnDeviceStart
        {
            get
            {
                MultiConfigEx<bool> value = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageCheckOnDeviceStart);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageCheckOnDeviceStart != VideoSources[0].EdgeStorage.EdgeStorageCheckOnDeviceStart)
                    {
                        // False is only a placeholder while IsUndefined is set; the setter ignores
                        // undefined values.
                        value.Value = false;
                        value.IsUndefined = true;
                        break;
                    }
                }

                return value;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageCheckOnDeviceStart = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cnt = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageCheckOnDeviceStart = OriginalVideoSources[cnt].EdgeStorage.EdgeStorageCheckOnDeviceStart;
                        cnt++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EdgeStorageActivateTrigger
        {
            get
            {
                // Same pattern as EdgeStorageCheckOnDeviceStart, but the setter also keeps the
                // matching sync action in step with the flag.
                MultiConfigEx<bool> value = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageActivateTrigger);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageActivateTrigger != VideoSources[0].EdgeStorage.EdgeStorageActivateTrigger)
                    {
                        value.Value = false;
                        value.IsUndefined = true;
                        break;
                    }
                }

                return value;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageActivateTrigger = value.Value;
                        // Besides the flag, the first child whose type is or derives from the
                        // edge-storage sync action gets the same Enabled state; the break leaves
                        // any later matching child untouched.
                        foreach (HeavyweightEntity videoSourceChild in videoSource.Children)
                        {
                            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.ACTION_DEVICE_SERVER_EDGESTORAGE_SYNC, videoSourceChild.Type))
                            {
                                ((ActionEntity)videoSourceChild).Enabled = value.Value;
                                break;
                            }
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cnt = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageActivateTrigger = OriginalVideoSources[cnt].EdgeStorage.EdgeStorageActivateTrigger;
                        foreach (HeavyweightEntity videoSourceChild in videoSource.Children)
                        {
                            // On restore, the sync action is enabled from the original flag for
                            // this index rather than from the edited value.
                            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.ACTION_DEVICE_SERVER_EDGESTORAGE_SYNC, videoSourceChild.Type))
                            {
                                ((ActionEntity)videoSourceChild).Enabled = OriginalVideoSources[cnt].EdgeStorage.EdgeStorageActivateTrigger;
                                break;
                            }
                        }
                        cnt++;
                    }
                }
            }
        }
        
        public MultiConfigEx<bool> EdgeStorageUseOptionalTimeRange
        {
            get
            {
                MultiConfigEx<bool> value = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageUseOptionalTimeRange);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageUseOptionalTimeRange != VideoSources[0].EdgeStorage.EdgeStorageUseOptionalTimeRange)
                    {
                        value.Value = false;
                        value.IsUndefined = true;
                        break;
                    }
                }

                return value;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageUseOptionalTimeRange = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cnt = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageUseOptionalTimeRange = OriginalVideoSources[cnt].EdgeStorage.EdgeStorageUseOptionalTimeRange;
                        cnt++;
                    }
                }
            }
        }

        public MultiConfigEx<long> EdgeStorageOptionalTimeRange
        {
            get
            {
                MultiConfigEx<long> value = new MultiConfigEx<long>(this.IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageOptionalTimeRange);
                // The edited range is limited to 1 through 65535, the largest ushort.
                value.MinValue = 1;
                value.MaxValue = ushort.MaxValue;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageOptionalTimeRange != VideoSources[0].EdgeStorage.EdgeStorageOptionalTimeRange)
                    {
                        // -1 lies outside the 1 to 65535 range and marks mixed values; the setter
                        // never writes it because the value is undefined.
                        value.Value = -1;
                        value.IsUndefined = true;
                        break;
                    }
                }

                return value;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageOptionalTimeRange = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cnt = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageOptionalTimeRange = OriginalVideoSources[cnt].EdgeStorage.EdgeStorageOptionalTimeRange;
                        cnt++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> AudioOutEnabled
        {
            get
            {
                // Availability comes from the first device definition's CanAudioOut, and the
                // initial value from the first source.
                MultiConfigEx<bool> value = new MultiConfigEx<bool>(this.IsMultiConfig, DeviceDefinitions[0].AudioCapabilities.CanAudioOut, VideoSources[0].AudioOutEnabled);
                foreach (DeviceDefinition def in DeviceDefinitions)
                {
                    // If the definitions disagree on the capability, the value is unavailable and
                    // the source values are not compared, so the setter then writes nothing.
                    if (def.AudioCapabilities.CanAudioOut != DeviceDefinitions[0].AudioCapabilities.CanAudioOut)
                    {
                        value.Value = false;
                        value.IsAvailable = false;
                        return value;
                    }
                }

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // value.Value still holds the first source's flag here, so this finds any
                    // source that differs from it.
                    if (videoSource.AudioOutEnabled != value.Value)
                    {
                        value.Value = false;
                        value.IsUndefined = true;
                        break;
                    }
                }

                return value;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AudioOutEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cnt = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AudioOutEnabled = OriginalVideoSources[cnt].AudioOutEnabled;
                        cnt++;
                    }
                }
            }
        }

        /// <summary>
        /// Sources being edited; every getter reads index 0, so an empty list makes the getters
        /// throw.
        /// </summary>
        public List<VideoSourceEntity> VideoSources = new List<VideoSourceEntity>();
        public List<VideoCameraDefinition> VideoCameraDefinitions = new List<VideoCameraDefinition>();
        private List<VideoAnalysisMotionDetectionChannel> InternalServerBasedMotionDetectionChannels = new List<VideoAnalysisMotionDetectionChannel>();

        /// <summary>
        /// Index-aligned counterparts of VideoSources that the setters copy from when
        /// ChangeOnMultiConfig is false.
        /// </summary>
        public List<VideoSourceEntity> OriginalVideoSources = new List<VideoSourceEntity>();
        private List<VideoAnalysisMotionDetectionChannel> InternalOriginalServerBasedMotionDetectionChannels = new List<VideoAnalysisMotionDetectionChannel>();


        public bool SupportsServerSidefunctions
        {
            // False as soon as any selected device belongs to the IOonly group.
            get { return (!IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.IOonly)); }
        }

        public bool SupportsCameraSidefunctions
        {
            get
            {
                // Only the first device definition's tampering capability is consulted; any one of
                // the three checks below is enough.
                if (DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectTampering)
                {
                    return (true);
                }
                if (NoOfHwmdInputs > 0)
                {
                    return (true);
                }
                if (IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.VideoSourcePhysics))
                {
                    return (true);
                }

                return (false);
            }
        }

        public bool SupportsVideoGateway
        {
            // True unless any selected device belongs to the GatewayServer group.
            get { return (!IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.GatewayServer)); }
        }

        public bool SupportsCameraPhysics
        {
            get
            {
                // False if any device is in the NoPTZ group, or any source is a custom camera,
                // e.g. one custom camera among three sources is enough.
                if (IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.NoPTZ))
                {
                    return (false);
                }

                return !(VideoSources.Exists(new Predicate<VideoSourceEntity>(delegate (VideoSourceEntity source)
                {
                    return (source.Type == EntityType.DEVICE_CAMERA_CUSTOM);
                })));
            }
        }

        private List<VsPrivacyMask> PrivacyMaskCache = new List<VsPrivacyMask>();

        /// <summary>
        /// Reports invalid data only when the Enabled and RecordOnMotionEnabled values are both
        /// true and no hardware, software or generic-event motion detection is active; otherwise
        /// valid.
        /// </summary>
        public SolneDor.Controls.DataValidResult MotionDetectionDataValid()
        {
            bool hwmdActive, smdActive;
            CheckMDActivationState(out hwmdActive, out smdActive);
            // E.g. Enabled true, RecordOnMotionEnabled true, hwmdActive false and smdActive false
            // give the RecordOnMotion warning; a single active input on any source clears it.
            if (Enabled.Value
                && RecordOnMotionEnabled.Value
                && (!hwmdActive && !smdActive))
            {
                return new DataValidResult(false, Resource1.RecordOnMotion_Warning_NoMD_Activated);
            }
            else
            {
                return new DataValidResult(true);
            }
        }

        /// <summary>
        /// Both flags start false and are only ever set to true, so one match anywhere is enough;
        /// the loops do not stop early.
        /// </summary>
        public void CheckMDActivationState(out bool hwmdActive, out bool smdActive)
        {
            hwmdActive = false;
            smdActive = false;
            // Without an entity agent no type checks can be made, and both flags stay false.
            if (ConfigModeEntityAgent == null)
            {
                return;
            }
            foreach (VideoSourceEntity videoSource in VideoSources)
            {
                foreach (HeavyweightEntity child in videoSource.Children)
                {
                    if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.DEVICE_CAMERA_HWMD_INPUT, child.Type))
                    {
                        // The type check uses the agent while the cast uses the runtime class; a
                        // child whose object is not of that class yields null and is skipped.
                        HWMotionDetectionInput hwmd = child as HWMotionDetectionInput;
                        if (hwmd != null && hwmd.Enabled)
                        {
                            hwmdActive = true;
                        }
                    }
                    if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.DEVICE_VIDEOANALYSISMOTIONDETECTIONCHANNEL, child.Type))
                    {
                        VideoAnalysisMotionDetectionChannel smd = child as VideoAnalysisMotionDetectionChannel;
                        // A software channel counts only when it is enabled and also performs
                        // motion detection.
                        if (smd != null && smd.Enabled && smd.PerformMotiondetection)
                        {
                            smdActive = true;
                        }
                    }
                    // An enabled generic event input that records on motion counts as hardware
                    // motion detection.
                    if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.DEVICE_CAMERA_GENERIC_EVENT_INPUT, child.Type))
                    {
                        GenericEventTriggerInput gevtInput = child as GenericEventTriggerInput;
                        if (gevtInput != null && gevtInput.Enabled && gevtInput.RecordOnMotion)
                        {
                            hwmdActive = true;
                        }
                    }
                }
            }
            // VSS based generic event input
            foreach (VideoServerEntity vs in VideoServers)
            {
                foreach (HeavyweightEntity child in vs.Children)
                {
                    if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.DEVICE_CAMERA_GENERIC_EVENT_INPUT, child.Type))
                    {
                        GenericEventTriggerInput gevtInput = child as GenericEventTriggerInput;
                        if (gevtInput != null && gevtInput.Enabled && gevtInput.RecordOnMotion)
                        {
                            hwmdActive = true;
                        }
                    }
                }
            }
        }
    }
}
