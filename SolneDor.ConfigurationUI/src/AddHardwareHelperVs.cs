/*
 * Type-specific builders behind the create and copy dispatch of AddHardwareHelper. Each Create
 * method reads the DeviceDefinition for the requested type and fills a new device entity with IDs
 * from NextID. It attaches child entities such as sources, inputs, outputs, triggers and actions,
 * and records one physical and one logical TreeLocation for each, for StoreDevice to use later.
 * The builders save nothing themselves, except the runtime DVR entity that CreateVideoServer
 * updates. The video server path is the largest: CreateVideoServer calls CreateVideoSource per
 * channel, which picks an analysis module through SelectAppropriateModule. The copy methods rework
 * a loaded tree in place, giving it new IDs and rebuilding its locations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using System.Net.NetworkInformation;
using System.ServiceModel;

namespace SolneDor.ConfigurationUI
{
    public partial class AddHardwareHelper
    {
        #region Method

        /// <summary>
        /// Both out values get the same figure in milli-frames per second. That is 60000, or 60
        /// frames per second, for the two service server types and their subtypes; otherwise it is
        /// the DefaultMilliFPS of the definition's default stream. Callers pass recording fields
        /// directly as the out arguments, so the values land in the entity without temporaries.
        /// </summary>
        private void GetDefaultFramerates(EntityType type, out Int32 standardRecordingFramerate, out Int32 alarmRecordingFramerate)
        {
            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.COBALT_SERVICE_SERVER, type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.COBALT_SERVICE_TESTDEVICE_SERVER, type))
            {
                standardRecordingFramerate = 60000;
                alarmRecordingFramerate = 60000;
            }
            else
            {
                DeviceDefinition definition = Definitions.GetDeviceDefinition(type);
                standardRecordingFramerate = definition.DefaultCaptureMode.DefaultStreamDefinition.DefaultMilliFPS;
                alarmRecordingFramerate = definition.DefaultCaptureMode.DefaultStreamDefinition.DefaultMilliFPS;
            }
        }

        /// <summary>
        /// Each input number yields a High and a Low entity, both disabled and named from the
        /// resource text plus the number, each with one physical and one logical location under the
        /// parent. With a negative startIndex they are appended and their locations carry index -1.
        /// Otherwise input n goes to startIndex + 2*(n-1) and its Low partner right after it, so
        /// startIndex 3 places input 1 at 3 and 4 and input 2 at 5 and 6.
        /// </summary>
        private void CreateDigitalInputs(SolneDor.BusinessLogic.HeavyweightEntity parent, int noOfInputs, int startIndex, ref List<TreeLocation> myTreeLocations)
        {
            for (int iInput = 1; iInput <= noOfInputs; iInput++)
            {
                string name = Resource1.Hardware_DigitalInput_High + " " + iInput.ToString();
                DigitalInputHigh hInput = new DigitalInputHigh(NextID, name);
                hInput.InputNumber = iInput;
                hInput.Enabled = false; // inputs are disabled by default
                name = Resource1.Hardware_DigitalInput_Low + " " + iInput.ToString();
                DigitalInputLow lInput = new DigitalInputLow(NextID, name);
                lInput.InputNumber = iInput;
                lInput.Enabled = false; // inputs are disabled by default
                // Falls back to appending when the target position lies beyond the current child
                // count. From then on the target and the child count both grow by two per pair, so
                // all remaining pairs are appended as well.
                if (startIndex < 0
                    || startIndex + 2 * (iInput - 1) > parent.ChildCount)
                {
                    // simply add inputs at the end
                    parent.AddChild(hInput);
                    myTreeLocations.Add(new TreeLocation(hInput.ID, parent.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(hInput.ID, parent.ID, -1, TreeType.LogicalTree));
                    parent.AddChild(lInput);
                    myTreeLocations.Add(new TreeLocation(lInput.ID, parent.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(lInput.ID, parent.ID, -1, TreeType.LogicalTree));
                }
                else
                {
                    int iInputIndex = startIndex + 2 * (iInput - 1);
                    parent.AddChildAt(hInput, iInputIndex);
                    myTreeLocations.Add(new TreeLocation(hInput.ID, parent.ID, iInputIndex, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(hInput.ID, parent.ID, iInputIndex, TreeType.LogicalTree));
                    parent.AddChildAt(lInput, iInputIndex + 1);
                    myTreeLocations.Add(new TreeLocation(lInput.ID, parent.ID, iInputIndex + 1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(lInput.ID, parent.ID, iInputIndex + 1, TreeType.LogicalTree));
                }
            }
        }

        /// <summary>
        /// Same scheme as CreateDigitalInputs, applied to outputs. Each output number gives a
        /// disabled High and Low entity, appended or inserted as a pair at startIndex + 2*(n-1),
        /// with the same fallback to appending past the end.
        /// </summary>
        private void CreateDigitalOutputs(SolneDor.BusinessLogic.HeavyweightEntity parent, int noOfOutputs, int startIndex, ref List<TreeLocation> myTreeLocations)
        {
            for (int iOutput = 1; iOutput <= noOfOutputs; iOutput++)
            {
                String name = Resource1.Hardware_DigitalOutput_High + " " + iOutput.ToString();
                DigitalOutputHigh hOutput = new DigitalOutputHigh(NextID, name);
                hOutput.OutputNumber = iOutput;
                hOutput.Enabled = false; // outputs are disabled by default
                name = Resource1.Hardware_DigitalOutput_Low + " " + iOutput.ToString();
                DigitalOutputLow lOutput = new DigitalOutputLow(NextID, name);
                lOutput.OutputNumber = iOutput;
                lOutput.Enabled = false; // outputs are disabled by default
                if (startIndex < 0
                    || startIndex + 2 * (iOutput - 1) > parent.ChildCount)
                {
                    // simply add outputs at the end
                    parent.AddChild(hOutput);
                    myTreeLocations.Add(new TreeLocation(hOutput.ID, parent.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(hOutput.ID, parent.ID, -1, TreeType.LogicalTree));
                    parent.AddChild(lOutput);
                    myTreeLocations.Add(new TreeLocation(lOutput.ID, parent.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(lOutput.ID, parent.ID, -1, TreeType.LogicalTree));
                }
                else
                {
                    int iOutputIndex = startIndex + 2 * (iOutput - 1);
                    parent.AddChildAt(hOutput, iOutputIndex);
                    myTreeLocations.Add(new TreeLocation(hOutput.ID, parent.ID, iOutputIndex, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(hOutput.ID, parent.ID, iOutputIndex, TreeType.LogicalTree));
                    parent.AddChildAt(lOutput, iOutputIndex + 1);
                    myTreeLocations.Add(new TreeLocation(lOutput.ID, parent.ID, iOutputIndex + 1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(lOutput.ID, parent.ID, iOutputIndex + 1, TreeType.LogicalTree));
                }
            }
        }

        /// <summary>
        /// One disabled entity per input instead of a pair, so the insert position advances by one
        /// each time: startIndex 2 gives positions 2, 3 and 4 for three inputs. A count of zero
        /// adds nothing.
        /// </summary>
        private void CreateTcpInputs(SolneDor.BusinessLogic.HeavyweightEntity parent, int noOfInputs, int startIndex, ref List<TreeLocation> myTreeLocations)
        {
            for (int iInput = 1; iInput <= noOfInputs; iInput++)
            {
                string name = Resource1.Hardware_TCPInput + " " + iInput.ToString();
                TCPInput input = new TCPInput(NextID, name);
                input.Enabled = false; // inputs are disabled by default
                if (startIndex < 0
                    || startIndex + (iInput - 1) > parent.ChildCount)
                {
                    // simply add inputs at the end
                    parent.AddChild(input);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.LogicalTree));
                }
                else
                {
                    int iInputIndex = startIndex + (iInput - 1);
                    parent.AddChildAt(input, iInputIndex);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, iInputIndex, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, iInputIndex, TreeType.LogicalTree));
                }
            }
        }

        private void CreateHwMotionInputs(SolneDor.BusinessLogic.HeavyweightEntity parent, int noOfInputs, int startIndex, List<DeviceGroups> deviceGroups, ref List<TreeLocation> myTreeLocations)
        {
            // A null group list means no suffixes at all; only the AUDIO and VMF memberships are
            // looked at.
            bool isAudio = deviceGroups != null && deviceGroups.Contains(DeviceGroups.AUDIO);
            bool isVmf = deviceGroups != null && deviceGroups.Contains(DeviceGroups.VMF);
            for (int iInput = 1; iInput <= noOfInputs; iInput++)
            {
                string name = string.Format("{0} {1}", Resource1.Hardware_HardwareMotionDetectionInput, iInput);
                // With the AUDIO group, the second-to-last input gets " (VMF)" and the last gets "
                // (Audio)". With four inputs that means input 3 and input 4.
                if(isAudio)
                {
                    if(iInput == noOfInputs - 1)
                    {
                        name += " (VMF)";
                    }

                    if(iInput == noOfInputs)
                    {
                        name += " (Audio)";
                    }
                }

                // With the VMF group, the last three inputs each get " (VMF)". With four inputs
                // that means inputs 2, 3 and 4. With both groups, these suffixes add to the ones
                // set above.
                if(isVmf)
                {
                    if(iInput == noOfInputs || iInput == noOfInputs - 1 || iInput == noOfInputs - 2)
                    {
                        name += " (VMF)";
                    }
                }

                HWMotionDetectionInput input = new HWMotionDetectionInput(NextID, name);
                input.Enabled = false; // inputs are disabled by default
                input.InputNumber = iInput;
                // Disabled inputs carry their 1-based number and are inserted at startIndex +
                // (n-1), or appended like the TCP inputs when startIndex is negative or past the
                // end.
                if (startIndex < 0
                    || startIndex + (iInput - 1) > parent.ChildCount)
                {
                    // simply add inputs at the end
                    parent.AddChild(input);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, -1, TreeType.LogicalTree));
                }
                else
                {
                    int iInputIndex = startIndex + (iInput - 1);
                    parent.AddChildAt(input, iInputIndex);
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, iInputIndex, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(input.ID, parent.ID, iInputIndex, TreeType.LogicalTree));
                }
            }
        }

        protected Error CreateVideoServer(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            // Creation through CreateDevice always builds the video sources as well.
            return CreateVideoServer(createInfo, out newDevice, out treeLocations, true);
        }

        public Error CreateVideoServer(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations, bool createVideoSources)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            var definition = Definitions.GetDeviceDefinition(createInfo.Type);
            // A positive channel count from the dialog overrides the camera count on a copy of the
            // definition, so the definition held by Definitions stays unchanged. Zero or less
            // keeps the definition's own count.
            if (createInfo.Channels > 0)
            {
                definition = definition.Copy();
                definition.NoOfCams = createInfo.Channels;
            }

            VideoServerEntity newDeviceValue = new VideoServerEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.HardwareHost = createInfo.Host;

            // For DVR group devices, the runtime DVR entity selected by ReID is loaded, its
            // used-device counter is raised, and it is saved right away. Its local device manager
            // ID then becomes the REID, while the entered ReID is kept as AdditionalREID. Each
            // failure in this block returns before the device entity is handed out, so newDevice
            // stays null.
            if (definition.IsMemberOfDeviceGroup(DeviceGroups.DVR))
            {
                newDeviceValue.DVRModelType = createInfo.SelectedDVRModelIndex;
                newDeviceValue.AdditionalREID = createInfo.ReID;

                MethodResult<RuntimeGenericDVR> runtimeGenericDVR = ConfigModeEntityAgent.GetHeavyweightEntityByID<RuntimeGenericDVR>(createInfo.ReID);
                if (runtimeGenericDVR.Result != Error.OK || runtimeGenericDVR.ReturnValue == null)
                {
                    Log.Info("CreateVideoServer", "GetHeavyweightEntityByID failed. Error code was: " + runtimeGenericDVR.Result);
                    return new Error(ErrorCode.Unknown);
                }

                if (!runtimeGenericDVR.ReturnValue.IncreaseUsedDevices())
                {
                    Log.Info("CreateVideoServer", "Can't find the selected plugin. Configuration error. Check if all plugins are in the right plugin folder");
                    return Error.Unknown;
                }

                Error res = ConfigModeEntityAgent.SetEntity(runtimeGenericDVR.ReturnValue);
                if (res != Error.OK)
                {
                    Log.Info("SetEntity", "Set Module Conf Entity failed: " + res);
                    return res;
                }

                newDeviceValue.REID = runtimeGenericDVR.ReturnValue.LocalDeviceManagerID;
            }
            else
            {
                newDeviceValue.REID = createInfo.ReID;
            }

            // A port above zero from the dialog wins; otherwise the definition's default HTTP port
            // is used. The HTTPS port always comes from the definition.
            newDeviceValue.HardwarePort = createInfo.Port > 0 ? createInfo.Port : definition.DeviceNetworkDefinition.DefaultHttpPort;
            newDeviceValue.HardwareHttpsPort = definition.DeviceNetworkDefinition.DefaultHttpsPort;
            newDeviceValue.API = definition.DefaultApiVersion;
            newDeviceValue.UseAuthorization = createInfo.UsePassword;
            newDeviceValue.User = createInfo.User;
            newDeviceValue.Password = createInfo.Password;

            // The capture mode resolution is only set when there are several capture modes, when
            // the manufacturer string matches one fixed value, or when virtual camera cropping is
            // supported. In every other case the entity keeps its own default.
            if (definition.SupportedCaptureModes.Count > 1 ||
                definition.Manufacturer == "Arecont Vision" ||
                definition.VirtualCameraDefinition.CanVirtualCameraCropping)
            {
                newDeviceValue.CaptureModeResolution = definition.SupportedCaptureModes[definition.DefaultCaptureModeIndex].Resolution;
            }

            // The device root goes under BranchDevicesID in both trees at index -1, as it does in
            // every builder here.
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            // For type value 209900 the device becomes an archive with media ID 10. If the ReID
            // entity exists, the first of its logical children with the multimedia database type
            // is linked as the archive's database; otherwise no database is set.
            if (definition.Type == (EntityType)209900)
            {
                newDeviceValue.Archive.IsArchive = true;
                newDeviceValue.MediaID = 10;
                LightweightEntity definitionEntity = ConfigModeEntityAgent.GetLightweightEntity(createInfo.ReID);
                if (definitionEntity != null)
                {
                    List<LightweightEntity> mdbs = new List<LightweightEntity>(definitionEntity.GetLogicalChildren());
                    LightweightEntity multiMediaDB = mdbs.Find(mdb => mdb.Type == MultiMediaDBEntity.entityType);
                    if (multiMediaDB != null)
                    {
                        newDeviceValue.Archive.MultiMediaDBID = multiMediaDB.ID;
                    }
                }
            }

            // Inputs, outputs and TCP inputs are appended before any source exists. TCP inputs are
            // requested with a count of zero, so none are created here.
            CreateDigitalInputs(newDeviceValue, definition.NoOfInputs, -1, ref myTreeLocations);
            CreateDigitalOutputs(newDeviceValue, definition.NoOfOutputs, -1, ref myTreeLocations);
            CreateTcpInputs(newDeviceValue, 0, -1, ref myTreeLocations);

            // create video source(s)
            long firstChannelID = -1;
            if (createVideoSources)
            {
                // Channels are numbered from 1. With NoOfCams zero the loop is skipped, and
                // firstChannelID stays -1.
                for (int iCount = 1; iCount <= definition.NoOfCams; iCount++)
                {
                    VideoSourceEntity createVsEntity = CreateVideoSource(definition, newDeviceValue,
                        BranchPathID, iCount, ref myTreeLocations);
                    if (iCount == 1)
                    {
                        firstChannelID = createVsEntity.ID;
                    }

                    // When the definition has virtual cameras or counts only its first channel,
                    // every channel points back to channel 1's ID. Channel 1 already set this for
                    // itself inside CreateVideoSource.
                    if (definition.VirtualCameraDefinition.NoOfVirtualCameras > 0)
                    {
                        createVsEntity.VCamOriginalEntityID = firstChannelID;
                    }
                    if (definition.CountFirstChannelOnly)
                    {
                        createVsEntity.FirstVideoSourceEntityID = firstChannelID;
                    }

                    // Record on motion is switched on in one of two ways: a new properties object
                    // with the flag set, or the flag set on the existing object. The source's
                    // child with type value 270700, if present, is then treated as its motion
                    // detection channel, enabled, and set to perform motion detection.
                    if (createInfo.ActivateRecordOnMotion)
                    {
                        if (createVsEntity.RecordOnMotionProperty == null)
                        {
                            createVsEntity.RecordOnMotionProperty = new RecordOnMotionProperties()
                            {
                                RecordOnMotionEnabled = true,
                            };
                        }
                        else
                        {
                            createVsEntity.RecordOnMotion = true;
                        }

                        HeavyweightEntity VCAEntity = createVsEntity.Children.Find(x => x.Type == (EntityType)270700);

                        if (VCAEntity != null)
                        {
                            (VCAEntity as VideoAnalysisMotionDetectionChannel).Enabled = true;
                            (VCAEntity as VideoAnalysisMotionDetectionChannel).PerformMotiondetection = true;
                        }
                    }

                    // Inserting at iCount - 1 keeps the sources in channel order ahead of the
                    // inputs and outputs appended earlier. Example: two cameras, one input and no
                    // outputs give the child order VS1, VS2, High 1, Low 1.
                    newDeviceValue.AddChildAt(createVsEntity, iCount - 1);
                }

                // The first channel doubles as the audio source, or -1 when there is none.
                newDeviceValue.AudioSourceID = firstChannelID;
            }

            // Audio codec and bitrate are set from the definition whether or not sources were
            // created.
            newDeviceValue.AudioCodec = definition.AudioCapabilities.DefaultAudioCodec.AudioCodec;
            newDeviceValue.AudioDefaultBitrate = definition.AudioCapabilities.DefaultAudioCodec.Bitrate;

            if(definition.IsMemberOfDeviceGroup(DeviceGroups.CONFIGURE_CUSTOM_VIDEO_STREAM_NETWORK_TIMEOUT))
            {
                // Only devices in this group get a custom network timeout; others keep the entity
                // default.
                newDeviceValue.CustomVideoStreamNetworkTimeout = definition.DeviceNetworkDefinition.DefaultVideoStreamNetworkTimeout;
            }

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        public VideoSourceEntity CreateVideoSource(DeviceDefinition deviceDefinition, VideoServerEntity parent,
            long logicalParentID, int index, ref List<TreeLocation> myTreeLocations)
        {
            string specialChannelTypeNamePart = string.Empty;
            // Special video servers get a per-channel definition: a copy is modified for this
            // index and may return a name part that replaces the usual numbering.
            if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
            {
                deviceDefinition = deviceDefinition.Copy();
                Definitions.ModifySpecialVideoServerDefinition(ref deviceDefinition, index, ref specialChannelTypeNamePart);
            }
            // Only the first supported video source type decides the camera definition, and with
            // it the source's type, media ID and features.
            VideoCameraDefinition cameraDefinition = Definitions.GetVideoCameraDefinition(deviceDefinition.SupportedVideoSourceTypes[0]);
            VideoSourceEntity newEntity = new VideoSourceEntity();
            newEntity.ID = NextID;

            VideoSourceEntity newVSEntity = newEntity;
            // Locations are recorded up front. The logical one is under logicalParentID, the
            // branch path rather than the device; the physical one is under the video server.
            myTreeLocations.Add(new TreeLocation(newVSEntity.ID, logicalParentID, -1, TreeType.LogicalTree));
            myTreeLocations.Add(new TreeLocation(newVSEntity.ID, parent.ID, -1, TreeType.PhysicalTree));
            newVSEntity.InstallationID = ConfigModeEntityAgent.InstallationID;
            newVSEntity.Type = cameraDefinition.Type;
            newVSEntity.MediaID = cameraDefinition.DefaultMediaID;
            // For one manufacturer string, only the two matching source types start enabled. For
            // every other device only channel 1 starts enabled: a four-channel device has source 1
            // enabled and sources 2 to 4 disabled.
            if (deviceDefinition.Manufacturer == "Grandeye")
            {
                if (cameraDefinition.Type == Definitions.GRANDEYE_VS || cameraDefinition.Type == Definitions.GRANDEYE_VS_CONTROLLABLE)
                {
                    newVSEntity.Enabled = true;
                }
                else
                {
                    newVSEntity.Enabled = false;
                }

            }
            else
            {
                newVSEntity.Enabled = index == 1;
            }

            // ServerEntryNr and VideoSourceID both start as the 1-based channel index. For the two
            // special device types, VideoSourceID is shifted by one, so channel 1 uses 2.
            newVSEntity.ServerEntryNr = index;
            newVSEntity.VideoSourceID = index;
            newVSEntity.Features = cameraDefinition.Features;
            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.SPECIAL_VS_AC_FACE_DEVICE_ENTITY, deviceDefinition.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.SPECIAL_VS_SIEMENS_MILESTONE_BC410_DEVICE_ENTITY, deviceDefinition.Type))
            {
                newVSEntity.VideoSourceID = index + 1;
            }

            // A special name part is appended to the device name; a single-camera device reuses
            // the device name as is; otherwise the index follows, so channel 2 of "Gate" becomes
            // "Gate 2".
            if (!string.IsNullOrEmpty(specialChannelTypeNamePart))
            {
                newVSEntity.Name = parent.Name + specialChannelTypeNamePart;
            }
            else if (deviceDefinition.NoOfCams == 1)
            {
                newVSEntity.Name = parent.Name;
            }
            else
            {
                newVSEntity.Name = string.Format("{0} {1}", parent.Name, index);
            }

            // PTZ is enabled only when the server can do PTZ and the camera supports at least one
            // continuous, absolute or relative pan, tilt or zoom feature.
            if (deviceDefinition.MiscVideoServerCapabilities.CanPTZ && (newVSEntity.Features.CanContinuousPan || newVSEntity.Features.CanContinuousTilt || newVSEntity.Features.CanContinuousZoom ||newVSEntity.Features.CanAbsolutePan || newVSEntity.Features.CanAbsoluteTilt || newVSEntity.Features.CanAbsoluteZoom || newVSEntity.Features.CanRelativePan || newVSEntity.Features.CanRelativeTilt || newVSEntity.Features.CanRelativeZoom))
            {
                newVSEntity.PTZEnabled = true;
            }
            else
            {
                newVSEntity.PTZEnabled = false;
            }

            // This block and the three after it set dewarping manufacturer, orientation and type
            // for specific source type constants, and some also set a lens. Any other source type
            // keeps the entity's default dewarping settings.
            if (newVSEntity.Type == Definitions.GRANDEYE_VS || newVSEntity.Type == Definitions.GRANDEYE_VS_CONTROLLABLE)
            {
                newVSEntity.Dewarping.Manufacturer = "Grandeye";
                newVSEntity.Dewarping.Enabled = true;
                newVSEntity.Dewarping.DewarpingOrientation = DewarpingOrientation.Wall;
                newVSEntity.Dewarping.DewarpingType = DewarpingType.Dewarp_360;
            }

            if (newVSEntity.Type == Definitions.VIVOTEK_IP8172PH_VS || newVSEntity.Type == Definitions.VIVOTEK_IP8362H_VS)
            {
                newVSEntity.Dewarping.Manufacturer = "Vivotek";
                newVSEntity.Dewarping.Enabled = true;
                newVSEntity.Dewarping.DewarpingOrientation = DewarpingOrientation.OnCeil;
                newVSEntity.Dewarping.DewarpingType = DewarpingType.Panamorph;
            }

            if (newVSEntity.Type == Definitions.SENTRY360_VS)
            {
                newVSEntity.Dewarping.Manufacturer = "Sentry360";
                newVSEntity.Dewarping.Enabled = true;
                newVSEntity.Dewarping.DewarpingOrientation = DewarpingOrientation.RightLevel;
                newVSEntity.Dewarping.DewarpingType = DewarpingType.Fisheye;
                newVSEntity.Dewarping.DewarpingLense = new DewarpingLense("Sentry360", "Fisheye", null);
            }

            if (newVSEntity.Type == Definitions.API_VS_SAMSUNG_FISHEYECAMERA)
            {
                newVSEntity.Dewarping.Manufacturer = "Samsung";
                newVSEntity.Dewarping.Enabled = true;
                newVSEntity.Dewarping.DewarpingOrientation = DewarpingOrientation.Wall360;
                newVSEntity.Dewarping.DewarpingType = DewarpingType.Original;
                newVSEntity.Dewarping.DewarpingLense = new DewarpingLense("Samsung", "Fisheye", null);
            }

            // Absolute PTZ mode is used when the camera definition prefers it, relative otherwise.
            // Presets are enabled exactly when the camera can store presets.
            newVSEntity.PTZMode = cameraDefinition.PreferAbsolutePTZ ? PTZModeType.Absolute : PTZModeType.Relative;
            newVSEntity.PresetPositionsEnabled = newVSEntity.Features.CanPreset;

            // The default capture mode read first is replaced by the one that
            // MultiVideoSourceConfigurationImpl selects for this parent, and all stream settings
            // below come from that selection.
            CaptureModeDefinition capDefinition = deviceDefinition.DefaultCaptureMode;
            capDefinition = MultiVideoSourceConfigurationImpl.GetSelectedCaptureMode(parent, deviceDefinition);
            newVSEntity.StreamingMode = capDefinition.DefaultStreamDefinition.StreamingMode;
            newVSEntity.BaseProfileTransmission = new Transmission(capDefinition.DefaultStreamDefinition.DefaultTransmissionType);
            newVSEntity.BaseProfileStreamName = capDefinition.DefaultStreamDefinition.FilteredStreamName;
            // for some DVR the baseprofile port should be -1
            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.GENERIC_DVR, newVSEntity.Type))
            {
                newVSEntity.BaseProfileRTSPPort = -1;
            }

            // Variable bandwidth control is chosen when the stream supports it and also when it
            // supports neither mode. Constant is chosen only when the stream supports constant but
            // not variable.
            if (capDefinition.DefaultStreamDefinition.BitrateSettings.CanVBR)
            {
                newVSEntity.BaseProfileStandard.BandwidthControl = BandwidthControlMode.Variable.Value;
                newVSEntity.BaseProfileAlarm.BandwidthControl = BandwidthControlMode.Variable.Value;
            }
            else if (capDefinition.DefaultStreamDefinition.BitrateSettings.CanCBR)
            {
                newVSEntity.BaseProfileStandard.BandwidthControl = BandwidthControlMode.Constant.Value;
                newVSEntity.BaseProfileAlarm.BandwidthControl = BandwidthControlMode.Constant.Value;
            }
            else
            {
                newVSEntity.BaseProfileStandard.BandwidthControl = BandwidthControlMode.Variable.Value;
                newVSEntity.BaseProfileAlarm.BandwidthControl = BandwidthControlMode.Variable.Value;
            }

            // Both recording framerates are written through out parameters; standard and alarm
            // image size then follow the selected stream's default resolution.
            GetDefaultFramerates(deviceDefinition.Type, out newVSEntity.StandardRecording.Framerate, out newVSEntity.AlarmRecording.Framerate);
            newVSEntity.StandardRecording.ImageSize = capDefinition.DefaultStreamDefinition.DefaultCameraResolution;
            newVSEntity.AlarmRecording.ImageSize = capDefinition.DefaultStreamDefinition.DefaultCameraResolution;

            // Stream servers start with both recordings disabled and, further down, without the
            // three recording and export actions.
            if (deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.STREAM_SERVER))
            {
                newVSEntity.StandardRecording.RecordingEnabled = false;
                newVSEntity.AlarmRecording.RecordingEnabled = false;
            }

            if (deviceDefinition.VirtualCameraDefinition.NoOfVirtualCameras > 0 && index == 1)
            {
                newVSEntity.VCamOriginalEntityID = newVSEntity.ID;
            }

            if (deviceDefinition.CountFirstChannelOnly && index == 1)
            {
                newVSEntity.FirstVideoSourceEntityID = newVSEntity.ID;
            }

            long ItemID = 0;

            // Three action children are added, each with its own new ID and its locations under
            // the source.
            if (!deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.STREAM_SERVER))
            {
                ItemID = NextID;
                newVSEntity.AddChild(new ActionEntity(ItemID, "AlertRecordingStart", (EntityType)9903, 3003));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.LogicalTree));
                ItemID = NextID;
                newVSEntity.AddChild(new ActionEntity(ItemID, "AlertRecordingStop", (EntityType)9904, 3003));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.LogicalTree));
                ItemID = NextID;
                newVSEntity.AddChild(new ActionEntity(ItemID, "FtpExport", (EntityType)9905, 10024));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.LogicalTree));
            }

            // Without tampering detection no child is added and the tampering flag is cleared
            // instead. Video loss below follows the same rule.
            if (deviceDefinition.MiscVideoServerCapabilities.CanDetectTampering)
            {
                ItemID = NextID;
                newVSEntity.AddChild(new Tampering(ItemID, "Tampering"));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.LogicalTree));
            }
            else
            {
                newVSEntity.EnableTampering = false;
            }

            if (deviceDefinition.MiscVideoServerCapabilities.CanDetectVideoloss)
            {
                ItemID = NextID;
                newVSEntity.AddChild(new VideoLoss(ItemID, "Videoloss"));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.LogicalTree));
            }
            else
            {
                newVSEntity.EnableVideoloss = false;
            }

            // This ID goes to the motion detection channel, which starts disabled and is named
            // after the source's ID.
            ItemID = NextID;

            VideoAnalysisMotionDetectionChannel vMCh = new VideoAnalysisMotionDetectionChannel();
            vMCh.ID = ItemID;
            vMCh.InstallationID = newVSEntity.InstallationID;
            vMCh.Enabled = false;
            vMCh.CameraID = newVSEntity.ID;
            vMCh.CameraName = newVSEntity.Name;
            vMCh.Name = "MotionDetectionChannel_" + newVSEntity.ID;

            VideoAnalysisMotionDetectionChannel mDCh = vMCh;
            long nextTriggerID = -1;
            // An existing full-frame trigger child is reused if one is already among the source's
            // children; otherwise a new ID is read for it below.
            foreach (HeavyweightEntity child in newVSEntity.Children)
            {
                if (child.Type == ConfigurationTriggerEntity.triggerFullframeEntityType)
                {
                    nextTriggerID = child.ID;
                    break;
                }
            }

            // The channel's full-frame trigger ID is also the ID of the trigger entity created
            // next, which links the two.
            mDCh.FullFrame.AbsoluteThreshold = 0.025;
            mDCh.FullFrame.TriggerId = nextTriggerID == -1 ? NextID : nextTriggerID;
            // The channel's REID is the analysis module that SelectAppropriateModule picks for
            // this server and logical parent, or -1 when none is found.
            mDCh.REID = SelectAppropriateModule(parent, logicalParentID);

            // create corresponding expansion of movement detection device
            TriggerEntity trig = new TriggerEntity(mDCh.FullFrame.TriggerId,
                string.Format(Resource1.MotionDetectionTriggerName, Resource1.MotionDetection_fullFrame),
                ConfigurationTriggerEntity.triggerFullframeEntityType, Definitions.TRIGGERVCAFULLFRAME)
            {
                Enabled = true,
            };

            // The channel and its trigger are both direct children of the source, with locations
            // under it in both trees.
            newVSEntity.AddChild(mDCh);
            myTreeLocations.Add(new TreeLocation(vMCh.ID, newVSEntity.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(vMCh.ID, newVSEntity.ID, -1, TreeType.LogicalTree));
            newVSEntity.AddChild(trig);
            myTreeLocations.Add(new TreeLocation(mDCh.FullFrame.TriggerId, newVSEntity.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(mDCh.FullFrame.TriggerId, newVSEntity.ID, -1, TreeType.LogicalTree));

            // Hardware motion inputs are counted from the selected capture mode's default stream
            // and appended after all other children.
            CreateHwMotionInputs(newVSEntity, capDefinition.DefaultStreamDefinition.NoOfHWMDInputs, -1, deviceDefinition.DeviceGroupMemberships, ref myTreeLocations);

            // When the OEM resource flag is set, the recording time limits are overridden and both
            // framerates are set to 8000 milli-FPS, or 8 frames per second, replacing what
            // GetDefaultFramerates wrote.
            if (TextResources.OemResources.IsOnSSIVersion)
            {
                newVSEntity.StandardRecording.MaxRecordingTime = 604800000;
                newVSEntity.AlarmRecording.MaxRecordingTime = 604800000;
                newVSEntity.StandardRecording.Framerate = 8000;
                newVSEntity.AlarmRecording.Framerate = 8000;
            }

            // Membership in device group value 32 turns on base profile audio.
            if (deviceDefinition.IsMemberOfDeviceGroup((DeviceGroups)32))
            {
                newVSEntity.BaseProfileAudioEnabled = true;
            }

            // Edge storage devices also get an edge storage start action, which starts disabled.
            if (deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.EDGE_STORAGE))
            {
                ItemID = NextID;
                newVSEntity.AddChild(new ActionEntity(ItemID, "EdgeStorage", Definitions.ACTIONEDGESTORAGESTART, Definitions.FTP_SERVER)
                { Enabled = false, });
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(ItemID, newVSEntity.ID, -1, TreeType.LogicalTree));
            }

            return newVSEntity;
        }

        /// <summary>
        /// Picks an analysis module in three steps. First, a module whose service host equals the
        /// video server's host. Failing that, the first module of type value 114 in the branch of
        /// parentId. Failing that, the first such module anywhere. -1 means nothing was found. The
        /// host comparison needs LocateService to succeed for the server's REID; when it fails, a
        /// warning is logged and only the last step runs.
        /// </summary>
        public long SelectAppropriateModule(VideoServerEntity videoServer, long parentId)
        {
            IEntityAgent configModeEntityAgent = ConfigModeEntityAgent;
            long moduleId = -1;

            // try to select a module which runs on the same server/host as the video server we currently try to add
            List<LightweightEntity> videoAnalysisChannels = configModeEntityAgent.GetLightweightEntitiesByType((EntityType)114);

            // The server's own service host is located once and then compared with each module's
            // host.
            MethodResult<LocateServiceResult> result = configModeEntityAgent.LocateService(videoServer.REID);
            if (result.Result == Error.OK)
            {
                foreach (var lightweightEntity in videoAnalysisChannels)
                {
                    MethodResult<LocateServiceResult> serviceHostname = configModeEntityAgent.LocateService(lightweightEntity.ID);
                    // Each module on the same host overwrites moduleId. After each match, a coin
                    // flip on a Random seeded from the current millisecond may stop the loop, so
                    // which matching module wins can differ between calls. If no flip stops the
                    // loop, the last match stays.
                    if (serviceHostname.Result == Error.OK && result.ReturnValue.ServiceHost.Equals(serviceHostname.ReturnValue.ServiceHost))
                    {
                        moduleId = lightweightEntity.ID;
                        // randomly select a module
                        var rand = new Random(System.DateTime.Now.Millisecond);
                        if (rand.Next(0, 2) == 1)
                        {
                            break;
                        }
                    }
                }

                // as no eligible module has been found, select the first one in the same branch
                if (moduleId == -1)
                {
                    // parentId is resolved to its branch, and the modules of the same type in that
                    // branch replace the global list used for the final fallback.
                    LightweightEntity devicePath = configModeEntityAgent.GetLightweightEntity(parentId);
                    if (devicePath != null)
                    {
                        videoAnalysisChannels =
                            configModeEntityAgent.GetLightweightEntitiesByTypeInBranch((EntityType)114, devicePath.GetBranchID());
                        if (videoAnalysisChannels.Any())
                        {
                            moduleId = videoAnalysisChannels.First().ID;
                        }
                    }
                }
            }
            else
            {
                Log.Warn("SelectAppropriateModule", string.Format("Failed to retrieve LocateServiceResult for videoserver with name '{0}' and ID '{1}'.", videoServer.Name, videoServer.ID));
            }

            if (moduleId == -1 && videoAnalysisChannels.Count > 0)
            {
                // no eligible module found, take any module
                moduleId = videoAnalysisChannels[0].ID;
            }

            return moduleId;
        }

        public MethodResult<Error> CheckDeviceInfos(SolneDor.BusinessLogic.HeavyweightEntities.DeviceEntity deviceEntity)
        {
            // Only video servers can be checked; any other entity logs an error and returns
            // Unknown.
            VideoServerEntity entity = deviceEntity as VideoServerEntity;
            if (entity == null)
            {
                // Should not happen only videoserver are currently updated
                Log.Error("CheckDeviceInfos", "DeviceEntity is none VideoServerEntity!");
                return new MethodResult<Error>(Error.Unknown);
            }

            // The check is delegated to a device management agent bound to the entity's
            // installation and REID, and its result is returned as it is.
            DeviceManagementAgent deviceManagement = new DeviceManagementAgentImpl(entity.InstallationID, entity.REID);
            return deviceManagement.CheckDeviceInfos(entity);
        }


        private Error CopyVideoServer(VideoServerEntity originalDevice, CopyDeviceInfo copyInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            // The definition is copied because ModifySpecialVideoServerDefinition changes it per
            // channel further down.
            DeviceDefinition definition = Definitions.GetDeviceDefinition(originalDevice.Type).Copy();

            Dictionary<long, long> idMap = new Dictionary<long, long>();

            // New IDs for the video sources are reserved first and kept in idMap, old ID to new
            // ID. The sources keep their old IDs until the naming loop, because their lightweight
            // entities are looked up by old ID there.
            foreach (var child in originalDevice.Children)
            {
                if (child is VideoSourceEntity)
                    idMap.Add(child.ID, NextID);
            }

            // The loaded original tree is changed in place and returned as the copy.
            VideoServerEntity newDevice1 = originalDevice;
            List<TreeLocation> treeLocations1 = new List<TreeLocation>();
            newDevice1.ID = NextID;
            newDevice1.Name = copyInfo.NewName;
            treeLocations1.Add(new TreeLocation(newDevice1.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            treeLocations1.Add(new TreeLocation(newDevice1.ID, BranchDevicesID, -1, TreeType.LogicalTree));
            // Host, port and REID are replaced only when the copy info gives a non-empty host or a
            // positive value; otherwise the original's values stay.
            if (!string.IsNullOrEmpty(copyInfo.NewHost))
            {
                newDevice1.HardwareHost = copyInfo.NewHost;
            }
            if (copyInfo.NewPort > 0)
            {
                newDevice1.HardwarePort = copyInfo.NewPort;
            }
            if (copyInfo.NewReID > 0)
            {
                newDevice1.REID = copyInfo.NewReID;
            }

            // When authorization is not copied, the definition's authentication flag and default
            // credentials are restored.
            if (!copyInfo.CopyAuthorization)
            {
                newDevice1.UseAuthorization = definition.DeviceNetworkDefinition.UseAuthentication;
                newDevice1.User = definition.DeviceNetworkDefinition.DefaultUserName;
                newDevice1.Password = definition.DeviceNetworkDefinition.DefaultPassword;
            }

            // The position of the first old input pair is found, all old inputs are removed, and
            // fresh default pairs are inserted at that position. With no old inputs the index is
            // -1 and the new ones are appended. Outputs below follow the same pattern.
            if (!copyInfo.CopyDigitalInputs)
            {
                Predicate<HeavyweightEntity> inputFilter = c => c.Type == Definitions.CONFIGURATION_DIGITALINPUT_HIGH_ENTITY || c.Type == Definitions.CONFIGURATION_DIGITALINPUT_LOW_ENTITY;
                int inputIndex = newDevice1.Children.FindIndex(0, inputFilter);
                newDevice1.Children.RemoveAll(inputFilter);
                CreateDigitalInputs(newDevice1, definition.NoOfInputs, inputIndex, ref treeLocations1);
            }

            if (!copyInfo.CopyDigitalOutputs)
            {
                Predicate<HeavyweightEntity> outputFilter = c => c.Type == Definitions.CONFIGURATION_DIGITALOUTPUT_HIGH_ENTITY || c.Type == Definitions.CONFIGURATION_DIGITALOUTPUT_LOW_ENTITY;
                int outputIndex = newDevice1.Children.FindIndex(0, outputFilter);
                newDevice1.Children.RemoveAll(outputFilter);
                CreateDigitalOutputs(newDevice1, definition.NoOfOutputs, outputIndex, ref treeLocations1);
            }

            // set new IDs
            List<HeavyweightEntity> entityQueue = new List<HeavyweightEntity>();
            // Every descendant that is not a video source gets a new ID, including the sources'
            // own children. originalIDs maps each new ID back to its old one for the trigger check
            // further down. The list is used as a stack, so the order is depth-first.
            entityQueue.AddRange(newDevice1.Children);
            Dictionary<long, long> originalIDs = new Dictionary<long, long>();

            while (entityQueue.Count > 0)
            {
                HeavyweightEntity currentEntity = entityQueue[entityQueue.Count - 1];
                entityQueue.RemoveAt(entityQueue.Count - 1);

                if (!(currentEntity is VideoSourceEntity))
                {
                    long originalID = currentEntity.ID;
                    currentEntity.ID = NextID;
                    originalIDs[currentEntity.ID] = originalID;
                }

                entityQueue.AddRange(currentEntity.Children);
            }

            // channelIdx counts only video source children, starting at 1, and drives the special
            // definition and the naming.
            int channelIdx = 0;
            foreach (HeavyweightEntity child in newDevice1.Children)
            {
                VideoSourceEntity vsEntity = child as VideoSourceEntity;
                if (vsEntity != null)
                {
                    channelIdx++;
                    string specialChannelTypeNamePart = string.Empty;
                    if (Definitions.IsSpecialVideoServer(definition.Type))
                    {
                        Definitions.ModifySpecialVideoServerDefinition(ref definition, channelIdx, ref specialChannelTypeNamePart);
                    }

                    // Name order: a special name part; then numbering when there is more than one
                    // virtual camera; numbering for default-channel-name devices with several
                    // cameras or from channel 2 on; the bare device name for single-camera
                    // devices; numbering in all other cases. Example: a copy named "Yard" of a
                    // plain two-camera device gets "Yard 1" and "Yard 2".
                    if (!string.IsNullOrEmpty(specialChannelTypeNamePart))
                    {
                        vsEntity.Name = newDevice1.Name + specialChannelTypeNamePart;
                    }
                    else if (definition.VirtualCameraDefinition != null && definition.VirtualCameraDefinition.NoOfVirtualCameras > 1)
                    {
                        vsEntity.Name = string.Format("{0} {1}", newDevice1.Name, channelIdx);
                    }
                    else if (definition.DeviceGroupMemberships != null && definition.DeviceGroupMemberships.Contains(DeviceGroups.USES_DEFAULT_CHANNEL_NAMES) &&
                        definition.NoOfCams > 1)
                    {
                        vsEntity.Name = string.Format("{0} {1}", newDevice1.Name, channelIdx);
                    }
                    else if(definition.DeviceGroupMemberships != null && definition.DeviceGroupMemberships.Contains(DeviceGroups.USES_DEFAULT_CHANNEL_NAMES) &&
                        channelIdx > 1)
                    {
                        vsEntity.Name = string.Format("{0} {1}", newDevice1.Name, channelIdx);
                    }
                    else if (definition.NoOfCams == 1)
                    {
                        vsEntity.Name = newDevice1.Name;
                    }
                    else
                    {
                        vsEntity.Name = string.Format("{0} {1}", newDevice1.Name, channelIdx);
                    }

                    // Each option not selected in the copy info resets that part of the source,
                    // using freshly constructed recording objects or the definition's defaults.
                    if (!copyInfo.CopyRotateImage)
                    {
                        vsEntity.RotateImage = false;
                        vsEntity.ImageRotation = 0;
                    }

                    // Standard recording returns to the default object's enable flag, time range,
                    // preconditions and time limit, with time-based recording switched on.
                    if (!copyInfo.CopyStandardRecording)
                    {
                        VsStandardRecording recording = new VsStandardRecording();
                        vsEntity.StandardRecording.RecordingEnabled = recording.RecordingEnabled;
                        vsEntity.StandardRecording.TimeRangeID = recording.TimeRangeID;
                        vsEntity.StandardRecording.PreconditionIDs = recording.PreconditionIDs;
                        vsEntity.StandardRecording.TimeBasedRecording = true;
                        vsEntity.StandardRecording.MaxRecordingTime = recording.MaxRecordingTime;
                    }

                    if (!copyInfo.CopyAlarmRecording)
                    {
                        VsAlarmRecording recording = new VsAlarmRecording();
                        vsEntity.AlarmRecording.RecordingEnabled = recording.RecordingEnabled;
                        vsEntity.AlarmRecording.TimeBasedRecording = true;
                        vsEntity.AlarmRecording.MaxRecordingTime = recording.MaxRecordingTime;
                    }

                    // Without video profiles, all profiles and classifications are cleared and the
                    // base profile is rebuilt from the definition's default stream and the default
                    // recording objects. Base profile fetching follows whether standard recording
                    // is enabled at this point.
                    if (!copyInfo.CopyVideoProfiles)
                    {
                        vsEntity.VideoProfiles.Clear();
                        vsEntity.BaseProfileClassifications.Clear();
                        vsEntity.BaseProfileFetchPermanently = vsEntity.StandardRecording.RecordingEnabled;
                        vsEntity.BaseProfileIsStandardProfile = true;
                        vsEntity.StreamingMode = definition.DefaultCaptureMode.DefaultStreamDefinition.StreamingMode;
                        vsEntity.BaseProfileTransmission = new Transmission(definition.DefaultCaptureMode.DefaultStreamDefinition.DefaultTransmissionType);

                        GetDefaultFramerates(definition.Type, out vsEntity.StandardRecording.Framerate, out vsEntity.AlarmRecording.Framerate);
                        vsEntity.StandardRecording.ImageSize = definition.DefaultCaptureMode.DefaultStreamDefinition.DefaultCameraResolution;
                        vsEntity.AlarmRecording.ImageSize = definition.DefaultCaptureMode.DefaultStreamDefinition.DefaultCameraResolution;

                        VsStandardRecording defaultStandardRecording = new VsStandardRecording();
                        vsEntity.StandardRecording.Quality = defaultStandardRecording.Quality;
                        vsEntity.StandardRecording.IFrameDistance = defaultStandardRecording.IFrameDistance;
                        vsEntity.StandardRecording.BandwidthControl = defaultStandardRecording.BandwidthControl;
                        vsEntity.StandardRecording.BandWidth = defaultStandardRecording.BandWidth;

                        VsAlarmRecording defaultAlarmRecording = new VsAlarmRecording();
                        vsEntity.AlarmRecording.Quality = defaultAlarmRecording.Quality;
                        vsEntity.AlarmRecording.IFrameDistance = defaultAlarmRecording.IFrameDistance;
                        vsEntity.AlarmRecording.BandwidthControl = defaultAlarmRecording.BandwidthControl;
                        vsEntity.AlarmRecording.BandWidth = defaultAlarmRecording.BandWidth;
                    }

                    // remove or change all ids

                    vsEntity.PrivacyMasks.Clear();
                    // Privacy masks, privacy mask children and links to an external PTZ are always
                    // dropped from the copy.
                    vsEntity.Children.RemoveAll(c => c.Type == PrivacyMaskEntity.entityType);
                    vsEntity.ExternalPTZID = 0;
                    vsEntity.ExternalPTZBackReference = 0;

                    // The motion detection channel's full-frame trigger ID still holds the
                    // original ID, because only entity IDs were renumbered. Full-frame trigger
                    // children are kept only when their original ID, looked up through
                    // originalIDs, equals it; all others are removed. Without a channel,
                    // fullframeID is -1.
                    HeavyweightEntity videoMotionDetectionChannel = vsEntity.Children.Find(c => c.Type == ConfigurationEntityTypes.VIDEOANALYSIS_MOTIONDETECTION_CHANNEL);
                    long fullframeID = -1;
                    if(videoMotionDetectionChannel != null)
                    {
                        if((videoMotionDetectionChannel as VideoAnalysisMotionDetectionChannel).FullFrame != null)
                        {
                            fullframeID = (videoMotionDetectionChannel as VideoAnalysisMotionDetectionChannel).FullFrame.TriggerId;
                        }
                    }

                    vsEntity.Children.RemoveAll(c => c.Type == ConfigurationTriggerEntity.triggerFullframeEntityType && (originalIDs.ContainsKey(c.ID) ? originalIDs[c.ID] : c.ID) != fullframeID);

                    // The lightweight entity is fetched with the original source ID before that ID
                    // is swapped for the reserved new one. Its logical parent becomes the copy's
                    // logical parent.
                    LightweightEntity lwEntity = ConfigModeEntityAgent.GetLightweightEntity(vsEntity.ID);
                    vsEntity.ID = idMap[vsEntity.ID];
                    // Virtual camera and first-source references are remapped when they point at a
                    // copied source. A negative virtual camera reference is set to the source
                    // itself.
                    if (idMap.ContainsKey(vsEntity.VCamOriginalEntityID))
                    {
                        vsEntity.VCamOriginalEntityID = idMap[vsEntity.VCamOriginalEntityID];
                    }
                    else if (vsEntity.VCamOriginalEntityID < 0)
                    {
                        vsEntity.VCamOriginalEntityID = vsEntity.ID;
                    }

                    if (idMap.ContainsKey(vsEntity.FirstVideoSourceEntityID))
                    {
                        vsEntity.FirstVideoSourceEntityID = idMap[vsEntity.FirstVideoSourceEntityID];
                    }

                    // Hardware motion inputs are replaced by fresh defaults at the position of the
                    // first old one, the same way as the digital inputs.
                    if (!copyInfo.CopyMotionDetection)
                    {
                        Predicate<HeavyweightEntity> inputFilter = c => c.Type == Definitions.CONFIGURATION_HARDWAREMOTIONCACHING_INPUT_ENTITY;
                        int inputIndex = vsEntity.Children.FindIndex(0, inputFilter);
                        vsEntity.Children.RemoveAll(inputFilter);
                        CreateHwMotionInputs(vsEntity, definition.DefaultCaptureMode.DefaultStreamDefinition.NoOfHWMDInputs, inputIndex, definition.DeviceGroupMemberships, ref treeLocations1);
                    }

                    Predicate<HeavyweightEntity> motionchannelFilter = c => c.Type == Definitions.CONFIGURATION_VCA_MOTIONDETECTION_CHANNEL_ENTITY;
                    // Every child of the VCA motion detection channel type is removed from the
                    // copied source.
                    vsEntity.Children.RemoveAll(motionchannelFilter);

                    // Source locations are added here, logically under the original's logical
                    // parent and physically under the copied device. The walk below skips sources.
                    treeLocations1.Add(new TreeLocation(vsEntity.ID, lwEntity.LogicalParentID, -1, TreeType.LogicalTree));
                    treeLocations1.Add(new TreeLocation(vsEntity.ID, newDevice1.ID, -1, TreeType.PhysicalTree));
                }
            }

            // adjust audio source ID
            if (idMap.ContainsKey(newDevice1.AudioSourceID))
            {
                newDevice1.AudioSourceID = idMap[newDevice1.AudioSourceID];
            }

            // The second walk records each entity's new parent ID as its children are pushed, so
            // every non-source entity gets both locations under its parent; a trigger under a
            // copied source, for example, gets the source's new ID. Dictionary.Add throws if an ID
            // appears twice.
            Dictionary<long, long> parentMap = new Dictionary<long, long>();
            entityQueue = new List<HeavyweightEntity>();
            foreach (HeavyweightEntity child in newDevice1.Children)
            {
                parentMap.Add(child.ID, newDevice1.ID);
                entityQueue.Add(child);
            }

            while (entityQueue.Count > 0)
            {
                HeavyweightEntity currentEntity = entityQueue[entityQueue.Count - 1];
                entityQueue.RemoveAt(entityQueue.Count - 1);
                if (!(currentEntity is VideoSourceEntity))
                {
                    long parent = parentMap[currentEntity.ID];
                    treeLocations1.Add(new TreeLocation(currentEntity.ID, parent, -1, TreeType.PhysicalTree));
                    treeLocations1.Add(new TreeLocation(currentEntity.ID, parent, -1, TreeType.LogicalTree));
                }

                foreach (HeavyweightEntity child in currentEntity.Children)
                {
                    parentMap.Add(child.ID, currentEntity.ID);
                    entityQueue.Add(child);
                }
            }

            result = Error.OK;
            newDevice = newDevice1;
            treeLocations = treeLocations1;
            return result;
        }

        private Error CopyDeviceGeneric(DeviceEntity originalDevice, CopyDeviceInfo copyInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;

            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(originalDevice.Type);

            // The original's parents are read through its own installation's agent before
            // renumbering, because the lookup uses the old ID.
            LightweightEntity lightweightEntity = InstallationManager.GetInstance().GetInstallation(originalDevice.InstallationID).EntityAgent.GetLightweightEntity(originalDevice.ID);

            // Like the video server copy, this works on the loaded tree in place; apart from the
            // name, only IDs and locations change.
            DeviceEntity newDevice1 = originalDevice;

            List<TreeLocation> treeLocations1 = new List<TreeLocation>();
            newDevice1.Name = copyInfo.NewName;

            // set new IDs
            List<HeavyweightEntity> entityQueue = new List<HeavyweightEntity>();
            entityQueue.Add(newDevice1);

            // Every entity, root included, gets a new ID in depth-first order.
            while (entityQueue.Count > 0)
            {
                HeavyweightEntity currentEntity = entityQueue[entityQueue.Count - 1];
                entityQueue.RemoveAt(entityQueue.Count - 1);

                currentEntity.ID = NextID;

                entityQueue.AddRange(currentEntity.Children);
            }

            // process the rest of the entities
            treeLocations1.Add(new TreeLocation(newDevice1.ID, lightweightEntity.PhysicalParentID, -1, TreeType.PhysicalTree));
            // Both root locations reuse the original's parents, so the copy sits beside the
            // original in each tree.
            treeLocations1.Add(new TreeLocation(newDevice1.ID, lightweightEntity.LogicalParentID, -1, TreeType.LogicalTree));

            // The same parent-tracking walk as in the video server copy, here over all
            // descendants, each placed under its parent in both trees.
            Dictionary<long, long> parentMap = new Dictionary<long, long>();
            entityQueue = new List<HeavyweightEntity>();
            foreach (HeavyweightEntity child in newDevice1.Children)
            {
                parentMap.Add(child.ID, newDevice1.ID);
                entityQueue.Add(child);
            }

            while (entityQueue.Count > 0)
            {
                HeavyweightEntity currentEntity = entityQueue[entityQueue.Count - 1];
                entityQueue.RemoveAt(entityQueue.Count - 1);

                long parent = parentMap[currentEntity.ID];
                treeLocations1.Add(new TreeLocation(currentEntity.ID, parent, -1, TreeType.PhysicalTree));
                treeLocations1.Add(new TreeLocation(currentEntity.ID, parent, -1, TreeType.LogicalTree));

                foreach (HeavyweightEntity child in currentEntity.Children)
                {
                    parentMap.Add(child.ID, currentEntity.ID);
                    entityQueue.Add(child);
                }
            }

            result = Error.OK;
            newDevice = newDevice1;
            treeLocations = treeLocations1;
            return result;
        }

        protected Error CreateVideoAnalysis(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            VideoAnalysis_OV_Channel newDeviceValue = new VideoAnalysis_OV_Channel();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            // The channel starts disabled with status -50412, the same start state used by the API
            // channel, the lane and the 3D analytics builder.
            newDeviceValue.Enabled = false;
            newDeviceValue.Status = -50412;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VIDEO_ANALYSIS_OV_DETECTOR_OBJECT, definition.Type) ||
                ConfigModeEntityAgent.IsEqualOrSubtypeOf(Definitions.VIDEO_ANALYSIS_OV_DETECTOR_PERSON, definition.Type))
            {
                // object and person detectors use the video analytics plugin media and their own port
                newDeviceValue.MediaID = Definitions.MEDIA_VIDEOANALYTICS_PLUGIN;
                // The port comes from GetNextFreePluginPort, which scans this same
                // ExtDeviceParameterString field on existing channels, so each new detector gets a
                // port the agent does not list yet.
                newDeviceValue.ExtDeviceParameterString = GetNextFreePluginPort().ToString();
            }

            // Two trigger children are added; their locations are taken from the last child just
            // added.
            newDeviceValue.AddChild(new TriggerEntity(NextID, "Trigger Bad Signal", Definitions.TRIGGER_VCARULE_BADVIEW, Definitions.TRIGGERVCARULE));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            newDeviceValue.AddChild(new TriggerEntity(NextID, "Trigger Unknown View", Definitions.TRIGGER_VCARULE_NEW_REFERENCEFRAME, Definitions.TRIGGERVCARULE2));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateTDSI(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            // Only the root entity is built, enabled with normal status and placed under
            // BranchDevicesID; it gets no children. The two builders after this one add nothing
            // more than entered credentials.
            TDSIDevice newDeviceValue = new TDSIDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        private Error CreateSiPass(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> userTreeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            userTreeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            SiPassDevice newDeviceValue = new SiPassDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;
            // The entered user and password are stored on the device, unlike in the plain
            // builders.
            newDeviceValue.User = createInfo.User;
            newDeviceValue.Pass = createInfo.Password;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            userTreeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateSPC(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            SPCDevice newDeviceValue = new SPCDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            // A reset-all action sits directly under the device.
            HeavyweightEntity actionEntity = new ActionEntity(NextID, "ActionSPCResetAllAlarms", Definitions.ACTIONSPCRESETALLALARMS, Definitions.DIGITALOUTPUT);
            newDeviceValue.AddChild(actionEntity);
            myTreeLocations.Add(new TreeLocation(actionEntity.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(actionEntity.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            // 64 areas are created. Each gets an active trigger with arm, force-arm and disarm
            // actions as its children, plus an inactive trigger; both triggers are disabled and
            // named with the area number. Counting the action above and the 8 output pairs below,
            // the tree holds 1 + 1 + 64*5 + 16 = 338 entities.
            int numAreas = 64;
            for (int iArea = 1; iArea <= numAreas; iArea++)
            {
                string name = string.Format(Resource1.SPCTrigger_AreaActive, iArea);
                long logicalReID = NextID;
                SPCAreaActiveTrigger activeTrigger = new SPCAreaActiveTrigger(logicalReID, name);
                activeTrigger.AreaNumber = iArea;
                activeTrigger.Enabled = false;
                newDeviceValue.AddChild(activeTrigger);
                myTreeLocations.Add(new TreeLocation(activeTrigger.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(activeTrigger.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));
                logicalReID = NextID;
                activeTrigger.AddChild(new ActionEntity(logicalReID, "ActionSPCAreaArm", Definitions.ACTIONSPCAREAARMID, Definitions.DIGITALOUTPUT));
                myTreeLocations.Add(new TreeLocation(logicalReID, activeTrigger.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(logicalReID, activeTrigger.ID, -1, TreeType.LogicalTree));
                logicalReID = NextID;
                activeTrigger.AddChild(new ActionEntity(logicalReID, "ActionSPCAreaForceArm", Definitions.ACTIONSPCAREAFORCEARMID, Definitions.DIGITALOUTPUT));
                myTreeLocations.Add(new TreeLocation(logicalReID, activeTrigger.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(logicalReID, activeTrigger.ID, -1, TreeType.LogicalTree));
                logicalReID = NextID;
                activeTrigger.AddChild(new ActionEntity(logicalReID, "ActionSPCAreaDisArm", Definitions.ACTIONSPCAREADISARMID, Definitions.DIGITALOUTPUT));
                myTreeLocations.Add(new TreeLocation(logicalReID, activeTrigger.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(logicalReID, activeTrigger.ID, -1, TreeType.LogicalTree));
                name = string.Format(Resource1.SPCTrigger_AreaInactive, iArea);
                logicalReID = NextID;
                SPCAreaInactiveTrigger inactiveTrigger = new SPCAreaInactiveTrigger(logicalReID, name);
                inactiveTrigger.AreaNumber = iArea;
                inactiveTrigger.Enabled = false;
                newDeviceValue.AddChild(inactiveTrigger);
                myTreeLocations.Add(new TreeLocation(inactiveTrigger.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(inactiveTrigger.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));
            }

            // Eight digital output pairs are appended after all area triggers.
            CreateDigitalOutputs(newDeviceValue, 8, -1, ref myTreeLocations);

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateATS(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            // Only the root entity is built, enabled with normal status.
            ATSDevice newDeviceValue = new ATSDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateSchneiderIntercom(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            // Only the root entity is built, enabled with normal status.
            SchneiderDevice newDeviceValue = new SchneiderDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }


        protected Error CreateAudioServer(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);
            // The audio source's type comes from the definition's first video source type.
            VideoCameraDefinition cameraDefinition = Definitions.GetVideoCameraDefinition(definition.SupportedVideoSourceTypes[0]);

            AudioServerEntity newDeviceValue = new AudioServerEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            
            newDeviceValue.REID = createInfo.ReID;
            // The entered host is stored as the SIP address.
            newDeviceValue.SIPAddress = createInfo.Host;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            // create audio source
            AudioSourceEntity newVsEntity = new AudioSourceEntity();
            newVsEntity.ID = NextID;
            newVsEntity.Name = newDeviceValue.Name;
            newVsEntity.Type = cameraDefinition.Type;

            newDeviceValue.AddChild(newVsEntity);
            // The audio source lies logically under the branch path and physically under the
            // server, like a video source.
            myTreeLocations.Add(new TreeLocation(newVsEntity.ID, BranchPathID, -1, TreeType.LogicalTree));
            myTreeLocations.Add(new TreeLocation(newVsEntity.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));

            // The loop runs once, so exactly one command button is added.
            for (int i = 0; i < 1; i++)
            {
                newVsEntity.Commands.Add(new AudioCommandButton());
            }

            // The start and stop triggers are children of the audio source, not of the server.
            newVsEntity.AddChild(new TriggerEntity(NextID, Resource1.VOIP_AudioStartTrigger,
                    Definitions.AUDIOSTARTTRIGGER, Definitions.AUDIOVOIPTRIGGER));
            myTreeLocations.Add(new TreeLocation(newVsEntity.Children[newVsEntity.ChildCount - 1].ID, newVsEntity.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newVsEntity.Children[newVsEntity.ChildCount - 1].ID, newVsEntity.ID, -1, TreeType.LogicalTree));

            newVsEntity.AddChild(new TriggerEntity(NextID, Resource1.VOIP_AudioStopTrigger,
                    Definitions.AUDIOSTOPTRIGGER, Definitions.AUDIOVOIPTRIGGER));
            myTreeLocations.Add(new TreeLocation(newVsEntity.Children[newVsEntity.ChildCount - 1].ID, newVsEntity.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newVsEntity.Children[newVsEntity.ChildCount - 1].ID, newVsEntity.ID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateSPS(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            SPS newDeviceValue = new SPS();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;
            newDeviceValue.HardwareHost = createInfo.Host;
            // Port, user and password come from the definition's defaults; the dialog's port and
            // credentials are not used here.
            newDeviceValue.HardwarePort = definition.DeviceNetworkDefinition.DefaultHttpPort;
            newDeviceValue.API = definition.DefaultApiVersion;
            newDeviceValue.User = definition.DeviceNetworkDefinition.DefaultUserName;
            newDeviceValue.Password = definition.DeviceNetworkDefinition.DefaultPassword;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            // create sps input entities
            for (int iInput = 1; iInput <= definition.NoOfInputs; iInput++)
            {
                // Each input number gets a disabled On and Off entity, appended as a pair: two
                // inputs give On 1, Off 1, On 2, Off 2. Outputs follow the same pattern after all
                // inputs.
                long logicalReID = NextID;
                string name = string.Format("{0} {1}", Resource1.SPS_InputOn, iInput);
                SPSInputOn inputOn = new SPSInputOn(logicalReID, name)
                {
                    InputNumber = iInput,
                    Enabled = false
                };

                SPSInputOn sPSInputOn = inputOn;
                newDeviceValue.AddChild(sPSInputOn);
                myTreeLocations.Add(new TreeLocation(sPSInputOn.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(sPSInputOn.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

                logicalReID = NextID;
                name = string.Format("{0} {1}", Resource1.SPS_InputOff, iInput);
                SPSInputOff inputOff = new SPSInputOff(logicalReID, name);
                inputOff.InputNumber = iInput;
                inputOff.Enabled = false;
                newDeviceValue.AddChild(inputOff);
                myTreeLocations.Add(new TreeLocation(inputOff.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(inputOff.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));
            }

            for (int iOutput = 1; iOutput <= definition.NoOfOutputs; iOutput++)
            {
                long logicalReID = NextID;
                string name = string.Format("{0} {1}", Resource1.SPS_OutputOn, iOutput);
                SPSOutputOn outputOn = new SPSOutputOn(logicalReID, name);
                outputOn.OutputNumber = iOutput;
                outputOn.Enabled = false;
                newDeviceValue.AddChild(outputOn);
                myTreeLocations.Add(new TreeLocation(outputOn.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(outputOn.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

                logicalReID = NextID;
                name = string.Format("{0} {1}", Resource1.SPS_OutputOff, iOutput);
                SPSOutputOff outputOff = new SPSOutputOff(logicalReID, name);
                outputOff.OutputNumber = iOutput;
                outputOff.Enabled = false;
                newDeviceValue.AddChild(outputOff);
                myTreeLocations.Add(new TreeLocation(outputOff.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(outputOff.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));
            }

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateAccessControlDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            GenericAccessControl newDeviceValue = new GenericAccessControl();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;
            newDeviceValue.IP = createInfo.Host;

            // Copy setttings from plugin
            MethodResult<RuntimeGenericAccessControl> runtimeGenericAccessControl = ConfigModeEntityAgent.GetHeavyweightEntityByID<RuntimeGenericAccessControl>(createInfo.ReID);
            // Plugin defaults are applied only when the runtime module loads and its
            // AvailablePlugins contains the SelectedPlugin UUID. Otherwise the entity keeps its
            // own defaults, and creation still succeeds.
            if (runtimeGenericAccessControl.Result == Error.OK)
            {
                var module = runtimeGenericAccessControl.ReturnValue;
                GenericAccessControlPluginInfo pluginInfo = module.AvailablePlugins.Find(plugin => plugin.PluginUUID == module.SelectedPlugin);
                if (pluginInfo != null)
                {
                    newDeviceValue.CanAuthenticate = pluginInfo.CanAuthenticate;
                    newDeviceValue.CanSetHostOrIP = pluginInfo.CanSetHostOrIP;
                    newDeviceValue.CanSetPort = pluginInfo.CanSetPort;
                    newDeviceValue.Password = pluginInfo.DefaultPassword;
                    newDeviceValue.Port = pluginInfo.DefaultPort;
                    newDeviceValue.User = pluginInfo.DefaultUser;
                }
            }

            // Unlike the other builders, the logical location uses the config-mode branch
            // directly, the value BranchPathID returns, while the physical location uses
            // BranchDevicesID.
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, Controls.ApplicationViewModel.ViewModel.ConfigModeBranchID,
                -1, TreeType.LogicalTree));


            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateGenericNetworkDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            // Only the root entity is built, with the API version taken from the definition.
            GNDEntity newDeviceValue = new GNDEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;
            newDeviceValue.API = definition.DefaultApiVersion;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateApiChannel(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            // Built like the analysis channel, but flagged as created here and without the plugin
            // port.
            VcaApiChannelEntity newDeviceValue = new VcaApiChannelEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = false;
            newDeviceValue.Status = -50412;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;
            newDeviceValue.ChannelCreatedInSolneDor = true;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            newDeviceValue.AddChild(new TriggerEntity(NextID, "Trigger Bad Signal", Definitions.TRIGGER_VCARULE_BADVIEW, Definitions.TRIGGERVCARULE));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            newDeviceValue.AddChild(new TriggerEntity(NextID, "Trigger Unknown View", Definitions.TRIGGER_VCARULE_NEW_REFERENCEFRAME, Definitions.TRIGGERVCARULE2));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateLPRLane(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            LPRLane newDeviceValue = new LPRLane();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = false;
            newDeviceValue.Status = -50412;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            // Three trigger IDs are reserved on the lane first and reused below as the IDs of the
            // matching trigger children, so the lane's properties and its entities agree.
            newDeviceValue.TriggerIDUnknownLicensePlate = NextID;
            newDeviceValue.TriggerIDWrongLane = NextID;
            newDeviceValue.TriggerIDWrongTime = NextID;
            newDeviceValue.REID = createInfo.ReID;

            // Create Lists
            LicensePlateGroupList list = new LicensePlateGroupList
            {
                Enabled = true,
                Name = LicensePlateGroupList.DefaultName,
                TriggerID = NextID,
            };
            // The single default list gets its own trigger ID, and the loop further down creates
            // its trigger with that ID.
            newDeviceValue.Lists.Add(list);


            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            // The engine start action is added before the triggers.
            newDeviceValue.AddChild(new ActionEntity(NextID, "Start", Definitions.ACTIONLPRENGINE, Definitions.MEDIA_ACTION));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            newDeviceValue.AddChild(new TriggerEntity(newDeviceValue.TriggerIDUnknownLicensePlate, "Trigger", Definitions.TRIGGERLPRUNREADABLEPLATE, Definitions.TRIGGER_LPRENGINE_UNKNOWNLICENSEPLATE));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            newDeviceValue.AddChild(new TriggerEntity(newDeviceValue.TriggerIDWrongLane, "Trigger", Definitions.TRIGGERLPRWRONGLANE, Definitions.TRIGGER_LPRENGINE_WRONGLANE));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            newDeviceValue.AddChild(new TriggerEntity(newDeviceValue.TriggerIDWrongTime, "Trigger", Definitions.TRIGGERLPRWRONGTIME, Definitions.TRIGGER_LPRENGINE_WRONGTIME));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.Children[newDeviceValue.ChildCount - 1].ID, newDeviceValue.ID, -1, TreeType.LogicalTree));

            // Lists holds only the default list here, so the list variable and the loop item are
            // the same object. The trigger's ID, name and enabled state all come from it.
            foreach (var licensePlateGroupList in newDeviceValue.Lists)
            {
                TriggerEntity tEnt = new TriggerEntity(list.TriggerID, licensePlateGroupList.Name, Definitions.TRIGGERLPRLIST, Definitions.TRIGGER_LPRENGINE_LIST)
                {
                    Enabled = licensePlateGroupList.Enabled
                };
                TriggerEntity triggerEntity = tEnt;
                newDeviceValue.AddChild(triggerEntity);
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                myTreeLocations.Add(new TreeLocation(triggerEntity.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));
            }
            
            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }
        protected Error CreateAnalyticsServer3DDevice(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            var definition = Definitions.GetDeviceDefinition(createInfo.Type);

            // Only the root entity is built, disabled with status -50412.
            AnalyticsServer3DDevice newDeviceValue = new AnalyticsServer3DDevice();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();
            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = false;
            newDeviceValue.Status = -50412;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.REID = createInfo.ReID;

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateVideowallScreen(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            VideowallScreenEntity newDeviceValue = new VideowallScreenEntity();
            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            // The type is taken from createInfo rather than the definition, and the module types
            // below are chosen from it.
            newDeviceValue.Type = createInfo.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;
            newDeviceValue.HostIP = createInfo.Host;
            // Remote video walls get port 7001, all others 0; every module copies this port.
            if (definition.Type == Definitions.SYSTEM_VIDEOWALL_REMOTE)
            {
                newDeviceValue.Port = 7001;
            }
            else
            {
                newDeviceValue.Port = 0;
            }

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));

            // The grid size comes from the new entity's own default ModuleNumberX and
            // ModuleNumberY, with one module per cell named by zero-based indices. A 2 by 2 grid
            // gives "(0/0)", "(0/1)", "(1/0)" and "(1/1)".
            for (int i = 0; i < newDeviceValue.ModuleNumberX; i++)
            {
                for (int j = 0; j < newDeviceValue.ModuleNumberY; j++)
                {
                    VideowallScreenModuleEntity newScreenModuleEntity = new VideowallScreenModuleEntity();
                    newScreenModuleEntity.ID = NextID;
                    newScreenModuleEntity.Name = string.Format("{0} ({1}/{2})", newDeviceValue.Name, i, j);
                    newScreenModuleEntity.HostIP = newDeviceValue.HostIP;
                    newScreenModuleEntity.DisplayHostName = newDeviceValue.DisplayHostName;
                    newScreenModuleEntity.IsLocalScreen = newDeviceValue.IsLocalScreen;
                    newScreenModuleEntity.ModuleNumberX = newDeviceValue.ModuleNumberX;
                    newScreenModuleEntity.ModuleNumberY = newDeviceValue.ModuleNumberY;
                    newScreenModuleEntity.ModuleIndexX = i;
                    newScreenModuleEntity.ModuleIndexY = j;
                    newScreenModuleEntity.ModuleResolutionX = newDeviceValue.ModuleResolutionX;
                    newScreenModuleEntity.ModuleResolutionY = newDeviceValue.ModuleResolutionY;
                    newScreenModuleEntity.MediaID = Definitions.MEDIA_VIDEOWALL;
                    newScreenModuleEntity.Port = newDeviceValue.Port;
                    // The module type follows the screen type: receiver, remote, or the plain
                    // module type for anything else.
                    if (newDeviceValue.Type == Definitions.SYSTEM_VIDEOWALL_RECEIVER)
                    {
                        newScreenModuleEntity.Type = Definitions.PRELOADERVIDEOWALLSCREENMODULE;
                    }
                    else if (newDeviceValue.Type == Definitions.SYSTEM_VIDEOWALL_REMOTE)
                    {
                        newScreenModuleEntity.Type = Definitions.PRELOADERREMOTEVIDEOWALLSCREENMODULE;
                    }
                    else
                    {
                        newScreenModuleEntity.Type = Definitions.DEVICE_VIDEOWALLMODULE;
                    }

                    newDeviceValue.AddChild(newScreenModuleEntity);
                    myTreeLocations.Add(new TreeLocation(newScreenModuleEntity.ID, newDeviceValue.ID, -1, TreeType.PhysicalTree));
                    myTreeLocations.Add(new TreeLocation(newScreenModuleEntity.ID, newDeviceValue.ID, -1, TreeType.LogicalTree));
                }
            }

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        protected Error CreateBarcoScreenScrapingSource(CreateDeviceInfo createInfo, out DeviceEntity newDevice, out IEnumerable<TreeLocation> treeLocations)
        {
            Error result = Error.Unknown;
            newDevice = null;
            treeLocations = null;

            DeviceDefinition definition = Definitions.GetDeviceDefinition(createInfo.Type);

            BarcoScreenScrapingEntity newDeviceValue = new BarcoScreenScrapingEntity();

            newDeviceValue.ID = NextID;
            newDeviceValue.InstallationID = ConfigModeEntityAgent.InstallationID;
            newDeviceValue.Enabled = true;
            newDeviceValue.Status = (int)FlagSeverity.Normal;
            newDeviceValue.Type = definition.Type;
            newDeviceValue.Name = createInfo.Name;
            newDeviceValue.MediaID = definition.DefaultMediaID;

            // The entered host is stored as Hostname. Only the root entity is built, with its
            // logical location listed before the physical one.
            newDeviceValue.Hostname = createInfo.Host;            

            List<TreeLocation> myTreeLocations = new List<TreeLocation>();

            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.LogicalTree));
            myTreeLocations.Add(new TreeLocation(newDeviceValue.ID, BranchDevicesID, -1, TreeType.PhysicalTree));

            result = Error.OK;
            newDevice = newDeviceValue;
            treeLocations = myTreeLocations;
            return result;
        }

        private int GetNextFreePluginPort()
        {
            var configModeEntityAgent = ConfigModeEntityAgent;
            var portList = new List<int>();
            // Every analysis channel is loaded, and each numeric ExtDeviceParameterString counts
            // as a used port; empty or non-numeric values are ignored.
            var pluginChannel = configModeEntityAgent.GetHeavyweightEntitiesByType<VideoAnalysis_OV_Channel>(Definitions.VIDEO_ANALYSIS_OV_CHANNEL);
            if (pluginChannel.Result == Error.OK)
            {
                foreach (var channel in pluginChannel.ReturnValue)
                {
                    if (channel != null && !string.IsNullOrEmpty(channel.ExtDeviceParameterString))
                    {
                        int usedPort;
                        if (int.TryParse(channel.ExtDeviceParameterString, out usedPort))
                        {
                            portList.Add(usedPort);
                        }
                    }
                }
            }
            // The lowest port from 64500 up that is not in the list is returned. Used 64500 and
            // 64501 give 64502. A failed load leaves the list empty, so the result is 64500. If
            // every port up to 65000 is taken, the loop stops at 65001.
            var port = 64500;
            while (port <= 65000 && portList.Contains(port))
            {
                port++;
            }
            return port;
        }
        #endregion
    }
}
