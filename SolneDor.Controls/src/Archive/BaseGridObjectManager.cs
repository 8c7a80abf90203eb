using System;
using System.Collections.Generic;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Archive;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using ViewerCore = SolneDor.BusinessLogic.ViewerCore;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Managem to handle various grid objects. Supports the common use of several
    /// grid objects in a synchronised way.
    /// </summary>
    public abstract class BaseGridObjectManager
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region public events
        public event Action<IArchiveGridObject, long> TargetTimeChanged;
        // ReSharper disable once EventNeverSubscribedTo.Global
        public event Action<IArchiveGridObject> SelectedGridObjectChanged;
        public abstract event Action<List<IArchiveGridObject>> HandledCamerasChanged;
        #endregion

        #region protected members
        protected readonly List<IArchiveGridObject> VisibleGridObjects = new List<IArchiveGridObject>();
        #endregion

        #region public methods
        public abstract List<IArchiveGridObject> HandledGridObjects();

        public virtual void Register(IGridObject gridObject)
        {
            // By default the media source comes from the entity's installation and ID, and
            // offline-viewer cameras replace it.
            IArchiveMediaInfo mediaInfo = new MediaSourceAgent(gridObject.Entity.InstallationID, gridObject.Entity.ID);

            IArchiveGridObject archiveGridObject;
            if(gridObject is ICameraGridObject cameraGridObject)
            {
                if(cameraGridObject.IsOfflineViewerObject)
                {
                    mediaInfo = ViewerCore.MultiSequence.GetOfflineSequence(gridObject.Entity.ID);
                }
                // Cameras get a time-restriction check and the value 15000. Every other grid
                // object is treated as audio.
                archiveGridObject = new ArchiveCameraGridObject(gridObject, mediaInfo, new ArchiveTimeRestrictionCheck(InstallationManager.GetLightweightEntity(gridObject.Entity.InstallationID, gridObject.Entity.ID)),15000);
            }
            else 
            {
                archiveGridObject = new ArchiveAudioGridObject(gridObject, mediaInfo);
            }

            VisibleGridObjects.Add(archiveGridObject);
            // Removing before adding keeps the handlers from being attached twice.
            archiveGridObject.IsSelectedChangedEvent -= OnIsSelectedChangedEvent;
            archiveGridObject.IsSelectedChangedEvent += OnIsSelectedChangedEvent;
            archiveGridObject.TargetTimeChanged -= ArchiveGridObject_TargetTimeChanged;
            archiveGridObject.TargetTimeChanged += ArchiveGridObject_TargetTimeChanged;
        }

    

        private void OnIsSelectedChangedEvent(IArchiveGridObject gridObject, bool selected)
        {

            // The selected flag is dropped, so listeners receive the object on both selection and
            // deselection.
            SelectedGridObjectChanged?.Invoke(gridObject);
        }

        private void ArchiveGridObject_TargetTimeChanged(IArchiveGridObject gridObject, long time)
        {
            TargetTimeChanged?.Invoke(gridObject, time);
        }

        public virtual void Deregister(IGridObject gridObject)
        {
            if(gridObject == null) return;

            // Matching is by GridObjectID, so an instance other than the one registered still
            // finds its wrapper.
            IArchiveGridObject obj = VisibleGridObjects.Find(a => a.GridObjectID == gridObject.GridObjectID);
            if (obj == null)
            {
                Log.Warn("Deregister", $"GridObject list has {VisibleGridObjects.Count} elements, but does not contain {gridObject.GridObjectID}");
                return;
            }

            // The wrapper is disposed and unhooked even though it is removed from the list at the
            // same time.
            obj.Dispose();
            VisibleGridObjects.Remove(obj);
            obj.TargetTimeChanged -= ArchiveGridObject_TargetTimeChanged;
            obj.IsSelectedChangedEvent -= OnIsSelectedChangedEvent;
        }

        public IArchiveGridObject Get(Guid installationID, long entityID)
        {
            return VisibleGridObjects.Find(a => a.InstallationID == installationID && a.EntityID == entityID);
        }

        public virtual void Dispose()
        {
            VisibleGridObjects?.ForEach(p => p.Dispose());
            VisibleGridObjects?.Clear();
        }

        public IArchiveGridObject SelectedGridObject
        {
            // This returns the first selected object, or null when none is selected.
            get { return VisibleGridObjects.Find(a => a.IsSelected); }
        }
        #endregion

    }
}
