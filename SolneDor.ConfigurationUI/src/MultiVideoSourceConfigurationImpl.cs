using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.Base;
using System.Linq;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Holds configuration data of one or more VideoSources.
    /// </summary>
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        /// Cache-Member for contains or not this is NULL.
        //always access it via AffectedBranchIDs
        private List<long> AffectedBranchIDsCache = null;

        // Caching the EntityAgent of the Video Server for the configuration.
        private IEntityAgent ConfigModeEntityAgentProperty;

        /// <summary>
        /// A list of InstallationIDs that are affected by the configuration.
        /// </summary>
        public List<Guid> AffectedInstallationIDs
        {
            get
            {
                // Rebuilt on every read, unlike AffectedBranchIDs, so a change to VideoServers is
                // always reflected.
                List<Guid> result = new List<Guid>();

                // more entities in different installations can be edited
                foreach (VideoServerEntity videoservice in VideoServers)
                {
                    Guid tempGuid = videoservice.InstallationID;

                    // Servers in the same installation collapse to one entry, so two cameras on
                    // one installation yield a single Guid; the order follows the first occurrence
                    // in VideoServers.
                    if (!result.Contains(tempGuid))
                    {
                        result.Add(tempGuid);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// If only one installation is affected by this configuration,
        /// then this property indicates it -- otherwise it is Guid.Empty.
        /// </summary>
        public Guid SingleInstallationID
        {
            get
            {
                List<Guid> affectedInstallationIDs = AffectedInstallationIDs;
                // An empty list and a list with two or more installations both give Guid.Empty, so
                // callers cannot tell "none" from "several" by this value.
                return affectedInstallationIDs.Count == 1 ? affectedInstallationIDs[0] : Guid.Empty;
            }
        }

        /// <summary>
        /// A list of branches that are affected by the configuration.
        /// </summary>
        public List<long> AffectedBranchIDs
        {
            get
            {
                //if we have a cache -> return the cache.
                if (AffectedBranchIDsCache != null) 
                {
                    // The cache is filled on the first read and never cleared here, so later
                    // changes to VideoSources are not reflected in the branch list.
                    return AffectedBranchIDsCache;
                }

                // otherwise ... search for the affected branchIDs.
                List<long> result = new List<long>();

                // loops thru all affected videosources ...
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Each video source is resolved through the entity agent of its own
                    // installation, because sources from different installations can be edited
                    // together.
                    var branchId = InstallationManager.GetInstance().GetInstallation(videoSource.InstallationID)
                        .EntityAgent.GetLightweightEntity(videoSource.ID).GetBranchID();

                    // Keeps each branch ID once; with three cameras on branches 4, 4 and 7 the
                    // result is [4, 7].
                    if (!result.Contains(branchId))
                    {
                        result.Add(branchId);
                    }
                }

                // save this search to the cache.
                AffectedBranchIDsCache = result;

                return result;
                
            }
        }

        /// <summary>
        /// If only one branch is affected by this configuration,
        /// then this property indicates it -- otherwise it is -1.
        /// </summary>
        public long SingleBranchID
        {
            get
            {
                List<long> affectedBranchIDs = AffectedBranchIDs;
                // -1 stands for both "no branch" and "several branches".
                return affectedBranchIDs.Count == 1 ? affectedBranchIDs[0] : -1;
            }
        }

        /// <summary>
        /// Gets or sets whether the external PTZ device has been changed.
        /// </summary>
        public bool ExternalPTZDeviceChanged { get; set; }

        /// <summary>
        /// Gets or sets the ID of the previous external PTZ device.
        /// </summary>
        public long OldExternalPtzID { get; set; }

        /// <summary>
        /// Gets or sets the back reference of the previous external PTZ device.
        /// </summary>
        public long OldExternalPtzBackReference { get; set; }

        // Multimotionnitems for Multiconfig. They will be created on the server, when the Queryrequest is finished.
        private List<MultiConfigEx<MultiHWMotionDetectionItem>> MultiMotionDetectionItemsOriginal;

        #region static

        /// <summary>
        /// Attempts to get best matching CaptureModeDefinition
        /// </summary>
        /// <param name="videoServerEntity">The video server whose capture mode resolution is to be found.</param>
        /// <param name="deviceDefinition">The device definition holding the supported CaptureModeDefinitions.</param>
        /// <returns>CaptureModeDefinition that matches the parameters closest.</returns>
        public static CaptureModeDefinition GetSelectedCaptureMode(VideoServerEntity videoServerEntity, DeviceDefinition deviceDefinition)
        {
            // Resolution order: exact resolution match, else the device default; a device with
            // only one supported mode always uses that mode; if nothing matched, the first
            // supported mode is used.
            CaptureModeDefinition selected;

            //Check if CaptureModeResolution is not empty
            if (videoServerEntity.CaptureModeResolution != null)
            {
                //Try to find a mode that matches the specified resolution exactly.
                selected = deviceDefinition.SupportedCaptureModes.Find(
                    t => t.Resolution.EqualsWithoutLimits(videoServerEntity.CaptureModeResolution));
            }
            else
            {
                //Use default CaptureMode.
                selected = deviceDefinition.DefaultCaptureMode;
            }

            //Check if there is only one CaptureModeDefinition -> than this one is selected.
            if (deviceDefinition.SupportedCaptureModes.Count == 1)
                selected = deviceDefinition.SupportedCaptureModes[0];

            // Reached when no supported mode has the stored resolution, or when the default mode
            // is null. This fallback assumes SupportedCaptureModes holds at least one entry.
            if (selected == null)
            {
                selected = deviceDefinition.SupportedCaptureModes[0];
                Log.Info("GetSelectedStreams",
                         "Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
            }

            return selected;
        }

        #endregion static

        /// <summary>
        /// Gets a cached EntityAgent wherever required.
        /// </summary>
        private IEntityAgent ConfigModeEntityAgent
        {
            get
            {
                // The field is returned only when it has already been set; otherwise the agent of
                // the current configuration-mode installation is looked up on every read and is
                // not stored.
                if (ConfigModeEntityAgentProperty != null)
                    return ConfigModeEntityAgentProperty;

                return
                    InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).
                        EntityAgent;
            }
        }

        #region Title

        /// <summary>
        /// Gets or sets the title of the VideoSource.
        /// </summary>
        public MultiConfigEx<string> Title
        {
            get
            {
                // Problem: Thru multiconfig the Features can be different.
                // SOLUTION: false, when no custom title is used, else the capability of the first device.
                bool tempFeatureTitle = UseTitle.Value == false ? false : DeviceDefinitions[0].MiscVideoServerCapabilities.CanTitle;
                MultiConfigEx<string> result = new MultiConfigEx<string>(IsMultiConfig, tempFeatureTitle,
                                                                        VideoSources[0].Title);

                // Problem: Thru multiconfig the title can be different.
                // SOLUTION: The title is set to configuration_undefined, when it is not equal for all affected cameras.
                foreach (DeviceDefinition tempDevice in DeviceDefinitions)
                {
                    // Devices with mixed title capability make the cell unavailable before any
                    // value comparison takes place.
                    if (tempDevice.MiscVideoServerCapabilities.CanTitle != DeviceDefinitions[0].MiscVideoServerCapabilities.CanTitle)
                    {
                        result.Value = Resource1.Configuration_Undefined;
                        result.IsAvailable = false;
                        return result; // Return if any device cannot be titled.
                    }
                }

                // All sources are compared against the first one's title; one mismatch shows the
                // placeholder text and marks the cell undefined.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.Title != result.Value)
                    {
                        result.Value = Resource1.Configuration_Undefined;
                        result.IsUndefined = true;
                    }
                }

                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.Title = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Relies on position i in VideoSources matching position i in
                        // OriginalVideoSources.
                        videoSource.Title = OriginalVideoSources[i].Title;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether a custom title for the camera is used.
        /// </summary>
        public MultiConfigEx<bool> UseTitle
        {
            get
            {
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig,DeviceDefinitions[0].MiscVideoServerCapabilities.CanTitle,
                                                                                               VideoSources[0].UseTitle);
                // POSSIBLE PROBLEM - set all until start the set - looking up to better solution.
                foreach (DeviceDefinition tempDevice in DeviceDefinitions)
                {
                    // IsAvailable still holds the first device's CanTitle here, so this loop
                    // detects devices that differ from the first one.
                    if (tempDevice.MiscVideoServerCapabilities.CanTitle != result.IsAvailable)
                    {
                        result.Value = false;
                        result.IsAvailable = false;
                        return result; // Return if any device cannot be titled.
                    }
                }

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Returns on the first mismatch; the shown value is then false and undefined.
                    if (videoSource.UseTitle != result.Value)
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
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.UseTitle = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.UseTitle = OriginalVideoSources[i].UseTitle;
                        i++;
                    }
                }
            }
        }
        #endregion Title

        #region enabled
        /// <summary>
        /// Gets or sets whether the VideoSource is enabled or not.
        /// </summary>
        public MultiConfigEx<bool> Enabled
        {
            get
            {
                // summons from the first camera.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].Enabled);

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // if all are not the same, then undefined.
                    if (videoSource.Enabled != result.Value)
                    {
                        // false is only a display value; IsUndefined is what tells the view the
                        // cameras disagree.
                        result.Value = false;
                        result.IsUndefined = true;
                    }
                }
                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.Enabled = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.Enabled = OriginalVideoSources[i].Enabled;
                        i++;
                    }
                }
            }
        }
        #endregion enabled

        /// <summary>
        /// Gets or sets the name of the VideoSource.
        /// </summary>
        public MultiConfigEx<string> Name
        {
            get
            {
                // Default Value false for iso Multiconfiguration, the value is of the first camera.
                MultiConfigEx<string> result = new MultiConfigEx<string>(IsMultiConfig, true,
                                                                         VideoSources[0].Name);

                // but if the number is higher then one?
                // then the name is undefined and not available.
                if (VideoSources.Count > 1)
                {
                    result.Value = Resource1.Configuration_MultipleVideoSources;
                    result.IsUndefined = true;
                    result.IsAvailable = false;
                }

                return result;
            }
            set
            {
                // The name can only be edited if only one video source is affected.
                if (VideoSources.Count == 1)
                {
                    VideoSources[0].Name = value.Value;
                }

                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.Name = OriginalVideoSources[i].Name;
                        i++;
                    }
                }
            }
        }

        #region Videosource
        // Because there are multiple values related the Streamoption, we created
        // this extra object.

        /// <summary>
        /// Gets or sets the stream start mode of the VideoSource.
        /// </summary>
        public MultiConfigEx<StreamStartMode> StreamVideoAudio
        {
            get
            {
                MultiConfigEx<StreamStartMode> result = new MultiConfigEx<StreamStartMode>(IsMultiConfig,
                        true, GetStreamStartModeFromVideoSource(VideoSources[0]));

                // Offered modes are fixed and do not depend on the device definitions.
                result.SupportedValues = new List<StreamStartMode>()
                {
                    StreamStartMode.Always,StreamStartMode.OnDemand,StreamStartMode.OnDemandQuickStart
                };

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (GetStreamStartModeFromVideoSource(videoSource) != result.Value)
                    {
                        // Differing modes leave Value null, so callers must handle a null
                        // StreamStartMode together with IsUndefined.
                        result.Value = null;
                        result.IsUndefined = true;
                    }
                }

                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false))
                {
                    // Always needs AllowDisabling to be false, while both on-demand modes need it
                    // true; this flag also sets the Enabled state of the stream children.
                    bool allowDisabling = value.Value == StreamStartMode.OnDemandQuickStart || value.Value == StreamStartMode.OnDemand;

                    if (value.ChangeOnMultiConfig)
                    {
                        foreach (VideoSourceEntity videoSource in VideoSources)
                        {
                            videoSource.AllowDisabling = allowDisabling;
                            // Stored as the mode's Id; GetStreamStartModeFromVideoSource maps 2
                            // and 3 back when AllowDisabling is true.
                            videoSource.StreamOnDemandMode = value.Value.Id;

                            //if videoSource.AllowDisabling == false -> all Streams have to be always true
                            foreach (HeavyweightEntity child in videoSource.Children)
                            {
                                // Only video and audio stream children follow AllowDisabling;
                                // other child types keep their Enabled state.
                                if (child.Type == (long)EntityType.EntityVideoStream || child.Type == (long)EntityType.EntityAudioStream)
                                {
                                    child.Enabled = allowDisabling;
                                }
                            }
                        }
                    }
                    else
                    {
                        int i = 0;
                        foreach (VideoSourceEntity videoSource in VideoSources)
                        {
                            videoSource.AllowDisabling = OriginalVideoSources[i].AllowDisabling;
                            videoSource.StreamOnDemandMode = OriginalVideoSources[i].StreamOnDemandMode;

                            //if videoSource.AllowDisabling == false -> all Streams have to be always true
                            foreach (HeavyweightEntity child in videoSource.Children)
                            {
                                if (child.Type == (long)EntityType.EntityVideoStream || child.Type == (long)EntityType.EntityAudioStream)
                                {
                                    // On restore the streams are set from the restored
                                    // AllowDisabling value, so this must follow the assignment
                                    // from OriginalVideoSources.
                                    child.Enabled = videoSource.AllowDisabling;
                                }
                            }

                            i++;
                        }
                    }
                }
               
            }
        }

        /// <summary>
        /// Helps to determinate the "StreamStartMode" from the videoSource.
        /// </summary>
        private StreamStartMode GetStreamStartModeFromVideoSource(VideoSourceEntity videoSource)
        {
            // With AllowDisabling false the stored StreamOnDemandMode is ignored and the mode is
            // Always.
            if (videoSource.AllowDisabling)
            {
                // 2 maps to OnDemand; 3 and any other value map to OnDemandQuickStart.
                switch (videoSource.StreamOnDemandMode)
                {
                    case 2:
                        return StreamStartMode.OnDemand;
                    case 3:
                        return StreamStartMode.OnDemandQuickStart;
                    default:
                        return StreamStartMode.OnDemandQuickStart;
                }
            }

            return StreamStartMode.Always;
        }


        #endregion Videosource

        #region Video Source ID

        /// <summary>
        /// Gets or sets the video source ID to use.
        /// </summary>
        public MultiConfigEx<int> VideoSourceID
        {
            get
            {
                // The bool is true when not all devices are in the IE or USB video source groups,
                // and it decides whether the cell is available.
                bool allAreIEsAndUSBs = !AreAllDevicesMemberOfDeviceGroup(DeviceGroups.DtIEVideoSources |
                                                                          DeviceGroups.DtUsbVideoSources);
                {
                    MultiConfigEx<int> result = new MultiConfigEx<int>(IsMultiConfig, allAreIEsAndUSBs,
                                                                       VideoSources[0].VideoSourceID);
                    result.MinValue = 0;
                    result.MaxValue = 255;

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        if (videoSource.VideoSourceID != result.Value)
                        {
                            // 1 is only a display value for mixed IDs; IsUndefined flags the
                            // disagreement.
                            result.Value = 1;
                            result.IsUndefined = true;
                        }
                    }
                    // Checked against the 0..255 range set just above.
                    CheckBounds("VideoSourceID", result);
                    return result;
                }
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.VideoSourceID = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.VideoSourceID = OriginalVideoSources[i].VideoSourceID;
                        i++;
                    }
                }
            }
        }
        #endregion Video Source ID

        #region Timeshift Buffer

        /// <summary>
        /// Gets or sets the size of the time shift buffer to use for pausing and resuming.
        /// </summary>
        public MultiConfigEx<int> TimeshiftVideoBufferSize
        {
            get
            {
                // The cell is available only when UseTimeShiftBuffer's value is true; a differing
                // or undefined buffer setting follows whatever Value that property reports.
                bool get = UseTimeShiftBuffer.Value;
                {
                    MultiConfigEx<int> result = new MultiConfigEx<int>(IsMultiConfig, get, VideoSources[0].TimeshiftVideoBufferSize);
                    result.MinValue = 0;
                    result.MaxValue = 1000;
                    // Offered values are 0 to 1000 in steps of 50, inside the MinValue/MaxValue
                    // range.
                    result.SupportedValues = new List<int>() { 0, 50, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550, 600, 650, 700, 750, 800, 850, 900, 950, 1000 };

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        if (videoSource.TimeshiftVideoBufferSize != result.Value)
                        {
                            // Mixed sizes show MinValue, 0, as a placeholder.
                            result.Value = result.MinValue;
                            result.IsUndefined = true;
                        }
                    }
                    CheckBounds("TimeshiftVideoBufferSize", result);
                    return result;
                }
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.TimeshiftVideoBufferSize = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.TimeshiftVideoBufferSize = OriginalVideoSources[i].TimeshiftVideoBufferSize;
                        i++;
                    }
                }
            }
        }
        #endregion Timeshift Buffer

        #region Time & Date
        /// <summary>
        /// Gets or sets whether date and time will be overlayed onto the video stream.
        /// </summary>
        public MultiConfigEx<bool> TimeDateEnabled
        {
            get
            {
                // Availability follows the first device; the loop below makes it false when any
                // device differs.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanTimeDate,
                                                                                        VideoSources[0].TimeDateEnabled);

                foreach (DeviceDefinition tempDevice in DeviceDefinitions)
                {
                    if (tempDevice.MiscVideoServerCapabilities.CanTimeDate != DeviceDefinitions[0].MiscVideoServerCapabilities.CanTimeDate)
                    {
                        result.Value = false;
                        result.IsAvailable = false;
                        // Capability mismatch is checked before values, so it takes precedence
                        // over undefined.
                        return result; // Return if the devices differ in showing time and date.
                    }
                }
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.TimeDateEnabled != result.Value)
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
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.TimeDateEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.TimeDateEnabled = OriginalVideoSources[i].TimeDateEnabled;
                        i++;
                    }
                }
            }
        }
        #endregion Time & Date

        #region ArrowButtons
        /// <summary>
        /// Gets or sets whether the user interface controls for up, down, left,
        /// right and center will be overlayed onto the video stream.
        /// </summary>
        public MultiConfigEx<bool> SwitchArrowButtons
        {
            get
            {
                // Arrow buttons are editable only while PTZ is available and enabled for the whole
                // selection.
                MultiConfigEx<bool> ptzEnabled = PTZEnabled;

                bool canSwitchArrows = true;

                if (!ptzEnabled.IsAvailable)
                    canSwitchArrows = false;

                // When PTZEnabled is undefined its Value is false, so the arrows are also locked
                // in that case.
                if (!ptzEnabled.Value)
                    canSwitchArrows = false;

                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, canSwitchArrows,
                                                                          VideoSources[0].SwitchArrowButtons);

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.SwitchArrowButtons != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                    }
                }
                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.SwitchArrowButtons = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.SwitchArrowButtons = OriginalVideoSources[i].SwitchArrowButtons;
                        i++;
                    }
                }
            }
        }
        #endregion ArrowButtons

        #region PTZ
        /// <summary>
        /// Gets or sets whether a camera can be PTZ controlled.
        /// </summary>
        public MultiConfigEx<bool> PTZEnabled
        {
            get
            {
                // MultiConfiguration - first choice is for Video Server.
                MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanPTZ,
                                                                            VideoSources[0].PTZEnabled);


                // Checks of every camera the result. If one is different, the whole cell is undefined.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Unlike the other cells, value differences are checked before capabilities
                    // here, so mixed values return undefined while IsAvailable still comes from
                    // the first device.
                    if (videoSource.PTZEnabled != result.Value)
                    {
                        result.Value = false;
                        result.IsUndefined = true;
                        return result;
                    }
                }

                // Must be true, that the cell is editable.
                foreach (DeviceDefinition tempDevice in DeviceDefinitions)
                {
                    if (tempDevice.MiscVideoServerCapabilities.CanPTZ != DeviceDefinitions[0].MiscVideoServerCapabilities.CanPTZ)
                    {
                        result.Value = false;
                        result.IsAvailable = false;
                        return result; // Return if the devices differ in PTZ capability.
                    }
                }

                // Must be true, that the cell is editable. (Only for VideoServer)
                // This time the MULTIconfig-Videos will be checked after every camera and is this the case editable will be set off.
                foreach (VideoCameraDefinition tempDevice in VideoCameraDefinitions)
                {
                    // A camera with none of these PTZ features makes PTZ unavailable for the whole
                    // selection, even when the video server reports CanPTZ.
                    if (
                        tempDevice.Features.CanAbsolutePan == false
                        &&
                        tempDevice.Features.CanAbsoluteTilt == false
                        &&
                        tempDevice.Features.CanAbsoluteZoom == false
                        &&
                        tempDevice.Features.CanAutoFocus == false
                        &&
                        tempDevice.Features.CanAutoIris == false
                        &&
                        tempDevice.Features.CanAutoNullLux == false
                        &&
                        tempDevice.Features.CanContinuousPan == false
                        &&
                        tempDevice.Features.CanContinuousTilt == false
                        &&
                        tempDevice.Features.CanContinuousZoom == false
                        &&
                        tempDevice.Features.CanCenterPT == false
                        &&
                        tempDevice.Features.CanFocus == false
                        &&
                        tempDevice.Features.CanIris == false
                        &&
                        tempDevice.Features.CanNullLux == false
                        &&
                        tempDevice.Features.CanPreset == false
                        &&
                        tempDevice.Features.CanRelativePan == false
                        &&
                        tempDevice.Features.CanRelativeTilt == false
                        &&
                        tempDevice.Features.CanRelativeZoom == false)
                    {
                        result.Value = false;
                        result.IsAvailable = false;
                        return result;

                    }
                }

                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.PTZEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.PTZEnabled = OriginalVideoSources[i].PTZEnabled;
                        i++;
                    }
                }
            }
        }
        #endregion PTZ

        #region Camera Angle
        /// <summary>
        /// Gets or sets the angle of the camera.
        /// </summary>
        public MultiConfigEx<int> CameraAngle
        {
            get
            {
                // The angle is editable only while PTZ is off; undefined PTZ reports false, so the
                // angle becomes editable then.
                bool getAngle = !PTZEnabled.Value;
                MultiConfigEx<int> result = new MultiConfigEx<int>(IsMultiConfig, getAngle,
                                                                  VideoSources[0].CameraPhysics.CameraAngle);
                result.MinValue = 0;
                // Range 0..180, enforced by CheckBounds below; mixed values show 0.
                result.MaxValue = 180;

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.CameraPhysics.CameraAngle != result.Value)
                    {
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                    }
                }
                CheckBounds("CameraAngle", result);
                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.CameraAngle = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.CameraAngle = OriginalVideoSources[i].CameraPhysics.CameraAngle;
                        i++;
                    }
                }
            }
        }
        #endregion Camera Angle

        #region Camera Height
        /// <summary>
        /// Gets or sets how high the camera is attached in relation to its mounting pole.
        /// </summary>
        public MultiConfigEx<double> CameraHeight
        {
            get
            {
                MultiConfigEx<double> result = new MultiConfigEx<double>(IsMultiConfig, true, VideoSources[0].CameraPhysics.CameraHeight);
                result.MinValue = 0;
                // No upper bound in practice, and no CheckBounds call is made for the height.
                result.MaxValue = double.MaxValue;

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.CameraPhysics.CameraHeight != result.Value)
                    {
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                    }
                }
                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.CameraHeight = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.CameraHeight = OriginalVideoSources[i].CameraPhysics.CameraHeight;
                        i++;
                    }
                }
            }
        }
        #endregion Camera Height

        #region Chip Size
        /// <summary>
        /// Gets or sets the chip size of the camera.
        /// </summary>
        public MultiConfigEx<string> ChipSize
        {
            get
            {
                MultiConfigEx<string> result = new MultiConfigEx<string>(IsMultiConfig, true,
                                                                 VideoSources[0].CameraPhysics.ChipSize);
                result.SupportedValues = new List<string>();
                result.SupportedValues.Add(Resource1.CameraPhysics_ChipSize_Half);
                result.SupportedValues.Add(Resource1.CameraPhysics_ChipSize_Third);
                result.SupportedValues.Add(Resource1.CameraPhysics_ChipSize_Quarter);

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.CameraPhysics.ChipSize != result.Value)
                    {
                        // Mixed chip sizes show the first supported entry as a placeholder,
                        // together with IsUndefined.
                        result.Value = result.SupportedValues[0];
                        result.IsUndefined = true;
                    }
                }

                // quick fix to check the chip size to be valid
                if (IsQueryInProgress == false && result.SupportedValues.Contains(result.Value) == false && result.SupportedValues.Count > 0)
                {
                    result.Value = result.SupportedValues[0];
                    ModifiedOnLoad = true;
                }

                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.ChipSize = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.ChipSize = OriginalVideoSources[i].CameraPhysics.ChipSize;
                        i++;
                    }
                }
            }
        }
        #endregion Chip Size

        #region Focal Length
        /// <summary>
        /// Gets or sets the focal length of the camera.
        /// </summary>
        public MultiConfigEx<double> FocalLength
        {
            get
            {
                MultiConfigEx<double> result = new MultiConfigEx<double>(IsMultiConfig, true, VideoSources[0].CameraPhysics.FocalLength);
                result.MinValue = 0;
                result.MaxValue = double.MaxValue;

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.CameraPhysics.FocalLength != result.Value)
                    {
                        result.Value = result.MinValue;
                        result.IsUndefined = true;
                    }
                }
                return result;
            }
            set
            {
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.FocalLength = value.Value;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.CameraPhysics.FocalLength = OriginalVideoSources[i].CameraPhysics.FocalLength;
                        i++;
                    }
                }
            }
        }
        #endregion Focal Length

        #region PTZMode
        /// <summary>
        /// Gets or sets the PTZ mode of the camera.
        /// </summary>
        public MultiConfigEx<PTZMode> PTZMode
        {
            get
            {
                // The first item defines if this cell here is editable or not
                MultiConfigEx<bool> ptzEnabled = PTZEnabled;
                bool canPTZ = true;

                if (!ptzEnabled.IsAvailable)
                    canPTZ = false;

                // PTZ mode is editable only while PTZ is available and enabled.
                if (!ptzEnabled.Value)
                    canPTZ = false;

                MultiConfigEx<PTZMode> result = new MultiConfigEx<PTZMode>(IsMultiConfig, canPTZ, new PTZMode(VideoSources[0].PTZMode));
                result.SupportedValues = new List<PTZMode>();

                List<PTZModeType> list = new List<PTZModeType>();

                // dependencies again - if first camera is not able to do it - then it is not editable - and then the user can not edit any camera.
                //This is a simplified default fix for the moment
                if (VideoCameraDefinitions[0].Features.CanContinuousPan)
                {
                    list.Add(PTZModeType.PTZContinuousMove);
                }
                if (VideoCameraDefinitions[0].Features.CanRelativePan)
                {
                    list.Add(PTZModeType.PTZRelativeMove);
                }

                // Every pass checks one camera, so each camera's features narrow the list.
                foreach (VideoCameraDefinition tempCameraDeviceDefinition in VideoCameraDefinitions)
                {
                    if (tempCameraDeviceDefinition.Features.CanContinuousPan == false)
                    {
                        list.Remove(PTZModeType.PTZContinuousMove);
                    }
                    if (tempCameraDeviceDefinition.Features.CanRelativePan == false)
                    {
                        list.Remove(PTZModeType.PTZRelativeMove);
                    }
                }

                foreach (PTZModeType supp in list)
                {
                    result.SupportedValues.Add(new PTZMode(supp));
                }

                // With neither continuous nor relative pan available, the cell becomes unavailable
                // even when PTZ itself is enabled.
                if (result.SupportedValues.Count == 0)
                {
                    result.IsAvailable = false;
                }


                // Sets to undefined if the ptz modes differ, otherwise the current configured value is summoned
                // Has influence on the ptzmode, cause the dropdownbox needs the information of the actual possibilities (EX: cameratraffic)
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Assumes the PTZMode constructor can produce a null Value; a null value is
                    // treated as undefined.
                    if (result.Value == null)
                    {
                        result.IsUndefined = true;
                        return result;
                    }

                    // The first difference clears Value to null, and the setter's PTZModeType
                    // access would then need a non-null Value.
                    if (videoSource.PTZMode != result.Value.PTZModeType)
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
                // Checking own auslegung of multiconfiguration. 
                // you can change all the properties (ChangeOnMulticonfig is true) or load only the properties
                if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // A defined, available value is required here; Value.PTZModeType is read
                        // for every source.
                        videoSource.PTZMode = value.Value.PTZModeType;
                    }
                }
                else if (value.IsAvailable && (value.IsUndefined == false) && (value.ChangeOnMultiConfig == false))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.PTZMode = OriginalVideoSources[i].PTZMode;
                        i++;
                    }
                }
            }
        }



        #endregion
    }
}
