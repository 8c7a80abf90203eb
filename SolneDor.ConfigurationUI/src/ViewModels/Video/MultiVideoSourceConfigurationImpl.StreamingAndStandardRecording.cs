/*
 * Exposes streaming, feature, type and standard-recording settings for one or more video sources
 * edited together, each as a MultiConfigEx value. Most getters start from VideoSources[0] and
 * compare it with every source, marking the result undefined on the first difference. Most setters
 * either write the new value into every source, or restore each source from OriginalVideoSources
 * at the same index. That restore relies on VideoSources, OriginalVideoSources, VideoServers and
 * VideoCameraDefinitions lining up by position. The Type setter also edits and saves the entity
 * that a source's ExternalPTZBackReference points to, and it rereads the Type and TypeAsDefinition
 * getters while doing so.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.ListViewModels;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        #region Implementation of IMultiVideoSourceConfiguration
        /// <summary>
        /// Reads VideoSources[0] unconditionally, so at least one source must be loaded before the
        /// getter runs.
        /// </summary>
        public MultiConfigEx<VsStartAction> VideoStreamingStartAction
        {
            get
            {
                MultiConfigEx<VsStartAction> returnValue =
                    new MultiConfigEx<VsStartAction>(IsMultiConfig, true, VideoSources[0].VideoStreamingStartAction);
                foreach (VideoSourceEntity vs in VideoSources)
                {
                    // Actions are compared by their ActionID, Enabled, ServiceID and Timeout
                    // fields, not by reference. For example, two sources with equal ActionID but
                    // Timeout 10 and 20 make the result undefined with a null Value.
                    if (vs.VideoStreamingStartAction.ActionID != returnValue.Value.ActionID ||
                        vs.VideoStreamingStartAction.Enabled != returnValue.Value.Enabled ||
                        vs.VideoStreamingStartAction.ServiceID != returnValue.Value.ServiceID ||
                        vs.VideoStreamingStartAction.Timeout != returnValue.Value.Timeout)
                    {
                        returnValue.Value = null;
                        returnValue.IsUndefined = true;

                        // This early return skips the availability check below, so an undefined
                        // result keeps the true availability given to the constructor.
                        return returnValue;
                    }
                }

                // Available only when SingleInstallationID is not Guid.Empty and SingleBranchID is
                // not -1.
                returnValue.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;
                return returnValue;
            }
            set
            {
                // Values that are unavailable or undefined change nothing. With
                // ChangeOnMultiConfig the same value object is assigned to every source.
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.VideoStreamingStartAction = value.Value;
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    // Without ChangeOnMultiConfig each source gets its original action back by
                    // position, so OriginalVideoSources needs at least as many entries as
                    // VideoSources.
                    var i = 0;
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.VideoStreamingStartAction = OriginalVideoSources[i].VideoStreamingStartAction;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors VideoStreamingStartAction field for field, but on the stop action.
        /// </summary>
        public MultiConfigEx<VsStopAction> VideoStreamingStopAction
        {
            get
            {
                // Like the start action, this getter needs at least one source and compares the
                // four action fields of every source.
                MultiConfigEx<VsStopAction> returnValue =
                    new MultiConfigEx<VsStopAction>(IsMultiConfig, true, VideoSources[0].VideoStreamingStopAction);
                foreach (VideoSourceEntity vs in VideoSources)
                {
                    if (vs.VideoStreamingStopAction.ActionID != returnValue.Value.ActionID ||
                        vs.VideoStreamingStopAction.Enabled != returnValue.Value.Enabled ||
                        vs.VideoStreamingStopAction.ServiceID != returnValue.Value.ServiceID ||
                        vs.VideoStreamingStopAction.Timeout != returnValue.Value.Timeout)
                    {
                        returnValue.Value = null;
                        returnValue.IsUndefined = true;

                        return returnValue;
                    }
                }

                returnValue.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;
                return returnValue;
            }
            set
            {
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.VideoStreamingStopAction = value.Value;
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    var i = 0;
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.VideoStreamingStopAction = OriginalVideoSources[i].VideoStreamingStopAction;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<VsFeatures> Features
        {
            get
            {
                // Feature set shown for the first source, taken from the first device definition's
                // per-entry capabilities when possible, otherwise from the first camera
                // definition.
                VsFeatures features = null;

                // in case of a PRVideoServer, the features of the video server shall be considered (not only those
                // of the new configured video source type)
                DeviceDefinition videoServerDefinition = DeviceDefinitions[0];
                // ServerEntryNr is 1-based here. Entry 3 reads VideoSourceCapabilities[2] and
                // needs Count >= 3. An entry of 0 or less, or beyond the list, skips this lookup.
                if (videoServerDefinition.VideoSourceCapabilities != null &&
                    VideoSources[0].ServerEntryNr > 0 &&
                    videoServerDefinition.VideoSourceCapabilities.Count >= VideoSources[0].ServerEntryNr)
                {
                    features = videoServerDefinition.VideoSourceCapabilities[VideoSources[0].ServerEntryNr - 1].PtzCapabilities;
                }

                // Also reached when the matching capability entry has null PtzCapabilities.
                if (features == null)
                {
                    features = VideoCameraDefinitions[0].Features;
                }

                // The second argument is true only for a single-device configuration. With more
                // than one source the branch below sets IsAvailable to true regardless.
                MultiConfigEx<VsFeatures> returnValue =
                    new MultiConfigEx<VsFeatures>(IsMultiConfig, IsMultiConfig == false, features);

                // With several sources the features are not compared at all; they are always
                // reported undefined.
                if (VideoSources.Count > 1)
                {
                    returnValue.IsUndefined = true;
                    returnValue.IsAvailable = true;
                }
                // check for deviation by hand in case of a single device
                else if (VideoSources.Count == 1 && VsFeatures.Equals(VideoSources[0].Features, returnValue.Value) == false)
                {
                    if (VideoServers[0].VideoCameraDefinition != null)
                    {
                        ModifiedOnLoad = true;
                    }
                }

                return returnValue;
            }
            set
            {
                // Same write-all or restore-by-index pattern as the other setters, applied to
                // Features.
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.Features = value.Value;
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    var i = 0;
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.Features = OriginalVideoSources[i].Features;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Get/sets the video source type for a single device configuration, or for a group, the intersection
        /// of the video source types of all group members. If a video source type of a device differs from the
        /// other ones, IsUndefined is set
        /// </summary>
        public MultiConfigEx<EntityType> Type
        {
            get
            {
                MultiConfigEx<EntityType> returnValue =
                    new MultiConfigEx<EntityType>(IsMultiConfig, true, VideoSources[0].Type);
                // Starts from the first definition's supported types and narrows them, definition
                // by definition, to the types every definition supports.
                returnValue.SupportedValues = DeviceDefinitions[0].SupportedVideoSourceTypes;

                foreach (DeviceDefinition vsd in DeviceDefinitions)
                {
                    // Removals are collected first because removing from a List while enumerating
                    // it throws InvalidOperationException.
                    List<EntityType> deleteTypes = new List<EntityType>();
                    foreach (EntityType entityType in returnValue.SupportedValues)
                    {
                        if (vsd.SupportedVideoSourceTypes.Contains(entityType) == false)
                            deleteTypes.Add(entityType);
                    }

                    foreach (var t in deleteTypes)
                    {
                        returnValue.SupportedValues.Remove(t);
                    }
                    deleteTypes.Clear();

                    // An empty intersection makes the type unavailable, but Value still holds the
                    // first source's type.
                    if (returnValue.SupportedValues.Count == 0)
                    {
                        returnValue.IsAvailable = false;
                    }

                    // For a single source on a device that cannot PTZ, or that belongs to the
                    // ProtectRealtime group, VideoSourceAxis is offered whenever external PTZ
                    // devices exist. A non-zero ExternalPtzID then selects it and returns at once,
                    // skipping the mismatch and applicability checks below.
                    if (VideoSources.Count == 1)
                    {
                        if (DeviceDefinitions[0].MiscVideoServerCapabilities.CanPTZ == false ||
                            DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.ProtectRealtime))
                        {
                            if (ExternalPTZDevice.SupportedValues.Count >0)
                            {
                                returnValue.SupportedValues.Add(EntityType.VideoSourceAxis);

                                if (ExternalPtzID.IsAvailable && ExternalPtzID.IsUndefined == false && ExternalPtzID.Value != 0)
                                {
                                    returnValue.Value = EntityType.VideoSourceAxis;
                                    return returnValue;
                                }
                            }
                        }
                    }
                }

                foreach (VideoSourceEntity vs in VideoSources)
                {
                    if (vs.Type != returnValue.Value)
                    {
                        // Casting -1 to EntityType marks mixed types; IsUndefined is the flag
                        // callers test.
                        returnValue.Value = (EntityType) (-1);
                        returnValue.IsUndefined = true;
                    }
                }

                // check, if selected type is applicable
                if (returnValue.IsUndefined == false && returnValue.SupportedValues.Contains(returnValue.Value) == false)
                {
                    // Falls back to the first allowed type. On an empty list FirstOrDefault yields
                    // default(EntityType).
                    returnValue.Value = returnValue.SupportedValues.FirstOrDefault();
                }

                return returnValue;
            }
            set
            {
                // Unlike the other setters there is no restore branch, so a value without
                // ChangeOnMultiConfig is ignored. One entity agent, taken from the first source's
                // installation, serves every source.
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    IEntityAgent entityRepository =
                        InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID)
                            .EntityAgent;
                    for (int i = 0; i < VideoSources.Count; i++)
                    {
                        VideoSourceEntity vs = VideoSources[i];

                        // VideoSourceAxis is never stored as the type. The source instead gets the
                        // first entity type the first device definition supports.
                        if ((long)value.Value == (long)EntityType.VideoSourceAxis)
                        {
                            vs.Type = (EntityType) DeviceDefinitions[0].SupportedVideoSourceEntityTypes[0];
                            // set here ExternalPtzId = -1 for the case,
                            // that a defined ptzId would change back from axis to non-axis type.
                            // AdvancedconfigurationVideoVm.ExternalPtzId can handle -1....
                            if (vs.ExternalPtzId == 0)
                            {
                                vs.ExternalPtzId = -1;
                            }
                        }
                        else
                        {
                            vs.Type = value.Value;
                            // If a device (with deviceDefinition) is present, use this device definition (video camera) 
                            if (VideoServers[i].VideoCameraDefinition != null)
                            {
                                // The camera definition list is updated at the same index as the
                                // source, keeping it aligned with VideoSources and VideoServers.
                                VideoCameraDefinitions[i] = VideoServers[i].VideoCameraDefinition;
                            }
                            else
                            {
                                VideoCameraDefinitions[i] = Definitions.GetVideoCameraDefinition(vs.Type);
                            }

                            // ExternalPTZ
                            //  handle if the new Type does not allow PTZ
                            if (vs.ExternalPTZBackReference != 0 && vs.Type == Type.SupportedValues[0])
                            {
                                MethodResult<VideoSourceEntity> refVideo =
                                    entityRepository.GetHeavyweightEntityByID<VideoSourceEntity>(vs.ExternalPTZBackReference);
                                if (refVideo.Result == Error.OK)
                                {
                                    VideoSourceEntity vse = refVideo.ReturnValue;
                                    OldExternalPtzBackReference = vs.ExternalPTZBackReference;
                                    vse.ExternalPTZBackReference = 0;
                                    vse.ExternalPtzId = 0;
                                    vse.Features = Definitions.GetVideoCameraDefinition(vse.Type).Features;

                                    // modify backreference device in affected device
                                    Error err = entityRepository.SetEntity(vse);
                                    if (err != Error.OK)
                                    {
                                        // A failed save is only logged. ExternalPTZDeviceChanged
                                        // is still set just after.
                                        Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZBackReference in affected Device" + err);
                                    }
                                    ExternalPTZDeviceChanged = true;
                                }
                                else
                                {
                                    Log.Error("ExternalPTZDevice", "Failed to get external ptz device entity.(2)" + refVideo.Result);
                                }
                                // Cleared even when the referenced entity could not be loaded.
                                vs.ExternalPTZBackReference = 0;
                            }
                            // ExternalPTZBackReference must be set to 0 if device type is not switching to "external ptz"
                            // but a ptz back reference exists
                            else if (vs.ExternalPTZBackReference != 0 && vs.Type != Type.SupportedValues[0])
                            {
                                MethodResult<VideoSourceEntity> refVideo =
                                    entityRepository.GetHeavyweightEntityByID<VideoSourceEntity>(vs.ExternalPTZBackReference);
                                if (refVideo.Result == Error.OK)
                                {
                                    VideoSourceEntity vse = refVideo.ReturnValue;
                                    OldExternalPtzBackReference = vs.ExternalPTZBackReference;

                                    vse.Features = TypeAsDefinition.Value.Features;

                                    // modify backreference device in affected device
                                    Error err = entityRepository.SetEntity(vse);
                                    if (err != Error.OK)
                                    {
                                        Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZEntity Features in affected Device" + err);
                                    }
                                    ExternalPTZDeviceChanged = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get/sets the video source type as VideoCameraDefinition
        /// </summary>
        public  MultiConfigEx<VideoCameraDefinition> TypeAsDefinition
        {
            get
            {
                // Everything here is derived from Type, so availability, undefined state and the
                // offered choices always match it.
                MultiConfigEx<EntityType> type = Type;

                var returnValue = new MultiConfigEx<VideoCameraDefinition>(IsMultiConfig, type.IsAvailable, null, type.IsUndefined);
                returnValue.SupportedValues = new List<VideoCameraDefinition>();
                foreach (EntityType eType in type.SupportedValues)
                {
                    // Each supported EntityType is turned into its camera definition, in the same
                    // order.
                    returnValue.SupportedValues.Add(Definitions.GetVideoCameraDefinition(eType));
                }

                if (type.IsUndefined == false)
                {
                    // Find returns null if no definition in the list has the selected type.
                    returnValue.Value = returnValue.SupportedValues.Find((t) => t.Type == type.Value);
                }
                else
                {
                    // An undefined result gets a placeholder definition named by
                    // Configuration_Undefined. It is added to SupportedValues so a selection list
                    // can show it as the current entry.
                    returnValue.Value = new VideoCameraDefinition();
                    returnValue.Value.Name = Resource1.Configuration_Undefined;
                    returnValue.SupportedValues.Add(returnValue.Value);
                    returnValue.IsUndefined = true;
                }

                return returnValue;
            }
            set
            {
                // value.Value must not be null, since its Type is read. The result goes through
                // the Type setter, which acts only when ChangeOnMultiConfig is set.
                var _type = new MultiConfigEx<EntityType>(IsMultiConfig, value.IsAvailable, value.Value.Type, value.IsUndefined);

                _type.ChangeOnMultiConfig = value.ChangeOnMultiConfig;
                Type = _type;
            }
        }

        /// <summary>
        /// These explicit interface members return the same lists the class works on, not copies
        /// made here.
        /// </summary>
        List<VideoSourceEntity> IMultiVideoSourceConfiguration.VideoSources => VideoSources;

        List<VideoServerEntity> IMultiVideoSourceConfiguration.VideoServers => VideoServers;

        List<VideoSourceEntity> IMultiVideoSourceConfiguration.OriginalVideoSources => OriginalVideoSources;

        List<VideoServerEntity> IMultiVideoSourceConfiguration.OriginalVideoServers => OriginalVideoServers;

        List<DeviceDefinition> IMultiVideoSourceConfiguration.DeviceDefinitions => DeviceDefinitions;

        List<VideoCameraDefinition> IMultiVideoSourceConfiguration.VideoCameraDefinitions => VideoCameraDefinitions;

        MultiConfigEx<List<long>> IMultiVideoSourceConfiguration.StandardRecordingPreconditionIDs
        {
            get
            {
                // Value collects every precondition ID of the first source, including IDs that
                // other sources lack.
                MultiConfigEx<List<long>> returnValue = new MultiConfigEx<List<long>>(IsMultiConfig,
                    true, new List<long>());
                foreach (long id in VideoSources[0].StandardRecording.PreconditionIDs)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        // An ID missing on any source marks the result undefined, but the ID is
                        // still added. For example, A {1,2} and B {1} give [1,2] and undefined. A
                        // {1} and B {1,3} give [1] and stay defined, because only the first
                        // source's IDs are checked.
                        if (vs.StandardRecording.PreconditionIDs.Contains(id) == false)
                        {
                            returnValue.IsUndefined = true;
                            // The break only leaves the inner loop, so later IDs are still
                            // collected.
                            break;
                        }
                    }

                    returnValue.Value.Add(id);
                }

                // There is no early return above, so availability is computed even for an
                // undefined result.
                returnValue.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;
                return returnValue;
            }
            set
            {
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        // Each source gets its own new ArrayList built from the chosen IDs, so the
                        // sources do not share one list.
                        vs.StandardRecording.PreconditionIDs = new global::System.Collections.ArrayList(value.Value);
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    var i = 0;
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        // Restoring assigns the original source's list object itself.
                        vs.StandardRecording.PreconditionIDs = OriginalVideoSources[i].StandardRecording.PreconditionIDs;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Both motion-detection lists are handed out straight from their backing fields.
        /// </summary>
        public List<SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysisMotionDetectionChannel> ServerBasedMotionDetectionChannels => _internalServerBasedMotionDetectionChannels;

        public List<SolneDor.BusinessLogic.HeavyweightEntities.VideoAnalysisMotionDetectionChannel> OriginalServerBasedMotionDetectionChannels => _internalOriginalServerBasedMotionDetectionChannels;
        
        public MultiConfigEx<bool> StandardRecordingEnabled
        {
            get
            {
                // Needs at least one source. A mismatch below reports false together with
                // IsUndefined.
                MultiConfigEx<bool> returnValue = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].StandardRecording.RecordingEnabled);
                foreach (VideoSourceEntity vs in VideoSources)
                {
                    if (vs.StandardRecording.RecordingEnabled != returnValue.Value)
                    {
                        returnValue.Value = false;
                        returnValue.IsUndefined = true;
                        return returnValue;
                    }
                }

                return returnValue;
            }
            set
            {
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.StandardRecording.RecordingEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    var i = 0;
                    foreach (var vs in VideoSources)
                    {
                        vs.StandardRecording.RecordingEnabled = OriginalVideoSources[i].StandardRecording.RecordingEnabled;
                        i++;
                    }
                }
            }
        }
        
        public MultiConfigEx<LightweightEntity> StandardRecordingTimeRange
        {
            get
            {
                // Every source's time range is looked up in the first server's installation.
                LightweightEntity firstLwe = GetTimeRange(VideoServers[0].InstallationID, VideoSources[0].StandardRecording.TimeRangeID);
                MultiConfigEx<LightweightEntity> returnvalue = new MultiConfigEx<LightweightEntity>(IsMultiConfig, true, firstLwe);
                foreach (VideoSourceEntity vs in VideoSources)
                {
                    LightweightEntity lwe = GetTimeRange(VideoServers[0].InstallationID, vs.StandardRecording.TimeRangeID);
                    // The result is undefined if the first source has a range and another has
                    // none, or if their IDs differ. When no source has a range, the result stays
                    // defined with a null Value.
                    if (lwe == null && firstLwe != null)
                    {
                        returnvalue.Value = null;
                        returnvalue.IsUndefined = true;
                        return returnvalue;
                    }
                    else if (lwe != null && (returnvalue.Value == null || lwe.ID != returnvalue.Value.ID))
                    {
                        returnvalue.Value = null;
                        returnvalue.IsUndefined = true;
                        return returnvalue;
                    }
                }

                returnvalue.SupportedValues = new List<LightweightEntity>();
                // Choices come from a TimeRangeListViewModel for that installation and
                // SingleBranchID. When the first server's InstallationID is empty the list stays
                // empty.
                if (VideoServers[0].InstallationID != Guid.Empty)		// Single video source case
                {
                    TimeRangeListViewModel timeRangelist = new TimeRangeListViewModel(VideoServers[0].InstallationID, SingleBranchID, null);
                    returnvalue.SupportedValues.AddRange(timeRangelist.Elements.ToList().ConvertAll(new Converter<EntitySelectionViewModel, LightweightEntity>((e) => { return e.Entity; })));
                }
                // Value is swapped for the list's own instance with the same ID, so a selection
                // compares by reference. With no match it becomes null.
                if (returnvalue.Value != null)
                {
                    LightweightEntity lweFromList = returnvalue.SupportedValues.Find((LightweightEntity a) => { return a.ID == returnvalue.Value.ID; });
                    returnvalue.Value = lweFromList;
                }
                return returnvalue;
            }
            set
            {
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        // Only the range ID is stored; value.Value must be non-null here.
                        vs.StandardRecording.TimeRangeID = value.Value.ID;
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    var i = 0;
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.StandardRecording.TimeRangeID = OriginalVideoSources[i].StandardRecording.TimeRangeID;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<long> StandardRecordingMaxRecordingTime
        {
            get
            {
                // GetValueForMaxRecordingTime supplies the compared value, not the raw
                // MaxRecordingTime field.
                MultiConfigEx<long> returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].StandardRecording.GetValueForMaxRecordingTime());
                // MinValue 600000 doubles as the placeholder Value of an undefined result.
                returnvalue.MinValue = 600000;
                returnvalue.MaxValue = long.MaxValue;
                foreach (VideoSourceEntity vs in VideoSources)
                {
                    if (vs.StandardRecording.GetValueForMaxRecordingTime() != returnvalue.Value)
                    {
                        returnvalue.Value = returnvalue.MinValue;
                        returnvalue.IsUndefined = true;
                        // Returning here skips CheckBounds, so an undefined value is never
                        // bounds-checked.
                        return returnvalue;
                    }
                }

                // CheckBounds runs only on a value every source agrees on, and gets the property
                // name with it.
                CheckBounds("StandardRecordingMaxRecordingTime", returnvalue);

                return returnvalue;
            }
            set
            {
                if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        // The setter clamps only to the range 0 to 863913600000, not to MinValue.
                        // For example, -5 stores 0 and 900000000000 stores 863913600000. Every
                        // written source also becomes time-based.
                        if (value.Value < 0)
                        {
                            vs.StandardRecording.MaxRecordingTime = 0;
                        }
                        else if (value.Value > 863913600000)
                        {
                            vs.StandardRecording.MaxRecordingTime = 863913600000;
                        }
                        else
                        {
                            vs.StandardRecording.MaxRecordingTime = value.Value;
                        }
                        vs.StandardRecording.TimeBasedRecording = true;
                    }
                }
                else if (value.IsAvailable && value.IsUndefined == false && value.ChangeOnMultiConfig == false)
                {
                    var i = 0;
                    foreach (VideoSourceEntity vs in VideoSources)
                    {
                        vs.StandardRecording.MaxRecordingTime = OriginalVideoSources[i].StandardRecording.MaxRecordingTime;
                        // Restoring copies both fields, so the pair stays as it was originally.
                        vs.StandardRecording.TimeBasedRecording = OriginalVideoSources[i].StandardRecording.TimeBasedRecording;
                        i++;
                    }
                }

                // Runs after either branch, and also when nothing was written, so every source
                // passes through the fix on each set.
                VideoSources.ForEach((vs) =>
                {
                    FixSolneDor5RecordingSettings(vs.StandardRecording);
                });
            }
        }

        /// <summary>
        /// A recording that is not time-based is switched to time-based with the upper bound
        /// 863913600000 as its limit. Restoring an original that was not time-based therefore still
        /// ends up time-based.
        /// </summary>
        private void FixSolneDor5RecordingSettings(VsRecording recording)
        {            
            if (!recording.TimeBasedRecording)
            {
                recording.MaxRecordingTime = 863913600000;
                recording.TimeBasedRecording = true;
            }
        }

        /// <summary>
        /// Configuration Option "VideoSourcecSystemMessageWhenLastFullFrameIsTooOldTime"
        /// </summary>
        public MultiConfigEx<long> SystemMessageWhenLastFullFrameIsTooOldTime
        {
            get
            {
                // Reading goes through _multiConfigHelper, given a selector for the field and the
                // property name.
                return _multiConfigHelper.GetValue(
                    (vse) => vse.SystemMessageWhenLastFullFrameIsTooOldTime,
                    nameof(SystemMessageWhenLastFullFrameIsTooOldTime));
            }
            set
            {
                // The helper gets both a writer and a reader for the field, so it can apply a new
                // value or compare against the stored one.
                _multiConfigHelper.SetValue(value,
                    (vse, newValue) => vse.SystemMessageWhenLastFullFrameIsTooOldTime = newValue,
                    (vse) => vse.SystemMessageWhenLastFullFrameIsTooOldTime);
            }
        }

        /// <summary>
        /// Configuration Option "SystemMessageWhenLastAlarmFullFrameIsTooOldTime"
        /// </summary>
        public MultiConfigEx<long> SystemMessageWhenLastAlarmFullFrameIsTooOldTime
        {
            get
            {
                // Same helper delegation as the previous option, on the alarm full-frame field.
                return _multiConfigHelper.GetValue(
                    (vse) => vse.SystemMessageWhenLastAlarmFullFrameIsTooOldTime,
                    nameof(SystemMessageWhenLastAlarmFullFrameIsTooOldTime));
            }
            set
            {
                // Writer and reader lambdas address the alarm variant of the field only.
                _multiConfigHelper.SetValue(value,
                    (vse, newValue) => vse.SystemMessageWhenLastAlarmFullFrameIsTooOldTime = newValue,
                    (vse) => vse.SystemMessageWhenLastAlarmFullFrameIsTooOldTime);
            }
        }

        #endregion
    }
}
