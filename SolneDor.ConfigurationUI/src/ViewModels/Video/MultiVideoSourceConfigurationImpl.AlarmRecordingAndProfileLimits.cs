/*
 * Exposes alarm recording, database priority, data aging and base stream profile settings for one
 * or several selected video sources as values the configuration UI binds to. Most getters take the
 * value from VideoSources[0] and mark the result undefined as soon as another source differs.
 * Setters act only on available, defined values. With ChangeOnMultiConfig set, they write the new
 * value into every source. Otherwise they copy each source's value back from OriginalVideoSources
 * at the same index, so both lists must stay aligned. The base profile properties wrap the
 * per-source profiles in a MultiVideoProfileConfiguration, putting in the camera's maximum
 * resolution where defaults apply, and MaxTotalNumberOfStreams combines capture mode and image
 * size stream limits.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;




namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        /// <summary>
        /// Alarm recording on/off across all selected sources; an undefined result means the
        /// sources disagree, and the UI shows it as false.
        /// </summary>
        public MultiConfigEx<bool> AlarmRecordingEnabled
        {
            get
            {
                // VideoSources must hold at least one entry, because the first source gives the
                // starting value; availability is always true for this setting.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].AlarmRecording.RecordingEnabled);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Stops at the first source that disagrees; for sources reading true, true,
                    // false, the result becomes undefined with value false.
                    if (videoSource.AlarmRecording.RecordingEnabled != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            set
            {
                // An undefined or unavailable value falls through both branches and leaves every
                // source untouched, so a mixed state is kept.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.RecordingEnabled = (bool)value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Reverts each source from the original at the same position, so
                    // OriginalVideoSources must be at least as long as VideoSources and in the
                    // same order.
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.RecordingEnabled = (bool)OriginalVideoSources[index].AlarmRecording.RecordingEnabled;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Picks the alarm recording stream by treating AlarmRecordingStreamIndex as a position in
        /// AllVideoProfiles, and offers that list as the choices.
        /// </summary>
        public MultiConfigEx<MultiVideoProfileConfiguration> AlarmRecordingVideoProfile
        {
            get
            {
                List<MultiVideoProfileConfiguration> videoProfiles = this.AllVideoProfiles;
                MultiVideoProfileConfiguration firstProfile = videoProfiles[0];
                MultiConfigEx<MultiVideoProfileConfiguration> result = new MultiConfigEx<MultiVideoProfileConfiguration>(this.IsMultiConfig, true, firstProfile);
                result.SupportedValues = videoProfiles;

                //Check if alarm recording profiles are equal for all sources
                long alarmStreamIndex = VideoSources[0].AlarmRecording.AlarmRecordingStreamIndex;
                // An index past the end of the list has no matching profile; with three profiles,
                // index 3 makes the result undefined and leaves the first profile as the value.
                if (videoProfiles.Count <= alarmStreamIndex)
                {
                    result.IsUndefined = true;
                }
                else
                {
                    // The index is stored as long but cast to int here, which works because it has
                    // already been checked against the list count.
                    result.Value = videoProfiles[(int)alarmStreamIndex];
                }
                // Uses break rather than return so that the placeholder step below still runs for
                // a disagreeing selection.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmRecording.AlarmRecordingStreamIndex != alarmStreamIndex)
                    {
                        result.IsUndefined = true;
                        break;
                    }
                }

                //Add custom profile if undefined to force change
                if (result.IsUndefined)
                {
                    // An undefined result gets a fresh empty profile as its value and as an extra
                    // choice, so any real profile the user then picks counts as a change;
                    // SupportedValues is the same list object returned by AllVideoProfiles, and
                    // the placeholder is appended to it.
                    MultiVideoProfileConfiguration customProfile = new MultiVideoProfileConfiguration();
                    result.SupportedValues.Add(customProfile);
                    result.Value = customProfile;
                }


                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // The chosen profile's position in SupportedValues becomes the stream index
                    // written to every source; a value not found in the list gives -1, which is
                    // replaced with 0 below.
                    long index = value.SupportedValues.IndexOf(value.Value);
                    if (index < 0)
                    {
                        // can not save in entity as isn't a valid videoProfile
                        index = 0;
                    }
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.AlarmRecordingStreamIndex = index;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Restores each source's own original stream index by position, so sources
                        // that differed before keep their separate indexes.
                        videoSource.AlarmRecording.AlarmRecordingStreamIndex = OriginalVideoSources[index].AlarmRecording.AlarmRecordingStreamIndex;

                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Maximum length of an alarm recording, read through GetValueForMaxRecordingTime and
        /// offered with a lower bound of 600000 and no practical upper bound.
        /// </summary>
        public MultiConfigEx<long> AlarmRecordingMaxRecordingTime
        {
            get
            {
                MultiConfigEx<long> result = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].AlarmRecording.GetValueForMaxRecordingTime());
                result.MinValue = 10 * 60 * 1000;
                result.MaxValue = long.MaxValue;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmRecording.GetValueForMaxRecordingTime() != result.Value)
                    {
                        // When sources differ, the value shown is the lower bound rather than any
                        // source's own value.
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                // Bounds are checked only when every source agrees; the undefined case returns
                // earlier and skips this call.
                CheckBounds("AlarmRecordingMaxRecordingTime", result);
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The written value is clamped to the range 0 to 863913600000: for example
                        // -5 is stored as 0, and anything above the cap is stored as the cap.
                        if ((long)value.Value < 0)
                        {
                            videoSource.AlarmRecording.MaxRecordingTime = 0;
                        }
                        else if ((long)value.Value > 863913600000)
                        {
                            videoSource.AlarmRecording.MaxRecordingTime = 863913600000;
                        }
                        else
                        {
                            videoSource.AlarmRecording.MaxRecordingTime = (long)value.Value;
                        }
                        // Writing an explicit maximum time also switches on TimeBasedRecording for
                        // each source.
                        videoSource.AlarmRecording.TimeBasedRecording = true;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.MaxRecordingTime = OriginalVideoSources[index].AlarmRecording.MaxRecordingTime;
                        // The revert restores TimeBasedRecording along with the time, because the
                        // branch above may have changed both.
                        videoSource.AlarmRecording.TimeBasedRecording = OriginalVideoSources[index].AlarmRecording.TimeBasedRecording;
                        ++index;
                    }
                }

                // Runs after either branch, and also when the value was undefined or unavailable
                // and nothing was written, so every source's alarm recording is passed to
                // FixSolneDor5RecordingSettings on each set.
                VideoSources.ForEach(vs => FixSolneDor5RecordingSettings(vs.AlarmRecording));
            }
        }
        /// <summary>
        /// Time recorded before an alarm, limited to between 0 and 3600000 in the offered range.
        /// </summary>
        public MultiConfigEx<long> AlarmRecordingPreAlarmTime
        {
            get
            {
                MultiConfigEx<long> result = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].AlarmRecording.PreAlarmTime);
                result.MinValue = 0;
                result.MaxValue = 3600 * 1000;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmRecording.PreAlarmTime != result.Value)
                    {
                        // A disagreeing selection shows 0, which is also the lower bound.
                        result.Value = 0;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            set
            {
                // Unlike the maximum recording time, this value is written as given, with no
                // clamping here.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.PreAlarmTime = (long)value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.PreAlarmTime = OriginalVideoSources[index].AlarmRecording.PreAlarmTime;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Time recorded after the event, offered from 0 with no practical upper bound.
        /// </summary>
        public MultiConfigEx<long> AlarmRecordingPostEventTime
        {
            get
            {
                MultiConfigEx<long> result = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].AlarmRecording.PostEventTime);
                result.MinValue = 0;
                result.MaxValue = long.MaxValue;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmRecording.PostEventTime != result.Value)
                    {
                        // Sources with different post event times show 0 and are marked undefined.
                        result.Value = 0;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.PostEventTime = (long)value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.PostEventTime = OriginalVideoSources[index].AlarmRecording.PostEventTime;
                        ++index;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the integer DatabasePriority as a checkbox, where any value above 0 counts as
        /// true.
        /// </summary>
        public MultiConfigEx<bool> DatabasePriority
        {
            get
            {
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].DatabasePriority > 0);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Sources with priorities 2 and 1 both read as true, so they count as agreeing
                    // here.
                    if ((videoSource.DatabasePriority > 0) != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Setting the flag stores exactly 1 or 0, so a higher priority such as 2
                        // becomes 1 once the value is applied.
                        if ((bool)value.Value)
                        {
                            videoSource.DatabasePriority = 1;
                        }
                        else
                        {
                            videoSource.DatabasePriority = 0;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The revert copies the original integer, so a priority such as 2 survives
                        // when ChangeOnMultiConfig is not set.
                        videoSource.DatabasePriority = OriginalVideoSources[index].DatabasePriority;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Standard-recording data aging flag; whether it is available depends on the licenses of
        /// the installations involved.
        /// </summary>
        public MultiConfigEx<bool> DataAgingStandardEnabled
        {
            get
            {
                // Starts false, so an empty AffectedInstallationIDs leaves the setting
                // unavailable.
                bool enableDataAging = false;
                MultiConfigEx<bool> result;
                // Stops at the first installation whose license lacks data aging, so availability
                // is true only when every affected installation's license enables it; for licenses
                // true, false, true the loop ends at the second and the result is false.
                foreach (Guid installationID in this.AffectedInstallationIDs)
                {
                    enableDataAging = InstallationManager.GetInstance().GetInstallation(installationID).LicenseAgent.CurrentLicense.EnableDataAging;
                    if (!enableDataAging)
                    {
                        break;
                    }
                }
                // The license result sets only availability; the checkbox value still comes from
                // the sources.
                result = new MultiConfigEx<bool>(IsMultiConfig, enableDataAging, VideoSources[0].DataAging.StandardEnabled);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.DataAging.StandardEnabled != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.DataAging.StandardEnabled = (bool)value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.DataAging.StandardEnabled = OriginalVideoSources[index].DataAging.StandardEnabled;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Alarm-recording data aging flag, checked against the same licenses as the standard flag.
        /// </summary>
        public MultiConfigEx<bool> DataAgingAlarmEnabled
        {
            get
            {
                bool enableDataAging = false;
                MultiConfigEx<bool> result;
                foreach (Guid installationID in this.AffectedInstallationIDs)
                {
                    // As with the standard flag, one installation without data aging in its
                    // license makes this setting unavailable.
                    enableDataAging = InstallationManager.GetInstance().GetInstallation(installationID).LicenseAgent.CurrentLicense.EnableDataAging;
                    if (!enableDataAging)
                    {
                        break;
                    }
                }
                // The same licence-derived availability applies here, while the value comes from
                // the first source's alarm data aging flag.
                result = new MultiConfigEx<bool>(IsMultiConfig, enableDataAging, VideoSources[0].DataAging.AlarmEnabled);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.DataAging.AlarmEnabled != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.DataAging.AlarmEnabled = (bool)value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.DataAging.AlarmEnabled = OriginalVideoSources[index].DataAging.AlarmEnabled;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Frame rate used once data aging applies; it is offered when either data aging flag is
        /// available, and each of those getters runs its own license loop.
        /// </summary>
        public MultiConfigEx<int> DataAgingFramerate
        {
            get
            {
                bool isAvailable = DataAgingAlarmEnabled.IsAvailable || DataAgingStandardEnabled.IsAvailable;
                // The source frame rate is cast to int for display; the range offered is 1 to
                // 100000.
                MultiConfigEx<int> result = new MultiConfigEx<int>(IsMultiConfig, isAvailable, (int)VideoSources[0].DataAging.Framerate);
                result.MinValue = 1;
                result.MaxValue = 100000;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.DataAging.Framerate != result.Value)
                    {
                        // A disagreeing selection shows the lower bound 1 instead of a source's
                        // frame rate.
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                // As with the other ranged values, CheckBounds is reached only when all sources
                // agree.
                CheckBounds("DataAgingFramerate", result);
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The value is written as given; the range above is offered to the UI and
                        // is not applied in this setter.
                        videoSource.DataAging.Framerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.DataAging.Framerate = OriginalVideoSources[index].DataAging.Framerate;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Data aging threshold, available under the same condition as the data aging frame rate.
        /// </summary>
        public MultiConfigEx<long> DataAgingThreshold
        {
            get
            {
                bool isAvailable = DataAgingAlarmEnabled.IsAvailable || DataAgingStandardEnabled.IsAvailable;
                MultiConfigEx<long> result = new MultiConfigEx<long>(IsMultiConfig, isAvailable, VideoSources[0].DataAging.Threshold);
                result.MinValue = 1;
                result.MaxValue = 2147483647;//max long based on Limit in database (int4)
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.DataAging.Threshold != result.Value)
                    {
                        // Sources with different thresholds show the lower bound 1, marked
                        // undefined.
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                CheckBounds("DataAgingThreshold", result);
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The threshold is written to every source unchanged, with no clamping to
                        // the range offered by the getter.
                        videoSource.DataAging.Threshold = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int index = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.DataAging.Threshold = OriginalVideoSources[index].DataAging.Threshold;
                        ++index;
                    }
                }
            }
        }
        /// <summary>
        /// Read-only ID of the selected source; it only has a meaning for a single selection.
        /// </summary>
        public MultiConfigEx<long> EntityID
        {
            get
            {
                MultiConfigEx<long> result = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].ID);
                // With two or more sources there is no single ID, so the result is undefined,
                // unavailable and set to -1.
                if (VideoSources.Count > 1)
                {
                    result.IsUndefined = true;
                    result.IsAvailable = false;
                    result.Value = -1;
                }
                return result;
            }
        }

        /// <summary>
        /// Builds a new wrapper on each read that shares the device definitions, servers and source
        /// lists, both current and original, by reference, and holds one alarm base profile per
        /// source in the same order.
        /// </summary>
        public MultiVideoProfileConfiguration BaseProfileAlarm
        {
            get
            {
                MultiVideoProfileConfiguration result = new MultiVideoProfileConfiguration();
                result.DeviceDefinitions = DeviceDefinitions;
                result.VideoServers = VideoServers;
                result.VideoSources = VideoSources;
                result.OriginalVideoServers = OriginalVideoServers;
                result.OriginalVideoSources = OriginalVideoSources;
                List<VideoProfile> profiles = new List<VideoProfile>();
                List<VideoProfile> origprofiles = new List<VideoProfile>();
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSourceEntity videoSourceEntity = VideoSources[i];
                    // The resolution change below is made on the profile object read from the
                    // entity, and that object is what goes into the list; the getter does not
                    // assign BaseProfileAlarm back.
                    VideoProfile updateProfile = videoSourceEntity.BaseProfileAlarm;

                    if (CheckIfDefaultsShouldBeConfigured(videoSourceEntity))
                    {
                        // The first server is used for every source; the maximum resolution can be
                        // null when the device definition lists no resolutions.
                        updateProfile.ImageSize = GetMaximumSupportedResolution(VideoServers[0], videoSourceEntity);
                    }

                    profiles.Add(updateProfile);
                }
                // Original profiles are taken as they are, without the default resolution being
                // put in.
                foreach (VideoSourceEntity videoSourceEntity in OriginalVideoSources)
                {
                    origprofiles.Add(videoSourceEntity.BaseProfileAlarm);
                }
                result.VideoProfiles = profiles;
                result.OriginalVideoProfiles = origprofiles;
                return result;
            }
            set
            {
                // A count mismatch is logged and nothing is written, so a partly applied set never
                // happens.
                if (VideoSources.Count != value.VideoProfiles.Count)
                {
                    Log.Error("BaseProfileAlarm.Set", "Number of VideoSources does not match the Number of provided VideoProfiles");
                    return;
                }
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSourceEntity videoSourceEntity = VideoSources[i];
                    VideoProfile profile = videoSourceEntity.BaseProfileAlarm;

                    // For a source that still needs defaults, the incoming profile is ignored and
                    // the source's current profile, with its resolution raised to the maximum, is
                    // stored instead.
                    if (CheckIfDefaultsShouldBeConfigured(videoSourceEntity))
                    {
                        // set the values to the maximum resolution the camera supports
                        profile.ImageSize = GetMaximumSupportedResolution(VideoServers[0], videoSourceEntity);
                        VideoSources[i].BaseProfileAlarm = profile;
                    }
                    else
                    {
                        VideoSources[i].BaseProfileAlarm = value.VideoProfiles[i];
                    }
                }
            }
        }

        /// <summary>
        /// Finds the largest resolution the camera offers for this source, returning null when none
        /// is known.
        /// </summary>
        private CameraResolution GetMaximumSupportedResolution(VideoServerEntity videoServer, VideoSourceEntity videoSourceEntity)
        {
            CameraResolution resolution = null;
            // ServerEntryNr is 1-based: entry 2 reads VideoSourceCapabilities[1] and needs a list
            // with at least two entries; a number of 0 or less, or one past the list, falls to the
            // default stream definition.
            if (videoServer.DeviceDefinition?.VideoSourceCapabilities != null && videoSourceEntity.ServerEntryNr > 0 && videoServer.DeviceDefinition.VideoSourceCapabilities.Count > (videoSourceEntity.ServerEntryNr - 1))
            {
                // When the matching capability exists but has no resolutions, null is returned;
                // the default stream definition is not tried in that case.
                if (videoServer.DeviceDefinition.VideoSourceCapabilities[videoSourceEntity.ServerEntryNr - 1].Resolutions != null)
                {
                    resolution = CameraResolution.GetMaximumResolution(videoServer.DeviceDefinition.VideoSourceCapabilities[videoSourceEntity.ServerEntryNr - 1].Resolutions);
                }
            } else if (videoServer.DeviceDefinition?.DefaultCaptureMode?.DefaultStreamDefinition?.SupportedCameraResolutions != null)
            {
                resolution = CameraResolution.GetMaximumResolution(videoServer.DeviceDefinition.DefaultCaptureMode.DefaultStreamDefinition.SupportedCameraResolutions);
            }

            return resolution;
        }

        /// <summary>
        /// True only for a single-source configuration whose source is not yet marked as configured
        /// with defaults and whose first server's device definition belongs to the UpnPExt device
        /// group.
        /// </summary>
        private bool CheckIfDefaultsShouldBeConfigured(VideoSourceEntity videoSourceEntity)
        {
            // VideoServers.First() needs at least one server; a null group list gives null from
            // Contains, which the == true test treats as false.
            if (!IsMultiConfig && !videoSourceEntity.IsConfiguredWithDefaults
                && VideoServers != null && (VideoServers.First().DeviceDefinition != null)
                && ((VideoServers.First().DeviceDefinition.DeviceGroupMemberships? .Contains(DeviceGroups.UpnPExt) == true))) 
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// sets the default EdgeStoragePlaybackSpeed when adding a new camera
        /// </summary>
        public void SetDefaultEdgeStorageImportSpeed()
        {
            // Applies only to sources that still need defaults, using the last speed listed by the
            // first device definition.
            for (int i = 0; i < VideoSources.Count; i++)
            {
                if (CheckIfDefaultsShouldBeConfigured(VideoSources[i]))
                {
                    // A null or empty speed list makes this test false, leaving the speed as it
                    // is.
                    if (DeviceDefinitions[0].SupportedEdgeStoragePlaybackSpeeds?.Count > 0)
                    {
                        VideoSources[i].EdgeStorage.EdgeStoragePlaybackSpeed = DeviceDefinitions[0].SupportedEdgeStoragePlaybackSpeeds.Last().SpeedValue;
                        // The same speed goes into the original source as well, so current and
                        // original agree on it.
                        OriginalVideoSources[i].EdgeStorage.EdgeStoragePlaybackSpeed = DeviceDefinitions[0].SupportedEdgeStoragePlaybackSpeeds.Last().SpeedValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same wrapper as BaseProfileAlarm, for the standard profile, with each profile also
        /// renamed as stream 1 of the stream total.
        /// </summary>
        public MultiVideoProfileConfiguration BaseProfileStandard
        {
            get
            {
                MultiVideoProfileConfiguration result = new MultiVideoProfileConfiguration();
                result.DeviceDefinitions = DeviceDefinitions;
                result.VideoServers = VideoServers;
                result.VideoSources = VideoSources;
                result.OriginalVideoServers = OriginalVideoServers;
                result.OriginalVideoSources = OriginalVideoSources;
                List<VideoProfile> profiles = new List<VideoProfile>();
                List<VideoProfile> origprofiles = new List<VideoProfile>();
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSourceEntity videoSourceEntity = VideoSources[i];
                    VideoProfile updateProfile = videoSourceEntity.BaseProfileStandard;
                    // The name is the stream resource text plus " 1/" and the total, for example "
                    // 1/4" when MaxTotalNumberOfStreams is 4; that total is computed again for
                    // every profile.
                    updateProfile.Name = TextResources.Resource1.Configuration_Stream + " 1/" + MaxTotalNumberOfStreams;

                    if (CheckIfDefaultsShouldBeConfigured(videoSourceEntity))
                    {
                        // Only the current profiles get the maximum resolution; the originals
                        // below are renamed but keep their resolution.
                        updateProfile.ImageSize = GetMaximumSupportedResolution(VideoServers[0], videoSourceEntity);
                    }

                    profiles.Add(updateProfile);
                }

                foreach (VideoSourceEntity videoSourceEntity in OriginalVideoSources)
                {
                    VideoProfile updateProfile = videoSourceEntity.BaseProfileStandard;
                    // Originals get the same label as the current profiles.
                    updateProfile.Name = TextResources.Resource1.Configuration_Stream + " 1/" + MaxTotalNumberOfStreams;

                    origprofiles.Add(updateProfile);
                }

                result.VideoProfiles = profiles;
                result.OriginalVideoProfiles = origprofiles;
                return result;
            }
            set
            {
                // As in BaseProfileAlarm, a count mismatch is logged and every source keeps its
                // profile.
                if (VideoSources.Count != value.VideoProfiles.Count)
                {
                    Log.Error("BaseProfileStandard.Set", "Number of VideoSources does not match the Number of provided VideoProfiles");
                    return;
                }
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSourceEntity videoSourceEntity = VideoSources[i];
                    VideoProfile vs1Profile = videoSourceEntity.BaseProfileStandard;

                    // Sources that still need defaults keep their own profile with the maximum
                    // resolution, and the value passed in is ignored for them.
                    if (CheckIfDefaultsShouldBeConfigured(videoSourceEntity))
                    {
                        // set the values to the maximum resolution the camera supports
                        vs1Profile.ImageSize = GetMaximumSupportedResolution(VideoServers[0], videoSourceEntity);

                        VideoSources[i].BaseProfileStandard = vs1Profile;
                    }
                    else
                    {
                        VideoSources[i].BaseProfileStandard = value.VideoProfiles[i];
                    }
                }
            }
        }

        /// <summary>
        /// Upper limit on the number of streams: the smallest MaxTotalNumberOfStreams of the
        /// selected capture modes, lowered by any image size StreamLimit below int.MaxValue, which
        /// counts as no limit; when the sources hold different numbers of profiles, the smallest
        /// profile count plus one is returned instead.
        /// </summary>
        public int MaxTotalNumberOfStreams
        {
            get
            {
                List<CaptureModeDefinition> captureModes = this.GetSelectedCaptureModes();
                // GetSelectedCaptureModes must return at least one mode, because the first one
                // seeds the minimum.
                int maxTotalNumberOfStreams = captureModes[0].MaxTotalNumberOfStreams;
                foreach (CaptureModeDefinition captureModeDefinition in captureModes)
                {
                    maxTotalNumberOfStreams = Math.Min(maxTotalNumberOfStreams, captureModeDefinition.MaxTotalNumberOfStreams);
                }
                // The count used is one more than VideoProfiles.Count, so a source with 2 profiles
                // gives 3.
                int maxNumberOfProfiles = VideoSources[0].VideoProfiles.Count + 1;
                bool isSmallerAsMax = false;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Any source whose count differs from the running minimum sets the flag; for
                    // sources with 3 and 2 profiles, the flag is set and the result is 3, whatever
                    // the stream limits are.
                    if (maxNumberOfProfiles != (videoSource.VideoProfiles.Count + 1))
                    {
                        isSmallerAsMax = true;
                    }
                    maxNumberOfProfiles = Math.Min(maxNumberOfProfiles, (videoSource.VideoProfiles.Count + 1));
                    // Limits from the alarm recording, standard recording and every profile image
                    // size all lower the total, so the most restrictive one wins.
                    if (videoSource.AlarmRecording.ImageSize.StreamLimit < int.MaxValue)
                    {
                        maxTotalNumberOfStreams = Math.Min(videoSource.AlarmRecording.ImageSize.StreamLimit, maxTotalNumberOfStreams);
                    }
                    if (videoSource.StandardRecording.ImageSize.StreamLimit < int.MaxValue)
                    {
                        maxTotalNumberOfStreams = Math.Min(videoSource.StandardRecording.ImageSize.StreamLimit, maxTotalNumberOfStreams);
                    }
                    foreach (VideoProfile videoProfile in videoSource.VideoProfiles)
                    {
                        if (videoProfile.ImageSize.StreamLimit < int.MaxValue)
                        {
                            maxTotalNumberOfStreams = Math.Min(videoProfile.ImageSize.StreamLimit, maxTotalNumberOfStreams);
                        }
                    }
                }
                // Differing profile counts take priority over the stream limits computed above.
                if (isSmallerAsMax)
                {
                    return maxNumberOfProfiles;
                }
                return maxTotalNumberOfStreams;
            }
        }

        /// <summary>
        /// Adding or removing profiles is allowed only while no query is running and every selected
        /// source has the same number of profiles.
        /// </summary>
        public bool CanChangeNumberOfVideoProfiles
        {
            get
            {
                if (IsQueryInProgress)
                {
                    return false;
                }
                int numberOfProfiles = VideoSources[0].VideoProfiles.Count;
                // The loop starts at the first source, which always matches itself, so only the
                // later sources can make this false.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSourceEntity videoSourceEntity = VideoSources[i];
                    if (numberOfProfiles != videoSourceEntity.VideoProfiles.Count)
                    {
                        return false;
                    }
                }
                return true;
            }
        }



        /// <summary>
        /// Builds the full BaseProfileStandard wrapper, including its naming and default resolution
        /// steps, just to read the common hardware input count from it.
        /// </summary>
        public int NoOfHwmdInputs
        {
            get
            {
                MultiVideoProfileConfiguration p = BaseProfileStandard;
                return p.NoOfCommonHwmdInputs;                
            }
        }

        /// <summary>
        /// Fetched again from GetSelectedCaptureModes on every read; no result is cached.
        /// </summary>
        public List<CaptureModeDefinition> SelectedCaptureModes
        {
            get 
            {
                return GetSelectedCaptureModes();
            }
        }


    }
}
