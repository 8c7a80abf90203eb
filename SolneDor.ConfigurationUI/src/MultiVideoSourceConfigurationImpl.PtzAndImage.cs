/*
 * Presents the PTZ, time-shift, image-rotation, icon, external-PTZ and dewarping settings of one
 * or more video source entities as MultiConfigEx values that a configuration view can show and
 * edit as one. Each getter reads VideoSources, and where needed DeviceDefinitions,
 * VideoCameraDefinitions or the installation's entity agent. It starts from the first source's
 * value, marks the result IsUndefined when sources disagree, and marks it not IsAvailable when the
 * setting does not apply. Most setters write the edited value to every source when
 * ChangeOnMultiConfig is set, and otherwise copy each source's value back from
 * OriginalVideoSources at the same index; an unavailable or undefined value changes nothing. The
 * ExternalPTZDevice setter works only on the first source, but it also loads, edits and saves
 * linked video source entities at once through the entity agent, recording what it touched in
 * OldExternalPtzID, OldExternalPtzBackReference and ExternalPTZDeviceChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        #region Properties

        /// <summary>
        /// PresetPositionsEnabled
        /// </summary>
        public MultiConfigEx<bool> PresetPositionsEnabled
        {
            // Preset positions are offered only when PTZEnabled is both available and true; each
            // of the two checks below clears the flag on its own, so failing either one is enough.
            // VideoSources must hold at least one entity for the [0] access.
            get
            {
                MultiConfigEx<bool> isPTZEnabled = PTZEnabled;
                bool available = true;

                if (!isPTZEnabled.IsAvailable)
                {
                    available = false;
                }

                if (!isPTZEnabled.Value)
                {
                    available = false;
                }


                MultiConfigEx<bool> isPTZPresetPositionsEnabled =
                    new MultiConfigEx<bool>(this.IsMultiConfig, available, VideoSources[0].PresetPositionsEnabled);

                // Once any source differs from the running value, the result becomes false and
                // IsUndefined. Later sources are then compared against that false, but nothing
                // resets IsUndefined, so mixed settings stay undefined. Example: sources true,
                // true, false give Value false with IsUndefined true.
                foreach (VideoSourceEntity curVSEntity in VideoSources)
                {
                    if (curVSEntity.PresetPositionsEnabled != isPTZPresetPositionsEnabled.Value)
                    {
                        isPTZPresetPositionsEnabled.Value = false;
                        isPTZPresetPositionsEnabled.IsUndefined = true;
                    }
                }

                return isPTZPresetPositionsEnabled;
            }

            // Unavailable or undefined values are ignored, so a disabled or mixed field never
            // overwrites the sources. With ChangeOnMultiConfig the single edited value goes to
            // every source; without it each source gets its own value back from
            // OriginalVideoSources.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.PresetPositionsEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    // j pairs each source with the entry at the same position in
                    // OriginalVideoSources, so both lists must be in the same order and the
                    // original list at least as long.
                    int j = 0;
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.PresetPositionsEnabled =
                            OriginalVideoSources[j].PresetPositionsEnabled;
                        j++;
                    }
                }
            }
        }


        /// <summary>
        /// PTZSensitivityValue
        /// </summary>
        public MultiConfigEx<long> PTZSensitivityValue
        {
            // Availability follows PTZEnabled just as for preset positions, and the PTZ mode check
            // further down can still clear it.
            get
            {
                MultiConfigEx<bool> isPTZEnabled = PTZEnabled;
                bool available = true;

                if (!isPTZEnabled.IsAvailable)
                {
                    available = false;
                }

                if (!isPTZEnabled.Value)
                {
                    available = false;
                }

                MultiConfigEx<long> ptzSensitivityValue =
                    new MultiConfigEx<long>(this.IsMultiConfig, available, VideoSources[0].PTZSensitivityValue);
                // The sensitivity range is 10 to 200, and a mixed selection shows the minimum
                // instead of any one source's value.
                ptzSensitivityValue.MinValue = 10;
                ptzSensitivityValue.MaxValue = 200;

                foreach (VideoSourceEntity curVSEntity in VideoSources)
                {
                    // Example: sources at 50 and 80 drop the value to 10 and set IsUndefined; a
                    // later source already at 10 then matches, but IsUndefined stays true.
                    if (curVSEntity.PTZSensitivityValue != ptzSensitivityValue.Value)
                    {
                        ptzSensitivityValue.Value = ptzSensitivityValue.MinValue;
                        ptzSensitivityValue.IsUndefined = true;
                    }
                }

                // Sensitivity only applies to the VisCom PTZ mode; a null mode or any other mode
                // type makes it unavailable whatever the sources hold.
                if (PTZMode.Value == null || PTZMode.Value.PTZModeType != PTZModeType.VisCom)
                {
                    ptzSensitivityValue.IsAvailable = false;
                }

                // Called last, so the check sees the final value, bounds and flags.
                CheckBounds("PTZSensitivityValue", ptzSensitivityValue);

                return ptzSensitivityValue;
            }

            // No 10 to 200 range check happens in this setter; value.Value is written as given.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.PTZSensitivityValue = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int j = 0;
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.PTZSensitivityValue =
                            OriginalVideoSources[j].PTZSensitivityValue;
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// UseTimeShiftBuffer
        /// </summary>
        public MultiConfigEx<bool> UseTimeShiftBuffer
        {
            // The time-shift buffer is always available; the only case reported is disagreement
            // between sources, shown as false and undefined.
            get
            {
                MultiConfigEx<bool> isUseTimeShiftBuffer = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoSources[0].UseTimeShiftBuffer);

                foreach (VideoSourceEntity curVSEntity in VideoSources)
                {
                    if (curVSEntity.UseTimeShiftBuffer != isUseTimeShiftBuffer.Value)
                    {
                        isUseTimeShiftBuffer.Value = false;
                        isUseTimeShiftBuffer.IsUndefined = true;
                    }
                }

                return isUseTimeShiftBuffer;
            }

            // Same write-to-all or restore-from-originals rule as the other setters.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.UseTimeShiftBuffer = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int j = 0;
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.UseTimeShiftBuffer =
                            OriginalVideoSources[j].UseTimeShiftBuffer;
                        j++;
                    }
                }
            }
        }


        /// <summary>
        /// ImageRotation
        /// </summary>
        public MultiConfigEx<int> ImageRotation
        {
            // The offered angles are those that every device definition supports. Example:
            // capabilities [0, 90, 180, 270] and [0, 180] leave [0, 180].
            get
            {
                MultiConfigEx<int> isImageRotationValue = new MultiConfigEx<int>(this.IsMultiConfig, true, VideoSources[0].ImageRotation);
                List<int> supportedAngles = new List<int>();
                // Two copies are needed because removing from a List while enumerating it throws.
                // The loop reads supportedAngles and removes from supportedAnglesTmp, so each
                // angle missing from any definition is dropped.
                List<int> supportedAnglesTmp = new List<int>();

                supportedAngles.AddRange(DeviceDefinitions[0].ImageRotationCapabilities.SupportedRotationAngles);
                supportedAnglesTmp.AddRange(DeviceDefinitions[0].ImageRotationCapabilities.SupportedRotationAngles);
                foreach (DeviceDefinition curDeviceDefinition in DeviceDefinitions)
                {
                    foreach (int iSupportedAngle in supportedAngles)
                    {
                        if (!curDeviceDefinition.ImageRotationCapabilities.SupportedRotationAngles.Contains(iSupportedAngle))
                        {
                            supportedAnglesTmp.Remove(iSupportedAngle);
                        }
                    }
                }

                // Sorting makes SupportedValues ascending whatever order the capabilities were
                // listed in.
                supportedAnglesTmp.Sort();

                isImageRotationValue.SupportedValues = supportedAnglesTmp;

                // An empty intersection means no angle is common to all devices, so rotation
                // becomes unavailable.
                if (isImageRotationValue.SupportedValues.Count == 0)
                {
                    isImageRotationValue.IsAvailable = false;
                }

                // -1 marks an undefined rotation, both when sources disagree and when the shared
                // value is not among the supported angles. The Contains guard adds -1 only once
                // even though the loop can hit this branch for several sources. Example: all
                // sources at 90 with supported [0, 180] give Value -1, list [0, 180, -1] and
                // IsUndefined true.
                foreach (VideoSourceEntity curVSEntity in VideoSources)
                {
                    if ((curVSEntity.ImageRotation != isImageRotationValue.Value) ||
                        !isImageRotationValue.SupportedValues.Contains(isImageRotationValue.Value))
                    {
                        isImageRotationValue.Value = -1;
                        if (!isImageRotationValue.SupportedValues.Contains(-1))
                        {
                            isImageRotationValue.SupportedValues.Add(-1);
                        }
                        isImageRotationValue.IsUndefined = true;
                    }
                }

                return isImageRotationValue;
            }

            // The written angle is not checked against SupportedValues here; only the IsUndefined
            // flag keeps the -1 marker from being written.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.ImageRotation = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int j = 0;
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.ImageRotation =
                            OriginalVideoSources[j].ImageRotation;
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// CustomIconsList
        /// </summary>
        public MultiConfigEx<ImageIdentifier> CustomIconsList
        {
            // The current icon comes from the first source's MediaID alone. Other sources are not
            // compared, so this value is never marked undefined.
            get
            {
                MultiConfigEx<ImageIdentifier> customIconsList = null;

                bool customIconsListAvail = true;
                List<CustomMediaEntry> supportedCustomMediaEntries = null;
                CustomMediaEntry foundMediaEntry = null;
                ImageIdentifier currentCustomIconIdentifier = null;

                // The entity agent belongs to the installation of the first source; all
                // identifiers built below use that same InstallationID.
                IEntityAgent entityAgent =
                    InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent;

                MethodResult<CustomMediaInfo> methodResult =
                        entityAgent.GetHeavyweightEntityByID<CustomMediaInfo>((long)EntityID.CUSTOM_MEDIA_INFO);

                // If the custom media info cannot be loaded, or loads as null, there is no custom
                // list and no name to show.
                if (methodResult.Result == Error.OK && methodResult.ReturnValue != null)
                {
                    supportedCustomMediaEntries = new List<CustomMediaEntry>(methodResult.ReturnValue.Images);
                    // An entry matches when its BlobID equals the first source's MediaID; Find
                    // returns the first such entry or null.
                    foundMediaEntry = supportedCustomMediaEntries.Find(
                        delegate(CustomMediaEntry t) { return t.BlobID == VideoSources[0].MediaID; });
                }

                if (foundMediaEntry != null)
                {
                    // A matching entry also supplies its Name. Without a match the identifier is
                    // built from MediaID alone, so an icon that is not in the custom list still
                    // has a value. Every identifier here passes the same trailing 16.
                    currentCustomIconIdentifier = new ImageIdentifier(VideoSources[0].InstallationID, foundMediaEntry.BlobID,
                        foundMediaEntry.Name, 16);
                }
                else
                {
                    currentCustomIconIdentifier = new ImageIdentifier(VideoSources[0].InstallationID, VideoSources[0].MediaID, 16);
                }

                customIconsList = new MultiConfigEx<ImageIdentifier>(IsMultiConfig, customIconsListAvail,
                    currentCustomIconIdentifier);

                #region Construct CustomIconsList

                // Guards against a null SupportedValues before entries are added to it.
                if (customIconsList.SupportedValues == null)
                {
                    customIconsList.SupportedValues = new List<ImageIdentifier>();
                }

                // Custom entries come first, in the order the media info stores them.
                if (supportedCustomMediaEntries != null)
                {
                    foreach (CustomMediaEntry customMediaEntry in supportedCustomMediaEntries)
                    {
                        customIconsList.SupportedValues.Add(new ImageIdentifier(
                            VideoSources[0].InstallationID, customMediaEntry.BlobID, customMediaEntry.Name, 16));
                    }
                }

                // Three fixed media IDs are always appended after the custom entries, so the list
                // is never empty even when loading the custom media info failed.
                customIconsList.SupportedValues.Add(new ImageIdentifier(VideoSources[0].InstallationID, 54L, 16));
                customIconsList.SupportedValues.Add(new ImageIdentifier(VideoSources[0].InstallationID, 57L, 16));
                customIconsList.SupportedValues.Add(new ImageIdentifier(VideoSources[0].InstallationID, 58L, 16));

                #endregion

                return customIconsList;
            }

            // Only MediaID is taken from the chosen identifier; its name and installation are not
            // stored on the sources.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity curEntity in VideoSources)
                    {
                        curEntity.MediaID = value.Value.MediaID;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int j = 0;
                    foreach (VideoSourceEntity curEntity in VideoSources)
                    {
                        curEntity.MediaID = OriginalVideoSources[j].MediaID;
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// ExternalPtzID
        /// </summary>
        public MultiConfigEx<long> ExternalPtzID
        {
            // Read-only. The link counts as available when the first source holds a nonzero
            // ExternalPTZID, and that ID is the value.
            get
            {
                bool available = false;

                if (VideoSources[0].ExternalPTZID != 0)
                {
                    available = true;
                }

                MultiConfigEx<long> externalPtzID = new MultiConfigEx<long>(
                    IsMultiConfig,
                    available,
                    VideoSources[0].ExternalPTZID);

                // With several sources the value becomes -1, undefined and unavailable, so the
                // external PTZ link is handled for one camera at a time.
                if (VideoSources.Count != 1)
                {
                    externalPtzID.Value = -1;
                    externalPtzID.IsUndefined = true;
                    externalPtzID.IsAvailable = false;
                }

                return externalPtzID;
            }
        }

        /// <summary>
        /// ExternalPTZDevice
        /// </summary>
        public MultiConfigEx<LightweightEntity> ExternalPTZDevice
        {
            // Enabled means the first source already has an external PTZ ID; the candidate list
            // below is built either way.
            get
            {
                bool isExternalPTZDevicEnabled = false;
                if (VideoSources[0].ExternalPTZID != 0)
                {
                    isExternalPTZDevicEnabled = true;
                }

                IEntityAgent entityAgent =
                    InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent;

                // Holds every video source that could act as the external PTZ.
                List<LightweightEntity> lstPTZCams = new List<LightweightEntity>();

                // The search is limited to the branch that contains the first source.
                long branchID = entityAgent.GetLightweightEntity(VideoSources[0].ID).GetBranchID();

                List<LightweightEntity> lstSiblings = entityAgent.GetLightweightEntitiesByTypeInBranch(
                    EntityType.CAMERA_BRANCH, branchID);

                List<LightweightEntity> lstChildren;
                foreach (var sibling in lstSiblings)
                {
                    DeviceDefinition siblingDefinition = Definitions.GetDeviceDefinition(sibling.Type);
                    // A sibling qualifies only if its device definition exists and lists
                    // CAMERA_EXTERNAL_PTZ among its video source types. Its physical children
                    // whose type is VIDEO_SOURCE or a subtype of it become candidates.
                    if (siblingDefinition != null && siblingDefinition.SupportedVideoSourceTypes.Contains(EntityType.CAMERA_EXTERNAL_PTZ))
                    {
                        lstChildren = sibling.GetPhysicalChildren();
                        foreach (var child in lstChildren)
                        {
                            if (entityAgent.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE, child.Type))
                            {
                                lstPTZCams.Add(child);
                            }
                        }
                    }
                }

                // The current link is looked up by ID when it is positive. If there is no link, or
                // the linked entity is not a candidate, the first candidate is shown and
                // availability keeps the value set above. Example: ExternalPTZID 0 with three
                // candidates gives the first candidate as Value but IsAvailable false.
                LightweightEntity externPTZDevice = VideoSources[0].ExternalPTZID > 0 ? lstPTZCams.Find(a => a.ID == VideoSources[0].ExternalPTZID) : null;

                if (externPTZDevice == null && lstPTZCams.Count > 0)
                {
                    externPTZDevice = lstPTZCams[0];
                }

                MultiConfigEx<LightweightEntity> externalPTZDevice =
                    new MultiConfigEx<LightweightEntity>(IsMultiConfig, isExternalPTZDevicEnabled, externPTZDevice);
                // SupportedValues keeps the full candidate list, even when several sources are
                // loaded.
                externalPTZDevice.SupportedValues = lstPTZCams;
                // With several sources the value is cleared and the field is made unavailable and
                // undefined.
                if (VideoSources.Count != 1)
                {
                    externalPTZDevice.Value = null;
                    externalPTZDevice.IsUndefined = true;
                    externalPTZDevice.IsAvailable = false;
                    return externalPTZDevice;
                }

                return externalPTZDevice;
            }

            // Only the ChangeOnMultiConfig case acts here; there is no restore branch, and only
            // VideoSources[0] is edited. Related entities are saved immediately through SetEntity,
            // while the first source itself is only changed in memory.
            set
            {
                #region apply GUI to entity
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    VideoSourceEntity entityToUpdate = VideoSources[0];


                    IEntityAgent entityAgent =
                    InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent;

                    // A selected entity with a positive ID links the PTZ; a null selection or a
                    // non-positive ID takes the unlink path in the else branch.
                    if (value.Value != null && value.Value.ID > 0)
                    {
                        // When switching from one PTZ to another, the old PTZ's back reference is
                        // cleared and saved first, and its ID is kept in OldExternalPtzID.
                        // Reselecting the same ID, or starting with no link, skips this step.
                        if (entityToUpdate.ExternalPTZID != value.Value.ID && entityToUpdate.ExternalPTZID > 0)
                        {
                            //entity is already somewhere else set: reset the old
                            VideoSourceEntity oldExternalPTZVS;
                            #region remove ExternalPTZBackReference of old device

                            MethodResult<VideoSourceEntity> methodResult =
                                entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entityToUpdate.ExternalPTZID);
                            if (methodResult.Result == Error.OK && methodResult.ReturnValue != null)
                            {
                                oldExternalPTZVS = methodResult.ReturnValue;

                                OldExternalPtzID = entityToUpdate.ExternalPTZID;
                                oldExternalPTZVS.ExternalPTZBackReference = 0;

                                Error error = entityAgent.SetEntity(oldExternalPTZVS);

                                // Save failures are only logged; processing goes on, and
                                // ExternalPTZDeviceChanged is still set.
                                if (error != Error.OK)
                                {
                                    Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZBackReference in affected Device"
                                    + error.ToString());
                                }
                                ExternalPTZDeviceChanged = true;
                            }
                            else
                            {
                                Log.Error("ExternalPTZDevice", "ExternalPTZEntity could not be loaded " +
                                    methodResult.Result.ToString());
                            }

                            #endregion
                        }
                        // After this the first source holds the forward link to the selected PTZ
                        // and no back reference of its own.
                        entityToUpdate.ExternalPTZID = value.Value.ID;
                        entityToUpdate.ExternalPTZBackReference = 0;

                        //update backreference on selected port
                        MethodResult<VideoSourceEntity> methodResu = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>
                            (entityToUpdate.ExternalPTZID);
                        // The selected PTZ is loaded fresh. If loading fails, nothing more runs in
                        // this branch, so the forward link is set but no back reference is
                        // written.
                        if (methodResu.Result == Error.OK)
                        {
                            //backup
                            VideoSourceEntity entity = methodResu.ReturnValue;

                            //reset value for ptz, if already set
                            if (entity.ExternalPTZBackReference != 0 &&
                                entity.ExternalPTZBackReference != entityToUpdate.ID)
                            {
                                //get entity
                                MethodResult<VideoSourceEntity> re = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>
                                (entity.ExternalPTZBackReference);
                                // Reached when the selected PTZ already points back to a different
                                // camera. That camera is loaded and fully unlinked, its Features
                                // are reset from its type's definition, and it is saved, so the
                                // PTZ is taken over rather than shared.
                                if (re.Result == Error.OK)
                                {
                                    //reset backreference
                                    VideoSourceEntity entityReset = re.ReturnValue;
                                    // The displaced camera's ID is kept for later use by whatever
                                    // reads OldExternalPtzBackReference.
                                    OldExternalPtzBackReference = entity.ExternalPTZBackReference;

                                    entityReset.ExternalPTZBackReference = 0;
                                    entityReset.ExternalPTZID = 0;
                                    entityReset.Features = Definitions.GetVideoCameraDefinition(entityReset.Type).Features;
                                    Error error = entityAgent.SetEntity(entityReset);
                                    if (error != Error.OK)
                                    {
                                        Log.Error("ExternalPTZDevice",
                                         "Error resetting ExternalPtzID in affected Device" +
                                             error.ToString());
                                    }
                                    ExternalPTZDeviceChanged = true;
                                }
                            }

                            // The back reference ties the PTZ to exactly one camera: the first
                            // source.
                            entity.ExternalPTZBackReference = entityToUpdate.ID;

                            LightweightEntity xyzLWEntTmp =
                                entityAgent.GetLightweightEntity(entityToUpdate.ExternalPTZID);

                            // The PTZ's parent device decides whether the PTZ must be retyped.
                            if (xyzLWEntTmp != null)
                            {
                                LightweightEntity parentLWEntity = entityAgent.GetLightweightEntity(xyzLWEntTmp.GetPhysicalParent().ID);

                                if (parentLWEntity != null)
                                {
                                    DeviceDefinition pdef = Definitions.GetDeviceDefinition(parentLWEntity.Type);

                                    // A PTZ still carrying its parent's first supported type is
                                    // retyped: to CAMERA_EXTERNAL_PTZ when the parent lists it,
                                    // otherwise to the parent's second type. A parent with a
                                    // single type leaves it unchanged. Example: parent types [X,
                                    // CAMERA_EXTERNAL_PTZ] with the PTZ of type X make it
                                    // CAMERA_EXTERNAL_PTZ.
                                    if (entity.Type == pdef.SupportedVideoSourceTypes[0])
                                    {
                                        if (pdef.SupportedVideoSourceTypes.Count > 1 &&
                                            pdef.SupportedVideoSourceTypes.Contains(EntityType.CAMERA_EXTERNAL_PTZ))
                                        {
                                            entity.Type = EntityType.CAMERA_EXTERNAL_PTZ;
                                        }
                                        else if (pdef.SupportedVideoSourceTypes.Count > 1)
                                        {
                                            entity.Type = pdef.SupportedVideoSourceTypes[1];
                                        }
                                    }
                                }
                            }
                            //set on selected port
                            Error error1 = entityAgent.SetEntity(entity);
                            // The saved PTZ carries both the new back reference and any new type.
                            if (error1 != Error.OK)
                            {
                                Log.Error("ExternalPTZDevice", "Error setting ExternalPTZBackReference in affected Device" + error1.ToString());
                            }
                            ExternalPTZDeviceChanged = true;

                            // The first source's Features are replaced by those of the PTZ's type
                            // after any retyping. If no definition exists, the old Features stay
                            // and the problem is logged.
                            VideoCameraDefinition videoDef = Definitions.GetVideoCameraDefinition(entity.Type);

                            if (videoDef != null)
                            {
                                entityToUpdate.Features = videoDef.Features;
                            }
                            else
                            {
                                Log.Error("UpdateEntity", "Error Loading VIDEO_CAMERA_DEFINITION for " +
                                    entity.Type.ToString() + " for external PTZ config");
                            }
                        }
                    }
                    else
                    {
                        // Unlinking: the currently linked PTZ gets its back reference cleared and
                        // is saved, and its ID is kept in OldExternalPtzID.
                        if (entityToUpdate.ExternalPTZID != 0)
                        {
                            //entity is already somewhere else set: reset this one

                            VideoSourceEntity oldExternalPTZVS;
                            #region remove ExternalPTZBackReference of old device

                            MethodResult<VideoSourceEntity> methodResult =
                                entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entityToUpdate.ExternalPTZID);
                            if (methodResult.Result == Error.OK)
                            {
                                oldExternalPTZVS = methodResult.ReturnValue;


                                OldExternalPtzID = entityToUpdate.ExternalPTZID;
                                oldExternalPTZVS.ExternalPTZBackReference = 0;

                                Error error = entityAgent.SetEntity(oldExternalPTZVS);

                                if (error != Error.OK)
                                {
                                    Log.Error("ExternalPTZDevice", "Error resetting ExternalPtzID in affected Device"
                                    + error.ToString());
                                }
                                ExternalPTZDeviceChanged = true;
                            }
                            else
                            {
                                Log.Error("ExternalPTZDevice",
                                    "Failed to get external ptz device entity. (1)" + methodResult.Result.ToString());
                            }

                            #endregion
                        }

                        // When this source itself serves as PTZ for another camera and its type is
                        // Type's first supported value, that camera is unlinked and its Features
                        // are reset from its own type. This source's back reference is cleared
                        // even if that camera could not be loaded.
                        if (entityToUpdate.ExternalPTZBackReference != 0 &&
                            entityToUpdate.Type == Type.SupportedValues[0])
                        {
                            MethodResult<VideoSourceEntity> methodResu = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>
                                    (entityToUpdate.ExternalPTZBackReference);
                            if (methodResu.Result == Error.OK)
                            {
                                //backup
                                VideoSourceEntity entity = methodResu.ReturnValue;
                                OldExternalPtzBackReference = entityToUpdate.ExternalPTZBackReference;
                                entity.ExternalPTZBackReference = 0;
                                entity.ExternalPTZID = 0;
                                // The camera that loses its PTZ gets the default Features of its
                                // own type again.
                                entity.Features = Definitions.GetVideoCameraDefinition(entity.Type).Features;
                                Error error1 = entityAgent.SetEntity(entity);
                                if (error1 != Error.OK)
                                {
                                    Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZBackReference in affected Device" + error1.ToString());
                                }
                                ExternalPTZDeviceChanged = true;
                            }
                            else
                            {
                                Log.Error("ExternalPTZDevice",
                                    "Failed to get external ptz device entity.(2)" + methodResu.Result.ToString());
                            }
                            entityToUpdate.ExternalPTZBackReference = 0;
                        }
                        else if (entityToUpdate.ExternalPTZBackReference != 0 &&
                        entityToUpdate.Type != Type.SupportedValues[0])
                        {
                            // When the type differs from Type's first supported value, the
                            // referencing camera keeps its links and only takes Features from
                            // TypeAsDefinition's current value. This source's back reference is
                            // left as it is, and a failed load here is not logged.
                            MethodResult<VideoSourceEntity> methodResu = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>
                                    (entityToUpdate.ExternalPTZBackReference);
                            if (methodResu.Result == Error.OK)
                            {
                                VideoSourceEntity entity = methodResu.ReturnValue;
                                OldExternalPtzBackReference = entityToUpdate.ExternalPTZBackReference;
                                entity.Features = TypeAsDefinition.Value.Features;
                                Error error1 = entityAgent.SetEntity(entity);
                                if (error1 != Error.OK)
                                {
                                    Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZEntity Features in affected Device" + error1.ToString());
                                }
                                ExternalPTZDeviceChanged = true;
                            }

                        }
                        // Whichever unlink case ran, the forward link of the first source ends at
                        // 0.
                        entityToUpdate.ExternalPTZID = 0;

                    }

                    #endregion
                }
            }
        }

        /// <summary>
        /// Copies the four link fields from the given entity into the first source: back reference,
        /// type, external PTZ ID and Features. These are the fields the ExternalPTZDevice setter
        /// changes on linked entities; all other settings of the source stay as they are.
        /// </summary>
        public void UpdateExternalPTZOnly(VideoSourceEntity entity)
        {
            VideoSources[0].ExternalPTZBackReference = entity.ExternalPTZBackReference;
            VideoSources[0].Type = entity.Type;
            VideoSources[0].ExternalPTZID = entity.ExternalPTZID;
            VideoSources[0].Features = entity.Features;
        }

        /// <summary>
        /// Helper for DewarpingType that has no setter. Its checks run in order, and a later check
        /// overrides an earlier one.
        /// </summary>
        private MultiConfigEx<bool> DewarpingEnabled
        {
            get
            {
                Boolean available = true;
                MultiConfigEx<bool> isDewarpingEnabled = new MultiConfigEx<bool>(IsMultiConfig, available, VideoSources[0].Dewarping.Enabled);

                // With several sources, dewarping starts out disabled and unavailable.
                if (VideoSources.Count > 1) //disable for Multiconfig
                {
                    isDewarpingEnabled.Value = false;
                    isDewarpingEnabled.IsAvailable = false;
                }
                // For Grandeye cameras, only the 720P and 720P_WDR types keep dewarping; every
                // other Grandeye model is disabled.
                if (VideoCameraDefinitions[0].Manufacturer == "Grandeye")
                {
                    if (VideoCameraDefinitions[0].Type != EntityType.CAMERA_GRANDEYE_720P &&
                        VideoCameraDefinitions[0].Type != EntityType.CAMERA_GRANDEYE_720P_WDR)
                    {
                        isDewarpingEnabled.Value = false;
                        isDewarpingEnabled.IsAvailable = false;
                    }
                }
                // The Vivotek fisheye type is always available with its stored flag. Because this
                // check runs last, that holds even with several sources or after the Grandeye
                // check.
                if (VideoSources[0].Type == EntityType.CAMERA_VIVOTEK_FISHEYE)
                {
                    isDewarpingEnabled.Value = VideoSources[0].Dewarping.Enabled;
                    isDewarpingEnabled.IsAvailable = true;
                }

                return isDewarpingEnabled;
            }
        }


        /// <summary>
        /// DewarpingType
        /// </summary>
        public MultiConfigEx<DewarpingTypeElement> DewarpingType
        {
            // Type choices are offered only when dewarping is both available and enabled.
            // Otherwise SupportedValues stays empty, and the stored type is returned with
            // IsAvailable false.
            get
            {
                MultiConfigEx<bool> dewarpingEnabled = DewarpingEnabled;
                Boolean available = dewarpingEnabled.IsAvailable;
                if (available)
                {
                    available = dewarpingEnabled.Value;
                }

                MultiConfigEx<DewarpingTypeElement> isDewarpingType = new MultiConfigEx<DewarpingTypeElement>
                    (IsMultiConfig, available, new DewarpingTypeElement(VideoSources[0].Dewarping.DewarpingType));
                isDewarpingType.SupportedValues = new List<DewarpingTypeElement>();

                if (available)
                {
                    // Grandeye is recognised from either the dewarping settings or the camera
                    // definition; the other manufacturers are matched only on the first source's
                    // dewarping settings.
                    if (VideoSources[0].Dewarping.Manufacturer == "Grandeye" ||
                        VideoCameraDefinitions[0].Manufacturer == "Grandeye")
                    {
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.GRANDEYE_360));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.GRANDEYE_180));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Vivotek")
                    {
                        // Vivotek needs CAN_USE_FISHEYE group membership or a capture mode whose
                        // display resolution contains "Fisheye". Otherwise the method returns at
                        // once, unavailable, with an empty list and no value correction.
                        if (DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.CAN_USE_FISHEYE) || (VideoServers[0].CaptureModeResolution != null && VideoServers[0].CaptureModeResolution.DisplayResolution.Contains("Fisheye")))
                        {
                            isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.VIVOTEKDEWARP_360));
                            isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.VIVOTEKDEWARP_180));
                        }
                        else
                        {
                            isDewarpingType.IsAvailable = false;
                            return isDewarpingType;
                        }
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "D-Link")
                    {
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.D_LINK_PANORAMA));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.D_LINK_2PTZ));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.D_LINK_4PTZ));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.D_LINK_PTZ));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Sentry360")
                    {
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.SENTRY360_360));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.SENTRY360_180));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Samsung")
                    {
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.GENERIC_LENS_CORRECTION));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.SAMSUNG_DEWARP_SAMSUNGPTZ_4PTZ));
                    }
                    else
                    {
                        // Any other manufacturer, including an empty name, gets GENERIC_360 and
                        // GRANDEYE_180.
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.GENERIC_360));
                        isDewarpingType.SupportedValues.Add(new DewarpingTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.DewarpingType.GRANDEYE_180));
                    }

                    // A stored type that is not in the list is replaced by the first entry; for
                    // example, a Grandeye camera storing D_LINK_PTZ shows GRANDEYE_360. Contains
                    // relies on DewarpingTypeElement's equality. Only the returned value changes;
                    // the sources keep the old type until the setter runs.
                    if (!isDewarpingType.SupportedValues.Contains(isDewarpingType.Value))
                    {
                        isDewarpingType.Value = isDewarpingType.SupportedValues[0];
                    }
                }

                return isDewarpingType;
            }

            set
            {
                // Only DewarpingType inside each source's Dewarping is written; the Enabled flag
                // and the manufacturer are left untouched.
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.Dewarping.DewarpingType = value.Value.DewarpingType;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int j = 0;
                    foreach (VideoSourceEntity curVSEntity in VideoSources)
                    {
                        curVSEntity.Dewarping.DewarpingType =
                            OriginalVideoSources[j].Dewarping.DewarpingType;
                        j++;
                    }
                }
            }
        }

        #endregion
    }
}
