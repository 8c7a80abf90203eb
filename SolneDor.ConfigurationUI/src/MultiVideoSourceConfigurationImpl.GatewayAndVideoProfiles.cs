/*
 * Builds the multi-source configuration values for data aging, gateway settings, video stream
 * profiles and automatic export across a set of video sources. Each getter folds the sources into
 * one MultiConfigEx value, which is marked undefined when the sources disagree. Each setter either
 * writes the new value to every source or copies the value back from OriginalVideoSources by
 * position. Stream profiles are grouped by position into MultiVideoProfileConfiguration objects,
 * with the standard base stream counted as stream 1. AddVideoProfile, DeleteVideoProfile and
 * CheckAndDeleteSuperfluousVideoProfiles change each source's additional profile list and its
 * original in step, so all sources keep the same number of streams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Implements a configuration of a multi videosource configuration
    /// </summary>
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        /// <summary>
        /// Gets/Sets the multi config value for the data aging framerate
        /// </summary>
        /// <value></value>
        public MultiConfigEx<int> DataAgingFramerate
        {
            get
            {
                bool mdActive = DataAgingAlarmEnabled.Value || DataAgingStandardEnabled.Value;
                mdActive = DataAgingAlarmEnabled.IsAvailable || DataAgingStandardEnabled.IsAvailable;
                // The availability passed in is whether either data-aging enabled flag is
                // available. The first source's framerate seeds the value, so at least one video
                // source is expected.
                MultiConfigEx<int> result = new MultiConfigEx<int>(this.IsMultiConfig, mdActive, (int)VideoSources[0].DataAging.Framerate);
                result.MinValue = 1;
                result.MaxValue = 100000;
                // Every source is compared with the seed, and the first mismatch ends the scan.
                // For example, framerates 25, 25 and 30 fail at the third source and return
                // placeholder value 1 marked undefined. That early return skips CheckBounds.
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    if (vsc.DataAging.Framerate != result.Value)
                    {
                        result.Value = 1;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                CheckBounds("DataAgingFramerate", result);
                return result;
            }
            set
            {
                // An unavailable or undefined value changes nothing. ChangeOnMultiConfig chooses
                // between writing the one value to every source and restoring each source from its
                // original.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.DataAging.Framerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Sources and originals are paired by position, so OriginalVideoSources must
                    // be in the same order and hold at least as many entries as VideoSources.
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.DataAging.Framerate = OriginalVideoSources[i].DataAging.Framerate;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the multi config value for the data aging threshold
        /// </summary>
        /// <value></value>
        public MultiConfigEx<long> DataAgingThreshold
        {
            get
            {
                bool mdActive = DataAgingAlarmEnabled.Value || DataAgingStandardEnabled.Value;
                mdActive = DataAgingAlarmEnabled.IsAvailable || DataAgingStandardEnabled.IsAvailable;
                // Follows the same pattern as DataAgingFramerate, but the threshold is a long
                // bounded to 1 through int.MaxValue, and 1 is the placeholder on mismatch.
                MultiConfigEx<long> result = new MultiConfigEx<long>(this.IsMultiConfig, mdActive, VideoSources[0].DataAging.Threshold);
                result.MinValue = 1;
                result.MaxValue = int.MaxValue;
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    if (vsc.DataAging.Threshold != result.Value)
                    {
                        result.Value = 1;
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
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.DataAging.Threshold = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.DataAging.Threshold = OriginalVideoSources[i].DataAging.Threshold;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the multi config value of the entity ID
        /// </summary>
        /// <value></value>
        public MultiConfigEx<long> EntityID
        {
            get
            {
                // With exactly one source, its ID is returned as a defined, available value.
                MultiConfigEx<long> result = new MultiConfigEx<long>(this.IsMultiConfig, true, VideoSources[0].ID);
                // A single ID can't stand for several sources, so with more than one the result is
                // marked unavailable and undefined and carries -1.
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
        /// Gets/Sets the multi config value for gateway enabling
        /// </summary>
        /// <value></value>
        public MultiConfigEx<bool> GatewayEnabled
        {
            get
            {
                // Always available. Any disagreement between sources yields false marked
                // undefined.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoSources[0].Gateway.Enabled);
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    if (vsc.Gateway.Enabled != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                return result;
            }
            // Writes the flag to every source or restores each one from its original by position,
            // using the same rules as the other setters.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.Gateway.Enabled = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.Gateway.Enabled = OriginalVideoSources[i].Gateway.Enabled;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the multi config value for the gateway port
        /// </summary>
        /// <value></value>
        public MultiConfigEx<int> GatewayPort
        {
            get
            {
                // Ports are limited to 1 through 65535. A mismatch between sources reports
                // MinValue, which is 1, as the undefined placeholder.
                MultiConfigEx<int> result = new MultiConfigEx<int>(this.IsMultiConfig, true, VideoSources[0].Gateway.Port);
                result.MinValue = 1;
                result.MaxValue = 65535;
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    if (vsc.Gateway.Port != result.Value)
                    {
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                        return result;
                    }
                }
                CheckBounds("GatewayPort", result);
                return result;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.Gateway.Port = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.Gateway.Port = OriginalVideoSources[i].Gateway.Port;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the multi video profile for the alarm recording base stream
        /// </summary>
        /// <value></value>
        public MultiVideoProfileConfiguration BaseProfileAlarm
        {
            get
            {
                // The result carries this configuration's device definitions, servers and sources
                // along with the alarm base profiles, so the profile configuration can work with
                // the same device context.
                MultiVideoProfileConfiguration result = new MultiVideoProfileConfiguration();
                result.DeviceDefinitions = this.DeviceDefinitions;
                result.VideoServers = this.VideoServers;
                result.VideoSources = this.VideoSources;
                result.OriginalVideoServers = this.OriginalVideoServers;
                result.OriginalVideoSources = this.OriginalVideoSources;

                List<VideoProfile> profiles = new List<VideoProfile>();
                List<VideoProfile> originalProfiles = new List<VideoProfile>();

                // The lists are filled in source order, so VideoProfiles[i] belongs to
                // VideoSources[i]. The setter relies on this ordering.
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    profiles.Add(vsc.BaseProfileAlarm);
                }
                foreach (VideoSourceEntity vsc in this.OriginalVideoSources)
                {
                    originalProfiles.Add(vsc.BaseProfileAlarm);
                }
                result.VideoProfiles = profiles;
                result.OriginalVideoProfiles = originalProfiles;

                return result;
            }
            set
            {
                // A profile count that doesn't match the source count is logged and ignored, so no
                // source is changed.
                if (VideoSources.Count != value.VideoProfiles.Count)
                {
                    Log.Error("BaseProfileAlarm.Set", "Number of VideoSources does not match the Number of provided VideoProfiles");
                    return;
                }
                // Profiles are assigned back by position. OriginalVideoSources is not touched
                // here.
                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VideoSources[i].BaseProfileAlarm = value.VideoProfiles[i];
                }
            }
        }

        /// <summary>
        /// Gets/Sets the multi video profile for the standard recording base stream
        /// </summary>
        /// <value></value>
        public MultiVideoProfileConfiguration BaseProfileStandard
        {
            get
            {
                MultiVideoProfileConfiguration result = new MultiVideoProfileConfiguration();
                result.DeviceDefinitions = this.DeviceDefinitions;
                result.VideoServers = this.VideoServers;
                result.VideoSources = this.VideoSources;
                result.OriginalVideoServers = this.OriginalVideoServers;
                result.OriginalVideoSources = this.OriginalVideoSources;

                List<VideoProfile> profiles = new List<VideoProfile>();
                List<VideoProfile> originalProfiles = new List<VideoProfile>();

                // Each standard base profile is labelled as stream 1 of the current maximum, for
                // example "… 1/3". MaxTotalNumberOfStreams is evaluated again for every source,
                // and each evaluation walks all servers and sources.
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    VideoProfile profile = vsc.BaseProfileStandard;
                    profile.Name = Resource1.Configuration_Stream + " 1/" + MaxTotalNumberOfStreams.ToString();
                    profiles.Add(profile);
                }
                // The original profiles get the same label so that current and original entries
                // can be compared by name.
                foreach (VideoSourceEntity vsc in this.OriginalVideoSources)
                {
                    VideoProfile profile = vsc.BaseProfileStandard;
                    profile.Name = Resource1.Configuration_Stream + " 1/" + MaxTotalNumberOfStreams.ToString();
                    originalProfiles.Add(profile);
                }

                result.VideoProfiles = profiles;
                result.OriginalVideoProfiles = originalProfiles;

                return result;
            }
            set
            {
                // As with BaseProfileAlarm, the profile count must equal the source count,
                // otherwise the error is logged and nothing changes.
                if (VideoSources.Count != value.VideoProfiles.Count)
                {
                    Log.Error("BaseProfileStandard.Set", "Number of VideoSources does not match the Number of provided VideoProfiles");
                    return;
                }
                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VideoSources[i].BaseProfileStandard = value.VideoProfiles[i];
                }
            }
        }

        /// <summary>
        /// Gets the maximum number of video streams for this configuration
        /// </summary>
        public int MaxTotalNumberOfStreams
        {
            get
            {
                // Starts from the smallest stream maximum among the selected capture modes of all
                // servers. captureModeList[0] requires at least one video server.
                List<CaptureModeDefinition> captureModeList = GetSelectedCaptureModes();
                int maximumNumberOfStreams = captureModeList[0].MaxTotalNumberOfStreams;
                foreach (CaptureModeDefinition captureModeDefinition in captureModeList)
                {
                    maximumNumberOfStreams = Math.Min(maximumNumberOfStreams, captureModeDefinition.MaxTotalNumberOfStreams);
                }

                // if the video sources have different numbers of streams, return the smallest current number
                int maximumNumberOfStreamsAvailable = this.VideoSources[0].VideoProfiles.Count + 1;
                bool maximumNumberOfStreamsDifferent = false;
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    if (maximumNumberOfStreamsAvailable != (vsc.VideoProfiles.Count + 1))
                    {
                        maximumNumberOfStreamsDifferent = true;
                    }
                    maximumNumberOfStreamsAvailable = Math.Min(maximumNumberOfStreamsAvailable, vsc.VideoProfiles.Count + 1);
                    // int.MaxValue means an image size sets no stream limit. Any smaller
                    // StreamLimit on the alarm, standard or additional image sizes lowers the cap.
                    if (vsc.AlarmRecording.ImageSize.StreamLimit < int.MaxValue)
                    {
                        maximumNumberOfStreams = Math.Min(vsc.AlarmRecording.ImageSize.StreamLimit, maximumNumberOfStreams);
                    }
                    if (vsc.StandardRecording.ImageSize.StreamLimit < int.MaxValue)
                    {
                        maximumNumberOfStreams = Math.Min(vsc.StandardRecording.ImageSize.StreamLimit, maximumNumberOfStreams);
                    }
                    foreach (VideoProfile vp in vsc.VideoProfiles)
                    {
                        if (vp.ImageSize.StreamLimit < int.MaxValue)
                        {
                            maximumNumberOfStreams = Math.Min(vp.ImageSize.StreamLimit, maximumNumberOfStreams);
                        }
                    }
                }
                // When sources have different stream counts, the smallest current count is
                // returned instead of the device cap. For example, capture modes allow 4 and 3,
                // source A has 2 additional profiles and source B has 1. The counts 3 and 2
                // differ, so the result is 2 rather than 3.
                if (maximumNumberOfStreamsDifferent)
                {
                    return maximumNumberOfStreamsAvailable;
                }
                return maximumNumberOfStreams;
            }
        }

        /// <summary>
        /// Retrieves true if the number of video profiles can be changed
        /// </summary>
        public bool CanChangeNumberOfVideoProfiles
        {
            get
            {
                // No change is allowed while a query is running, or when the sources hold
                // different numbers of additional profiles. Adding, deleting and trimming profiles
                // all stop on this check.
                if (this.IsQueryInProgress)
                {
                    return false;
                }
                int numberOfVideoprofiles = this.VideoSources[0].VideoProfiles.Count;
                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VideoSourceEntity vsc = this.VideoSources[i];
                    if (numberOfVideoprofiles != vsc.VideoProfiles.Count)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the maximum number of hardware motion detection inputs of this configuration
        /// </summary>
        public int NoOfHwmdInputs
        {
            get
            {
                // Builds the full standard base profile configuration on each call and returns its
                // common hardware motion detection input count.
                return this.BaseProfileStandard.NoOfCommonHwmdInputs;
            }
        }

        #region MultiVideoProfileConfigurations

        /// <summary>
        /// Returns one capture mode per video server, in server order. Each server is paired with
        /// the DeviceDefinitions entry at the same index, so DeviceDefinitions must have at least
        /// as many entries as VideoServers.
        /// </summary>
        private List<CaptureModeDefinition> GetSelectedCaptureModes()
        {
            List<CaptureModeDefinition> result = new List<CaptureModeDefinition>();
            for (int i = 0; i < this.VideoServers.Count; i++)
            {
                VideoServerEntity vsc = this.VideoServers[i];
                DeviceDefinition devDef = this.DeviceDefinitions[i];
                CaptureModeDefinition captureModeDefinition = GetSelectedCaptureMode(vsc, devDef);
                result.Add(captureModeDefinition);
            }
            return result;
        }

        /// <summary>
        /// Add a new video profile if possible
        /// </summary>
        public void AddVideoProfile()
        {
            // captureModeList is indexed below by video source index, so servers, device
            // definitions and sources are expected to line up by position.
            List<CaptureModeDefinition> captureModeList = this.GetSelectedCaptureModes();
            // default stream definition is only possible, if this resolution and fps can be handled by all devices - otherwise dynamically check for a supported resolution
            Hashtable videoProfilesToAdd = new Hashtable();
            // AllVideoProfiles.Count is the current stream total, base stream included. A profile
            // is added only below the maximum and only while all sources hold equal profile
            // counts.
            if (this.AllVideoProfiles.Count < this.MaxTotalNumberOfStreams && this.CanChangeNumberOfVideoProfiles)
            {
                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    VideoProfile profileToAdd = new VideoProfile();
                    StreamDefinition choosenStreamDefinition = null;
                    //check if limits can be kept with default stream definition
                    if (this.BaseProfileStandard.CheckStreamLimit(captureModeList[i].DefaultStreamDefinition))
                    {
                        choosenStreamDefinition = captureModeList[i].DefaultStreamDefinition;
                    }
                    //else search for a supported stream definition where limits are kept
                    else
                    {
                        // Otherwise the first multi-streaming definition that passes the same
                        // check is taken. If none passes, choosenStreamDefinition stays null and
                        // this source gets no new profile.
                        foreach (StreamDefinition streamDef in captureModeList[i].MultiStreamingDefinitions)
                        {
                            if (this.BaseProfileStandard.CheckStreamLimit(streamDef))
                            {
                                choosenStreamDefinition = streamDef;
                                break;
                            }
                        }
                    }

                    //if video source is a Pelco camera, use only second Stream
                    if (this.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.Pelco))
                    {
                        choosenStreamDefinition = StreamDefinition.Pelco2ndStream;
                    }

                    if (choosenStreamDefinition != null)
                    {
                        // The base stream is number 1, so a source with n additional profiles gets
                        // stream n+2. For example, one existing additional profile with a maximum
                        // of 4 gives "… 3/4".
                        profileToAdd.Name = Resource1.Configuration_Stream + " " + (this.VideoSources[i].VideoProfiles.Count + 2).ToString() + "/" + MaxTotalNumberOfStreams.ToString();
                        profileToAdd.StreamingMode = choosenStreamDefinition.StreamingMode;

                        //check if limits can be kept with default resolution and fps
                        if (this.BaseProfileStandard.CheckResolutionLimit(choosenStreamDefinition.DefaultCameraResolution))
                        {
                            profileToAdd.ImageSize = choosenStreamDefinition.DefaultCameraResolution;
                        }
                        //else search for a supported resolution where limits are kept
                        else
                        {
                            foreach (CameraResolution res in choosenStreamDefinition.SupportedCameraResolutions)
                            {
                                if (this.BaseProfileStandard.CheckResolutionLimit(res))
                                {
                                    profileToAdd.ImageSize = res;
                                    break;
                                }
                            }
                        }


                        profileToAdd.Framerate = choosenStreamDefinition.DefaultMilliFPS;
                        profileToAdd.Transmission = new Transmission(choosenStreamDefinition.DefaultTransmissionType);
                        profileToAdd.RTSPPort = choosenStreamDefinition.RtspSettings.DefaultRtspPort;
                        // Starting bandwidth of 4194304 before the bitrate rules below adjust it.
                        profileToAdd.BandWidth = 4194304;
                        profileToAdd.StreamName = choosenStreamDefinition.FilteredStreamName;

                        // With a fixed list of supported bitrates, the last entry is taken and the
                        // range clamp is not applied.
                        if (choosenStreamDefinition.BitrateSettings.SupportedBitrates.Count > 0)
                        {
                            int indexOfSupportedBitrate = choosenStreamDefinition.BitrateSettings.SupportedBitrates.Count - 1;
                            profileToAdd.BandWidth = choosenStreamDefinition.BitrateSettings.SupportedBitrates[indexOfSupportedBitrate];
                        }
                        else
                        {
                            // Otherwise the start value is clamped into the min and max bandwidth.
                            // The minimum is applied last, so it wins if the minimum exceeds the
                            // maximum.
                            if (profileToAdd.BandWidth > choosenStreamDefinition.BitrateSettings.MaxBandwidth)
                            {
                                profileToAdd.BandWidth = choosenStreamDefinition.BitrateSettings.MaxBandwidth;
                            }
                            if (profileToAdd.BandWidth < choosenStreamDefinition.BitrateSettings.MinBandwidth)
                            {
                                profileToAdd.BandWidth = choosenStreamDefinition.BitrateSettings.MinBandwidth;
                            }
                        }

                        // Variable bitrate is preferred, constant is used only when variable is
                        // unsupported, and variable is the fallback when neither is flagged.
                        if (choosenStreamDefinition.BitrateSettings.CanVBR)
                        {
                            profileToAdd.BandwidthControl = BandwidthControlMode.Variable.Value;
                        }
                        else if (choosenStreamDefinition.BitrateSettings.CanCBR)
                        {
                            profileToAdd.BandwidthControl = BandwidthControlMode.Constant.Value;
                        }
                        else
                        {
                            profileToAdd.BandwidthControl = BandwidthControlMode.Variable.Value;
                        }
                        // The first supported MPEG profile is used. With an empty list,
                        // MPEGProfile keeps its default.
                        if (choosenStreamDefinition.SupportedMPEGProfiles.Count > 0)
                        {
                            profileToAdd.MPEGProfile = (int)choosenStreamDefinition.SupportedMPEGProfiles[0];
                        }

                        // New profiles are only collected here, keyed by source index. Adding them
                        // inside the loop would change per-source profile counts mid-loop, so
                        // later names and MaxTotalNumberOfStreams would use different counts.
                        videoProfilesToAdd.Add(i, profileToAdd);
                    }
                }

                // The same profile object from the table goes into both the current and the
                // original list of each source, which keeps their counts equal. Sources skipped
                // above get nothing.
                foreach (int i in videoProfilesToAdd.Keys)
                {
                    this.VideoSources[i].VideoProfiles.Add((VideoProfile)videoProfilesToAdd[i]);
                    this.OriginalVideoSources[i].VideoProfiles.Add((VideoProfile)videoProfilesToAdd[i]);
                }
            }
        }

        /// <summary>
        /// Deletes a video profile from all video sources if possible
        /// </summary>
        /// <param name="index">the index [1,..] of the video profile</param>
        public void DeleteVideoProfile(int index)
        {
            // The index counts streams with the base stream at 0, so 0 is refused and the base
            // stream can't be deleted. It must also be below the stream total, and all sources
            // must hold equal counts.
            if (index > 0 && this.AllVideoProfiles.Count > index && this.CanChangeNumberOfVideoProfiles)
            {
                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    // Stream index k is additional profile k-1. For example, with streams [base,
                    // p1, p2], index 2 removes p2 at position 1. Current and original lists are
                    // changed together so they stay aligned.
                    this.VideoSources[i].VideoProfiles.RemoveAt(index - 1);
                    this.OriginalVideoSources[i].VideoProfiles.RemoveAt(index - 1);
                }
            }
        }

        /// <summary>
        /// Removes video profiles if the current value is greater than the maximum
        /// </summary>
        /// <returns>true if superfluous video profiles are/have been deleted</returns>
        public bool CheckAndDeleteSuperfluousVideoProfiles()
        {
            bool superfluousVideoProfilesWhereDeleted = false;
            // The condition is checked again after each pass because the maximum can rise once
            // profiles with a lower StreamLimit are gone. For example, a maximum of 2 with 4
            // streams takes two passes. The loop also stops if profile counts diverge or a query
            // starts.
            while (this.AllVideoProfiles.Count > this.MaxTotalNumberOfStreams && this.CanChangeNumberOfVideoProfiles)
            {
                for (int i = 0; i < this.VideoSources.Count; i++)
                {
                    // The last additional profile is removed from every source and from its
                    // original, which keeps all lists the same length.
                    this.VideoSources[i].VideoProfiles.RemoveAt(this.VideoSources[i].VideoProfiles.Count - 1);
                    this.OriginalVideoSources[i].VideoProfiles.RemoveAt(this.OriginalVideoSources[i].VideoProfiles.Count - 1);
                    superfluousVideoProfilesWhereDeleted = true;
                }
            }
            return superfluousVideoProfilesWhereDeleted;
        }

        /// <summary>
        /// Gets/Sets the multi video profile for one of the additonal video streams
        /// </summary>
        /// <value></value>
        public List<MultiVideoProfileConfiguration> AdditionalVideoProfiles
        {
            get
            {
                List<MultiVideoProfileConfiguration> result = new List<MultiVideoProfileConfiguration>();

                // Only positions present in every source are grouped, so the entry count is the
                // smallest additional profile count among the sources.
                int numberOfVideoprofiles = this.VideoSources[0].VideoProfiles.Count;
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    numberOfVideoprofiles = System.Math.Min(numberOfVideoprofiles, vsc.VideoProfiles.Count);
                }

                // Entry i collects profile i of each source in source order and names it as stream
                // i+2. The originals are read at the same index, so they must hold at least as
                // many profiles.
                for (int i = 0; i < numberOfVideoprofiles; i++)
                {
                    MultiVideoProfileConfiguration multiVideoProfile = new MultiVideoProfileConfiguration();
                    List<VideoProfile> videoProfiles = new List<VideoProfile>();
                    List<VideoProfile> originalProfiles = new List<VideoProfile>();

                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        VideoProfile profile = vsc.VideoProfiles[i];
                        profile.Name = Resource1.Configuration_Stream + " " + (i + 2).ToString() + "/" + MaxTotalNumberOfStreams.ToString();
                        videoProfiles.Add(profile);
                    }
                    foreach (VideoSourceEntity vsc in this.OriginalVideoSources)
                    {
                        VideoProfile profile = vsc.VideoProfiles[i];
                        profile.Name = Resource1.Configuration_Stream + " " + (i + 2).ToString() + "/" + MaxTotalNumberOfStreams.ToString();
                        originalProfiles.Add(profile);
                    }

                    multiVideoProfile.VideoProfiles = videoProfiles;
                    multiVideoProfile.DeviceDefinitions = this.DeviceDefinitions;
                    multiVideoProfile.VideoServers = this.VideoServers;
                    multiVideoProfile.VideoSources = this.VideoSources;
                    multiVideoProfile.OriginalVideoServers = this.OriginalVideoServers;
                    multiVideoProfile.OriginalVideoSources = this.OriginalVideoSources;
                    multiVideoProfile.OriginalVideoProfiles = originalProfiles;

                    result.Add(multiVideoProfile);
                }
                return result;
            }
            set
            {
                // value[i].VideoProfiles[j] is written to source j at position i, so each entry
                // must list at least as many profiles as there are sources.
                for (int i = 0; i < value.Count; i++)
                {
                    for (int j = 0; j < this.VideoSources.Count; j++)
                    {
                        // Short lists are padded with new default profiles until position i
                        // exists. This setter never shrinks a list and never touches
                        // OriginalVideoSources.
                        while (this.VideoSources[j].VideoProfiles.Count < (i + 1))
                        {
                            this.VideoSources[j].VideoProfiles.Add(new VideoProfile());
                        }
                        this.VideoSources[j].VideoProfiles[i] = value[i].VideoProfiles[j];
                    }
                }
            }
        }

        /// <summary>
        /// Gets the multi video profiles
        /// </summary>
        public List<MultiVideoProfileConfiguration> AllVideoProfiles
        {
            get
            {
                // The standard base stream comes first and the additional streams follow in order.
                // That makes Count equal to one plus the smallest additional profile count, which
                // the add, delete and trim methods use as the stream total.
                List<MultiVideoProfileConfiguration> result = new List<MultiVideoProfileConfiguration>() { this.BaseProfileStandard };
                result.AddRange(this.AdditionalVideoProfiles);
                return result;
            }
        }

        #endregion

        #region automatic export

        /// <summary>
        /// Gets/Sets the multi config value for the automatic export of the standard recording
        /// </summary>
        public MultiConfigEx<bool> AutomaticExportStandardRecording
        {
            get
            {
                // Export is offered only if no device is in the Pelco or Sony groups. When any is,
                // the seed value is false.
                bool mdActive = !this.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.Pelco | DeviceGroups.Sony);
                bool mdValue = mdActive ? VideoSources[0].StandardRecording.Export : false;
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(this.IsMultiConfig, mdActive, mdValue);
                int i = 0;
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    // Devices in those groups count as false whatever is stored.
                    // DeviceDefinitions[i] is paired with the i-th source, so the lists must line
                    // up. For example, one Pelco device and another source with export on gives a
                    // mismatch and an undefined result.
                    bool vsExport = this.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.Pelco | DeviceGroups.Sony) ? false : vsc.StandardRecording.Export;
                    if (vsExport != result.Value)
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
                // The setter writes to every source, whatever device group it belongs to.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.StandardRecording.Export = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.StandardRecording.Export = OriginalVideoSources[i].StandardRecording.Export;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the multi config value for the automatic export of the alarm recording
        /// </summary>
        public MultiConfigEx<bool> AutomaticExportAlarmRecording
        {
            get
            {
                // Uses the same rules as the standard-recording export, applied to the alarm
                // recording's export flag.
                bool mdActive = !this.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.Pelco | DeviceGroups.Sony);
                bool mdValue = mdActive ? VideoSources[0].AlarmRecording.Export : false;
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(this.IsMultiConfig, mdActive, mdValue);
                int i = 0;
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    bool vsExport = this.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.Pelco | DeviceGroups.Sony) ? false : vsc.AlarmRecording.Export;
                    if (vsExport != result.Value)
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
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.AlarmRecording.Export = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.AlarmRecording.Export = OriginalVideoSources[i].AlarmRecording.Export;
                        i++;
                    }
                }
            }
        }

        private LightweightEntity GetTimeRange(Guid installationID, long id)
        {
            LightweightEntity result = null;
            // An ID of 0 or less skips the lookup. An ID of 0 or less, or a failed lookup, falls
            // back to the "always" time range of the first server's installation.
            if (id > 0)
            {
                result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(id);
            }
            if (result == null)
            {
                result = ITimeRange.GetAlwaysAsLightweightEntity(this.VideoServers[0].InstallationID);
            }
            return result;
        }

        /// <summary>
        /// Gets/Sets the multi config value for the automatic export time range
        /// </summary>
        public MultiConfigEx<LightweightEntity> AutomaticExportTimeRange
        {
            get
            {
                // Each source's stored ID is resolved to an entity, and entities are compared by
                // ID. Unknown or unset IDs all resolve to the "always" range and so compare as
                // equal.
                LightweightEntity standardEntity = GetTimeRange(this.VideoServers[0].InstallationID, VideoSources[0].ExportTimeRangeID);
                bool mdActive = !this.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.Pelco | DeviceGroups.Sony);
                MultiConfigEx<LightweightEntity> result = new MultiConfigEx<LightweightEntity>(this.IsMultiConfig, mdActive, standardEntity);
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    // Every source triggers its own lookup through GetTimeRange. On the first
                    // differing ID the value becomes null and is marked undefined.
                    if (GetTimeRange(this.VideoServers[0].InstallationID, vsc.ExportTimeRangeID).ID != result.Value.ID)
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
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        // Only the entity's ID is stored, so an available, defined value must
                        // carry a non-null entity.
                        vsc.ExportTimeRangeID = value.Value.ID;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.ExportTimeRangeID = OriginalVideoSources[i].ExportTimeRangeID;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets whether or not to export the image sequence on alarm export as video
        /// with a text overlay of the name of the alarm and the timestamp.
        /// </summary>
        public MultiConfigEx<bool> AVExportVideoShowTextOverlay
        {
            get
            {
                // Only the video export flag is read. The setter keeps the image sequence flag in
                // step with it.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoSources[0].AlarmExportVideo.ShowTextOverlay);
                foreach (VideoSourceEntity vsc in this.VideoSources)
                {
                    if (vsc.AlarmExportVideo.ShowTextOverlay != result.Value)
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
                    // Both the video and the image sequence overlay flags get the same value, so
                    // reading the video flag alone reflects both.
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.AlarmExportVideo.ShowTextOverlay = value.Value;
                        vsc.AlarmExportImageSequece.ShowTextOverlay = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Each flag is restored from its own original value by position, so the two
                    // flags can differ again after a restore.
                    int i = 0;
                    foreach (VideoSourceEntity vsc in this.VideoSources)
                    {
                        vsc.AlarmExportVideo.ShowTextOverlay = OriginalVideoSources[i].AlarmExportVideo.ShowTextOverlay;
                        vsc.AlarmExportImageSequece.ShowTextOverlay = OriginalVideoSources[i].AlarmExportImageSequece.ShowTextOverlay;
                        i++;
                    }
                }
            }
        }

        #endregion
    }
}
