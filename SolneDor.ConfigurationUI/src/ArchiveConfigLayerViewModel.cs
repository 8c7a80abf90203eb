using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.Base;
using System;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Configuration presenter wrapper for the configuration layer part configurations
  /// </summary>
  public class ArchiveConfigLayerViewModel : Controls.ConfigLayerViewModel
  {
    #region private data
    ArchiveGeneralConfigPageViewModel _generalConfigPage;
    #endregion

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void CreateConfigPages()
    {
      ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameCamera;
      _generalConfigPage = new ArchiveGeneralConfigPageViewModel();
      AddConfigPage(_generalConfigPage);
    }

    /// <summary>
    /// Initiates the ViewModel with the given entity data
    /// </summary>
    /// <param name="entity">Entity for being displayed and configured</param>
    /// <returns>Success value</returns>
    public override Error Init(LightweightEntity entity)
    {
      LightweightEntity = entity;

      // A video source selection is redirected to its physical parent, so the layer always
      // configures the server; the selected entity itself stays in LightweightEntity.
      if (EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, entity.Type))
      {
        entity = entity.GetPhysicalParent();
      }


      return base.Init(entity);
    }

    /// <summary>
    /// Initiates the ViewModel with the given entity data list
    /// </summary>
    /// <param name="entity">Entity for being displayed and configured</param>
    /// <returns>Success value</returns>
    public override Error Init(List<LightweightEntity> entity)
    {
      // Configuring several entities at once is not supported by this layer.
      return Error.Unknown;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override Tuple<RightType, RightType, RightType> GetRightTypes()
    {
      return new Tuple<RightType, RightType, RightType>(
        RightType.ConfigurationVideoServer,
        RightType.ConfigurationVideoServerAdvanced,
        RightType.ConfigurationVideoServerEventControl);
    }

    /// <summary>
    /// Saves the configuration parameter into the system
    /// </summary>
    /// <returns>Success value</returns>
    protected override Error SaveConfiguration()
    {
      // handle only on main-thread
      if (Dispatcher != null && !Dispatcher.CheckAccess())
        return Dispatcher.Invoke(new Func<Error>(SaveConfiguration));

      // save main enitity first
      Error err = base.SaveConfiguration();

      // Children are only touched after the server itself was saved, so a failed save leaves them
      // unchanged.
      if (err != Error.OK)
        return err;

      // update children
      List<long> alreadyExistingIDsToCreateChildren = new List<long>();

      bool currentIsConvertedCamera = false;
      if (Entity is VideoServerEntity && (Entity as VideoServerEntity).Archive.IsConvertedCamera)
      {
        currentIsConvertedCamera = true;
      }

      //write changes of existing entities and remove old ones
      foreach (var child in LightweightEntity.GetPhysicalChildren())
      {
        // Non video source children are kept for a normal archive but removed when the server is a
        // converted camera.
        if (!EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, child.Type))
        {
          if (currentIsConvertedCamera)
            EntityAgent.DeleteEntity(child.ID);
          continue;
        }

        var hwChildResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(child.ID);
        err = hwChildResult.Result;

        if (err != Error.OK)
          return err;

        var childHeavyweight = hwChildResult.ReturnValue;

        // A child whose original ID is no longer among the verified cameras is deleted, except for
        // a converted camera, where every video source child is kept.
        if (_generalConfigPage.VerifiedCameras.FindAll(ai => ai.OriginalID == childHeavyweight.Archive.OriginalID).Count == 0 && !currentIsConvertedCamera)
        {
          err = EntityAgent.DeleteVideoSourceEntityWithoutParent(childHeavyweight.ID);
          if (err != Error.OK)
            return err;
        }
        else
        {
          // Recording the original ID here stops the second loop from creating a duplicate entity
          // for a camera that already has one.
          alreadyExistingIDsToCreateChildren.Add(childHeavyweight.Archive.OriginalID);
          bool changes = false;
          //Set the VideoServers MultiMediaID into the child
          if (childHeavyweight.MultiMediaDBID != (Entity as VideoServerEntity).Archive.MultiMediaDBID)
          {
            childHeavyweight.MultiMediaDBID = (Entity as VideoServerEntity).Archive.MultiMediaDBID;
            changes = true;
          }

          if (currentIsConvertedCamera)
          {
            // A converted camera child always takes the server name plus the archive suffix and is
            // therefore always written back.
            childHeavyweight.Name = Entity.Name + " [" + Resource1.Configuration_Archive_NameExtention + "]";
            changes = true;
          }

          // Children whose values did not change are not written, avoiding needless saves.
          if (!changes)
            continue;

          err = EntityAgent.SetEntity(childHeavyweight);

          if (err != Error.OK)
            return err;
        }

      }

      //go through all verifiedCameras, if new camera detected then create it, else update it
      foreach (var verifiedCamera in _generalConfigPage.VerifiedCameras)
      {
        // wenn das nicht der Fall ist, müssen wir eine neue Kamera-Entity anlegen!
        if (!alreadyExistingIDsToCreateChildren.Contains(verifiedCamera.OriginalID))
        {
          // create the new archive videosource element          
          var vs = new VideoSourceEntity();
          vs.Name = verifiedCamera.Name + " [" + Resource1.Configuration_Archive_NameExtention + "]";
          // Each new child gets a fresh ID from the agent and is added under this server in its
          // branch.
          vs.ID = EntityAgent.NextId;
          vs.Type = EntityType.ArchiveVideoSource;
          vs.MediaID = 54;
          vs.StandardRecording.RecordingEnabled = false;
          vs.AlarmRecording.RecordingEnabled = false;
          vs.Archive.IsArchive = true;
          vs.Archive.OriginalID = verifiedCamera.OriginalID;
          vs.Archive.OriginalType = verifiedCamera.OriginalType;

          vs.Archive.OriginalVideoServerType = verifiedCamera.OriginalServerType;
          //Set the VideoServers MultiMediaID into the child
          vs.MultiMediaDBID = (Entity as VideoServerEntity).Archive.MultiMediaDBID;

          err = EntityAgent.AddEntity(vs, LightweightEntity.ID, -1, LightweightEntity.GetBranchID(), -1);
          // The ID is recorded even on failure, so a verified list holding the same original ID
          // twice creates only one entity.
          alreadyExistingIDsToCreateChildren.Add(verifiedCamera.OriginalID);
          // The first failed add stops creation; cameras after it are not created and the error is
          // returned.
          if (err != Error.OK)
            break;
        }
      }

      return err;
    }
  }
}
