/*
 * Configures an archive video server and, on save, keeps its child cameras in line with the
 * cameras verified on the general page. Init redirects a chosen video source to its physical
 * parent server, but LightweightEntity keeps the entity as it was passed. SaveConfiguration first
 * runs on the UI dispatcher thread and saves the base entity. It then deletes, updates or keeps
 * each existing child, and finally creates fake video sources for verified cameras that have no
 * child yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.Archive
{
    public class ArchiveConfigLayerViewModel : ConfigLayerViewModel
    {
        private ArchiveGeneralConfigPageViewModel _generalConfigPage;

        /// <summary>
        /// Only one page, the general page; its VerifiedCameras list drives the whole save.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameCamera;
            _generalConfigPage = new ArchiveGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        public override Error Init(LightweightEntity entity)
        {
            // LightweightEntity stays as passed, but a video source is swapped for its physical
            // parent before base Init, so opening a camera edits its server.
            LightweightEntity = entity;
            if (EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, entity.Type))
            {
                entity = entity.GetPhysicalParent();
            }

            return base.Init(entity);
        }

        /// <summary>
        /// Editing several entities at once is refused with Error.Unknown.
        /// </summary>
        public override Error Init(List<LightweightEntity> entity)
        {
            return Error.Unknown;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.RI_A_ViewCCO, RightType.RI_A_ModifyCCO, RightType.RI_A_DeleteCCO);
        }

        protected override Error SaveConfiguration()
        {
            // Invoke calls this same method again on the UI thread, where CheckAccess passes, and
            // hands its Error back to the calling thread.
            if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // Forces the invocation on the Main Dispatcher Thread
                return Application.Current.Dispatcher.Invoke(new Func<Error>(SaveConfiguration));
            }

            // The base entity is saved first; if that fails, no child is touched.
            Error error = base.SaveConfiguration();
            if (error != Error.OK)
                return error;

            // Holds the OriginalIDs that already have a child, so the second loop skips them. For
            // example, verified {5,7} with children {5,9} deletes 9, keeps 5 and creates 7.
            List<long> elementsToDelete = new List<long>();
            bool isConvertedCamera = false;
            var archive = Entity as VideoServerEntity;
            if (archive != null && archive.Archive.IsConvertedCamera)
            {
                isConvertedCamera = true;
            }
            // Returns at the first failed call, and deletes or saves made before it stay applied.
            foreach (LightweightEntity child in LightweightEntity.GetPhysicalChildren())
            {
                if (EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, child.Type))
                {
                    var childHeavyweightResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(child.ID);
                    error = childHeavyweightResult.Result;
                    if (error != Error.OK)
                    {
                        return error;
                    }

                    var childHeavyweight = childHeavyweightResult.ReturnValue;
                    // A child whose OriginalID matches no verified camera is deleted, unless the
                    // server is a converted camera, where all video source children are kept.
                    if (_generalConfigPage.VerifiedCameras.FindAll(ai => ai.OriginalID == childHeavyweight.Archive.OriginalID).Count == 0 && !isConvertedCamera)
                    {
                        error = EntityAgent.DeleteVideoSourceEntityWithoutParent(childHeavyweight.ID);
                        if (error != Error.OK)
                        {
                            return error;
                        }
                        continue;
                    }

                    elementsToDelete.Add(childHeavyweight.Archive.OriginalID);

                    bool save = false;
                    // The child is saved only when its MultiMediaDBID differs from the server's or
                    // it is renamed for a converted camera; otherwise the write is skipped.
                    if (childHeavyweight.MultiMediaDBID != ((VideoServerEntity)Entity).Archive.MultiMediaDBID)
                    {
                        childHeavyweight.MultiMediaDBID = ((VideoServerEntity)Entity).Archive.MultiMediaDBID;
                        save = true;
                    }
                    if (isConvertedCamera)
                    {
                        childHeavyweight.Name = Entity.Name + @" [" + Resource1.Configuration_Archive_NameExtention + @"]";
                        save = true;
                    }
                    if (!save)
                    {
                        continue;
                    }
                    error = EntityAgent.SetEntity(childHeavyweight);

                    if (error != Error.OK)
                    {
                        return error;
                    }
                }
                else if (isConvertedCamera)
                {
                    // A converted camera keeps only video source children, so every other child is
                    // removed.
                    EntityAgent.DeleteEntity(child.ID);
                }
            }
            foreach (ArchiveVideoSourceInfo selectedCamera in _generalConfigPage.VerifiedCameras)
            {
                if (!elementsToDelete.Contains(selectedCamera.OriginalID))
                {
                    VideoSourceEntity newEntity = new VideoSourceEntity
                    {
                        Name = selectedCamera.Name + @" [" + Resource1.Configuration_Archive_NameExtention + @"]"
                    };
                    // New archive entries are fake video sources with recording turned off, linked
                    // to the verified camera through the Archive fields and to the server's
                    // multimedia DB.
                    newEntity.ID = EntityAgent.NextId;
                    newEntity.Type = EntityType.VideoSourceFake;
                    newEntity.MediaID = 54;
                    newEntity.StandardRecording.RecordingEnabled = false;
                    newEntity.AlarmRecording.RecordingEnabled = false;
                    newEntity.Archive.IsArchive = true;
                    newEntity.Archive.OriginalID = selectedCamera.OriginalID;
                    newEntity.Archive.OriginalType = selectedCamera.OriginalType;
                    newEntity.Archive.OriginalVideoServerType = selectedCamera.OriginalServerType;
                    newEntity.MultiMediaDBID = ((VideoServerEntity)Entity).Archive.MultiMediaDBID;

                    error = EntityAgent.AddEntity(newEntity, LightweightEntity.ID);
                    if (error != Error.OK)
                    {
                        return error;
                    }
                    // Recording the ID stops a second verified entry with the same OriginalID from
                    // creating a duplicate child.
                    elementsToDelete.Add(selectedCamera.OriginalID);
                }
            }
            // Every failure has already returned, so this value is Error.OK.
            return error;
        }
    }
}
