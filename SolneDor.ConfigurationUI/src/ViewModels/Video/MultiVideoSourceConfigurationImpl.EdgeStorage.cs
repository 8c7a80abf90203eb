/*
 * Presents the edge-storage, motion-detection classification and audio-out settings of one or more
 * video sources as MultiConfigEx values, so one editor can show them for a single device or for
 * several devices at once. Getters use the first entry of VideoSources (and, where needed,
 * DeviceDefinitions) as the reference and mark the result undefined when another source differs.
 * Setters either write the chosen value to every working source or, when ChangeOnMultiConfig is
 * false, copy values back from OriginalVideoSources by position. That restore needs the original
 * lists to be index-aligned with the working lists. Some getters also write to the entities they
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using Xceed.Wpf.Toolkit;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
	public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
		/// <summary>
		/// Working copies that the setters change; most getters treat element 0 as the reference
		/// value, so they need at least one source.
		/// </summary>
		public List<VideoSourceEntity> VideoSources = new List<VideoSourceEntity>();

		public List<VideoCameraDefinition> VideoCameraDefinitions = new List<VideoCameraDefinition>();

		/// <summary>
		/// Channels whose VideoClassification is combined and edited through
		/// ServerBasedMotionDetectionSelectedProfile.
		/// </summary>
		private List<VideoAnalysisMotionDetectionChannel> _internalServerBasedMotionDetectionChannels = new List<VideoAnalysisMotionDetectionChannel>();

		/// <summary>
		/// Snapshot used by the setters to restore values by index. Entry i must belong to the same
		/// source as VideoSources[i], and the list must be at least as long.
		/// </summary>
		public List<VideoSourceEntity> OriginalVideoSources = new List<VideoSourceEntity>();

		/// <summary>
		/// Index-aligned snapshot of the motion-detection channels, read by the profile setter when
		/// changes are not applied.
		/// </summary>
		private List<VideoAnalysisMotionDetectionChannel> _internalOriginalServerBasedMotionDetectionChannels = new List<VideoAnalysisMotionDetectionChannel>();

		private List<VsPrivacyMask> _privacyMaskCache = new List<VsPrivacyMask>();

        /// <summary>
        /// Combines the classification of all server-based motion-detection channels into one
        /// selection. When there are no channels, it returns at once without loading
        /// classifications.
        /// </summary>
        public MultiConfigEx<VideoClassification> ServerBasedMotionDetectionSelectedProfile
        {
            get
            {
                if (_internalServerBasedMotionDetectionChannels == null || _internalServerBasedMotionDetectionChannels.Count == 0)
                {
                    return new MultiConfigEx<VideoClassification>(IsMultiConfig, true, null, true);
                }

                // The first channel's classification is the reference that every other channel is
                // compared against.
                VideoAnalysisMotionDetectionChannel motionDetectionChannel = _internalServerBasedMotionDetectionChannels[0];
                List<VideoClassification> supportedValues = GetClassificationTypes();
                // Matches by ID against the freshly loaded list. That list ends with
                // NoClassification whenever loading succeeded.
                VideoClassification selectedProfileOfVideoSource = supportedValues.Find(item => item.ID == motionDetectionChannel.VideoClassification);
                if (selectedProfileOfVideoSource == null)
                {
                    selectedProfileOfVideoSource = VideoClassification.NoClassification; // Select no classification
                    // The stored classification is kept when the classifications could not be loaded.
                    if (supportedValues.Count > 0)
                    {
                        // Reading the property rewrites the first channel only. Example: the
                        // stored ID 7 is not in the loaded list. Channel 0 becomes
                        // NoClassification, channel 1 still holds 7, so the loop below reports the
                        // value as undefined.
                        motionDetectionChannel.VideoClassification = selectedProfileOfVideoSource.ID;
                    }
                }
                MultiConfigEx<VideoClassification> selectedProfile = new MultiConfigEx<VideoClassification>(IsMultiConfig, true, selectedProfileOfVideoSource);
                // Supported values are exactly the loaded list. It is empty when loading failed,
                // even though a selection is still returned.
                selectedProfile.SupportedValues.Clear();
                selectedProfile.SupportedValues.AddRange(supportedValues);
                // The first channel whose ID differs from the selection turns the result into an
                // undefined, null-valued selection.
                foreach (VideoAnalysisMotionDetectionChannel md in _internalServerBasedMotionDetectionChannels)
                {
                    if (md.VideoClassification != selectedProfile.Value.ID)
                    {
                        selectedProfile.Value = null;
                        selectedProfile.IsUndefined = true;
                        return selectedProfile;
                    }
                }
                return selectedProfile;
            }
            set
            {
                // Applies the chosen classification to every channel. Undefined or unavailable
                // values are ignored, so channels keep their current IDs.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoAnalysisMotionDetectionChannel md in _internalServerBasedMotionDetectionChannels)
                    {
                        md.VideoClassification = value.Value.ID;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores each channel from the original at the same position. An original
                    // list shorter than the working list throws here.
                    int index = 0;
                    foreach (VideoAnalysisMotionDetectionChannel md in _internalServerBasedMotionDetectionChannels)
                    {
                        md.VideoClassification = _internalOriginalServerBasedMotionDetectionChannels[index].VideoClassification;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the classifications entity by a fixed ID through ConfigModeEntityAgent. On success
        /// it copies its classifications and appends NoClassification last. On failure it logs and
        /// returns an empty list, which callers use to tell that nothing was loaded. It runs on
        /// every read of the profile getter.
        /// </summary>
        private List<VideoClassification> GetClassificationTypes()
        {
            MethodResult<VideoClassifications> result = ConfigModeEntityAgent.GetHeavyweightEntityByID<VideoClassifications>(112L);
            List<VideoClassification> supportedValues = new List<VideoClassification>();
            if (result.Result == Error.OK)
            {
                foreach (VideoClassification videoClassification in result.ReturnValue.Classifications)
                {
                    supportedValues.Add(videoClassification);
                }
                supportedValues.Add(VideoClassification.NoClassification);
            }
            else
            {
                Log.Info("GetClassificationTypes", "Failed to retrieve video classifications.");
            }

            return supportedValues;
        }

        public MultiConfigEx<EdgeStorageTypeElement> EdgeStorageType
        {
            get
            {
                // The type can be edited only when all devices support edge storage or all support
                // cloud storage. A mix of the two leaves it unavailable.
                bool isAvailable = false;
                if (AreAllDevicesMemberOfDeviceGroup(DeviceGroups.SupportsEdgeStorage) || AreAllDevicesMemberOfDeviceGroup(DeviceGroups.SupportsCloudStorage))
                {
                    isAvailable = true;
                }

                // Normalization with side effects: any source marked enabled but typed OFF is
                // switched to MANUAL. Merely reading the property therefore changes the entities.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageEnabled && (videoSource.EdgeStorage.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.OFF))
                    {
                        videoSource.EdgeStorage.EdgeStorageType = SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.MANUAL;
                    }
                }

                // Starts from the first source's type. OFF is always offered, including when the
                // setting is unavailable.
                MultiConfigEx<EdgeStorageTypeElement> selectedEdgeStorageType = new MultiConfigEx<EdgeStorageTypeElement>(IsMultiConfig, isAvailable, new EdgeStorageTypeElement(VideoSources[0].EdgeStorage.EdgeStorageType));
                selectedEdgeStorageType.SupportedValues = new List<EdgeStorageTypeElement>();
                selectedEdgeStorageType.SupportedValues.Add(new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.OFF));

                if (isAvailable)
                {
                    // MANUAL is offered only when every device supports edge storage and standard
                    // recording is enabled. AUTOMATIC is offered only when every device supports
                    // cloud storage.
                    if (AreAllDevicesMemberOfDeviceGroup(DeviceGroups.SupportsEdgeStorage) && StandardRecordingEnabled.Value)
                    {
                        selectedEdgeStorageType.SupportedValues.Add(new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.MANUAL));
                    }

                    if (AreAllDevicesMemberOfDeviceGroup(DeviceGroups.SupportsCloudStorage))
                    {
                        selectedEdgeStorageType.SupportedValues.Add(new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.AUTOMATIC));
                    }

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // On disagreement, UNDEFINED becomes the value and is appended to the
                        // choices, so the shown value is one of the listed options.
                        if (videoSource.EdgeStorage.EdgeStorageType != VideoSources[0].EdgeStorage.EdgeStorageType)
                        {
                            selectedEdgeStorageType.Value = new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.UNDEFINED);
                            selectedEdgeStorageType.SupportedValues.Add(selectedEdgeStorageType.Value);
                            selectedEdgeStorageType.IsUndefined = true;
                            return selectedEdgeStorageType;
                        }
                    }
                    // When the common type is not offered, the returned value falls back to OFF,
                    // the first choice, but the sources are not changed. Example: all sources are
                    // MANUAL but standard recording is off, so the choices are OFF and maybe
                    // AUTOMATIC, and OFF is shown. The check depends on how EdgeStorageTypeElement
                    // compares for equality.
                    if (!selectedEdgeStorageType.SupportedValues.Contains(selectedEdgeStorageType.Value))
                    {
                        selectedEdgeStorageType.Value = selectedEdgeStorageType.SupportedValues[0];
                    }
                }
                return selectedEdgeStorageType;
            }
            set
            {
                // Writes the type to every source and keeps the enabled flag consistent with it.
                // OFF clears the flag, UNDEFINED leaves it as it was, and any other type sets it.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageType = value.Value.EdgeStorageType;
                        if (value.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.OFF)
                        {
                            videoSource.EdgeStorage.EdgeStorageEnabled = false;
                        }
                        else if (value.Value.EdgeStorageType != SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.UNDEFINED)
                        {
                            videoSource.EdgeStorage.EdgeStorageEnabled = true;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores both the enabled flag and the type from the original at the same
                    // index, so they stay paired.
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageEnabled = OriginalVideoSources[index].EdgeStorage.EdgeStorageEnabled;
                        videoSource.EdgeStorage.EdgeStorageType = OriginalVideoSources[index].EdgeStorage.EdgeStorageType;
                        index++;
                    }
                }
            }
        }

        public MultiConfigEx<List<TourTime>> EdgeStorageSyncTimes
        {
            get
            {
                bool isAvailable = false;
                // Evaluates the EdgeStorageType getter twice, including its normalization. When
                // sources disagree, that value is UNDEFINED, so sync times are unavailable.
                if (EdgeStorageType.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.MANUAL || EdgeStorageType.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.AUTOMATIC)
                {
                    isAvailable = true;
                }

                MultiConfigEx<List<TourTime>> selectedSyncTimes = new MultiConfigEx<List<TourTime>>(IsMultiConfig, isAvailable, new List<TourTime>());
                // Copies every sync time of the first source. If any of them is missing from
                // another source, the result is flagged undefined. Extra times that exist only on
                // other sources are not detected. Contains relies on how TourTime compares for
                // equality.
                foreach (TourTime syncTime in VideoSources[0].EdgeStorage.SyncTimes)
                {
                    foreach (VideoSourceEntity videoSourceEntity in VideoSources)
                    {
                        if (!videoSourceEntity.EdgeStorage.SyncTimes.Contains(syncTime))
                        {
                            selectedSyncTimes.IsUndefined = true;
                            break;
                        }
                    }
                    selectedSyncTimes.Value.Add(syncTime);
                }

                // An undefined result is reported with an empty list rather than a partial one.
                if (selectedSyncTimes.IsUndefined)
                {
                    selectedSyncTimes.Value.Clear();
                }

                // Availability also requires SingleInstallationID to differ from Guid.Empty and
                // SingleBranchID to differ from -1.
                selectedSyncTimes.IsAvailable = selectedSyncTimes.IsAvailable && SingleInstallationID != Guid.Empty && SingleBranchID != -1;

                return selectedSyncTimes;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSourceEntity in VideoSources)
                    {
                        // Each source gets its own copy of the list, so later edits to one source
                        // do not reach the others or the value passed in.
                        videoSourceEntity.EdgeStorage.SyncTimes = new List<TourTime>(value.Value);
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSourceEntity in VideoSources)
                    {
                        // Restore assigns the original's list object itself. The working and
                        // original entities then share one list.
                        videoSourceEntity.EdgeStorage.SyncTimes = OriginalVideoSources[index].EdgeStorage.SyncTimes;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Works with speed names rather than speed values. The names are mapped to values through
        /// the first device definition's list of supported speeds.
        /// </summary>
        public MultiConfigEx<string> EdgeStoragePlaybackSpeed
        {
            get
            {
                // Unless every device supports playback speed, the setting is unavailable and
                // carries the placeholder "0".
                if (!AreAllDevicesMemberOfDeviceGroup(DeviceGroups.SupportsEdgeStoragePlaybackSpeed))
                {
                    return new MultiConfigEx<string>(IsMultiConfig, false, "0");
                }

                MultiConfigEx<string> configuredPlaybackSpeed = new MultiConfigEx<string>(IsMultiConfig, true, "0");

                // Looks up the name for the first source's speed value. A value the first
                // definition does not list yields an empty name.
                EdgeStoragePlaybackSpeed matchingSpeed = DeviceDefinitions[0].SupportedEdgeStoragePlaybackSpeeds.Where(speed => speed.SpeedValue == VideoSources[0].EdgeStorage.EdgeStoragePlaybackSpeed).FirstOrDefault();
                string name = matchingSpeed == null ? string.Empty : matchingSpeed.SpeedName;

                configuredPlaybackSpeed.SupportedValues = new List<string>();

                // With a single configuration, the choices are simply every speed name of that
                // device.
                if (!IsMultiConfig)
                {
                    configuredPlaybackSpeed.Value = name;
                    configuredPlaybackSpeed.SupportedValues = DeviceDefinitions[0].SupportedEdgeStoragePlaybackSpeeds.Select(entry => entry.SpeedName).ToList();
                    return configuredPlaybackSpeed;
                }
                // With several devices, disagreement is signalled only by an empty value, with no
                // undefined flag.
                configuredPlaybackSpeed.Value = name;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStoragePlaybackSpeed != VideoSources[0].EdgeStorage.EdgeStoragePlaybackSpeed)
                    {
                        configuredPlaybackSpeed.Value = String.Empty;
                        break;
                    }
                }

                // Intersects the speed names of all definitions. Example: A offers Slow, Normal
                // and Fast, and B offers Normal and Fast, so the choices are Normal and Fast. The
                // order comes from a HashSet and is not guaranteed. First() needs at least one
                // definition.
                var supportedSpeedNamesByDevice = DeviceDefinitions.Select(def => def.SupportedEdgeStoragePlaybackSpeeds.Select(speeds => speeds.SpeedName));
                HashSet<string> commonSupportedSpeedNames = supportedSpeedNamesByDevice.Skip(1).Aggregate(
                    new HashSet<string>(supportedSpeedNamesByDevice.First()),
                    (current, next) => { current.IntersectWith(next); return current; }
                );
                configuredPlaybackSpeed.SupportedValues = commonSupportedSpeedNames.ToList<string>();
                                
                return configuredPlaybackSpeed;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        // Maps the chosen name back to a value using the first definition only. A
                        // name that is not found, such as the empty disagreement value, stores the
                        // default of SpeedValue's type.
                        videoSource.EdgeStorage.EdgeStoragePlaybackSpeed = DeviceDefinitions[0].SupportedEdgeStoragePlaybackSpeeds.Where(playbackSpeed => playbackSpeed.SpeedName == value.Value).Select(p => p.SpeedValue).FirstOrDefault();
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores each speed from the original at the same index.
                    for (int i = 0; i < VideoSources.Count; i++)
                    {
                        VideoSources[i].EdgeStorage.EdgeStoragePlaybackSpeed = OriginalVideoSources[i].EdgeStorage.EdgeStoragePlaybackSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Offers two fixed track entries, built from 1 and 0, and reports the first source's
        /// track.
        /// </summary>
        public MultiConfigEx<EdgeStorageSyncTrack> EdgeStorageSyncTrack
        {
            get
            {
                MultiConfigEx<EdgeStorageSyncTrack> syncTrack = new MultiConfigEx<EdgeStorageSyncTrack>(IsMultiConfig, true, new EdgeStorageSyncTrack(VideoSources[0].EdgeStorage.EdgeStorageSyncTrack));
                syncTrack.SupportedValues = new List<EdgeStorageSyncTrack>();
                syncTrack.SupportedValues.Add(new EdgeStorageSyncTrack(1));
                syncTrack.SupportedValues.Add(new EdgeStorageSyncTrack(0));
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // On disagreement, UndefinedTrack becomes the value and is appended to the
                    // choices so it can be displayed.
                    if (videoSource.EdgeStorage.EdgeStorageSyncTrack != VideoSources[0].EdgeStorage.EdgeStorageSyncTrack)
                    {
                        syncTrack.Value = SolneDor.Base.EdgeStorageSyncTrack.UndefinedTrack;
                        syncTrack.SupportedValues.Add(SolneDor.Base.EdgeStorageSyncTrack.UndefinedTrack);
                        syncTrack.IsUndefined = true;
                        return syncTrack;
                    }
                }
                return syncTrack;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        // Stores the inner value of the chosen track entry on every source.
                        videoSource.EdgeStorage.EdgeStorageSyncTrack = value.Value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Restores each source's track from the original at the same position.
                        videoSource.EdgeStorage.EdgeStorageSyncTrack = OriginalVideoSources[index].EdgeStorage.EdgeStorageSyncTrack;
                        index++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EdgeStorageCheckOnDeviceStart
        {
            get
            {
                // Always available. The first source's flag is the reference.
                MultiConfigEx<bool> checkOnDeviceStart = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageCheckOnDeviceStart);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Disagreement is reported as false with the undefined flag set, so callers
                    // must check IsUndefined before trusting false.
                    if (videoSource.EdgeStorage.EdgeStorageCheckOnDeviceStart != VideoSources[0].EdgeStorage.EdgeStorageCheckOnDeviceStart)
                    {
                        checkOnDeviceStart.Value = false;
                        checkOnDeviceStart.IsUndefined = true;
                        return checkOnDeviceStart;
                    }
                }
                return checkOnDeviceStart;
            }
            set
            {
                // Writes the flag to all sources, or restores it by index below.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageCheckOnDeviceStart = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageCheckOnDeviceStart = OriginalVideoSources[index].EdgeStorage.EdgeStorageCheckOnDeviceStart;
                        index++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EdgeStorageActivateTrigger
        {
            get
            {
                // Always available. Disagreement yields false marked undefined, the same
                // convention as the device-start check.
                MultiConfigEx<bool> isActive = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageActivateTrigger);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageActivateTrigger != VideoSources[0].EdgeStorage.EdgeStorageActivateTrigger)
                    {
                        isActive.Value = false;
                        isActive.IsUndefined = true;
                        return isActive;
                    }
                }
                return isActive;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Besides the flag, this enables or disables the first child that is an
                        // alarm action or a subtype of one. The break means only that first
                        // matching action per source follows the trigger. Such children are
                        // expected to be ActionEntity, since they are cast without a check.
                        videoSource.EdgeStorage.EdgeStorageActivateTrigger = value.Value;
                        foreach (HeavyweightEntity action in videoSource.Children)
                        {
                            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.ALARM_ACTION, action.Type))
                            {
                                ((ActionEntity)action).Enabled = value.Value;
                                break;
                            }
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Restore keeps the same pairing: the flag and the first alarm action both
                        // take the original source's trigger value.
                        videoSource.EdgeStorage.EdgeStorageActivateTrigger = OriginalVideoSources[index].EdgeStorage.EdgeStorageActivateTrigger;
                        foreach (HeavyweightEntity action in videoSource.Children)
                        {
                            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.ALARM_ACTION, action.Type))
                            {
                                ((ActionEntity)action).Enabled = OriginalVideoSources[index].EdgeStorage.EdgeStorageActivateTrigger;
                                break;
                            }
                        }
                        index++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EdgeStorageUseOptionalTimeRange
        {
            get
            {
                // Same convention as the other boolean settings: false plus undefined when sources
                // differ.
                MultiConfigEx<bool> useOptionalTimeRange = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageUseOptionalTimeRange);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageUseOptionalTimeRange != VideoSources[0].EdgeStorage.EdgeStorageUseOptionalTimeRange)
                    {
                        useOptionalTimeRange.Value = false;
                        useOptionalTimeRange.IsUndefined = true;
                        return useOptionalTimeRange;
                    }
                }
                return useOptionalTimeRange;
            }
            set
            {
                // Writes the flag to all sources, or restores it by index below.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageUseOptionalTimeRange = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageUseOptionalTimeRange = OriginalVideoSources[index].EdgeStorage.EdgeStorageUseOptionalTimeRange;
                        index++;
                    }
                }
            }
        }

        public MultiConfigEx<long> EdgeStorageOptionalTimeRange
        {
            get
            {
                MultiConfigEx<long> optionalEdgeStorageTimeRange = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].EdgeStorage.EdgeStorageOptionalTimeRange);
                // The editor accepts 1 to 65535. The -1 used for disagreement lies outside that
                // range, so it cannot be mistaken for a valid setting.
                optionalEdgeStorageTimeRange.MinValue = 1;
                optionalEdgeStorageTimeRange.MaxValue = 65535;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EdgeStorage.EdgeStorageOptionalTimeRange != VideoSources[0].EdgeStorage.EdgeStorageOptionalTimeRange)
                    {
                        optionalEdgeStorageTimeRange.Value = -1;
                        optionalEdgeStorageTimeRange.IsUndefined = true;
                        return optionalEdgeStorageTimeRange;
                    }
                }
                return optionalEdgeStorageTimeRange;
            }
            set
            {
                // Copies the range to every source. Undefined values leave the sources unchanged.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageOptionalTimeRange = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageOptionalTimeRange = OriginalVideoSources[index].EdgeStorage.EdgeStorageOptionalTimeRange;
                        index++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> AudioOutEnabled
        {
            get
            {
                // Availability is taken from the first definition's audio-out capability, and the
                // reference value from the first source.
                MultiConfigEx<bool> isAudioOutEnabled = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].AudioCapabilities.CanAudioOut, VideoSources[0].AudioOutEnabled);

                foreach (DeviceDefinition definition in DeviceDefinitions)
                {
                    // When the definitions disagree about audio-out capability, the setting is
                    // reported as unavailable with false.
                    if (definition.AudioCapabilities.CanAudioOut != DeviceDefinitions[0].AudioCapabilities.CanAudioOut)
                    {
                        isAudioOutEnabled.Value = false;
                        isAudioOutEnabled.IsAvailable = false;
                        return isAudioOutEnabled;
                    }
                }

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Sources are compared with the initial value, which is the first source's
                    // flag. Any difference yields false marked undefined.
                    if (videoSource.AudioOutEnabled != isAudioOutEnabled.Value)
                    {
                        isAudioOutEnabled.Value = false;
                        isAudioOutEnabled.IsUndefined = true;
                        return isAudioOutEnabled;
                    }

                }
                return isAudioOutEnabled;
            }
            set
            {
                // Writes the flag to all sources, or restores it by index below.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.AudioOutEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AudioOutEnabled = OriginalVideoSources[index].AudioOutEnabled;
                        index++;
                    }
                }
            }
        }

        public MultiVideoSourceConfigurationImpl()
        {
            // The helper receives this instance, so it is created before any other use of the
            // object.
            _multiConfigHelper = new MultiConfigHelper(this);
        }

        public bool SupportsServerSidefunctions
        {
            // Server-side functions are offered only when no selected device belongs to the
            // edge-device group.
            get { return !IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.EdgeDevice); }
        }

        public bool SupportsCameraSidefunctions
        {
            // Tampering detection is read from the first device definition only, while the
            // code-meter check looks at every device.
            get
            {
                // If the device has detection capabilities, return true.
                if (DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectTampering) { return true; }

                // If device is a HWMD, return true.
                if (NoOfHwmdInputs > 0) { return true; }

                // If device is a CodemeterDevice, return true.
                if (IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.CodemeterDevice)) { return true; }
                
                // None of the capability checks matched, so camera-side functions are not offered.
                return false;
            }
        }

        public bool SupportsCameraPhysics
        {
            get
            {
                // Any browser device disables camera physics, and so does any source whose type is
                // VIDEO_ECMOUTPUT_EX.
                if (IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.BrowserDevice)) { return false; }
                return !VideoSources.Exists(a => a.Type == EntityType.VIDEO_ECMOUTPUT_EX);
            }
        }
    }
}
