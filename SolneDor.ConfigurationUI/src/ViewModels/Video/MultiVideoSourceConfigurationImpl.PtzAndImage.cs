/*
 * Exposes PTZ, streaming, image-rotation, icon and external-PTZ settings as MultiConfigEx values
 * that merge one or more selected VideoSourceEntity objects into a single editable value. Most
 * getters seed the value from VideoSources[0], then flag it undefined when any other source
 * differs, and attach ranges or supported-value lists taken from device definitions or
 * installation data. Most setters ignore unavailable or undefined values; otherwise they either
 * write the value to every source or, when ChangeOnMultiConfig is false, restore each source from
 * OriginalVideoSources at the same index. The external PTZ setter also loads, edits and saves
 * other camera entities through the installation's entity agent so that ExternalPtzId and
 * ExternalPTZBackReference pairs stay matched, recording what it touched in OldExternalPtzID,
 * OldExternalPtzBackReference and ExternalPTZDeviceChanged.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
  using ImageResources;
  using Media;

  public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
  {
    /// <summary>
    /// Merged preset-positions flag; the second constructor argument is true only when PTZEnabled
    /// is both available and true.
    /// </summary>
    public MultiConfigEx<bool> PresetPositionsEnabled
    {
      get
      {
        bool ptzenabledValue = true;
        if (!PTZEnabled.IsAvailable)
        {
          ptzenabledValue = false;
        }

        if (!PTZEnabled.Value)
        {
          ptzenabledValue = false;
        }
        // Seeds the holder from the first source; the loop below then compares every source,
        // including the first, against it.
        MultiConfigEx<bool> preset = new MultiConfigEx<bool>(IsMultiConfig, ptzenabledValue, VideoSources[0].PresetPositionsEnabled);

        // Once a mismatch sets IsUndefined nothing clears it, so sources [true, false, true] end
        // as Value false and undefined even though the third source again differs from the reset
        // value.
        foreach (VideoSourceEntity entity in VideoSources)
        {
          if (entity.PresetPositionsEnabled != preset.Value)
          {
            preset.Value = false;
            preset.IsUndefined = true;
          }
        }
        return preset;
      }
      set
      {
        // Undefined or unavailable values leave the sources untouched, so a mixed selection is not
        // overwritten just because the dialog was saved.
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.PresetPositionsEnabled = (value.Value);
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          // Restoring relies on OriginalVideoSources being in the same order as VideoSources and
          // at least as long, since entries are matched only by position.
          int i = 0;
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.PresetPositionsEnabled = (OriginalVideoSources[i].PresetPositionsEnabled);
            i++;
          }
        }
      }           
    }

    /// <summary>
    /// Merged PTZ sensitivity, offered only for joystick PTZ mode and limited to the range 10 to
    /// 200.
    /// </summary>
    public MultiConfigEx<long> PTZSensitivityValue
    {
      get
      {
        bool ptzenabledValue = true;
        if (!PTZEnabled.IsAvailable)
        {
          ptzenabledValue = false;
        }

        if (!PTZEnabled.Value)
        {
          ptzenabledValue = false;
        }

        MultiConfigEx<long> Sensitivity = new MultiConfigEx<long>(IsMultiConfig, ptzenabledValue, VideoSources[0].PTZSensitivityValue);
        Sensitivity.MinValue = 10;
        Sensitivity.MaxValue = 200;

        foreach (VideoSourceEntity entity in VideoSources)
        {
          if (entity.PTZSensitivityValue != Sensitivity.Value)
          {
            // A mismatch replaces the value with MinValue; for sources [50, 80, 10] the value
            // becomes 10 at the second source and stays undefined.
            Sensitivity.Value = Sensitivity.MinValue;
            Sensitivity.IsUndefined = true;
          }
        }
        // A missing PTZ mode counts as non-joystick, so sensitivity is unavailable unless a mode
        // is set and it is Joystick.
        if (PTZMode.Value == null ||  PTZMode.Value.PTZModeType != PTZModeType.Joystick)
        {
          Sensitivity.IsAvailable = false;
        }
        CheckBounds("PTZSensitivityValue", Sensitivity);

        return Sensitivity;
      }
      set
      {
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.PTZSensitivityValue = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.PTZSensitivityValue = OriginalVideoSources[i].PTZSensitivityValue;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Merged streaming priority; it has no PTZ dependency, so the second constructor argument is
    /// always true.
    /// </summary>
    public MultiConfigEx<StreamingPriority> StreamingPriority
    {
      get
      {
        MultiConfigEx<StreamingPriority> Priority = new MultiConfigEx<StreamingPriority>(IsMultiConfig, true, VideoSources[0].StreamingPriority);

        // Only Smoothness and LowLatency are offered; Undefined is added to the list only when the
        // sources disagree.
        Priority.SupportedValues = new List<SolneDor.Base.StreamingPriority>();
        Priority.SupportedValues.Add(SolneDor.Base.StreamingPriority.Smoothness);
        Priority.SupportedValues.Add(SolneDor.Base.StreamingPriority.LowLatency);

        foreach (VideoSourceEntity entity in VideoSources)
        {
          if (entity.StreamingPriority != Priority.Value)
          {
            Priority.Value = SolneDor.Base.StreamingPriority.Undefined;
            Priority.SupportedValues.Add(SolneDor.Base.StreamingPriority.Undefined);
            Priority.IsUndefined = true;
          }
        }

        return Priority;
      }
      set
      {
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.StreamingPriority = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.StreamingPriority = OriginalVideoSources[i].StreamingPriority;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Merged image rotation whose choices are the angles supported by every selected source,
    /// sorted ascending, with -1 added as the mixed marker.
    /// </summary>
    public MultiConfigEx<int> ImageRotation
    {
      get
      {
        MultiConfigEx<int> imageRotation = new MultiConfigEx<int>(IsMultiConfig, true, VideoSources[0].ImageRotation);

        List<int> globalImageRotationSupport = null;
        List<int> supportedImageRotationAngles = new List<int>();

        // ServerEntryNr is 1-based, so a per-source capability is used only when it is positive
        // and within the capability list; entry 3 reads index 2.
        if (DeviceDefinitions[0].VideoSourceCapabilities != null &&
            VideoSources[0].ServerEntryNr > 0 &&
            DeviceDefinitions[0].VideoSourceCapabilities.Count >= VideoSources[0].ServerEntryNr)
        {
          VideoSourceCapabilities capability = DeviceDefinitions[0].VideoSourceCapabilities[VideoSources[0].ServerEntryNr - 1];
          if (capability.ImageRotation != null)
          {
            globalImageRotationSupport = capability.ImageRotation.SupportedRotationAngles;
          }
        }
        // Without a per-source rotation capability the device-wide ImageRotationCapabilities list
        // is used instead.
        if (globalImageRotationSupport == null)
        {
          globalImageRotationSupport = DeviceDefinitions[0].ImageRotationCapabilities.SupportedRotationAngles;
        }

        // Copies the first source's angles into a separate list so the removals below do not
        // change globalImageRotationSupport while it is being enumerated.
        supportedImageRotationAngles.AddRange(globalImageRotationSupport);

        // DeviceDefinitions is indexed in parallel with VideoSources, one definition per selected
        // source.
        for (int i = 0; i < VideoSources.Count; i++)
        {
          DeviceDefinition deviceDefinition = DeviceDefinitions[i];


          List<int> supporedImageRotation = null;
          if (deviceDefinition.VideoSourceCapabilities != null &&
              VideoSources[i].ServerEntryNr > 0 &&
              deviceDefinition.VideoSourceCapabilities.Count >= VideoSources[i].ServerEntryNr)
          {
            VideoSourceCapabilities capability = deviceDefinition.VideoSourceCapabilities[VideoSources[i].ServerEntryNr - 1];
            if (capability.ImageRotation != null)
            {
              supporedImageRotation = capability.ImageRotation.SupportedRotationAngles;
            }
          }

          if (supporedImageRotation == null)
          {
            supporedImageRotation = deviceDefinition.ImageRotationCapabilities.SupportedRotationAngles;
          }


          // Intersects by removal: if the first source supports [0, 90, 180, 270] and another
          // supports [0, 180], the result keeps [0, 180].
          foreach (int rotation in globalImageRotationSupport)
          {
            if (!supporedImageRotation.Contains(rotation))
            {
              supportedImageRotationAngles.Remove(rotation);
            }
          }
        }

        supportedImageRotationAngles.Sort();

        imageRotation.SupportedValues = supportedImageRotationAngles;

        // No common angle means the setting cannot be offered for this selection.
        if (imageRotation.SupportedValues.Count == 0)
        {
          imageRotation.IsAvailable = false;
        }

        foreach (VideoSourceEntity entity in VideoSources)
        {
          // A value not in the common list is treated like a mismatch, so a source at 90 with
          // choices [0, 180] shows -1 and undefined.
          if (entity.ImageRotation != imageRotation.Value || !imageRotation.SupportedValues.Contains(imageRotation.Value))
          {
            imageRotation.Value = -1;
            if (!imageRotation.SupportedValues.Contains(-1))
            {
              imageRotation.SupportedValues.Add(-1);
            }
            imageRotation.IsUndefined = true;
          }
        }

        return imageRotation;
      }
      set
      {
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.ImageRotation = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.ImageRotation = OriginalVideoSources[i].ImageRotation;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Read-only external PTZ ID; the second constructor argument is true when the first source has
    /// a nonzero ExternalPtzId.
    /// </summary>
    public MultiConfigEx<long> ExternalPtzID
    {
      get
      {
        bool externalPtzIDAvalue = false;
        if (VideoSources[0].ExternalPtzId != 0)
        {
          externalPtzIDAvalue = true;
        }
        MultiConfigEx<long> externalPTZID = new MultiConfigEx<long>(IsMultiConfig, externalPtzIDAvalue, VideoSources[0].ExternalPtzId);

        // Linking an external PTZ is single-source only, so any multi-selection yields -1,
        // undefined and unavailable.
        if (VideoSources.Count != 1)
        {
          externalPTZID.Value = -1;
          externalPTZID.IsUndefined = true;
          externalPTZID.IsAvailable = false;
        }

        return externalPTZID;
      }
    }

    /// <summary>
    /// Icon choice for the sources; the current icon comes from the first source's MediaID, and
    /// choices are the built-in camera icons followed by the installation's custom media.
    /// </summary>
    public MultiConfigEx<ImageIdentifier> CustomIconsList
    {
      get
      {

        List<CustomMediaEntry> customMediaList = null;
        CustomMediaEntry selectedIconEntry = null;
        ImageIdentifier selectedIcon;

        // Custom media is loaded from the first source's installation; on a failed or empty result
        // only built-in icons are offered.
        MethodResult<CustomMediaInfo> customEntries = InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>(1067, null);

        if (customEntries.Result == Error.OK && customEntries.ReturnValue != null)
        {
          customMediaList = new List<CustomMediaEntry>(customEntries.ReturnValue.Images);

          // A match on BlobID lets the selected identifier carry the custom entry's name;
          // otherwise it is built from the MediaID alone.
          selectedIconEntry = customMediaList.Find(t => t.BlobID == VideoSources[0].MediaID);
        }

        if (selectedIconEntry != null)
        {
          selectedIcon = new ImageIdentifier(VideoSources[0].InstallationID, selectedIconEntry.BlobID, selectedIconEntry.Name, 16);
        }
        else
        {
          selectedIcon = new ImageIdentifier(VideoSources[0].InstallationID, VideoSources[0].MediaID, 16);
        }

        MultiConfigEx<ImageIdentifier> selectedIconHolder = new MultiConfigEx<ImageIdentifier>(IsMultiConfig, true, selectedIcon);

        // Guards against a null list from the constructor before icons are appended.
        if (selectedIconHolder.SupportedValues == null)
        {
          selectedIconHolder.SupportedValues = new List<ImageIdentifier>();
        }

        foreach (long cameraIcon in ConstantUiBlobIDs.CameraIDs)
        {
          selectedIconHolder.SupportedValues.Add(new ImageIdentifier(VideoSources[0].InstallationID, cameraIcon, 16));
        }
        if (customMediaList != null)
        {
          foreach (CustomMediaEntry entry in customMediaList)
          {
            selectedIconHolder.SupportedValues.Add(new ImageIdentifier(VideoSources[0].InstallationID, entry.BlobID, entry.Name, 16));
          }
        }

        return selectedIconHolder;
      }
      set
      {
        // Only MediaID is copied from the chosen identifier; the installation part of
        // ImageIdentifier is not applied to the entities.
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.MediaID = value.Value.MediaID;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          foreach (VideoSourceEntity entity in VideoSources)
          {
            entity.MediaID = OriginalVideoSources[i].MediaID;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Selectable external PTZ sources: video-source children of cameras in the same branch as the
    /// first source whose device definition supports the generic PTZ lens source type.
    /// </summary>
    public MultiConfigEx<LightweightEntity> ExternalPTZDevice
    {
      get
      {
        bool externalPtzIDAvalue = false;
        if (VideoSources[0].ExternalPtzId != 0)
        {
          externalPtzIDAvalue = true;
        }


        var agent = InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent;
        List<LightweightEntity> extPTZs = new List<LightweightEntity>();

        // The branch comes from the first source's lightweight entity, so candidates are limited
        // to that branch.
        long branchID = agent.GetLightweightEntity(VideoSources[0].ID).GetBranchID();
        foreach (LightweightEntity devicelwEntity in agent.GetLightweightEntitiesByTypeInBranch(EntityType.VIDEO_CAMERA, branchID))
        {
          var devicedef = Definitions.GetDeviceDefinition(devicelwEntity.Type);
          if (devicedef != null && devicedef.SupportedVideoSourceTypes.Contains(EntityType.PTZ_CAMERA_GENERIC_PTZ_LENS))
          {
            foreach (LightweightEntity childlwEntity in devicelwEntity.GetPhysicalChildren())
            {
              if (agent.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE, childlwEntity.Type))
              {
                extPTZs.Add(childlwEntity);
              }
            }
          }
        }

        // The linked source is chosen when its ID is among the candidates; otherwise the first
        // candidate is shown, or null when there are none.
        LightweightEntity ptzCamera = VideoSources[0].ExternalPtzId > 0 ? extPTZs.Find(a => a.ID == VideoSources[0].ExternalPtzId) : null;

        if (ptzCamera == null)
        {
          ptzCamera = extPTZs.Count > 0 ? extPTZs[0] : null;
        }

        MultiConfigEx<LightweightEntity> externalPTZDevice = new MultiConfigEx<LightweightEntity>(IsMultiConfig, externalPtzIDAvalue, ptzCamera);

        externalPTZDevice.SupportedValues = extPTZs;

        // Linking applies to one source only, so a multi-selection returns an empty, undefined,
        // unavailable holder while keeping the candidate list.
        if (VideoSources.Count != 1)
        {
          externalPTZDevice.Value = null;
          externalPTZDevice.IsUndefined = true;
          externalPTZDevice.IsAvailable = false;
          return externalPTZDevice;
        }
        else
        {
          return externalPTZDevice;
        }
      }
      set
      {
        
        // Acts only on VideoSources[0] and only when ChangeOnMultiConfig is set; every other
        // combination leaves the links unchanged. The edited source is changed in memory, while
        // the other cameras it affects are saved here through SetEntity.
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {


          VideoSourceEntity entity = VideoSources[0];
          IEntityAgent MCEntityAgent = InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent;

          // A chosen device with a positive ID links it; null or a non-positive ID takes the
          // unlink branch below.
          if (value.Value != null && value.Value.ID > 0)
          {
            //check same entity
            if (entity.ExternalPtzId != value.Value.ID && entity.ExternalPtzId > 0)
            {
              //set backreference of the old comeras to 0
              MethodResult<VideoSourceEntity> loadResult =
                MCEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ExternalPtzId);

              if (loadResult.Result == Error.OK && loadResult.ReturnValue != null)
              {
                VideoSourceEntity ptzCameraEntity = loadResult.ReturnValue;

                // Switching from one existing link to another first clears the old PTZ source's
                // back-reference and remembers its ID in OldExternalPtzID.
                OldExternalPtzID = entity.ExternalPtzId;

                ptzCameraEntity.ExternalPTZBackReference = 0;
                Error result = MCEntityAgent.SetEntity(ptzCameraEntity);
                if (result != Error.OK)
                {
                  Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZBackReference in affected Device" + result);
                }

                ExternalPTZDeviceChanged = true;
              }
              else
              {
                Log.Error("ExternalPTZDevice", "ExternalPTZEntity could not be loaded " + loadResult.Result);
              }
            }

            // The source's own back-reference is cleared before the new PTZ source is loaded and
            // pointed back at it.
            entity.ExternalPtzId = value.Value.ID;
            
            entity.ExternalPTZBackReference = 0;
            MethodResult<VideoSourceEntity> result1 = MCEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ExternalPtzId);

            if (result1.Result == Error.OK)
            {
              VideoSourceEntity ptzCameraEntity = result1.ReturnValue;


              // If the new PTZ source already points back to a different camera, that camera is
              // unlinked so each PTZ source serves a single camera.
              if (ptzCameraEntity.ExternalPTZBackReference != 0 && ptzCameraEntity.ExternalPTZBackReference != entity.ID)
              {
                MethodResult<VideoSourceEntity> result2 =
                  MCEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(ptzCameraEntity.ExternalPTZBackReference);
                if (result2.Result == Error.OK)
                {
                  VideoSourceEntity oldCameraEntity = result2.ReturnValue;

                  OldExternalPtzBackReference = ptzCameraEntity.ExternalPTZBackReference;

                  oldCameraEntity.ExternalPTZBackReference = 0;
                  oldCameraEntity.ExternalPtzId = 0;
                  // The unlinked camera's Features are reset to the defaults of its own type
                  // definition, dropping features it gained from the external PTZ.
                  oldCameraEntity.Features =
                    Definitions.GetVideoCameraDefinition(oldCameraEntity.Type).Features;
                  Error result3 = MCEntityAgent.SetEntity(oldCameraEntity);
                  if (result3 != Error.OK)
                  {
                    Log.Error("ExternalPTZDevice", "Error resetting ExternalPtzID in affected Device" + result3);
                  }

                  ExternalPTZDeviceChanged = true;
                }
              }
              // Completes the pair: the PTZ source's back-reference now holds this source's ID.
              ptzCameraEntity.ExternalPTZBackReference = entity.ID;

              LightweightEntity lightweightEntityExtPTZEntity = MCEntityAgent.GetLightweightEntity(entity.ExternalPtzId);
              if (lightweightEntityExtPTZEntity != null)
              {
                LightweightEntity lightweightEntityExtPTZDevice = MCEntityAgent.GetLightweightEntity(lightweightEntityExtPTZEntity.GetPhysicalParent().ID);
                if(lightweightEntityExtPTZDevice != null)
                {
                  DeviceDefinition deviceDefinition = Definitions.GetDeviceDefinition(lightweightEntityExtPTZDevice.Type);

                  // A PTZ source still using its parent device's first supported type is retyped,
                  // to the generic PTZ lens type when the device lists it among more than one
                  // type, otherwise to the second supported type; a single-type device is left as
                  // is.
                  if (ptzCameraEntity.Type == deviceDefinition.SupportedVideoSourceTypes[0])
                  {
                    if (deviceDefinition.SupportedVideoSourceTypes.Count > 1 &&
                        deviceDefinition.SupportedVideoSourceTypes.Contains(EntityType.PTZ_CAMERA_GENERIC_PTZ_LENS))
                    {
                      ptzCameraEntity.Type = EntityType.PTZ_CAMERA_GENERIC_PTZ_LENS;
                    }
                    else
                    {
                      if (deviceDefinition.SupportedVideoSourceTypes.Count > 1)
                      {
                        ptzCameraEntity.Type = deviceDefinition.SupportedVideoSourceTypes[1];
                      }
                    }
                  }
                }
              }
              
              // A failed save is only logged; ExternalPTZDeviceChanged is still set so later code
              // treats the other entity as touched.
              Error result4 = MCEntityAgent.SetEntity(ptzCameraEntity);
              if (result4 != Error.OK)
              {
                Log.Error("ExternalPTZDevice", "Error setting ExternalPTZBackReference in affected Device" + result4);
              }

              ExternalPTZDeviceChanged = true;

              // The linked source takes its Features from the PTZ source's type definition, after
              // any retyping above.
              VideoCameraDefinition ptzCameraVCD = Definitions.GetVideoCameraDefinition(ptzCameraEntity.Type);
              if (ptzCameraVCD != null)
              {
                entity.Features = ptzCameraVCD.Features;
              }
              else
              {
                Log.Error("UpdateEntity", "Error Loading VIDEO_CAMERA_DEFINITION for " + ptzCameraEntity.Type + " for external PTZ config");
              }
            }
          }
          else
          {
            // Unlinking: the previously linked PTZ source, if any, loses its back-reference and
            // its ID is kept in OldExternalPtzID.
            if (entity.ExternalPtzId != 0)
            {
              MethodResult<VideoSourceEntity> result1 =
                MCEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ExternalPtzId);
              if (result1.Result == Error.OK)
              {
                VideoSourceEntity ptzCameraEntity = result1.ReturnValue;

                OldExternalPtzID = entity.ExternalPtzId;

                ptzCameraEntity.ExternalPTZBackReference = 0;
                Error result = MCEntityAgent.SetEntity(ptzCameraEntity);
                if (result != Error.OK)
                {
                  Log.Error("ExternalPTZDevice", "Error resetting ExternalPtzID in affected Device" + result);
                }

                ExternalPTZDeviceChanged = true;
              }
              else
              {
                Log.Error("ExternalPTZDevice", "Failed to get external ptz device entity. (1)" + result1.Result);
              }
            }
            // When another camera uses this source as its external PTZ and this source still has
            // the first supported type, that camera is fully unlinked and reset, and this source's
            // back-reference is cleared.
            if (entity.ExternalPTZBackReference != 0 && entity.Type == Type.SupportedValues[0])
            {
              MethodResult<VideoSourceEntity> result2 =
                MCEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ExternalPTZBackReference);
              if (result2.Result == Error.OK)
              {
                VideoSourceEntity oldCameraEntity = result2.ReturnValue;

                OldExternalPtzBackReference = entity.ExternalPTZBackReference;

                oldCameraEntity.ExternalPTZBackReference = 0;
                oldCameraEntity.ExternalPtzId = 0;
                oldCameraEntity.Features = Definitions.GetVideoCameraDefinition(oldCameraEntity.Type).Features;
                Error result3 = MCEntityAgent.SetEntity(oldCameraEntity);
                if (result3 != Error.OK)
                {
                  Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZBackReference in affected Device" + result3);
                }

                ExternalPTZDeviceChanged = true;
              }
              else
              {
                Log.Error("ExternalPTZDevice", "Failed to get external ptz device entity.(2)" + result2.Result);
              }

              entity.ExternalPTZBackReference = 0;
            }
            else if(entity.ExternalPTZBackReference != 0 && entity.Type != Type.SupportedValues[0])
            {
              // When this source has been retyped, the referencing camera keeps its links and only
              // has its Features replaced by this source's current type definition.
              MethodResult<VideoSourceEntity> result4 =
                MCEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ExternalPTZBackReference);
              if (result4.Result == Error.OK)
              {
                VideoSourceEntity oldCameraEntity = result4.ReturnValue;

                OldExternalPtzBackReference = entity.ExternalPTZBackReference;

                oldCameraEntity.Features = TypeAsDefinition.Value.Features;
                Error result3 = MCEntityAgent.SetEntity(oldCameraEntity);
                if (result3 != Error.OK)
                {
                  Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZEntity Features in affected Device" + result3);
                }

                ExternalPTZDeviceChanged = true;
              }
            }

            // The source's own link is always cleared at the end of the unlink branch.
            entity.ExternalPtzId = 0;
          }
        }
      }
    }

    /// <summary>
    /// Dewarping flag for the first source; later checks override earlier ones, so an allowed type
    /// re-enables it even for a multi-selection.
    /// </summary>
    private MultiConfigEx<bool> DewarpingEnabled
    {
      get
      {
        MultiConfigEx<bool> dewarpingEnabled =
          new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].Dewarping.Enabled);

        // Multiple sources disable dewarping unless a later type check makes it available again.
        if (VideoSources.Count > 1)
        {
          dewarpingEnabled.Value = false;
          dewarpingEnabled.IsAvailable = false;
        }

        // For this manufacturer only the two listed dewarping camera types may offer dewarping.
        if (VideoCameraDefinitions[0].Manufacturer == "Grandeye"
            && VideoCameraDefinitions[0].Type != EntityType.DEWARPING_CAMERA_GRANDEYE_ALL_VIEWS
            && VideoCameraDefinitions[0].Type != EntityType.DEWARPING_CAMERA_GRANDEYE_HELP)
        {
          dewarpingEnabled.Value = false;
          dewarpingEnabled.IsAvailable = false;
        }

        // This source type always exposes its stored dewarping state.
        if (VideoSources[0].Type == EntityType.ICAM360_to_Video)
        {
          dewarpingEnabled.Value = VideoSources[0].Dewarping.Enabled;
          dewarpingEnabled.IsAvailable = true;
        }

        // PTZ camera types, including subtypes, always expose their stored dewarping state,
        // overriding the checks above.
        if (ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.PTZ_CAMERA, VideoSources[0].Type) ||
          ConfigModeEntityAgent.IsEqualOrSubtypeOf(EntityType.PTZ_NETWORK_CAMERA, VideoSources[0].Type))
        {
          dewarpingEnabled.Value = VideoSources[0].Dewarping.Enabled;
          dewarpingEnabled.IsAvailable = true;
        }

        return dewarpingEnabled;
      }
    }

    /// <summary>
    /// Copies only the four external-PTZ fields from the given entity onto the first source,
    /// leaving its other settings untouched.
    /// </summary>
    public void UpdateExternalPTZOnly(VideoSourceEntity entity)
    {
      VideoSources[0].ExternalPTZBackReference = entity.ExternalPTZBackReference;
      VideoSources[0].Type = entity.Type;
      VideoSources[0].ExternalPtzId = entity.ExternalPtzId;
      VideoSources[0].Features = entity.Features;
    }
  }
}
