/*
 * Builds in-memory entity trees for new or copied devices in the configuration installation, along
 * with the tree locations that place each entity, and then stores them. CreateDevice picks a
 * builder by testing the requested type against base types in a fixed order. Each builder draws
 * IDs from NextID, fills defaults from the device definition, and records a physical and a logical
 * TreeLocation for the entities it adds. CopyDevice loads an existing device tree, renumbers it in
 * place and resets chosen settings, giving the same pair of outputs. StoreDevice adds such a tree
 * in one bulk call and deletes it again when that call reports an error. All database access goes
 * through ConfigModeEntityAgent, which is looked up again on each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Hardware
{
    // The digital inputs and outputs of a device, high and low, by the bases they share; SPS is the entity, not the
    // SPS pages' namespace beside this one.
    using DigitalInput = SolneDor.BusinessLogic.HeavyweightEntities.TwoStateInputTrigger;
    using DigitalOutput = SolneDor.BusinessLogic.HeavyweightEntities.ActionEntity;
    using SPS = SolneDor.BusinessLogic.HeavyweightEntities.SPS;

    /// <summary>
    /// Apart from the logger, the class holds no state of its own. Everything else is read through
    /// the virtual members in the Basics region, which a subclass can override to point the
    /// builders at another agent, branch or ID source.
    /// </summary>
    public class AddHardwareHelper
    {
        /// <summary>
        /// Shared by all instances. It logs the warning when a video server's service cannot be
        /// located, and the error when CheckDeviceInfos receives a device that is not a video
        /// server.
        /// </summary>
        private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(AddHardwareHelper));

        /// <summary>
        /// Returns the <see cref="IEntityAgent"/> that represents the connection to the configuration datebase
        /// </summary>
        protected virtual IEntityAgent ConfigModeEntityAgent => InstallationManager.GetInstance()
                                                          .GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID)
                                                          .EntityAgent;

        /// <summary>
        /// Provides the default standard and alarm framerate for a <see cref="VideoSourceEntity"/> depending on its specific device capabilities.
        /// </summary>
        /// <param name="type">Type of the <see cref="VideoSourceEntity"/>.</param>
        /// <param name="standardRecordingFramerate">Default standard recording framerate.</param>
        /// <param name="alarmRecordingFramerate">Default alarm recording framerate.</param>
        private void GetDefaultFramerates(EntityType type, out int standardRecordingFramerate, out int alarmRecordingFramerate)
        {
            // The first argument is the base and the second the type tested. A subtype of either
            // base therefore also gets the fixed rate, for both standard and alarm recording.
            // Every other type reads its rate from the default stream of the definition's default
            // capture mode.
            if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)203700L, type) ||
                this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)203701L, type))
            {
                // The fixed value uses the same unit as DefaultMilliFPS in the other branch,
                // because both branches write the same out parameters.
                standardRecordingFramerate = 60000;
                alarmRecordingFramerate    = 60000;
            }
            else
            {
                // Standard and alarm recording both take this one value, so they start equal.
                // CreateVideoSource can still override both afterwards.
                DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(type);
                standardRecordingFramerate = deviceDef.DefaultCaptureMode.DefaultStreamDefinition.DefaultMilliFPS;
                alarmRecordingFramerate    = deviceDef.DefaultCaptureMode.DefaultStreamDefinition.DefaultMilliFPS;
            }
        }

        /// <summary>
        /// For each number i from 1 to noOfInputs, adds a high and a low input, both disabled and
        /// both carrying InputNumber i, so the parent gains 2 × noOfInputs children. A negative
        /// startIndex appends. Otherwise pair i goes to startIndex + 2(i − 1) and the slot after
        /// it, which rebuilds the block where a removed block began. The list is passed by ref but
        /// only appended to: two locations per entity, under the parent in both trees.
        /// </summary>
        private void CreateDigitalInputs(HeavyweightEntity parent, int noOfInputs, int startIndex, ref List<TreeLocation> myTreeLocations)
        {
            for (int i = 1; i <= noOfInputs; ++i)
            {
                // Names are the localized high or low label, a space and the number. For input 3,
                // for example, this is the label followed by " 3". The low input below reuses the
                // variable for its own name.
                string       logicName = TextResources.Resource1.Hardware_DigitalInput_High + " " + i;
                DigitalInput input1    = new DigitalInputHigh(this.NextID, logicName) {InputNumber = i};
                input1.Enabled = false;

                logicName     = TextResources.Resource1.Hardware_DigitalInput_Low + " " + i;
                DigitalInput input2 = new DigitalInputLow(this.NextID, logicName) {InputNumber = i};
                input2.Enabled = false;

                // The bound is checked against the current ChildCount, which grows by two with
                // each pair. Example: startIndex 3 with 4 children puts pair 1 at 3 and 4 (3 ≤ 4),
                // and pair 2 at 5 and 6 (5 ≤ 6). Once the target lies beyond the end, the pair is
                // appended instead.
                if (startIndex < 0 || startIndex + 2 * (i - 1) > parent.ChildCount)
                {
                    parent.AddChild(input1);
                    // Index -1 is used throughout this file wherever the child was appended with
                    // AddChild rather than inserted at a position.
                    myTreeLocations.Add(new TreeLocation(input1.ID, parent.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input1.ID, parent.ID, -1, TreeType.Logical));

                    parent.AddChild(input2);
                    myTreeLocations.Add(new TreeLocation(input2.ID, parent.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input2.ID, parent.ID, -1, TreeType.Logical));
                }
                else
                {
                    // The physical and logical locations get the same index, so a rebuilt block
                    // keeps its place in both trees.
                    int targetIndex =  startIndex + (2 * (i - 1));
                    parent.AddChildAt(input1, targetIndex);
                    myTreeLocations.Add(new TreeLocation(input1.ID, parent.ID, targetIndex, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input1.ID, parent.ID, targetIndex, TreeType.Logical));

                    parent.AddChildAt(input2, targetIndex + 1);
                    myTreeLocations.Add(new TreeLocation(input2.ID, parent.ID, targetIndex + 1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input2.ID, parent.ID, targetIndex + 1, TreeType.Logical));
                }
            }
        }

        /// <summary>
        /// Mirrors CreateDigitalInputs for outputs. Each number i yields a disabled high and low
        /// output with OutputNumber i, inserted as a pair at startIndex + 2(i − 1), or appended
        /// when startIndex is negative or past the end. The device builder with 64 areas calls it
        /// with 8 and -1, giving 16 appended outputs.
        /// </summary>
        private void CreateDigitalOutputs(HeavyweightEntity parent, int noOfOutputs, int startIndex, ref List<TreeLocation> myTreeLocations)
        {
            for (int i = 1; i <= noOfOutputs; ++i)
            {
                string output1Name = TextResources.Resource1.Hardware_DigitalOutput_High + " " + i;
                DigitalOutput output1 = new DigitalOutputHigh(this.NextID, output1Name) {OutputNumber = i};
                output1.Enabled = false;

                string output2Name = TextResources.Resource1.Hardware_DigitalOutput_Low + " " + i;
                DigitalOutput output2 = new DigitalOutputLow(this.NextID, output2Name) {OutputNumber = i};
                output2.Enabled = false;

                // Example: startIndex 0 on a parent with no children puts pair 1 at 0 and 1 (0 ≤
                // 0), and pair 2 at 2 and 3 (2 ≤ 2).
                if (startIndex < 0 || startIndex + 2 * (i - 1) > parent.ChildCount)
                {
                    parent.AddChild(output1);
                    myTreeLocations.Add(new TreeLocation(output1.ID, parent.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(output1.ID, parent.ID, -1, TreeType.Logical));

                    parent.AddChild(output2);
                    myTreeLocations.Add(new TreeLocation(output2.ID, parent.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(output2.ID, parent.ID, -1, TreeType.Logical));
                }
                else
                {
                    int targetIndex =  startIndex + (2 * (i - 1));
                    parent.AddChildAt(output1, targetIndex);
                    myTreeLocations.Add(new TreeLocation(output1.ID, parent.ID, targetIndex, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(output1.ID, parent.ID, targetIndex, TreeType.Logical));

                    parent.AddChildAt(output2, targetIndex + 1);
                    myTreeLocations.Add(new TreeLocation(output2.ID, parent.ID, targetIndex + 1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(output2.ID, parent.ID, targetIndex + 1, TreeType.Logical));
                }
            }
        }

        /// <summary>
        /// Adds one disabled input per number, with the same insert-or-append rule but a step of 1,
        /// since these come singly rather than in pairs. CreateVideoServer passes 0, so the loop
        /// body does not run there and nothing is added.
        /// </summary>
        private void CreateTcpInputs(HeavyweightEntity parent, int noOfInputs, int startIndex, ref List<TreeLocation> myTreeLocations)
        {
            for (int i = 1; i <= noOfInputs; ++i)
            {
                string name  = TextResources.Resource1.Hardware_TCPInput + " " + i;
                TCPInput input = new TCPInput(NextID, name);
                input.Enabled = false;

                if (startIndex < 0 || startIndex + (i - 1) > parent.ChildCount)
                {
                    parent.AddChild(input);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.Logical));
                }
                else
                {
                    int targetIndex =  startIndex + (i - 1);
                    parent.AddChildAt(input, targetIndex);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, targetIndex, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, targetIndex, TreeType.Logical));
                }
            }
        }

        /// <summary>
        /// Adds noOfInputs disabled hardware motion detection inputs, numbered from 1, to a video
        /// source, each at startIndex + (i − 1) or appended. A null deviceGroups list counts as
        /// membership in neither group, so no name suffix is added.
        /// </summary>
        private void CreateHwMotionInputs(HeavyweightEntity parent, int noOfInputs, int startIndex, List<DeviceGroups> deviceGroups, ref List<TreeLocation> myTreeLocations)
        {
            bool isSpotCam      = deviceGroups != null && deviceGroups.Contains(DeviceGroups.SpotCamera);
            bool isModularCamera = deviceGroups != null && deviceGroups.Contains(DeviceGroups.AxisModularCamera);
            for (int i = 1; i <= noOfInputs; ++i)
            {
                string name = string.Format("{0} {1}", Resource1.Hardware_HardwareMotionDetectionInput, i);
                // In the spot-camera group, the second-to-last input gets " (VMF)" and the last
                // gets " (Audio)". With 4 inputs, input 3 becomes the label plus " 3 (VMF)" and
                // input 4 the label plus " 4 (Audio)".
                if (isSpotCam)
                {
                    if (i == noOfInputs - 1)
                    {
                        name += " (VMF)";
                    }
                    if (i == noOfInputs)
                    {
                        name += " (Audio)";
                    }
                }
                // In the modular-camera group, the last three numbers get " (VMF)", e.g. 3, 4 and
                // 5 out of 5. With only 2 inputs, the comparisons with noOfInputs − 1 and
                // noOfInputs − 2 match inputs 1 and 2, and 0 never occurs, so both inputs get the
                // suffix.
                if (isModularCamera)
                {
                    if (i == noOfInputs || i == noOfInputs - 1 || i == noOfInputs - 2 )
                    {
                        name += " (VMF)";
                    }
                }
                HWMotionDetectionInput input = new HWMotionDetectionInput(NextID, name);
                input.Enabled = false;

                // The number is the loop index and does not depend on any suffix added to the
                // name.
                input.InputNumber = i;
                // Because the check reads the current ChildCount, an insert position past the end
                // falls back to appending. CopyVideoServer passes the position of the first
                // removed input here, or -1 when there was none.
                if (startIndex < 0 || startIndex + (i - 1) > parent.ChildCount)
                {
                    parent.AddChild(input);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.Logical));
                }
                else
                {
                    int targetIndex =  startIndex + (i - 1);
                    parent.AddChildAt(input, targetIndex);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, targetIndex, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, targetIndex, TreeType.Logical));
                }
            }
        }

        /// <summary>
        /// Creates a <see cref="VideoServerEntity"/> with all its video sources.
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the video server to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateVideoServer(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            // This is the path CreateDevice uses, so a server created there always comes with its
            // video sources.
            return this.CreateVideoServer(createInfo, out newDevice, out treeLocations, true);
        }

        /// <summary>
        /// Creates a <see cref="VideoServerEntity"/>.
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the video server to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <param name="createVideoSources">Whether the video sources of the server are created too.</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        public Error CreateVideoServer(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations, bool createVideoSources)
        {
            // The definition drives nearly every default below: ports, API version, capture mode
            // resolution, I/O counts and the number of video sources.
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);
            // A positive channel count overrides NoOfCams on a copy, so the object returned by
            // GetDeviceDefinition keeps its own count. For example, Channels 4 on a definition
            // with 16 cameras makes the loop below build 4 sources. A count of 0 or less keeps the
            // definition's count.
            if (createInfo.Channels > 0)
            {
                deviceDef = deviceDef.Copy();
                deviceDef.NoOfCams = createInfo.Channels;
            }

            VideoServerEntity newEntity = new VideoServerEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            // The server's ID is drawn before any child's, and it is the physical parent of every
            // source and I/O location built below.
            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.HardwareHost = createInfo.Host;
            newEntity.REID = createInfo.ReID;
            // A port of 0 or less in createInfo falls back to the definition's default HTTP port.
            // The HTTPS port always comes from the definition.
            newEntity.HardwarePort = createInfo.Port > 0 ? createInfo.Port : deviceDef.DeviceNetworkDefinition.DefaultHttpPort;
            newEntity.HardwareHttpsPort = deviceDef.DeviceNetworkDefinition.DefaultHttpsPort;
            newEntity.API = deviceDef.DefaultApiVersion;
            newEntity.UseAuthorization = createInfo.UsePassword;
            newEntity.User = createInfo.User;
            newEntity.Password = createInfo.Password;

            // The capture mode resolution is stored only when the definition has several capture
            // modes, matches the one manufacturer compared by name, or supports virtual-camera
            // cropping. DefaultCaptureModeIndex must then lie inside SupportedCaptureModes.
            if (deviceDef.SupportedCaptureModes.Count > 1 || deviceDef.Manufacturer == "Arecont Vision" || deviceDef.VirtualCameraDefinition.CanVirtualCameraCropping)
            {
                newEntity.CaptureModeResolution = deviceDef.SupportedCaptureModes[deviceDef.DefaultCaptureModeIndex].Resolution;
            }

            // The server hangs under the branch's devices node in both trees and is appended
            // there.
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            // For this one type, the server is marked as an archive with MediaID 10. The archive
            // is linked to the first logical child of type 104 under the entity named by ReID. If
            // that entity or such a child is missing, MultiMediaDBID keeps the archive's initial
            // value.
            if (deviceDef.Type == (EntityType)209900L)
            {
                newEntity.Archive.IsArchive = true;
                newEntity.MediaID = 10L;
                LightweightEntity remoteEntity = this.ConfigModeEntityAgent.GetLightweightEntity(createInfo.ReID);
                if (remoteEntity != null)
                {
                    // The logical children are copied into a List so that List.Find can search
                    // them.
                    List<LightweightEntity> logicalChildren = new List<LightweightEntity>(remoteEntity.GetLogicalChildren());
                    LightweightEntity multiMediaDb = logicalChildren.Find(mdb => mdb.Type == (EntityType)104L);
                    if (multiMediaDb != null)
                    {
                        newEntity.Archive.MultiMediaDBID = multiMediaDb.ID;
                    }
                }
            }

            // The I/O children are appended first. The sources are then inserted by
            // AddChildAt(videoSource, i − 1), so the final child order is sources, then inputs,
            // then outputs.
            this.CreateDigitalInputs(newEntity, deviceDef.NoOfInputs, -1, ref myTreeLocations);
            this.CreateDigitalOutputs(newEntity, deviceDef.NoOfOutputs, -1, ref myTreeLocations);
            this.CreateTcpInputs(newEntity, 0, -1, ref myTreeLocations);

            // If NoOfCams is 0, this stays -1 and AudioSourceID is set to -1. When
            // createVideoSources is false, AudioSourceID is not touched at all.
            long firstVideoSourceID = -1;
            if (createVideoSources)
            {
                for (int i = 1; i <= deviceDef.NoOfCams; ++i)
                {
                    // The source's logical parent is BranchPathID and its physical parent is this
                    // server. CreateVideoSource records both locations and adds the source's own
                    // children.
                    VideoSourceEntity videoSource = this.CreateVideoSource(deviceDef, newEntity, this.BranchPathID, i, ref myTreeLocations);
                    // The first source's ID is kept so that every later source can refer back to
                    // it.
                    if (i == 1)
                    {
                        firstVideoSourceID = videoSource.ID;
                    }

                    // With virtual cameras, every source names the first one as its original. For
                    // source 1 this repeats what CreateVideoSource already set, because
                    // firstVideoSourceID is then its own ID.
                    if (deviceDef.VirtualCameraDefinition.NoOfVirtualCameras > 0)
                    {
                        videoSource.VCamOriginalEntityID = firstVideoSourceID;
                    }

                    // Devices that count only their first channel follow the same pattern: every
                    // source carries the ID of source 1.
                    if (deviceDef.CountFirstChannelOnly)
                    {
                        videoSource.FirstVideoSourceEntityID = firstVideoSourceID;
                    }

                    // Record-on-motion switches the property on, creating it when absent. It also
                    // enables the motion detection channel that CreateVideoSource adds in a
                    // disabled state.
                    if (createInfo.ActivateRecordOnMotion)
                    {
                        if (videoSource.RecordOnMotionProperty == null)
                        {
                            videoSource.RecordOnMotionProperty = new RecordOnMotionProperties { RecordOnMotionEnabled = true };
                        }
                        else
                        {
                            videoSource.RecordOnMotion = true;
                        }

                        // The child of type 270700 is cast to VideoAnalysisMotionDetectionChannel.
                        // If no child has that type, motion detection stays as created, disabled.
                        HeavyweightEntity motionDetector = videoSource.Children.Find(x => x.Type == (EntityType)270700L);
                        if (motionDetector != null)
                        {
                            VideoAnalysisMotionDetectionChannel motionDetectionChannel = (VideoAnalysisMotionDetectionChannel)motionDetector;
                            motionDetectionChannel.Enabled = true;
                            motionDetectionChannel.PerformMotiondetection = true;
                        }
                    }

                    // Source i goes to position i − 1, so sources 1..n end up first, in order,
                    // ahead of the I/O children added earlier.
                    newEntity.AddChildAt(videoSource, i - 1);
                }

                // The first source becomes the server's audio source by default.
                newEntity.AudioSourceID = firstVideoSourceID;
            }

            // The audio codec and bitrate come from the definition whether or not video sources
            // were created.
            newEntity.AudioCodec = deviceDef.AudioCapabilities.DefaultAudioCodec.AudioCodec;
            newEntity.AudioDefaultBitrate = deviceDef.AudioCapabilities.DefaultAudioCodec.Bitrate;
            // Only devices in this group get a custom stream network timeout. Other devices keep
            // the entity's initial value.
            if (deviceDef.IsMemberOfDeviceGroup(DeviceGroups.CustomVideoStreamNetworkTimeout))
            {
                newEntity.CustomVideoStreamNetworkTimeout = deviceDef.DeviceNetworkDefinition.DefaultVideoStreamNetworkTimeout;
            }

            // This method has no path that reports an error. The outputs are the server and every
            // location collected for it and its descendants.
            Error result = Error.OK;
            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return result;
        }

        /// <summary>
        /// Creates a <see cref="VideoSourceEntity"/> for a video server with its default actions, triggers and motion detection.
        /// </summary>
        /// <param name="deviceDefinition">Definition of the video server.</param>
        /// <param name="parent">The video server the video source belongs to.</param>
        /// <param name="logicalParentID">ID of the logical parent of the video source.</param>
        /// <param name="index">One based index of the video source on the server.</param>
        /// <param name="myTreeLocations">Tree locations the created entities are added to.</param>
        /// <returns>The created video source.</returns>
        public VideoSourceEntity CreateVideoSource(DeviceDefinition deviceDefinition, VideoServerEntity parent, long logicalParentID, int index, ref List<TreeLocation> myTreeLocations)
        {
            string postfix = string.Empty;
            // A special video server gets a per-index definition. The definition is copied first,
            // so the caller's object stays unchanged, and ModifySpecialVideoServerDefinition may
            // then adjust it for this index and set a name postfix.
            if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
            {
                deviceDefinition = deviceDefinition.Copy();
                Definitions.ModifySpecialVideoServerDefinition(ref deviceDefinition, index, ref postfix);
            }

            // Only the first supported video source type is used, so that list must not be empty.
            // Its camera definition supplies the type, media ID, fallback features and PTZ
            // preference.
            VideoCameraDefinition videoCameraDef = Definitions.GetVideoCameraDefinition(deviceDefinition.SupportedVideoSourceTypes[0]);

            VideoSourceEntity videoSource = new VideoSourceEntity();
            // The ID is drawn before any child's, because it is the parent ID in every child
            // location below.
            videoSource.ID = this.NextID;
            videoSource.IsConfiguredWithDefaults = false;

            // The logical parent is the caller's logicalParentID while the physical parent is the
            // server, so the two trees can place the same source under different nodes.
            myTreeLocations.Add(new TreeLocation(videoSource.ID, logicalParentID, -1, TreeType.Logical));
            myTreeLocations.Add(new TreeLocation(videoSource.ID, parent.ID, -1, TreeType.Physical));

            videoSource.InstallationID = ConfigModeEntityAgent.InstallationID;
            videoSource.Type = videoCameraDef.Type;
            videoSource.MediaID = videoCameraDef.DefaultMediaID;
            // For the manufacturer compared here, only the two listed camera types start enabled.
            // For every other device only source 1 starts enabled, so a 4-channel server starts
            // with source 1 on and sources 2 to 4 off.
            if (deviceDefinition.Manufacturer == "Grandeye")
            {
                videoSource.Enabled = videoCameraDef.Type == (EntityType)211200L || videoCameraDef.Type == (EntityType)211208L;
            }
            else
            {
                videoSource.Enabled = index == 1;
            }

            // ServerEntryNr and VideoSourceID both start as the one-based index. VideoSourceID is
            // shifted below for two type families.
            videoSource.ServerEntryNr = index;
            videoSource.VideoSourceID = index;
            videoSource.Features = null;
            // Per-source PTZ capabilities take priority when the definition lists them for this
            // index; index 2 reads element 1. A missing list, a list shorter than the index, or a
            // null entry falls back to the camera definition's features.
            if (deviceDefinition.VideoSourceCapabilities != null && index > 0 && deviceDefinition.VideoSourceCapabilities.Count >= index)
            {
                videoSource.Features = deviceDefinition.VideoSourceCapabilities[index - 1].PtzCapabilities;
            }

            if (videoSource.Features == null)
            {
                videoSource.Features = videoCameraDef.Features;
            }

            // For devices of these two bases, VideoSourceID is the index plus one. Index 1 gets 2
            // and index 3 gets 4, while ServerEntryNr keeps the plain index.
            if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)203402L, deviceDefinition.Type) ||
                this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)203802L, deviceDefinition.Type))
            {
                videoSource.VideoSourceID = index + 1;
            }

            // A postfix from the special-server definition wins. Otherwise a single-camera device
            // uses the server name unchanged, and any other device appends the index: a server
            // named Gate with 3 cameras gives Gate 1, Gate 2 and Gate 3.
            if (!string.IsNullOrEmpty(postfix))
            {
                videoSource.Name = parent.Name + postfix;
            }
            else if (deviceDefinition.NoOfCams == 1)
            {
                videoSource.Name = parent.Name;
            }
            else
            {
                videoSource.Name = string.Format("{0} {1}", parent.Name, index);
            }

            // PTZ is enabled only when the device can do PTZ and the source's features allow any
            // continuous, absolute or relative pan, tilt or zoom. Features is read here after the
            // fallback above, so it carries the camera definition's features when no per-source
            // entry exists.
            videoSource.PTZEnabled = deviceDefinition.MiscVideoServerCapabilities.CanPTZ &&
                                     (videoSource.Features.CanContinuousPan || videoSource.Features.CanContinuousTilt || videoSource.Features.CanContinuousZoom ||
                                      videoSource.Features.CanAbsolutePan || videoSource.Features.CanAbsoluteTilt || videoSource.Features.CanAbsoluteZoom ||
                                      videoSource.Features.CanRelativePan || videoSource.Features.CanRelativeTilt || videoSource.Features.CanRelativeZoom);

            // Fisheye camera types get dewarping preset, with the manufacturer string, orientation
            // and dewarping type chosen per type. The types tested in these blocks are all
            // distinct, so at most one block runs, and each sets fields on the existing Dewarping
            // object.
            if (videoSource.Type == (EntityType)211200L || videoSource.Type == (EntityType)211208L)
            {
                videoSource.Dewarping.Manufacturer = "Grandeye";
                videoSource.Dewarping.Enabled = true;
                videoSource.Dewarping.DewarpingOrientation = DewarpingOrientation.GrandeyeCeiling;
                videoSource.Dewarping.DewarpingType = DewarpingType.Grandeye;
            }

            if (videoSource.Type == (EntityType)212421L || videoSource.Type == (EntityType)212434L)
            {
                videoSource.Dewarping.Manufacturer = "Vivotek";
                videoSource.Dewarping.Enabled = true;
                videoSource.Dewarping.DewarpingOrientation = DewarpingOrientation.VivotekCeiling;
                videoSource.Dewarping.DewarpingType = DewarpingType.Vivotek;
            }

            if (videoSource.Type == (EntityType)215300L)
            {
                videoSource.Dewarping.Manufacturer = "Sentry360";
                videoSource.Dewarping.Enabled = true;
                videoSource.Dewarping.DewarpingOrientation = DewarpingOrientation.Sentry360Ceiling;
                videoSource.Dewarping.DewarpingType = DewarpingType.Sentry360;
                // Some blocks also set a lens. The others leave the Dewarping object's lens as it
                // is.
                videoSource.Dewarping.DewarpingLense = new DewarpingLense("Sentry360", "Fisheye", null);
            }

            if (videoSource.Type == (EntityType)211840L)
            {
                videoSource.Dewarping.Manufacturer = "Samsung";
                videoSource.Dewarping.Enabled = true;
                videoSource.Dewarping.DewarpingOrientation = DewarpingOrientation.SamsungCeiling;
                videoSource.Dewarping.DewarpingType = DewarpingType.Samsung;
                videoSource.Dewarping.DewarpingLense = new DewarpingLense("Samsung", "Fisheye", null);
            }

            // This type gets dewarping settings but starts with dewarping disabled. Its lens has
            // an empty manufacturer and the localized No label as its name.
            if (videoSource.Type == (EntityType)211735L)
            {
                videoSource.Dewarping.Manufacturer = "Bosch/VCS";
                videoSource.Dewarping.Enabled = false;
                videoSource.Dewarping.DewarpingOrientation = DewarpingOrientation.BoschCeiling;
                videoSource.Dewarping.DewarpingType = DewarpingType.Bosch;
                videoSource.Dewarping.DewarpingLense = new DewarpingLense("", Resource1.No, null);
            }

            // Absolute PTZ is used only when the camera definition prefers it; otherwise the mode
            // is continuous.
            videoSource.PTZMode = videoCameraDef.PreferAbsolutePTZ ? PTZModeType.Absolute : PTZModeType.Continuous;
            videoSource.PresetPositionsEnabled = videoSource.Features.CanPreset;

            // The capture mode selected for this server and definition supplies the streaming
            // mode, transmission type, stream name, image size and number of hardware motion
            // inputs used further down.
            CaptureModeDefinition captureMode = MultiVideoSourceConfigurationImpl.GetSelectedCaptureMode(parent, deviceDefinition);
            videoSource.StreamingMode = captureMode.DefaultStreamDefinition.StreamingMode;
            videoSource.BaseProfileTransmission = new Transmission(captureMode.DefaultStreamDefinition.DefaultTransmissionType);
            videoSource.BaseProfileStreamName = captureMode.DefaultStreamDefinition.FilteredStreamName;
            // For sources of this base type, the base profile RTSP port is set to -1. Other
            // sources keep the value the new entity starts with.
            if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2196L, videoSource.Type))
            {
                videoSource.BaseProfileRTSPPort = -1;
            }

            // The bandwidth mode is variable when the stream supports it, else constant when
            // supported, else variable anyway. A stream supporting both therefore gets variable,
            // and the standard and alarm profiles always get the same mode.
            if (captureMode.DefaultStreamDefinition.BitrateSettings.CanVBR)
            {
                videoSource.BaseProfileStandard.BandwidthControl = BandwidthControlMode.Variable.Value;
                videoSource.BaseProfileAlarm.BandwidthControl = BandwidthControlMode.Variable.Value;
            }
            else if (captureMode.DefaultStreamDefinition.BitrateSettings.CanCBR)
            {
                videoSource.BaseProfileStandard.BandwidthControl = BandwidthControlMode.Constant.Value;
                videoSource.BaseProfileAlarm.BandwidthControl = BandwidthControlMode.Constant.Value;
            }
            else
            {
                videoSource.BaseProfileStandard.BandwidthControl = BandwidthControlMode.Variable.Value;
                videoSource.BaseProfileAlarm.BandwidthControl = BandwidthControlMode.Variable.Value;
            }

            // The framerates are written straight into the recording objects through out
            // arguments, which C# allows only for fields and other variables, not for properties.
            GetDefaultFramerates(deviceDefinition.Type, out videoSource.StandardRecording.Framerate, out videoSource.AlarmRecording.Framerate);
            videoSource.StandardRecording.ImageSize = captureMode.DefaultStreamDefinition.DefaultCameraResolution;
            videoSource.AlarmRecording.ImageSize = captureMode.DefaultStreamDefinition.DefaultCameraResolution;

            // Live-view-only devices never record. Further down they also skip the three recording
            // and export actions.
            if (deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.LiveViewOnly))
            {
                videoSource.StandardRecording.RecordingEnabled = false;
                videoSource.AlarmRecording.RecordingEnabled = false;
            }

            // Source 1 of a device with virtual cameras is its own original. CreateVideoServer
            // then points the later sources at it.
            if (deviceDefinition.VirtualCameraDefinition.NoOfVirtualCameras > 0 && index == 1)
            {
                videoSource.VCamOriginalEntityID = videoSource.ID;
            }

            if (deviceDefinition.CountFirstChannelOnly && index == 1)
            {
                videoSource.FirstVideoSourceEntityID = videoSource.ID;
            }

            // childID holds each new child's ID, so the entity and both its locations use one
            // value that is read once from NextID.
            long childID;
            if (!deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.LiveViewOnly))
            {
                childID = this.NextID;
                videoSource.AddChild(new ActionEntity(childID, "AlertRecordingStart", (EntityType)9903L, 3003L));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));

                childID = this.NextID;
                videoSource.AddChild(new ActionEntity(childID, "AlertRecordingStop", (EntityType)9904L, 3003L));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));

                childID = this.NextID;
                videoSource.AddChild(new ActionEntity(childID, "FtpExport", (EntityType)9905L, 10024L));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));
            }

            // Devices without tampering detection get no child and have the matching Enable flag
            // cleared instead. The video-loss block below follows the same rule.
            if (deviceDefinition.MiscVideoServerCapabilities.CanDetectTampering)
            {
                childID = this.NextID;
                videoSource.AddChild(new Tampering(childID, "Tampering"));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));
            }
            else
            {
                videoSource.EnableTampering = false;
            }

            if (deviceDefinition.MiscVideoServerCapabilities.CanDetectVideoloss)
            {
                childID = this.NextID;
                videoSource.AddChild(new VideoLoss(childID, "Videoloss"));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));
            }
            else
            {
                videoSource.EnableVideoloss = false;
            }

            childID = this.NextID;
            // The motion detection channel starts disabled and is bound to this source by ID and
            // name; source 1234, for example, gives the name MotionDetectionChannel_1234.
            // CreateVideoServer enables it only when record-on-motion is requested.
            VideoAnalysisMotionDetectionChannel motionDetectionChannel = new VideoAnalysisMotionDetectionChannel();
            motionDetectionChannel.ID = childID;
            motionDetectionChannel.InstallationID = videoSource.InstallationID;
            motionDetectionChannel.Enabled = false;
            motionDetectionChannel.CameraID = videoSource.ID;
            motionDetectionChannel.CameraName = videoSource.Name;
            motionDetectionChannel.Name = "MotionDetectionChannel_" + videoSource.ID;

            // The full-frame trigger reuses the ID of an existing child of type 9814 if the source
            // already has one. The value -1 means none was found, and a new ID is then drawn.
            long fullFrameTriggerID = -1;
            foreach (HeavyweightEntity child in videoSource.Children)
            {
                if (child.Type == (EntityType)9814L)
                {
                    fullFrameTriggerID = child.ID;
                    break;
                }
            }

            // Every new channel starts with 0.025 as its full-frame threshold.
            motionDetectionChannel.FullFrame.AbsoluteThreshold = 0.025;
            motionDetectionChannel.FullFrame.TriggerId = fullFrameTriggerID == -1 ? this.NextID : fullFrameTriggerID;
            // The channel's REID is the videowall module that SelectAppropriateModule picks for
            // this server and logical parent. It is -1 when that method finds no module.
            motionDetectionChannel.REID = this.SelectAppropriateModule(parent, logicalParentID);

            // The trigger takes the channel's TriggerId, which links the two. Its name is the
            // localized trigger format filled with the full-frame label. The trigger starts
            // enabled even though the channel does not.
            TriggerEntity fullFrameTrigger = new TriggerEntity(motionDetectionChannel.FullFrame.TriggerId,
                                                               string.Format(Resource1.MotionDetectionTriggerName, Resource1.MotionDetection_fullFrame),
                                                               (EntityType)9814L,
                                                               10015L);
            fullFrameTrigger.Enabled = true;

            // The channel is added first and the trigger second, each with both locations. The
            // trigger's locations use TriggerId, because childID still holds the channel's ID.
            videoSource.AddChild(motionDetectionChannel);
            myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));

            videoSource.AddChild(fullFrameTrigger);
            myTreeLocations.Add(new TreeLocation(motionDetectionChannel.FullFrame.TriggerId, videoSource.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(motionDetectionChannel.FullFrame.TriggerId, videoSource.ID, -1, TreeType.Logical));

            // The number of hardware motion inputs comes from the default stream's NoOfHWMDInputs.
            // The device's group memberships decide the name suffixes.
            this.CreateHwMotionInputs(videoSource, captureMode.DefaultStreamDefinition.NoOfHWMDInputs, -1, deviceDefinition.DeviceGroupMemberships, ref myTreeLocations);

            // When OemResources.IsOnSSIVersion is set, both recordings get a maximum recording
            // time of 604800000 and a framerate of 8000. This runs after GetDefaultFramerates, so
            // it overrides the values set there.
            if (OemResources.IsOnSSIVersion)
            {
                videoSource.StandardRecording.MaxRecordingTime = 604800000L;
                videoSource.AlarmRecording.MaxRecordingTime = 604800000L;
                videoSource.StandardRecording.Framerate = 8000;
                videoSource.AlarmRecording.Framerate = 8000;
            }

            // Base-profile audio is switched on only for this group; otherwise it keeps its
            // initial value.
            if (deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.AudioEnabledByDefault))
            {
                videoSource.BaseProfileAudioEnabled = true;
            }

            // Edge-storage devices get one more action child, created disabled.
            if (deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.EdgeStorage))
            {
                childID = this.NextID;
                ActionEntity edgeStorageAction = new ActionEntity(childID, "EdgeStorage", (EntityType)9960L, 10024L);
                edgeStorageAction.Enabled = false;
                videoSource.AddChild(edgeStorageAction);
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(childID, videoSource.ID, -1, TreeType.Logical));
            }

            return videoSource;
        }

        /// <summary>
        /// Choose a Videowallmodule which is most appropriate form a network viewpoint to access the VideoServer.
        /// </summary>
        /// <param name="videoServer">Camera that is being recorded</param>
        /// <param name="parentId">ID of the location that is used as a base to collect all needed Videowall modules</param>
        /// <returns></returns>
        public long SelectAppropriateModule(VideoServerEntity videoServer, long parentId)
        {
            // Selection runs in stages. First comes a module on the same host as the camera's
            // service; failing that, the first module in the branch of parentId; and last, the
            // first entry of whichever module list is then current. The result is -1 when no stage
            // finds a module.
            IEntityAgent entityAgent             = ConfigModeEntityAgent;
            long         selectedVideowallModule = -1;
            List<LightweightEntity> videowallModules = entityAgent.GetLightweightEntitiesByType((EntityType)114L);
            // The camera's service is located by the server's REID. A null result or a result
            // other than OK skips host matching and goes to the warning below.
            MethodResult<LocateServiceResult> locateServiceResult = entityAgent.LocateService(videoServer.REID);
            if (locateServiceResult?.Result == Error.OK)
            {
                // First pick a Videowall with the same host as camera
                foreach (LightweightEntity videowallModule in videowallModules)
                {
                    // Each module is located by its own ID, and a module whose locate call fails
                    // is passed over.
                    MethodResult<LocateServiceResult> test = entityAgent.LocateService(videowallModule.ID);
                    if (test.Result == Error.OK && locateServiceResult.ReturnValue.ServiceHost.Equals(test.ReturnValue.ServiceHost))
                    {
                        // A host match is taken at once, but the loop continues unless the coin
                        // flip below returns 1, so a later module on the same host can replace it.
                        // With two same-host modules, the first is kept only when its flip returns
                        // 1.
                        selectedVideowallModule = videowallModule.ID;

                        // To distribute the load go with 50% probability or until the last one reached
                        if (new Random(DateTime.Now.Millisecond).Next(0, 2) == 1)
                        {
                            break; //Break foreach if current module is picked
                        }
                    }
                }

                // No Videowall is running on same host camera; select the first one in the branch
                if (selectedVideowallModule == -1)
                {
                    // parentId is resolved to an entity and its branch is searched for modules.
                    // The branch list replaces videowallModules, which changes what the final
                    // fallback reads.
                    LightweightEntity parent = entityAgent.GetLightweightEntity(parentId);
                    if (parent != null)
                    {
                        videowallModules        = entityAgent.GetLightweightEntitiesByTypeInBranch((EntityType) 114L, parent.GetBranchID());
                        if (videowallModules.Any())
                        {
                            selectedVideowallModule = videowallModules.First().ID;
                        }
                    }
                }
            }
            else
            {
                // The warning names the server and its ID. Selection then falls through to the
                // first entry of the list of all modules.
                Log.Warn("SelectAppropriateModule", $"Failed to retrieve LocateServiceResult for videoserver with name '{videoServer.Name}' and ID '{videoServer.ID}'.");
            }

            // The final fallback takes the first entry of the current list. That is the list of
            // all modules unless the branch stage replaced it, in which case an empty branch gives
            // -1 even when modules exist elsewhere.
            if (selectedVideowallModule == -1 && videowallModules.Count > 0)
            {
                selectedVideowallModule = videowallModules[0].ID;
            }

            return selectedVideowallModule;
        }

        /// <summary>
        /// Checks if there are further device infos available
        /// </summary>
        /// <param name="deviceEntity">DeviceEntity.</param>
        /// <returns>If check was successful.</returns>
        public MethodResult<Error> CheckDeviceInfos(DeviceEntity deviceEntity)
        {
            // Only video servers are checked. Any other device is logged and yields a result
            // carrying Error.Unknown.
            var info = deviceEntity as VideoServerEntity;
            if (info == null)
            {
                Log.Error("CheckDeviceInfos", "DeviceEntity is none VideoServerEntity!");
                return new MethodResult<Error>(Error.Unknown);
            }

            // The check runs through a device management agent built for the server's installation
            // and REID.
            return new DeviceManagementAgentImpl(info.InstallationID, info.REID).CheckDeviceInfos(info);
        }

        /// <summary>
        /// Turns the loaded tree of originalDevice into the copy in place: the same objects get new
        /// IDs and reset settings. Direct video source children get IDs planned in idMapping. Every
        /// other descendant is renumbered in a walk and recorded in originalIDs, so references that
        /// still hold old IDs can be matched. The locations are then rebuilt from the renumbered
        /// tree.
        /// </summary>
        private Error CopyVideoServer(VideoServerEntity originalDevice, CopyDeviceInfo copyInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            // A copy of the definition is used because ModifySpecialVideoServerDefinition below
            // changes it in place for each source.
            DeviceDefinition deviceDefinition = Definitions.GetDeviceDefinition(originalDevice.Type).Copy();
            // Maps each direct video source's old ID to a newly drawn one before anything is
            // renumbered. Later, references between sources can be translated through it: virtual
            // camera original, first source and audio source.
            Dictionary<long, long> idMapping = new Dictionary<long, long>();
            foreach (HeavyweightEntity child in originalDevice.Children)
            {
                if (child is VideoSourceEntity)
                {
                    idMapping.Add(child.ID, NextID);
                }
            }

            // No clone is made. newEntity and originalDevice are the same object, so every change
            // below applies to the tree passed in.
            HeavyweightEntity newEntity = originalDevice;
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            // The server gets a new ID and is placed under the devices node like a new device, not
            // under the original's parents.
            newEntity.ID = this.NextID;
            newEntity.Name = copyInfo.NewName;
            myTreeLocations.Add(new TreeLocation(newEntity.ID, BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, BranchDevicesID, -1, TreeType.Logical));

            // Host, port and REID change only when the copy settings give a non-empty host or a
            // positive port or REID. Otherwise the copy keeps the original's values.
            if (!string.IsNullOrEmpty(copyInfo.NewHost))
            {
                (newEntity as VideoServerEntity).HardwareHost = copyInfo.NewHost;
            }
            
            if (copyInfo.NewPort > 0)
            {
                (newEntity as VideoServerEntity).HardwarePort = copyInfo.NewPort;
            }

            if (copyInfo.NewReID > 0)
            {
                (newEntity as VideoServerEntity).REID = copyInfo.NewReID;
            }
            
            // Without CopyAuthorization, the credentials are reset to the definition's defaults,
            // which may differ from empty values.
            if (copyInfo.CopyAuthorization == false)
            {
                (newEntity as VideoServerEntity).UseAuthorization = deviceDefinition.DeviceNetworkDefinition.UseAuthentication;
                (newEntity as VideoServerEntity).User             = deviceDefinition.DeviceNetworkDefinition.DefaultUserName;
                (newEntity as VideoServerEntity).Password         = deviceDefinition.DeviceNetworkDefinition.DefaultPassword;
            }

            // remove and create digital/audio inputs
            if (copyInfo.CopyDigitalInputs == false)
            {
                // FindIndex gives the position of the first input of either type, or -1 when there
                // is none. After RemoveAll, CreateDigitalInputs rebuilds the full set from the
                // definition at that position, or appends it when the position is -1. Inputs that
                // sat at positions 2 to 5, for example, are replaced by a fresh block starting at
                // 2.
                int childIndex = newEntity.Children.FindIndex(0, c => (c.Type == (EntityType) 9801L) || (c.Type == (EntityType) 9802L));
                newEntity.Children.RemoveAll(c => (c.Type == (EntityType) 9801L) || (c.Type == (EntityType) 9802L));
                CreateDigitalInputs(newEntity, deviceDefinition.NoOfInputs, childIndex, ref myTreeLocations);
            }

            // remove and create digital/audio outputs
            if (copyInfo.CopyDigitalOutputs == false)
            {
                // Outputs get the same treatment as inputs, using the two output types.
                int childIndex = newEntity.Children.FindIndex(0, c => (c.Type == (EntityType) 9911L) || (c.Type == (EntityType) 9912L));
                newEntity.Children.RemoveAll(c => (c.Type == (EntityType) 9911L) || (c.Type == (EntityType) 9912L));
                CreateDigitalOutputs(newEntity, deviceDefinition.NoOfOutputs, childIndex, ref myTreeLocations);
            }


            // A depth-first walk over all descendants, using a list as a stack: the last entry is
            // taken and its children are pushed. Video sources keep their ID here because they get
            // it from idMapping later, but their children are still walked and renumbered.
            List<HeavyweightEntity> entitiesToModify = new List<HeavyweightEntity>();
            entitiesToModify.AddRange(newEntity.Children);
            Dictionary<long, long> originalIDs = new Dictionary<long, long>();
            while (entitiesToModify.Count > 0)
            {
                HeavyweightEntity currentEntity = entitiesToModify[entitiesToModify.Count - 1];
                entitiesToModify.RemoveAt(entitiesToModify.Count - 1);
                if (!(currentEntity is VideoSourceEntity))
                {
                    long originalID = currentEntity.ID;
                    currentEntity.ID = this.NextID;
                    // Keyed by the new ID, so later code can ask which original ID an entity had.
                    // An entity 500 renumbered to 900 gives originalIDs[900] = 500.
                    originalIDs[currentEntity.ID] = originalID;
                }
                entitiesToModify.AddRange(currentEntity.Children);
            }

            // Counts video sources in child order. It is the one-based index used for names and
            // for the special-server adjustment.
            int noOfVideoSources = 0;

            foreach (HeavyweightEntity child in newEntity.Children)
            {
                if (child is VideoSourceEntity channel)
                {
                    ++noOfVideoSources;

                    string postfix = string.Empty;
                    // For special servers, the definition copy is adjusted for each source in turn
                    // and may yield a name postfix.
                    if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                    {
                        Definitions.ModifySpecialVideoServerDefinition(ref deviceDefinition, noOfVideoSources, ref postfix);
                    }

                    // A postfix wins. Otherwise the number is appended when there is more than one
                    // virtual camera, or the device is in the MultiVideoservers group and has
                    // several cameras or this is source 2 or later. A single-camera device keeps
                    // the plain server name, and anything else appends the number: a copy named
                    // Hall with 2 cameras gives Hall 1 and Hall 2.
                    if (string.IsNullOrEmpty(postfix) == false)
                    {
                        channel.Name = newEntity.Name + postfix;
                    }
                    else if (deviceDefinition.VirtualCameraDefinition != null && deviceDefinition.VirtualCameraDefinition.NoOfVirtualCameras > 1)
                    {
                        channel.Name = string.Format("{0} {1}", newEntity.Name, noOfVideoSources);
                    }
                    else if (deviceDefinition.DeviceGroupMemberships != null &&
                        deviceDefinition.DeviceGroupMemberships.Contains(DeviceGroups.MultiVideoservers) &&
                        deviceDefinition.NoOfCams > 1)
                    {
                        channel.Name = string.Format("{0} {1}", newEntity.Name, noOfVideoSources);
                    }
                    else if (deviceDefinition.DeviceGroupMemberships != null &&
                        deviceDefinition.DeviceGroupMemberships.Contains(DeviceGroups.MultiVideoservers) &&
                        noOfVideoSources > 1)
                    {
                        channel.Name = string.Format("{0} {1}", newEntity.Name, noOfVideoSources);
                    }
                    else if (deviceDefinition.NoOfCams == 1)
                    {
                        channel.Name = newEntity.Name;
                    }
                    else
                    {
                        channel.Name = string.Format("{0} {1}", newEntity.Name, noOfVideoSources);
                    }

                    // Unless rotation is copied, it is switched off and the angle reset to 0.
                    if (copyInfo.CopyRotateImage == false)
                    {
                        channel.RotateImage = false;
                        channel.ImageRotation = 0;
                    }

                    // Settings are reset by reading them from a freshly constructed
                    // VsStandardRecording, so that class's own defaults apply. TimeBasedRecording,
                    // however, is forced to true rather than taken from the default.
                    if (copyInfo.CopyStandardRecording == false)
                    {
                        VsStandardRecording defaultStandardRecording = new VsStandardRecording();
                        channel.StandardRecording.RecordingEnabled = defaultStandardRecording.RecordingEnabled;
                        channel.StandardRecording.TimeRangeID = defaultStandardRecording.TimeRangeID;
                        channel.StandardRecording.PreconditionIDs = defaultStandardRecording.PreconditionIDs;
                        channel.StandardRecording.TimeBasedRecording = true;
                        channel.StandardRecording.MaxRecordingTime = defaultStandardRecording.MaxRecordingTime;
                    }

                    // The alarm recording is reset from a fresh VsAlarmRecording in the same way,
                    // again with TimeBasedRecording forced to true.
                    if (copyInfo.CopyAlarmRecording == false)
                    {
                        VsAlarmRecording defaultAlarmRecording = new VsAlarmRecording();
                        channel.AlarmRecording.RecordingEnabled = defaultAlarmRecording.RecordingEnabled;
                        channel.AlarmRecording.TimeBasedRecording = true;
                        channel.AlarmRecording.MaxRecordingTime = defaultAlarmRecording.MaxRecordingTime;
                    }

                    // Without profiles, the source falls back to one base profile built from the
                    // default capture mode. Extra profiles and classifications are cleared, and
                    // the base profile becomes the standard one. It is fetched permanently only if
                    // standard recording is on, as possibly reset in the block above.
                    if (copyInfo.CopyVideoProfiles == false)
                    {
                        channel.VideoProfiles.Clear();
                        channel.BaseProfileClassifications.Clear();
                        channel.BaseProfileFetchPermanently = channel.StandardRecording.RecordingEnabled;
                        channel.BaseProfileIsStandardProfile = true;
                        channel.StreamingMode = deviceDefinition.DefaultCaptureMode.DefaultStreamDefinition.StreamingMode;
                        channel.BaseProfileTransmission = new Transmission(deviceDefinition.DefaultCaptureMode.DefaultStreamDefinition.DefaultTransmissionType);

                        // Framerates and image sizes are reset as for a new source. Quality,
                        // I-frame distance and bandwidth then come from fresh recording objects.
                        GetDefaultFramerates(deviceDefinition.Type, out channel.StandardRecording.Framerate, out channel.AlarmRecording.Framerate);
                        channel.StandardRecording.ImageSize = deviceDefinition.DefaultCaptureMode.DefaultStreamDefinition.DefaultCameraResolution;
                        channel.AlarmRecording.ImageSize = deviceDefinition.DefaultCaptureMode.DefaultStreamDefinition.DefaultCameraResolution;

                        VsStandardRecording defaultStandardRecording = new VsStandardRecording();
                        channel.StandardRecording.Quality = defaultStandardRecording.Quality;
                        channel.StandardRecording.IFrameDistance = defaultStandardRecording.IFrameDistance;
                        channel.StandardRecording.BandwidthControl = defaultStandardRecording.BandwidthControl;
                        channel.StandardRecording.BandWidth = defaultStandardRecording.BandWidth;

                        VsAlarmRecording defaultAlarmRecording = new VsAlarmRecording();
                        channel.AlarmRecording.Quality = defaultAlarmRecording.Quality;
                        channel.AlarmRecording.IFrameDistance = defaultAlarmRecording.IFrameDistance;
                        channel.AlarmRecording.BandwidthControl = defaultAlarmRecording.BandwidthControl;
                        channel.AlarmRecording.BandWidth = defaultAlarmRecording.BandWidth;
                    }

                    // These are cleared on every copy, whatever the copy settings: privacy masks,
                    // children of type 9931 and both external PTZ links.
                    channel.PrivacyMasks.Clear();
                    channel.Children.RemoveAll(c => c.Type == (EntityType)9931L);
                    channel.ExternalPtzId = 0;
                    channel.ExternalPTZBackReference = 0;

                    // FullFrame.TriggerId still holds the original trigger ID, because the
                    // renumbering walk changed only entity IDs and left this field alone. With no
                    // motion detection channel, fullframeID stays -1.
                    HeavyweightEntity vmfMotionDetector = channel.Children.Find(c => c.Type == (EntityType) 270700L);
                    long fullframeID = -1;
                    if (vmfMotionDetector != null && (vmfMotionDetector as VideoAnalysisMotionDetectionChannel).FullFrame != null)
                    {
                        fullframeID = (vmfMotionDetector as VideoAnalysisMotionDetectionChannel).FullFrame.TriggerId;
                    }
                    // Keeps only the 9814 child whose original ID equals fullframeID. An entity
                    // missing from originalIDs is compared by its current ID. Example: a trigger
                    // that was 500 and is now 900 gives originalIDs[900] = 500, equal to 500, so
                    // it stays; a 9814 child that was 501 is removed.
                    channel.Children.RemoveAll(c => c.Type == (EntityType)9814L && (originalIDs.ContainsKey(c.ID) ? originalIDs[c.ID] : c.ID) != fullframeID);
                    
                    // This is looked up with the source's original ID, before the ID changes, so
                    // the copy can take over the original's logical parent.
                    LightweightEntity channelLW = ConfigModeEntityAgent.GetLightweightEntity(channel.ID);
                    // The source gets the ID planned for it in idMapping. Only direct children are
                    // visited here, and those were all put into idMapping.
                    channel.ID                  = idMapping[channel.ID];
                    // A reference to another source of this server is translated through
                    // idMapping. A negative reference makes the source its own original, and any
                    // other value is kept unchanged.
                    if (idMapping.ContainsKey(channel.VCamOriginalEntityID))
                    {
                        channel.VCamOriginalEntityID = idMapping[channel.VCamOriginalEntityID];
                    }
                    else if (channel.VCamOriginalEntityID < 0)
                    {
                        channel.VCamOriginalEntityID = channel.ID;
                    }

                    if (idMapping.ContainsKey(channel.FirstVideoSourceEntityID))
                    {
                        channel.FirstVideoSourceEntityID = idMapping[channel.FirstVideoSourceEntityID];
                    }
                    

                    // Hardware motion inputs are removed and rebuilt at the position of the first
                    // one, as with the digital I/O. Their count comes from the default capture
                    // mode of the definition.
                    if (copyInfo.CopyMotionDetection == false)
                    {
                        int childIndex = channel.Children.FindIndex(0, c => c.Type == (EntityType) 9808L);
                        channel.Children.RemoveAll(c => c.Type == (EntityType) 9808L);
                        CreateHwMotionInputs(channel, deviceDefinition.DefaultCaptureMode.DefaultStreamDefinition.NoOfHWMDInputs, childIndex, deviceDefinition.DeviceGroupMemberships, ref myTreeLocations);
                    }

                    // The motion detection channel is dropped from every copied source, whatever
                    // CopyMotionDetection says.
                    channel.Children.RemoveAll(c => c.Type == (EntityType) 270700L);
                    // The copied source keeps the original's logical parent and hangs physically
                    // under the new server.
                    myTreeLocations.Add(new TreeLocation(channel.ID, channelLW.LogicalParentID, -1, TreeType.Logical));
                    myTreeLocations.Add(new TreeLocation(channel.ID, newEntity.ID, -1, TreeType.Physical));
                }
            }

            // If the server's audio source points at one of its own sources, it is moved to that
            // source's new ID.
            if (idMapping.ContainsKey(((VideoServerEntity)newEntity).AudioSourceID))
            {
                ((VideoServerEntity)newEntity).AudioSourceID = idMapping[((VideoServerEntity)newEntity).AudioSourceID];
            }

            // store ID > parentID mapping
            Dictionary<long, long> idToParentMapping = new Dictionary<long, long>();
            // A second walk records each child's parent as the child is pushed, so when an entity
            // is popped its parent is known. Every entity except a video source gets both
            // locations under that parent; video sources were handled in the loop above.
            entitiesToModify = new List<HeavyweightEntity>();
            foreach (HeavyweightEntity child in newEntity.Children)
            {
                idToParentMapping.Add(child.ID, newEntity.ID);
                entitiesToModify.Add(child);
            }
            while (entitiesToModify.Count > 0)
            {
                HeavyweightEntity currentEntity = entitiesToModify[entitiesToModify.Count - 1];
                entitiesToModify.RemoveAt(entitiesToModify.Count - 1);
                if ((currentEntity is VideoSourceEntity) == false)
                {
                    long logicalParentId = idToParentMapping[currentEntity.ID];
                    myTreeLocations.Add(new TreeLocation(currentEntity.ID, logicalParentId, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(currentEntity.ID, logicalParentId, -1, TreeType.Logical));
                }

                foreach (HeavyweightEntity child in currentEntity.Children)
                {
                    idToParentMapping.Add(child.ID, currentEntity.ID);
                    entitiesToModify.Add(child);
                }
            }


            Error result = Error.OK;
            // The cast gives null if the root is not a DeviceEntity. CopyDevice calls this method
            // only for video server types.
            newDevice = newEntity as DeviceEntity;
            treeLocations = myTreeLocations;

            return result;
        }

        /// <summary>
        /// Copies devices that need no special handling. The loaded tree is renumbered in place,
        /// root included, and the copy goes under the same physical and logical parents as the
        /// original. Every descendant is placed under its own parent in both trees. No settings are
        /// reset; the name is the only value taken from copyInfo.
        /// </summary>
        private Error CopyDeviceGeneric(DeviceEntity originalDevice, CopyDeviceInfo copyInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            // The original's parents are read from the agent of its own installation, using the
            // original ID, before any ID is changed.
            LightweightEntity originalLW = SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(originalDevice.InstallationID).EntityAgent.GetLightweightEntity(originalDevice.ID);

            DeviceEntity newEntity = originalDevice;
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.Name = copyInfo.NewName;

            // A depth-first walk from the root that gives every entity, the device included, a
            // fresh ID.
            List<HeavyweightEntity> entitiesToModify = new List<HeavyweightEntity> { newEntity };
            while (entitiesToModify.Count > 0)
            {
                HeavyweightEntity currentEntity = entitiesToModify[entitiesToModify.Count - 1];
                entitiesToModify.RemoveAt(entitiesToModify.Count - 1);

                currentEntity.ID = this.NextID;

                entitiesToModify.AddRange(currentEntity.Children);
            }

            myTreeLocations.Add(new TreeLocation(newEntity.ID, originalLW.PhysicalParentID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, originalLW.LogicalParentID, -1, TreeType.Logical));

            Dictionary<long, long> idToParentMapping = new Dictionary<long, long>();
            entitiesToModify = new List<HeavyweightEntity>();
            // originalDevice and newEntity are the same object, so the IDs read here are already
            // the new ones.
            foreach (HeavyweightEntity child in originalDevice.Children)
            {
                idToParentMapping.Add(child.ID, originalDevice.ID);
                entitiesToModify.Add(child);
            }

            while (entitiesToModify.Count > 0)
            {
                HeavyweightEntity currentEntity = entitiesToModify[entitiesToModify.Count - 1];
                entitiesToModify.RemoveAt(entitiesToModify.Count - 1);

                long logicalParentId = idToParentMapping[currentEntity.ID];
                myTreeLocations.Add(new TreeLocation(currentEntity.ID, logicalParentId, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(currentEntity.ID, logicalParentId, -1, TreeType.Logical));

                foreach (HeavyweightEntity child in currentEntity.Children)
                {
                    idToParentMapping.Add(child.ID, currentEntity.ID);
                    entitiesToModify.Add(child);
                }
            }


            Error result = Error.OK;
            newDevice = newEntity;
            treeLocations = myTreeLocations;

            return result;
        }

        /// <summary>
        /// Creates a <see cref="HeavyweightEntities.VideoAnalysis"/> component
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the video analysis to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateVideoAnalysis(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // The analysis channel is created disabled with status -50412, under the devices node
            // in both trees, and gets two analysis triggers as children.
            VideoAnalysis_OV_Channel newEntity = new VideoAnalysis_OV_Channel();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = false;
            newEntity.Status = -50412;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            // For these two bases, the channel gets MediaID 10045 and the next free plugin port,
            // stored as text in ExtDeviceParameterString. GetNextFreePluginPort reads used ports
            // back from that same field.
            if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)270304L, deviceDef.Type) ||
                this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)270305L, deviceDef.Type))
            {
                newEntity.MediaID = 10045L;
                newEntity.ExtDeviceParameterString = GetNextFreePluginPort().ToString();
            }

            // Add analysis triggers
            newEntity.AddChild(new TriggerEntity(this.NextID, "Trigger Bad Signal", (EntityType) 9862L, 10031L));
            // The last child is the trigger just added, so its ID is read back from the child list
            // for both locations.
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Logical));

            newEntity.AddChild(new TriggerEntity(this.NextID, "Trigger Unknown View", (EntityType) 9863L, 10032L));
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Logical));
            

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="TDSIDevice"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the TDSI-Device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateTdsi(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // Builds an enabled device with status 0 and no children, so only the device's own two
            // locations are returned.
            TDSIDevice newEntity = new TDSIDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="SiPassDevice"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the SIPass-Device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="userTreeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        private Error CreateSiPass(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> userTreeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // Built like the plain devices above, plus a user and password taken from createInfo.
            SiPassDevice newEntity = new SiPassDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;
            newEntity.User = createInfo.User;
            newEntity.Pass = createInfo.Password;


            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            newDevice = newEntity;
            userTreeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="SPCDevice"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the SPC-Device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateSpc(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // An enabled device with status 0 that gets one reset action, 64 areas of triggers and
            // actions, and 8 pairs of digital outputs.
            SPCDevice newEntity = new SPCDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            // A single reset action sits directly under the device, ahead of the area triggers.
            ActionEntity resetAllAlarmsAction = new ActionEntity(this.NextID, "ActionSPCResetAllAlarms", (EntityType) 9982L, 3003L);
            newEntity.AddChild(resetAllAlarmsAction);
            myTreeLocations.Add(new TreeLocation(resetAllAlarmsAction.ID, newEntity.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(resetAllAlarmsAction.ID, newEntity.ID, -1, TreeType.Logical));

            // For each of the 64 areas this adds an area-active trigger with three actions under
            // it and an area-inactive trigger, with both triggers disabled. With the reset action
            // and the 16 outputs added afterwards, the device gets 1 + 64 × 5 + 16 = 337
            // descendants, and 676 locations including its own pair.
            for (int i = 1; i <= 64; ++i)
            {
                string triggerName = string.Format(Resource1.SPCTrigger_AreaActive, i);
                long triggerID = this.NextID;
                SPCAreaActiveTrigger areaActiveTrigger = new SPCAreaActiveTrigger(triggerID, triggerName);
                areaActiveTrigger.AreaNumber = i;
                areaActiveTrigger.Enabled = false;
                newEntity.AddChild(areaActiveTrigger);
                myTreeLocations.Add(new TreeLocation(areaActiveTrigger.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(areaActiveTrigger.ID, newEntity.ID, -1, TreeType.Logical));

                // The arm, force-arm and disarm actions hang under the active trigger, not the
                // device, so their locations name the trigger as parent.
                ActionEntity areaArm = new ActionEntity(this.NextID, "ActionSPCAreaArm", (EntityType) 9983L, 3003L);
                areaActiveTrigger.AddChild(areaArm);
                myTreeLocations.Add(new TreeLocation(areaArm.ID, areaActiveTrigger.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(areaArm.ID, areaActiveTrigger.ID, -1, TreeType.Logical));

                ActionEntity areaForceArm = new ActionEntity(this.NextID, "ActionSPCAreaForceArm", (EntityType) 9984L, 3003L);
                areaActiveTrigger.AddChild(areaForceArm);
                myTreeLocations.Add(new TreeLocation(areaForceArm.ID, areaActiveTrigger.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(areaForceArm.ID, areaActiveTrigger.ID, -1, TreeType.Logical));

                ActionEntity areaDisArm = new ActionEntity(this.NextID, "ActionSPCAreaDisArm", (EntityType) 9985L, 3003L);
                areaActiveTrigger.AddChild(areaDisArm);
                myTreeLocations.Add(new TreeLocation(areaDisArm.ID, areaActiveTrigger.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(areaDisArm.ID, areaActiveTrigger.ID, -1, TreeType.Logical));

                triggerName = string.Format(Resource1.SPCTrigger_AreaInactive, i);
                triggerID = this.NextID;
                SPCAreaInactiveTrigger areaInactiveTrigger = new SPCAreaInactiveTrigger(triggerID, triggerName);
                areaInactiveTrigger.AreaNumber = i;
                areaInactiveTrigger.Enabled = false;
                newEntity.AddChild(areaInactiveTrigger);
                myTreeLocations.Add(new TreeLocation(areaInactiveTrigger.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(areaInactiveTrigger.ID, newEntity.ID, -1, TreeType.Logical));
           }

            // Eight output numbers, each a high and low pair, are appended after the areas.
            this.CreateDigitalOutputs(newEntity, 8, -1, ref myTreeLocations);

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="ATSDevice"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the ATS-Device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateAts(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // An enabled device with status 0 and no children, returned with its own two locations
            // only.
            ATSDevice newEntity = new ATSDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="SchneiderDevice"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the Schneider-Device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateSchneiderIntercom(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // Built the same way as the plain devices above: enabled, status 0, no children.
            SchneiderDevice newEntity = new SchneiderDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="AudioServerEntity"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the audio server to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateAudioServer(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);
            // The audio source's type comes from the first supported video source type of the
            // definition, so that list must not be empty.
            VideoCameraDefinition videoCameraDef = Definitions.GetVideoCameraDefinition(deviceDef.SupportedVideoSourceTypes[0]);

            AudioServerEntity newEntity = new AudioServerEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;
            // The host from createInfo is stored as the SIP address.
            newEntity.SIPAddress = createInfo.Host;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            AudioSourceEntity newAudioSource = new AudioSourceEntity();
            newAudioSource.ID = this.NextID;
            newAudioSource.Name = newEntity.Name;
            newAudioSource.Type = videoCameraDef.Type;
            newEntity.AddChild(newAudioSource);
            // Like a video source, the audio source sits logically under BranchPathID and
            // physically under the server.
            myTreeLocations.Add(new TreeLocation(newAudioSource.ID, this.BranchPathID, -1, TreeType.Logical));
            myTreeLocations.Add(new TreeLocation(newAudioSource.ID, newEntity.ID, -1, TreeType.Physical));

            // The loop runs once, so the audio source gets exactly one command button.
            for (int i = 0; i < 1; ++i)
            {
                newAudioSource.Commands.Add(new AudioCommandButton());
            }


            // Start and stop triggers go under the audio source, and each ID is read back from the
            // last child.
            newAudioSource.AddChild(new TriggerEntity(this.NextID, SolneDor.TextResources.Resource1.VOIP_AudioStartTrigger, (EntityType)9811L, 3004L));
            myTreeLocations.Add(new TreeLocation(newAudioSource.Children[newAudioSource.ChildCount - 1].ID, newAudioSource.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newAudioSource.Children[newAudioSource.ChildCount - 1].ID, newAudioSource.ID, -1, TreeType.Logical));


            newAudioSource.AddChild(new TriggerEntity(this.NextID, SolneDor.TextResources.Resource1.VOIP_AudioStopTrigger, (EntityType)9812L, 3004L));
            myTreeLocations.Add(new TreeLocation(newAudioSource.Children[newAudioSource.ChildCount - 1].ID, newAudioSource.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newAudioSource.Children[newAudioSource.ChildCount - 1].ID, newAudioSource.ID, -1, TreeType.Logical));


            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="SPS"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the SPS-Device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateSps(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            SPS newEntity = new SPS();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            // The host and credentials come from createInfo. The port is always the definition's
            // default HTTP port and the API is its default version.
            newEntity.HardwareHost = createInfo.Host;
            newEntity.HardwarePort = deviceDef.DeviceNetworkDefinition.DefaultHttpPort;
            newEntity.API = deviceDef.DefaultApiVersion;
            newEntity.User = createInfo.User;
            newEntity.Password = createInfo.Password;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

           

            // For each input number i, adds an on and an off input, both disabled with InputNumber
            // i, appended to the device. Outputs follow the same pattern below, so 2 inputs and 1
            // output give 6 children.
            for (int i = 1; i <= deviceDef.NoOfInputs; ++i)
            {
                long id = this.NextID;
                string logicName = string.Format("{0} {1}", SolneDor.TextResources.Resource1.SPS_InputOn, i);
                SPSInputOn input1 = new SPSInputOn(id, logicName) {InputNumber = i};
                input1.Enabled = false;
                newEntity.AddChild(input1);
                myTreeLocations.Add(new TreeLocation(input1.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(input1.ID, newEntity.ID, -1, TreeType.Logical));

                id = this.NextID;
                logicName = string.Format("{0} {1}", SolneDor.TextResources.Resource1.SPS_InputOff, i);
                SPSInputOff input2 = new SPSInputOff(id, logicName) {InputNumber = i};
                input2.Enabled = false;
                newEntity.AddChild(input2);
                myTreeLocations.Add(new TreeLocation(input2.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(input2.ID, newEntity.ID, -1, TreeType.Logical));
            }

            for (int i = 1; i <= deviceDef.NoOfOutputs; ++i)
            {
                long id = this.NextID;
                string logicName = string.Format("{0} {1}", SolneDor.TextResources.Resource1.SPS_OutputOn, i);
                SPSOutputOn input1 = new SPSOutputOn(id, logicName) {OutputNumber = i};
                input1.Enabled = false;
                newEntity.AddChild(input1);
                myTreeLocations.Add(new TreeLocation(input1.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(input1.ID, newEntity.ID, -1, TreeType.Logical));

                id = this.NextID;
                logicName = string.Format("{0} {1}", SolneDor.TextResources.Resource1.SPS_OutputOff, i);
                SPSOutputOff input2 = new SPSOutputOff(id, logicName) {OutputNumber = i};
                input2.Enabled = false;
                newEntity.AddChild(input2);
                myTreeLocations.Add(new TreeLocation(input2.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(input2.ID, newEntity.ID, -1, TreeType.Logical));
            }

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="GenericAccessControl"/>.
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the access control device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateAccessControlDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            //Create
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // The access control device is enabled with status 0, and createInfo.Host becomes its
            // IP.
            GenericAccessControl newEntity = new GenericAccessControl();

            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;
            newEntity.IP = createInfo.Host;

            // The runtime entity named by ReID is loaded to find its selected plugin by UUID. When
            // loading fails or no plugin matches, the capability flags, port and credentials keep
            // the new entity's initial values.
            var deviceEntity = ConfigModeEntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(createInfo.ReID, null);
            if (deviceEntity.Result == Error.OK)
            {
                RuntimeGenericAccessControl runtimeGenericAccessControl = deviceEntity.ReturnValue;
                var pluginInfo = runtimeGenericAccessControl.AvailablePlugins.Find(plugin => plugin.PluginUUID == runtimeGenericAccessControl.SelectedPlugin);
                if (pluginInfo != null)
                {
                    newEntity.CanAuthenticate = pluginInfo.CanAuthenticate;
                    newEntity.CanSetHostOrIP = pluginInfo.CanSetHostOrIP;
                    newEntity.CanSetPort = pluginInfo.CanSetPort;
                    newEntity.Password = pluginInfo.DefaultPassword;
                    newEntity.Port = pluginInfo.DefaultPort;
                    newEntity.User = pluginInfo.DefaultUser;
                }
            }
            
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            // The logical parent is the configuration branch itself, while the physical parent is
            // the devices node.
            myTreeLocations.Add(new TreeLocation(newEntity.ID, ApplicationViewModel.ViewModel.ConfigModeBranchID, -1, TreeType.Logical));

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="EventInterfaceDeviceEntity"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the event interface device to create</param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateEventInterfaceDevice(CreateDeviceInfo createInfo, out DeviceEntity device, out IEnumerable<TreeLocation> treeLocations)
        {
            //Create
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            EventInterfaceDeviceEntity newEntity = new EventInterfaceDeviceEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            // This device is enabled but has status -50412, whereas the other enabled builders use
            // 0.
            newEntity.Status = -50412;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            // As with access control devices, the logical parent is the configuration branch and
            // not its devices node.
            myTreeLocations.Add(new TreeLocation(newEntity.ID, ApplicationViewModel.ViewModel.ConfigModeBranchID, -1, TreeType.Logical));

            device = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a generic network device
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the generic network device to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateGenericNetworkDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // An enabled device with status 0 and the definition's default API version, with no
            // children.
            GNDEntity newEntity = new GNDEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = true;
            newEntity.Status = 0;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;
            newEntity.API = deviceDef.DefaultApiVersion;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="VcaApiChannelEntity"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the Api-Channel to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateApiChannel(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            VcaApiChannelEntity newEntity = new VcaApiChannelEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = this.NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = false;
            newEntity.Status = -50412;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;
            // The channel is marked as created here. Apart from that it is built like the analysis
            // channel above, without the plugin port.
            newEntity.ChannelCreatedInSolneDor = true;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            // Add analysis triggers
            newEntity.AddChild(new TriggerEntity(this.NextID, "Trigger Bad Signal", (EntityType)9862L, 10031L));
            // As in the analysis builder, each trigger's ID is read back from the last child for
            // both locations.
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Logical));

            newEntity.AddChild(new TriggerEntity(this.NextID, "Trigger Unknown View", (EntityType)9863L, 10032L));
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.Children[newEntity.ChildCount - 1].ID, newEntity.ID, -1, TreeType.Logical));


            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="LPRLane"/>
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo"/> with infomration about the LPR lane to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity"/></param>
        /// <param name="treeLocations"><see cref="IEnumerable{T}"/> of <see cref="TreeLocation"/> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateLPRLane(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            LPRLane newEntity = new LPRLane();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.InitHeavyweightEntity(this.NextID, ConfigModeEntityAgent.InstallationID, false, -50412, deviceDef.Type, createInfo.Name, deviceDef.DefaultMediaID);
            
            // The three trigger IDs are drawn and stored on the lane before the triggers exist.
            // The trigger entities below are then created with these same IDs, which ties each
            // trigger to its field.
            newEntity.TriggerIDUnknownLicensePlate = NextID;
            newEntity.TriggerIDWrongLane = NextID;
            newEntity.TriggerIDWrongTime = NextID;
            newEntity.REID = createInfo.ReID;

            // The lane starts with one enabled list under the default name, with its own trigger
            // ID.
            LicensePlateGroupList defaultGroupList = new LicensePlateGroupList() { Enabled = true, Name = LicensePlateGroupList.DefaultName, TriggerID =  NextID};
            newEntity.Lists.Add(defaultGroupList);

            myTreeLocations.Add(new TreeLocation(newEntity.EntityID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.EntityID, this.BranchDevicesID, -1, TreeType.Logical));

            {
                ActionEntity actionEntity = new ActionEntity(NextID, "Start", (EntityType)9961L, 10010L);
                newEntity.AddChildEntity(actionEntity);

                myTreeLocations.Add(new TreeLocation(actionEntity.ID, newEntity.EntityID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(actionEntity.ID, newEntity.EntityID, -1, TreeType.Logical));
            }

            // no default text in triggers so it is stays backwards compatible to 'Video%'-rule
            {
               // The three role triggers all use the plain text "Trigger" as their name and differ
               // only by type and media ID.
               TriggerEntity triggerEntity = new TriggerEntity(newEntity.TriggerIDUnknownLicensePlate, "Trigger", (EntityType)9831L, 10008L);
               newEntity.AddChildEntity(triggerEntity);

               myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Physical));
               myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Logical));
            }
            {
                TriggerEntity triggerEntity = new TriggerEntity(newEntity.TriggerIDWrongLane, "Trigger", (EntityType)9834L, 10006L);
                newEntity.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Logical));
            }
            {
                TriggerEntity triggerEntity = new TriggerEntity(newEntity.TriggerIDWrongTime, "Trigger", (EntityType)9833L, 10007L);
                newEntity.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Logical));
            }

            // One trigger per list, named and enabled like that list. The ID comes from
            // defaultGroupList, and it matches here because that is the only list.
            foreach (var listEntity in newEntity.Lists)
            {
                TriggerEntity triggerEntity = new TriggerEntity(defaultGroupList.TriggerID, listEntity.Name, (EntityType)9832L, 10009L);
                triggerEntity.Enabled = listEntity.Enabled;
                newEntity.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newEntity.EntityID, -1, TreeType.Logical));
            }


            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a <see cref="LprVcaChannel" />
        /// </summary>
        /// <param name="createInfo"><see cref="CreateDeviceInfo" /> with infomration about the LPR channel to create</param>
        /// <param name="newDevice">The created <see cref="DeviceEntity" /></param>
        /// <param name="treeLocations"><see cref="System.Collections.Generic.IEnumerable{T}" /> of <see cref="TreeLocation" /> with location infomration about the created device</param>
        /// <returns>Error code indicating success, if no success th error code represents the error that ocured</returns>
        protected Error CreateLPRChannel(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // Unlike the lane builder, the channel holds only a start action and one lane. The
            // license plate triggers and list sit under that lane.
            LprVcaChannel         newEntity    = new LprVcaChannel();
            List<TreeLocation>    myTreeLocations = new List<TreeLocation>();
            newEntity.InitHeavyweightEntity(this.NextID, ConfigModeEntityAgent.InstallationID, false, -50412, deviceDef.Type, createInfo.Name, deviceDef.DefaultMediaID);
            newEntity.REID = createInfo.ReID;
            

            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, this.BranchDevicesID, -1, TreeType.Logical));

            {
                ActionEntity actionEntity = new ActionEntity(NextID, "Start", (EntityType) 9961L, 10010L);
                newEntity.AddChildEntity(actionEntity);

                myTreeLocations.Add(new TreeLocation(actionEntity.ID, newEntity.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(actionEntity.ID, newEntity.ID, -1, TreeType.Logical));
            }

            LprVcaLane lane = new LprVcaLane();
            // The lane has type 270011, is named "Lane 1" and has media ID 10011. Its locations
            // name the channel as parent in both trees.
            lane.InitHeavyweightEntity(this.NextID, ConfigModeEntityAgent.InstallationID, false, 0, (EntityType)270011L, "Lane 1", 10011L);
            newEntity.AddChildEntity(lane);

            myTreeLocations.Add(new TreeLocation(lane.ID, newEntity.ID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(lane.ID, newEntity.ID, -1, TreeType.Logical));

            // The trigger IDs are drawn after the lane's own ID and then used for the lane's
            // triggers, as in the lane builder above.
            lane.TriggerIDUnknownLicensePlate = NextID;
            lane.TriggerIDWrongLane = NextID;
            lane.TriggerIDWrongTime = NextID;


            LicensePlateGroupList defaultGroupList = new LicensePlateGroupList() { Enabled = true, Name = LicensePlateGroupList.DefaultName, TriggerID =  NextID };
            lane.Lists.Add(defaultGroupList);

            // no default text in triggers so it is stays backwards compatible to 'Video%'-rule
            {
                TriggerEntity triggerEntity = new TriggerEntity(lane.TriggerIDUnknownLicensePlate, "Trigger", (EntityType) 9831L, 10008L);
                lane.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Logical));
            }
            {
                TriggerEntity triggerEntity = new TriggerEntity(lane.TriggerIDWrongLane, "Trigger", (EntityType) 9834L, 10006L);
                lane.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Logical));
            }
            {
                TriggerEntity triggerEntity = new TriggerEntity(lane.TriggerIDWrongTime, "Trigger", (EntityType) 9833L, 10007L);
                lane.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Logical));
            }

            foreach (var listEntity in lane.Lists)
            {
                // The list trigger goes under the lane, so its locations name the lane and not the
                // channel.
                TriggerEntity triggerEntity = new TriggerEntity(defaultGroupList.TriggerID, listEntity.Name, (EntityType) 9832L, 10009L);
                triggerEntity.Enabled = listEntity.Enabled;
                lane.AddChildEntity(triggerEntity);

                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Physical));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, lane.ID, -1, TreeType.Logical));
            }


            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }



        /// <summary>
        /// Creates a new AnalyticsServer3D
        /// </summary>
        /// <param name="createInfo"> <see cref="CreateDeviceInfo"/> with infomration about the AnalyticsServer3DDevice to create. </param>
        /// <param name="newDevice">Created <see cref="AnalyticsServer3DDevice"/> if successful.</param>
        /// <param name="treeLocations">Created <see cref="TreeLocation"/>s for the new <see cref="AnalyticsServer3DDevice"/> if successful.</param>
        /// <returns>Error code indicating success. If not success th error code represents the error that ocured.</returns>
        protected Error CreateAnalyticsServer3DDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            // A disabled device with status -50412 and no children.
            AnalyticsServer3DDevice newEntity = new AnalyticsServer3DDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newEntity.ID = NextID;
            newEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newEntity.Enabled = false;
            newEntity.Status = -50412;
            newEntity.Type = deviceDef.Type;
            newEntity.Name = createInfo.Name;
            newEntity.MediaID = deviceDef.DefaultMediaID;
            newEntity.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newEntity.ID, BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(newEntity.ID, BranchDevicesID, -1, TreeType.Logical));

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        /// <summary>
        /// Creates a new VideowallScreenEntity and all child module entities.
        /// </summary>
        /// <param name="createInfo"> <see cref="CreateDeviceInfo"/> with infomration about the Videowallscreen to create. </param>
        /// <param name="newDevice">Created <see cref="VideowallScreenEntity"/> if successful.</param>
        /// <param name="treeLocations">Created <see cref="TreeLocation"/>s for the new <see cref="VideowallScreenEntity"/> and all child module entites if successful.</param>
        /// <returns>Error code indicating success. If not success th error code represents the error that ocured.</returns>
        protected Error CreateVideowallScreen(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            VideowallScreenEntity screen = new VideowallScreenEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            screen.ID = this.NextID;
            screen.InstallationID = this.ConfigModeEntityAgent.InstallationID;
            screen.Enabled = true;
            screen.Status = 0;
            // The screen takes its type from createInfo, while the port check below uses the
            // definition's type.
            screen.Type = createInfo.Type;
            screen.Name = createInfo.Name;
            screen.MediaID = deviceDef.DefaultMediaID;
            screen.HostIP = createInfo.Host;
            // Port 7001 applies only when the definition's type is 882; other types get 0. Every
            // module copies this port.
            screen.Port = ((EntityType)882L == deviceDef.Type) ? 7001 : 0;

            myTreeLocations.Add(new TreeLocation(screen.ID, this.BranchDevicesID, -1, TreeType.Physical));
            myTreeLocations.Add(new TreeLocation(screen.ID, this.BranchDevicesID, -1, TreeType.Logical));

            // One module per grid cell, ModuleNumberX × ModuleNumberY, read from the new screen
            // because nothing here sets the grid. A 2 × 2 screen named Wall gives Wall (0/0), Wall
            // (0/1), Wall (1/0) and Wall (1/1), in that order.
            for (int x = 0; x < screen.ModuleNumberX; x++)
            {

                for (int y = 0; y < screen.ModuleNumberY; y++)
                {
                    VideowallScreenModuleEntity module = new VideowallScreenModuleEntity();
                    module.ID = this.NextID;
                    module.Name = string.Format("{0} ({1}/{2})", screen.Name, x, y);
                    module.HostIP = screen.HostIP;
                    // Each module copies the screen's display, local flag, grid size and
                    // resolution, and records its own x and y index.
                    module.DisplayHostName = screen.DisplayHostName;
                    module.IsLocalScreen = screen.IsLocalScreen;
                    module.ModuleNumberX = screen.ModuleNumberX;
                    module.ModuleNumberY = screen.ModuleNumberY;
                    module.ModuleIndexX = x;
                    module.ModuleIndexY = y;
                    module.ModuleResolutionX = screen.ModuleResolutionX;
                    module.ModuleResolutionY = screen.ModuleResolutionY;
                    module.MediaID = 11002L;
                    module.Port = screen.Port;
                    // The module type follows the screen type: 883 gives 893, 882 gives 892, and
                    // any other type gives 891.
                    if ((EntityType)883L == screen.Type)
                    {
                        module.Type = (EntityType)893L;
                    }
                    else if ((EntityType)882L == screen.Type)
                    {
                        module.Type = (EntityType)892L;
                    }
                    else
                    {
                        module.Type = (EntityType)891L;
                    }
                    screen.AddChild(module);
                    myTreeLocations.Add(new TreeLocation(module.ID, screen.ID, -1, TreeType.Physical));
                    myTreeLocations.Add(new TreeLocation(module.ID, screen.ID, -1, TreeType.Logical));
                }
            }

            newDevice = screen;
            treeLocations = myTreeLocations;
            return Error.OK;
        }




        /// <summary>
        /// Creates a screenscraping device for the barco screen scraping interface.
        /// </summary>
        /// <param name="createInfo"> <see cref="CreateDeviceInfo"/> with infomration about the screenscraping client to create. </param>
        /// <param name="newDevice">Created <see cref="BarcoScreenScrapingEntity"/> if successful.</param>
        /// <param name="treeLocations">Created <see cref="TreeLocation"/>s for the new <see cref="BarcoScreenScrapingEntity"/> if successful.</param>
        /// <returns>Error code indicating success. If not success th error code represents the error that ocured.</returns>
        protected Error CreateBarcoScreenScrapingSource(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            DeviceDefinition deviceDef = Definitions.GetDeviceDefinition(createInfo.Type);

            BarcoScreenScrapingEntity newEntity = new BarcoScreenScrapingEntity
            {
                ID = NextID,
                InstallationID = ConfigModeEntityAgent.InstallationID,
                Enabled = true,
                Status = 0,
                Type = deviceDef.Type,
                Name = createInfo.Name,
                MediaID = deviceDef.DefaultMediaID,
                Hostname = createInfo.Host
            };

            // Only the device's own two locations are returned. The logical one is listed first,
            // which StoreDevice tolerates because it looks locations up by tree type.
            List<TreeLocation> myTreeLocations = new List<TreeLocation>
            {
                new TreeLocation(newEntity.ID, BranchDevicesID, -1, TreeType.Logical),
                new TreeLocation(newEntity.ID, BranchDevicesID, -1, TreeType.Physical)
            };

            newDevice = newEntity;
            treeLocations = myTreeLocations;
            return Error.OK;
        }

        private int GetNextFreePluginPort()
        {
            // Ports start at 64500. Used ports are parsed from ExtDeviceParameterString of
            // existing entities of type 2703, skipping null entries, empty strings and text that
            // is not a whole number.
            const int rangeStartPort = 64500;
            int port = rangeStartPort;

            List<int> usedPortsInConf = new List<int>();
            var videoAnalysisChannels = ConfigModeEntityAgent.GetHeavyweightEntitiesByType<VideoAnalysis_OV_Channel>((EntityType)2703L);
            if (videoAnalysisChannels.Result == Error.OK)
            {
                foreach (var item in videoAnalysisChannels.ReturnValue)
                {
                    if (!string.IsNullOrEmpty(item?.ExtDeviceParameterString))
                    {
                        int itemPort;
                        if (int.TryParse(item.ExtDeviceParameterString, out itemPort))
                        {
                            usedPortsInConf.Add(itemPort);
                        }
                    }
                }
            }
            
            // Returns the first unused port from 64500 on; with 64500 and 64501 used, the result
            // is 64502. The loop stops once the port passes 65000, so if 64500 through 65000 are
            // all used, the result is 65001.
            while (usedPortsInConf.Contains(port) && port <= 65000)
            {
                port++;
            }
            return port;
        }

        #region Basics

        /// <summary>
        /// The ID of the branch devices
        /// </summary>
        virtual protected long BranchDevicesID
        {
            get
            {
                // Scans the physical children of the configuration branch and returns the first of
                // type 3010. The agent is queried again on every read.
                foreach (LightweightEntity sub in ConfigModeEntityAgent.GetLightweightEntity(ApplicationViewModel.ViewModel.ConfigModeBranchID).GetPhysicalChildren())
                {
                    if (sub.Type == (EntityType)3010L)
                    {
                        return sub.ID;
                    }
                }

                // 101 is returned when the branch has no such child.
                return 101;
            }
        }

        /// <summary>
        /// The branch where we can put actions into
        /// </summary>
        virtual protected long BranchPathID
        {
            get
            {
                // Video sources and audio sources use this as their logical parent.
                return ApplicationViewModel.ViewModel.ConfigModeBranchID;
            }
        }

        /// <summary>
        /// Creates a new entitie ID for the current configmode database
        /// </summary>
        virtual protected long NextID
        {
            get
            {
                // Read once per new entity. Where an entity and its locations need the same ID,
                // the value is kept in a local or read back from the entity.
                return this.ConfigModeEntityAgent.NextId;
            }
        }

        /// <summary>
        /// The provided entity and all it's children will get the specified installation id.
        /// </summary>
        /// <param name="entity">Entity to start, children starting from this point included.</param>
        /// <param name="installationID">Installation ID.</param>
        public void SetInstallationID(HeavyweightEntity entity, Guid installationID)
        {
            // Null is ignored, so CreateDevice can call this even when no builder matched.
            if (entity == null)
                return;
            // A depth-first walk with a list as a stack, so every entity in the tree, the start
            // included, gets the ID.
            var entitiesToModify = new List<HeavyweightEntity> { entity };
            while (entitiesToModify.Count > 0)
            {
                HeavyweightEntity currentEntity = entitiesToModify[entitiesToModify.Count - 1];
                currentEntity.InstallationID = installationID;
                entitiesToModify.RemoveAt(entitiesToModify.Count - 1);
                entitiesToModify.AddRange(currentEntity.Children);
            }
        }

        /// <summary>
        /// Checks if the specific name already exists in the Installation
        /// </summary>
        /// <param name="name">Name to be checked</param>
        /// <param name="message">Message if Check fails</param>
        /// <param name="description">Description of why check fails</param>
        /// <returns></returns>
        internal bool IsNameUnique(string name, out string message, out string description)
        {
            // Uniqueness is checked only against devices: entities of type 20 or a kind of it (the
            // agent's name check compares the exact type, which no device has).
            bool valid = !ConfigModeEntityAgent.GetAllLightweightEntities().Any(entity => entity.Name == name && ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)20L, entity.Type));

            // On failure, the message is the localized not-unique text with the name inserted. On
            // success, both out strings are empty rather than null.
            if (!valid)
            {
                message = string.Format(Resource1.AddEntityNameNotUniqueDefault, name);
                description = Resource1.AddEntityNameNotUniqueDescription;
                return false;
            }
            message = string.Empty;
            description = string.Empty;
            return true;
        }

        #endregion

        #region Create Devices

        /// <summary>
        /// Creates a new device.
        /// </summary>
        /// <param name="createInfo">Manage creation details like type and counter.</param>
        /// <param name="newDevice">Out parameter with created device.</param>
        /// <param name="treeLocations">Out parameter with created tree locations.</param>
        /// <returns>Default success.</returns>
        virtual internal Error CreateDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            // These defaults are what the caller gets when no base type below matches: Unknown and
            // null outputs.
            var result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            // The first base type that the requested type equals or derives from wins. A type that
            // matches several bases therefore takes the earliest branch, so the order matters
            // wherever the base types overlap.
            if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)200L, createInfo.Type))
            {
                result = this.CreateVideoServer(createInfo, out newDevice, out treeLocations);
            }
            // VCA Operator View
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)270307L, createInfo.Type))
            {
                result = this.CreateAnalyticsServer3DDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2703L, createInfo.Type))
            {
                result = this.CreateVideoAnalysis(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)231L, createInfo.Type))
            {
                result = this.CreateTdsi(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)236L, createInfo.Type))
            {
                result = this.CreateSiPass(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)234L, createInfo.Type))
            {
                result = this.CreateSpc(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)235L, createInfo.Type))
            {
                result = this.CreateAts(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)232L, createInfo.Type))
            {
                result = this.CreateSchneiderIntercom(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)240L, createInfo.Type))
            {
                result = this.CreateAudioServer(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)220L, createInfo.Type))
            {
                result = this.CreateSps(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)230L, createInfo.Type))
            {
                result = this.CreateGenericNetworkDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)237L, createInfo.Type))
            {
                result = this.CreateAccessControlDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2381L, createInfo.Type))
            {
                result = this.CreateEventInterfaceDevice(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)270000L, createInfo.Type))
            {
                result = this.CreateLPRLane(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)27001L, createInfo.Type))
            {
                result = this.CreateLPRChannel(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)2706L, createInfo.Type))
            {
                result = this.CreateApiChannel(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)88L, createInfo.Type))
            {
                result = this.CreateVideowallScreen(createInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)86L, createInfo.Type))
            {
                result = this.CreateBarcoScreenScrapingSource(createInfo, out newDevice, out treeLocations);
            }

            // Stamps the configuration installation on the whole created tree, overriding what the
            // builders set. It does nothing when newDevice is null.
            SetInstallationID(newDevice, ConfigModeEntityAgent.InstallationID);
            return result;
        }

        #endregion

        #region Copy Devices

        internal Error CopyDevice(CopyDeviceInfo copyInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            // Loads the original device as an entity tree by its ID. The copy routines change this
            // loaded tree in place. If loading fails, the result stays Unknown and both outputs
            // stay null.
            MethodResult<HeavyweightEntity> completeEntityTree = this.ConfigModeEntityAgent.GetHeavyweightEntitiesAsTree(copyInfo.OriginalDeviceID, null, 2);
            if (completeEntityTree.Result == Error.OK)
            {
                result = this.CopyDevice(copyInfo, completeEntityTree.ReturnValue, out newDevice, out treeLocations);
            }

            return result;
        }

        /// <summary>
        /// Copies the provided device entity in a new device entity with the help of copy settings.
        /// </summary>
        /// <param name="copyInfo">Copy settings.</param>
        /// <param name="entity">Entity to copy.</param>
        /// <param name="newDevice">Copied entity.</param>
        /// <param name="treeLocations">Treelocations for new entity.</param>
        /// <returns>Copy result, OK mean success.</returns>
        internal Error CopyDevice(CopyDeviceInfo copyInfo, HeavyweightEntity entity, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            // A null tree gives Unknown with null outputs.
            if (entity == null)
            {
                return result;
            }

            // Video servers get the dedicated copy with resets and ID translation, and the listed
            // bases go through the generic copy. Any other type returns Unknown with null outputs.
            if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)200L, entity.Type))
            {
                result = this.CopyVideoServer((VideoServerEntity)entity, copyInfo, out newDevice, out treeLocations);
            }
            else if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)231L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)234L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)235L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)232L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)230L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)220L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)86L, entity.Type) ||
                     this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)88L, entity.Type)
                    )

            {
                result = this.CopyDeviceGeneric((DeviceEntity)entity, copyInfo, out newDevice, out treeLocations);
            }

            return result;
        }

        /// <summary>
        /// Checks if the specific entity can be copied
        /// </summary>
        /// <param name="type">Entitytype to check copyability.</param>
        /// <returns>False if entity is a video analysis, an API channel or an audio server. True Otherwise.</returns>
        internal bool CanCopy(EntityType type)
        {
            // Returns false for these four bases and true for everything else. CopyDevice,
            // however, only handles the bases it lists, and returns Unknown for the rest.
            IEntityAgent entityAgent = ConfigModeEntityAgent;
            //This Devices must not be Copyable. Restrictions come from Datamodel as some Processing must be done at the time of instantiation.
            if (entityAgent.IsEqualOrSubtypeOf((EntityType)2703L, type)
                || entityAgent.IsEqualOrSubtypeOf((EntityType)2700L, type)
                || entityAgent.IsEqualOrSubtypeOf((EntityType)2706L, type)
                || entityAgent.IsEqualOrSubtypeOf((EntityType)240L, type))
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Stores a new device in the database.
        /// </summary>
        /// <param name="device">New device that should be stored.</param>
        /// <param name="treeLocations">Tree locations of the device.</param>
        /// <returns>No default success but more errors could occur.</returns>
        public Error StoreDevice(HeavyweightEntity device, IEnumerable<TreeLocation> treeLocations)
        {
            // store with disabled and enable in the aftermath
            bool before = device.Enabled;
            // device is the root of a tree built by CreateDevice or CopyDevice. Its locations and
            // those of every descendant must be present in treeLocations.
            device.Enabled = false;
            //storing
            var entitiesToStore = new Queue<HeavyweightEntity>();
            // Copied into a list so Find can search it repeatedly; the caller's sequence is
            // enumerated once.
            var oldLocations    = new List<TreeLocation>(treeLocations);
            var result          = new List<long>();

            // Each tuple holds the entity, its physical parent and index, and its logical parent
            // and index.
            var newLocations = new List<Tuple<BusinessLogic.HeavyweightEntity, long, long, long, long>>();

            // A breadth-first walk: the device comes first, then its children level by level, so
            // every parent precedes its children in the bulk call.
            entitiesToStore.Enqueue(device);
            while (entitiesToStore.Count > 0)
            {
                HeavyweightEntity currentEntity = entitiesToStore.Dequeue();
                // The first location of each tree type for the entity's ID is used. Both must
                // exist, because their parent and index are read without a null check.
                TreeLocation physicalLocation = oldLocations.Find(loc => loc.EntityID == currentEntity.ID && (loc.TreeType == TreeType.Physical));
                TreeLocation logicalLocation = oldLocations.Find(loc => loc.EntityID == currentEntity.ID && (loc.TreeType == TreeType.Logical));
                newLocations.Add(new Tuple<BusinessLogic.HeavyweightEntity, long, long, long, long>(currentEntity, physicalLocation.ParentID, (long)physicalLocation.Index, logicalLocation.ParentID, (long)logicalLocation.Index));

                foreach (HeavyweightEntity child in currentEntity.Children)
                {
                    entitiesToStore.Enqueue(child);
                    // Descendants of base 210 are remembered so they can be deleted by ID if
                    // storing fails.
                    if (this.ConfigModeEntityAgent.IsEqualOrSubtypeOf((EntityType)210L, child.Type))
                    {
                        result.Add(child.ID);
                    }
                }
            }

            // All entities are added in one call. Success requires both an OK call result and no
            // error inside the bulk result.
            MethodResult<BulkSetEntityResult> methodResult = ConfigModeEntityAgent.AddEntities(newLocations);
            Error returnError = methodResult.Result;
            if (returnError ==  Error.OK)
            {
                if(methodResult.ReturnValue.ContainsError())
                    returnError = methodResult.ReturnValue.GetAnyError();
            }

            // Cleanup deletes the remembered descendants and then the device. The returned error
            // is the call's own result if that failed, otherwise an error taken from the bulk
            // result.
            if (returnError != Error.OK) // IF a Error occurs, Delete all created Entities
            {
                foreach (var id in result)
                {
                    ConfigModeEntityAgent.DeleteEntity(id);
                }

                ConfigModeEntityAgent.DeleteEntity(device.ID);
                returnError = methodResult.Result != Error.OK ? methodResult.Result : methodResult.ReturnValue.GetAnyError();
            }
            // else set back to old value
            else if (before)
            {
                device.Enabled = true;
                returnError = ConfigModeEntityAgent.SetEntity(device);
            }
            return returnError;
        }
    }
}
