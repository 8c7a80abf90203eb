/*
 * Presents the settings of several selected video sources as one combined value per setting,
 * covering capture mode, additional stream profiles, automatic export and alarm export video
 * options. VideoServers, VideoSources, DeviceDefinitions and the two Original lists are read as
 * parallel lists, so the same index means the same device in each. Each getter takes the first
 * source's value as the reference and marks the result undefined once another source differs. Each
 * setter either writes the new value to every source or, when ChangeOnMultiConfig is false, copies
 * the value back from the Original list at the same index. AllVideoProfiles puts
 * BaseProfileStandard first and then the additional profiles grouped by position, which is the
 * numbering that the add, delete and trim methods rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI;
using SolneDor.TextResources;
using SolneDor.ImageResources;
using System.Windows.Controls;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    /// <summary>
    /// Interactionlogic for multiple IVideoSourceConfigurationImpl.
    /// </summary>
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        #region Capture Mode
        /// <summary>
        /// Combines the current capture mode of every selected source with the set of capture modes
        /// that all device definitions support. Reading it assumes at least one source, because
        /// captureModes[0] and DeviceDefinitions[0] are used as references.
        /// </summary>
        public MultiConfigEx<CaptureModeDefinition> CaptureMode
        {
            get
            {
                // Holds one entry per server, in the same order as VideoServers, so index 0 is the
                // reference that the other sources are compared with.
                List<CaptureModeDefinition> captureModes = GetSelectedCaptureModes();
                 MultiConfigEx<CaptureModeDefinition> mcCaptureMode = new MultiConfigEx<CaptureModeDefinition>(IsMultiConfig, true, captureModes[0]);

                 foreach (CaptureModeDefinition captureMode in captureModes)
                {
                    // Any difference clears the value and marks it undefined. The loop does not
                    // stop, but once Value is null every later comparison fails the same way, so
                    // the result does not change.
                    if (!captureMode.Equals(mcCaptureMode.Value))
                    {
                        mcCaptureMode.Value = null;
                        mcCaptureMode.IsUndefined = true;
                    }
                }

                #region compute supported capture modes

                // get supported capture modes from first servers devicedefinition
                var supportedCaptureModes = new List<CaptureModeDefinition>(DeviceDefinitions[0].SupportedCaptureModes);
                // Becomes true if any selected device is in the pan/tilt group. The combobox is
                // then kept available even when fewer than two modes are shared.
                bool IsAPDevice = false;

                // check, if each server definition supports same capture modes
                foreach (DeviceDefinition currentDeviceDefinition in DeviceDefinitions)
                {
                    // remove each capture mode, if it is not supported by the next device definition
                    foreach (CaptureModeDefinition captureMode in DeviceDefinitions[0].SupportedCaptureModes)
                    {
                        // Builds the intersection of modes. If the first definition supports A, B
                        // and C and a second supports only A and C, B is removed and A and C
                        // remain. The loop walks the first definition's own list and removes from
                        // the copy, so the list being enumerated is never changed.
                        if (!currentDeviceDefinition.SupportedCaptureModes.Contains(captureMode))
                        {
                            supportedCaptureModes.Remove(captureMode);
                        }
                    }

                    // remember, if at least one cameras is a pan/tilt camera (in this case we need support for the combobox anyway)
                    if (currentDeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.PanTiltCamera))
                    {
                        IsAPDevice = true;
                    }
                }

                mcCaptureMode.SupportedValues = supportedCaptureModes;
        #endregion

                // The setting is hidden when the devices share fewer than two modes, unless a
                // pan/tilt device is present.
                if (mcCaptureMode.SupportedValues == null || mcCaptureMode.SupportedValues.Count < 2)
                {
                    if (!IsAPDevice)
                    {
                        mcCaptureMode.IsAvailable = false;
                    }
                }

                return mcCaptureMode;
            }
            set
            {
                // Runs before the value is checked, so the clearing below happens even when the
                // incoming value is unavailable or undefined. A later branch can then overwrite
                // the cleared resolution.
                int i = 0;
                foreach (VideoServerEntity videoServer in VideoServers)
                {
                    DeviceDefinition deviceDefinition = DeviceDefinitions[i];

                    // The resolution is cleared only when all four conditions hold: the device has
                    // fewer than two modes, its manufacturer does not match the one excluded
                    // string, it cannot crop a virtual camera, and it is not pan/tilt.
                    if (deviceDefinition.SupportedCaptureModes.Count < 2 &&
                        deviceDefinition.Manufacturer != "Arecont Vision" &&
                        !deviceDefinition.VirtualCameraDefinition.CanVirtualCameraCropping &&
                        !deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.PanTiltCamera))
                    {
                        videoServer.CaptureModeResolution = null;
                    }

                    i++;
                }

                // Only the chosen mode's Resolution is stored on each server, not the mode object
                // itself.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity videoServer in VideoServers)
                    {
                        videoServer.CaptureModeResolution = value.Value.Resolution;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // When the user did not change the setting on a multi-selection, each server
                    // gets back the resolution held at the same index in OriginalVideoServers.
                    i = 0;
                    foreach (VideoServerEntity videoServer in VideoServers)
                    {
                        videoServer.CaptureModeResolution = OriginalVideoServers[i].CaptureModeResolution;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the selected capture mode of each server, in VideoServers order. It prefers the
        /// mode listed in the device's capabilities for the source's server entry. Otherwise it
        /// falls back to GetSelectedCaptureMode. VideoSources and DeviceDefinitions must be at
        /// least as long as VideoServers.
        /// </summary>
        private List<CaptureModeDefinition> GetSelectedCaptureModes()
        {
            List<CaptureModeDefinition> captureModes = new List<CaptureModeDefinition>();

            //Get the Capturemods for all Servers;
            for (int i = 0; i < VideoServers.Count; i++)
            {
                VideoServerEntity videoServer = VideoServers[i];
                DeviceDefinition deviceDefinition = DeviceDefinitions[i];
                //Check if there is a Capture Mode for the current Video Source
                if (deviceDefinition.VideoSourceCapabilities != null &&
                    deviceDefinition.VideoSourceCapabilities.Count > 0 &&
                    VideoSources[i].ServerEntryNr > 0 &&
                    deviceDefinition.VideoSourceCapabilities.Count >= VideoSources[i].ServerEntryNr)
                {
                    // ServerEntryNr counts from 1, so entry 2 with three capabilities reads index
                    // 1. The checks above keep the index inside the list, and a zero entry skips
                    // this path.
                    var captureCapabilities = deviceDefinition.VideoSourceCapabilities[VideoSources[i].ServerEntryNr - 1];
                    if (captureCapabilities.CaptureMode != null)
                    {
                        captureModes.Add(captureCapabilities.CaptureMode);
                        continue;
                    }
                }

                // search for capture mode in videoserver and vs based on capture mode resolution
                CaptureModeDefinition captureMode = GetSelectedCaptureMode(videoServer, deviceDefinition);
                captureModes.Add(captureMode);
            }


            return captureModes;
        }

        /// <summary>
        /// Adds one more stream profile to each selected source, built from stream defaults that
        /// pass BaseProfileStandard's limits. Nothing happens when the total already reaches
        /// MaxTotalNumberOfStreams or the profile count cannot be changed. The new profile is
        /// appended to both VideoSources and OriginalVideoSources.
        /// </summary>
        public void AddVideoProfile()
        {
            List<CaptureModeDefinition> captureModes = GetSelectedCaptureModes();

            // Collects the new profile of each source by source index. The lists are only extended
            // after every source has been examined.
            var EditedVideoSources = new Hashtable();
            // only add new Profiles, if we reached not the total max number
            if (AllVideoProfiles.Count < MaxTotalNumberOfStreams
                   && CanChangeNumberOfVideoProfiles)
            {
                
                // loop through each server
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoProfile vp = new VideoProfile();

                    StreamDefinition StreamingSettings = null;
                    // Prefers the capture mode's default stream. If that fails the stream limit,
                    // the first entry of MultiStreamingDefinitions that passes is used instead. If
                    // none passes, StreamingSettings stays null.
                    StreamDefinition streamingDefinition = captureModes[i].DefaultStreamDefinition;

                    // Setup default configration to check for stream limit then
                    if (BaseProfileStandard.CheckStreamLimit(streamingDefinition))
                        StreamingSettings = streamingDefinition;
                    else
                    {
                        // use default videoprofile for each captuew mode as base configuration
                        foreach (StreamDefinition mstreamingSetting in captureModes[i].MultiStreamingDefinitions)
                        {
                            // stream is allowed to be added if stream limit is met
                            if (BaseProfileStandard.CheckStreamLimit(mstreamingSetting))
                            {
                                StreamingSettings = mstreamingSetting;
                                break;
                            }
                        }
                    }
                    // Devices in this one device group always get the fixed preset stream
                    // definition, whatever the limit checks above chose.
                    if (DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.Panasonic))
                        StreamingSettings = StreamDefinition.Pelco2ndStream;

                    // A source without usable stream settings gets no new profile. Sources can
                    // therefore end up with different profile counts, and AdditionalVideoProfiles
                    // only shows the smallest count.
                    if (StreamingSettings != null)
                    {
                        // The number is the new profile's position counting the standard profile
                        // as 1. A source with one additional profile and a maximum of 4 gets
                        // "3/4".
                        vp.Name = Resource1.Configuration_Stream + " " + (VideoSources[i].VideoProfiles.Count + 2) + "/" + MaxTotalNumberOfStreams;
                        vp.StreamingMode = StreamingSettings.StreamingMode;
                        // Uses the default resolution when it passes the limit, otherwise the
                        // first supported resolution that passes. If none passes, ImageSize is not
                        // assigned here.
                        CameraResolution ImageSize = StreamingSettings.DefaultCameraResolution;
                        if (BaseProfileStandard.CheckResolutionLimit(ImageSize))
                            vp.ImageSize = ImageSize;
                        else
                        {
                            foreach (CameraResolution streamingResolution in StreamingSettings.SupportedCameraResolutions)
                            {
                                if (BaseProfileStandard.CheckResolutionLimit(streamingResolution))
                                {
                                    vp.ImageSize = streamingResolution;
                                    break;
                                }
                            }

                        }
                        vp.Framerate = StreamingSettings.DefaultMilliFPS;
                        vp.Transmission = new Transmission(StreamingSettings.DefaultTransmissionType);
                        vp.RTSPPort = StreamingSettings.RtspSettings.DefaultRtspPort;

                        // A fixed starting bandwidth, used only when the definition lists no
                        // discrete bitrates.
                        vp.BandWidth = 4194304;
                        vp.StreamName = StreamingSettings.FilteredStreamName;

                        if (StreamingSettings.BitrateSettings.SupportedBitrates.Count > 0)
                        {
                            // With a list of discrete bitrates, the last entry is taken.
                            int selectBestFitBitrate = StreamingSettings.BitrateSettings.SupportedBitrates.Count - 1;
                            vp.BandWidth = (int)StreamingSettings.BitrateSettings.SupportedBitrates[selectBestFitBitrate];
                        }
                        else
                        {
                            // The value is clamped to the maximum first and then to the minimum.
                            // If MinBandwidth were above MaxBandwidth, the minimum would win.
                            if (vp.BandWidth > StreamingSettings.BitrateSettings.MaxBandwidth)
                            {
                                vp.BandWidth = StreamingSettings.BitrateSettings.MaxBandwidth;
                            }
                            if (vp.BandWidth < StreamingSettings.BitrateSettings.MinBandwidth)
                            {
                                vp.BandWidth = StreamingSettings.BitrateSettings.MinBandwidth;
                            }
                        }

                        // Variable control is preferred, then constant. If neither is supported,
                        // variable is set anyway.
                        if (StreamingSettings.BitrateSettings.CanVBR)
                        {
                            vp.BandwidthControl = BandwidthControlMode.Variable.Value;
                        }
                        else if (StreamingSettings.BitrateSettings.CanCBR)
                        {
                            vp.BandwidthControl = BandwidthControlMode.Constant.Value;
                        }
                        else
                        {
                            vp.BandwidthControl = BandwidthControlMode.Variable.Value;
                        }


                        // Without supported MPEG profiles, MPEGProfile keeps the value
                        // VideoProfile starts with.
                        if (StreamingSettings.SupportedMPEGProfiles.Count > 0)
                        {
                            vp.MPEGProfile = (int)StreamingSettings.SupportedMPEGProfiles[0];
                        }

                        EditedVideoSources.Add(i, vp);
                    }
                }
                // Each key is a source index, so every profile lands on its own source whatever
                // order the Hashtable returns the keys in. Adding to the Original list as well
                // keeps it the same length, which the index-based restore and delete code depends
                // on.
                foreach (int i in EditedVideoSources.Keys)
                {
                    VideoSources[i].VideoProfiles.Add((VideoProfile)EditedVideoSources[i]);
                    OriginalVideoSources[i].VideoProfiles.Add((VideoProfile)EditedVideoSources[i]);

                }
            }
        }

        /// <summary>
        /// The index is a position in AllVideoProfiles. Index 0 is BaseProfileStandard and is never
        /// deleted, so index 2 removes VideoProfiles[1] from every source and from every original
        /// source.
        /// </summary>
        public void DeleteVideoProfile(int index)
        {
            if (index > 0 && AllVideoProfiles.Count > index
                  && CanChangeNumberOfVideoProfiles)
            {

                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSources[i].VideoProfiles.RemoveAt(index - 1);
                    OriginalVideoSources[i].VideoProfiles.RemoveAt(index - 1);
                }
            }
        }

        /// <summary>
        /// Removes additional profiles until the total fits MaxTotalNumberOfStreams. Each pass
        /// drops the last profile of every source and its original. With a maximum of 3 and four
        /// additional profiles per source, the total is 5, so two passes run. Returns true if at
        /// least one pass ran.
        /// </summary>
        public bool CheckAndDeleteSuperfluousVideoProfiles()
        {
            bool profilesWereDeleted = false;

            // make sure that our current profile count is allowed
            while (AllVideoProfiles.Count > MaxTotalNumberOfStreams
                    && CanChangeNumberOfVideoProfiles)
            {
                // note that this will delete the last video profiles since there always
                // will be at least one video profile (the standard video profile)
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VideoSources[i].VideoProfiles.RemoveAt(VideoSources[i].VideoProfiles.Count - 1);
                    OriginalVideoSources[i].VideoProfiles.RemoveAt(OriginalVideoSources[i].VideoProfiles.Count - 1);
                    profilesWereDeleted = true;
                }
            }

            return profilesWereDeleted;
        }

        /// <summary>
        /// Groups the additional profiles of all sources by position, so entry k holds profile k of
        /// every source. Reading it also renames those profiles in both VideoSources and
        /// OriginalVideoSources.
        /// </summary>
        public List<MultiVideoProfileConfiguration> AdditionalVideoProfiles
        {
            get
            {
                List<MultiVideoProfileConfiguration> videoProfiles = new List<MultiVideoProfileConfiguration>();

                // Get the minimum number of supported profiles
                int count = VideoSources[0].VideoProfiles.Count;
                // Only positions that every source has are returned. Sources with 3, 2 and 4
                // profiles give two groups.
                foreach (VideoSourceEntity vsToCheck in VideoSources)
                {
                    count = Math.Min(count, vsToCheck.VideoProfiles.Count);
                }

                // The name uses currentProfileIndex + 2 because position 0 of AllVideoProfiles is
                // the standard profile. Additional index 0 is therefore shown as stream 2.
                for (int currentProfileIndex = 0; currentProfileIndex < count; currentProfileIndex++)
                {
                    MultiVideoProfileConfiguration videoProfile = new MultiVideoProfileConfiguration();

                    List<VideoProfile> multiVideoProfile = new List<VideoProfile>();
                    List<VideoProfile> originalVideoProfile = new List<VideoProfile>();

                    // loop through each video source
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        // grab the next profile
                        VideoProfile of = vs.VideoProfiles[currentProfileIndex];
                        // give the profile a new name
                        of.Name = Resource1.Configuration_Stream + " " + (currentProfileIndex + 2) + "/" + MaxTotalNumberOfStreams;

                        // add the profile to the collection
                        multiVideoProfile.Add(of);
                    }

                    // Collects the profiles at the same position from the original sources, for
                    // use in restoring.
                    foreach (VideoSourceEntity vs in OriginalVideoSources)
                    {
                        // grab the next profile
                        VideoProfile of = vs.VideoProfiles[currentProfileIndex];
                        // give the profile a new name
                        of.Name = Resource1.Configuration_Stream + " " + (currentProfileIndex + 2) + "/" + MaxTotalNumberOfStreams;

                        // add the profile to the collection
                        originalVideoProfile.Add(of);
                    }
                    // Each group receives the whole device, server and source lists, not only its
                    // own profiles, so it can read and restore every device.
                    videoProfile.VideoProfiles = multiVideoProfile;
                    videoProfile.DeviceDefinitions = DeviceDefinitions;
                    videoProfile.VideoServers = VideoServers;
                    videoProfile.VideoSources = VideoSources;
                    videoProfile.OriginalVideoServers = OriginalVideoServers;
                    videoProfile.OriginalVideoSources = OriginalVideoSources;
                    videoProfile.OriginalVideoProfiles = originalVideoProfile;
                    
                    // add the profile to the collection
                    videoProfiles.Add(videoProfile);
                }

                return videoProfiles;
            }

            set
            {
                // For each group j, source i receives value[j].VideoProfiles[i]. Each group's list
                // must therefore hold one profile per source, in VideoSources order.
                for (int j = 0; j < value.Count; j++)
                {
                    int i = 0;
                    while (i < VideoSources.Count)
                    {
                        // Pads a shorter source with empty profiles until index j exists. Profiles
                        // beyond value.Count are not removed, and the Original lists are not
                        // touched.
                        while (VideoSources[i].VideoProfiles.Count < j + 1)
                        {
                            VideoSources[i].VideoProfiles.Add(new VideoProfile());
                        }
                        VideoSources[i].VideoProfiles[j] = value[j].VideoProfiles[i];
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read: BaseProfileStandard first, then the additional groups.
        /// Its Count is therefore one more than the smallest additional profile count.
        /// </summary>
        public List<MultiVideoProfileConfiguration> AllVideoProfiles
        {
            get
            {
                List<MultiVideoProfileConfiguration> result = new List<MultiVideoProfileConfiguration>(){BaseProfileStandard};
                result.AddRange(AdditionalVideoProfiles);
                return result;
            }
        }
        #endregion

        #region Recording
        /// <summary>
        /// Shows whether standard recordings are exported automatically. Any alarm camera in the
        /// selection makes the setting unavailable.
        /// </summary>
        public MultiConfigEx<bool> AutomaticExportStandardRecording
        {
            get
            {
                // Alarm cameras count as false below. With an alarm camera present, the reference
                // value is false as well.
                bool defaultValueIsAvailable = !IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.AlarmCamera);
                bool value = defaultValueIsAvailable && VideoSources[0].StandardRecording.Export;
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, defaultValueIsAvailable, value);

                int i = 0;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // The first difference from the reference marks the result undefined with a
                    // false value and returns at once.
                    bool currentValue = DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.AlarmCamera) ? false : videoSource.StandardRecording.Export;
                    if (currentValue != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                    i++;
                }

                return result;
            }

            set
            {
                // An unavailable or undefined value changes nothing. An available value either
                // goes to every source or, when ChangeOnMultiConfig is false, is replaced by each
                // source's original value.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.StandardRecording.Export = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.StandardRecording.Export = OriginalVideoSources[i].StandardRecording.Export;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as AutomaticExportStandardRecording, but reads and writes
        /// AlarmRecording.Export.
        /// </summary>
        public MultiConfigEx<bool> AutomaticExportAlarmRecording
        {
            get
            {
                bool defaultValueIsAvailable = !IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.AlarmCamera);
                bool value = defaultValueIsAvailable && VideoSources[0].AlarmRecording.Export;
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, defaultValueIsAvailable, value);

                int i = 0;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    bool currentValue = DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.AlarmCamera) ? false : videoSource.AlarmRecording.Export;
                    if (currentValue != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                    i++;
                }

                return result;
            }

            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmRecording.Export = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.AlarmRecording.Export = OriginalVideoSources[i].AlarmRecording.Export;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the time range entity in the given installation when the ID is positive. If the
        /// ID is zero or negative, or nothing is found, it falls back to the always-active range of
        /// the first server's installation.
        /// </summary>
        private LightweightEntity GetTimeRange(Guid installationID, long id)
        {
            LightweightEntity result = null;
            if (id > 0)
            {
                result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(id);
            }

            if (result == null)
            {
                result = ITimeRange.GetAlwaysAsLightweightEntity(VideoServers[0].InstallationID);
            }

            return result;
        }

        /// <summary>
        /// Resolves every source's export time range in the first server's installation and
        /// compares the ranges by entity ID.
        /// </summary>
        public MultiConfigEx<LightweightEntity> AutomaticExportTimeRange
        {
            get
            {
                LightweightEntity selectedValueOnDevices = GetTimeRange(VideoServers[0].InstallationID, VideoSources[0].ExportTimeRangeID);
                bool valueIsAvailable = !IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.AlarmCamera);
                MultiConfigEx<LightweightEntity> result = new MultiConfigEx<LightweightEntity>(IsMultiConfig, valueIsAvailable, selectedValueOnDevices);

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Two sources with ID 0 both fall back to the always-active range, so they
                    // compare equal.
                    if (GetTimeRange(VideoServers[0].InstallationID, videoSource.ExportTimeRangeID).ID != result.Value.ID)
                    {
                        result.Value = null;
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
                        // Only the ID is stored, so an unavailable or undefined value leaves the
                        // stored IDs unchanged.
                        videoSource.ExportTimeRangeID = value.Value.ID;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.ExportTimeRangeID = OriginalVideoSources[i].ExportTimeRangeID;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// The getter reads only the video overlay flag, but the setter writes both the video and
        /// the image sequence flags.
        /// </summary>
        public MultiConfigEx<bool> AVExportVideoShowTextOverlay
        {
            get
            {
                bool defaultValue = true;
                bool selectedValueOnDevices = VideoSources[0].AlarmExportVideo.ShowTextOverlay;

                // The second argument is true here, in the position the other getters use for
                // availability.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, defaultValue, selectedValueOnDevices);

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmExportVideo.ShowTextOverlay != result.Value)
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
                // Both export types receive the same flag, so after a change they stay in step.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity item in VideoSources)
                    {
                        item.AlarmExportVideo.ShowTextOverlay = value.Value;
                        item.AlarmExportImageSequece.ShowTextOverlay = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.AlarmExportVideo.ShowTextOverlay = OriginalVideoSources[i].AlarmExportVideo.ShowTextOverlay;
                        video.AlarmExportImageSequece.ShowTextOverlay = OriginalVideoSources[i].AlarmExportImageSequece.ShowTextOverlay;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Offers a fixed list of export resolutions plus an "original resolution" entry. That
        /// entry is built with -1 dimensions, and it stands for a stored width and height of -1.
        /// </summary>
        public MultiConfigEx<CameraResolution> AVExportVideoResolution
        {
            get
            {
                string originalResolutionText = Resource1.Configuration_OriginalResolution;

                CameraResolution selectedValueOnDevices = new CameraResolution(VideoSources[0].AlarmExportVideo.Width, VideoSources[0].AlarmExportVideo.Height);
                // A stored size matching the entry's dimensions is swapped for this labelled
                // object, so it compares equal to the matching entry in SupportedValues.
                CameraResolution originalResolution = new CameraResolution(originalResolutionText, originalResolutionText, -1, -1, 25);
                if (selectedValueOnDevices.Width == originalResolution.Width &&
                    selectedValueOnDevices.Height == originalResolution.Height)
                {
                    selectedValueOnDevices = originalResolution;
                }
                MultiConfigEx<CameraResolution> result = new MultiConfigEx<CameraResolution>(IsMultiConfig, true, selectedValueOnDevices);
                // The list runs from 1600x1200 down to 320x240, and the original-resolution entry
                // is last.
                result.SupportedValues = new List<CameraResolution>();
                result.SupportedValues.Add(new CameraResolution(1600, 1200));
                result.SupportedValues.Add(new CameraResolution(1024, 768));
                result.SupportedValues.Add(new CameraResolution(800, 600));
                result.SupportedValues.Add(new CameraResolution(640, 480));
                result.SupportedValues.Add(new CameraResolution(400, 300));
                result.SupportedValues.Add(new CameraResolution(320, 240));
                result.SupportedValues.Add(new CameraResolution(originalResolutionText, originalResolutionText, -1, -1, 25));
                

                // Each source is normalised the same way before the comparison. The first mismatch
                // clears Value, marks it undefined and returns.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    selectedValueOnDevices = new CameraResolution(videoSource.AlarmExportVideo.Width, videoSource.AlarmExportVideo.Height);
                    if (selectedValueOnDevices.Width == originalResolution.Width &&
                         selectedValueOnDevices.Height == originalResolution.Height)
                    {
                        selectedValueOnDevices = originalResolution;
                    }
                    if (!selectedValueOnDevices.Equals(result.Value))
                    {
                        result.Value = null;
                        result.IsUndefined = true;
                        return result;
                    }
                }

                return result;
            }

            set
            {
                // Whatever dimensions the chosen entry holds are written to both the video and the
                // image sequence exports. Choosing the original entry writes its -1 dimensions.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.Width = value.Value.Width;
                        videoSource.AlarmExportVideo.Height = value.Value.Height;
                        videoSource.AlarmExportImageSequece.Width = value.Value.Width;
                        videoSource.AlarmExportImageSequece.Height = value.Value.Height;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.AlarmExportVideo.Width = OriginalVideoSources[i].AlarmExportVideo.Width;
                        video.AlarmExportVideo.Height = OriginalVideoSources[i].AlarmExportVideo.Height;
                        video.AlarmExportImageSequece.Width = OriginalVideoSources[i].AlarmExportImageSequece.Width;
                        video.AlarmExportImageSequece.Height = OriginalVideoSources[i].AlarmExportImageSequece.Height;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// True when a source has a concrete export size, and false when width or height is -1,
        /// which means original resolution.
        /// </summary>
        public MultiConfigEx<bool> AVExportVideoReduceResolution
        {
            get
            {
                // Both dimensions must differ from -1 for the value to be true.
                bool selectedValueOnDevices = VideoSources[0].AlarmExportVideo.Width != -1 && VideoSources[0].AlarmExportVideo.Height != -1;

                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, true, selectedValueOnDevices);

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    selectedValueOnDevices = videoSource.AlarmExportVideo.Width != -1 && videoSource.AlarmExportVideo.Height != -1;

                    if (selectedValueOnDevices != result.Value)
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
                        // Only false has an effect here: it writes -1 to all four dimensions. True
                        // leaves the stored sizes as they are.
                        if (!value.Value)
                        {
                            videoSource.AlarmExportVideo.Width = -1;
                            videoSource.AlarmExportVideo.Height = -1;
                            videoSource.AlarmExportImageSequece.Width = -1;
                            videoSource.AlarmExportImageSequece.Height = -1;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.AlarmExportVideo.Width = OriginalVideoSources[i].AlarmExportVideo.Width;
                        video.AlarmExportVideo.Height = OriginalVideoSources[i].AlarmExportVideo.Height;
                        video.AlarmExportImageSequece.Width = OriginalVideoSources[i].AlarmExportImageSequece.Width;
                        video.AlarmExportImageSequece.Height = OriginalVideoSources[i].AlarmExportImageSequece.Height;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Maximum export duration in milliseconds, from 1 second up to 5 minutes. It is only
        /// available while AVExportVideoLimitDuration's value is true.
        /// </summary>
        public MultiConfigEx<long> AVExportVideoMaximumDuration
        {
            get
            {
                // AVExportVideoLimitDuration's value is used as this setting's availability.
                MultiConfigEx<bool> avExportVideoLimitDuration = this.AVExportVideoLimitDuration;

                long selectedValueOnDevices = VideoSources[0].AlarmExportVideo.MaximumDuration;
                MultiConfigEx<long> result = new MultiConfigEx<long>(IsMultiConfig, avExportVideoLimitDuration.Value, selectedValueOnDevices);
                result.MaxValue = 5 * 60 * 1000; // 5 minutes
                result.MinValue = 1 * 1000; // 1 second

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    selectedValueOnDevices = videoSource.AlarmExportVideo.MaximumDuration;
                    if (selectedValueOnDevices != result.Value)
                    {
                        // On a mismatch the value becomes the minimum, 1000 ms, and is marked
                        // undefined.
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                        return result;
                    }
                }

                // A stored value of 0 or anything below 1000 ms is shown as 1000 ms. The stored
                // value itself is not changed.
                if (result.Value < result.MinValue)
                {
                    result.Value = result.MinValue;
                }

                // Receives the property name together with the finished result.
                CheckBounds("AVExportVideoMaximumDuration",result);

                return result;
            }

            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The same duration goes to both the video and the image sequence exports.
                        videoSource.AlarmExportVideo.MaximumDuration = value.Value;
                        videoSource.AlarmExportImageSequece.MaximumDuration = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity video in VideoSources)
                    {
                        video.AlarmExportVideo.MaximumDuration = OriginalVideoSources[i].AlarmExportVideo.MaximumDuration;
                        video.AlarmExportImageSequece.MaximumDuration = OriginalVideoSources[i].AlarmExportImageSequece.MaximumDuration;
                        i++;
                    }
                }
            }
        }
        #endregion
    }
}
