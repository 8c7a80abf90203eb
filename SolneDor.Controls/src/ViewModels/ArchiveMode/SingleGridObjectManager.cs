/*
 * Manages at most one archive camera at a time for a single-view grid. Register wraps a camera
 * grid object in an ArchiveCameraGridObject with its media source, replacing and disposing any
 * previous one, and announces it through HandledCamerasChanged and SelectedGridObjectChanged;
 * Deregister clears it. TargetTimeChanged events of the held object are forwarded to this
 * manager's own subscribers, so listeners attach here rather than to each object.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.ViewerCore;
using SolneDor.Controls.Archive;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using TimeSpan = System.TimeSpan;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class SingleGridObjectManager : IGridObjectManager, IDisposable
    {
        public bool HandleCameraChangeEventDirectly { get; set; } = false;

        /// <summary>
        /// Registers a grid object, so that it can be handled
        /// </summary>
        public void Register(IGridObject gridObject)
        {
            // Grid objects that are not cameras are ignored.
            var camera = gridObject as ICameraGridObject;
            if (camera != null)
            {
                IArchiveMediaInfo archiveMedia;
                // Offline viewer cameras read from the entity's offline sequence, and all others
                // use a MediaSourceAgent for the entity's installation.
                if (camera.IsOfflineViewerObject)
                {
                    archiveMedia = MultiSequence.GetOfflineSequence(gridObject.Entity.ID);
                }
                else
                {
                    archiveMedia = new MediaSourceAgent(gridObject.Entity.InstallationID, gridObject.Entity.ID);
                }

                // The previous object is unhooked and disposed before it is replaced, so only the
                // current one forwards time changes.
                if (SelectedGridObject != null)
                {
                    SelectedGridObject.TargetTimeChanged -= OnTargetTimeChanged;
                    ((IDisposable)SelectedGridObject).Dispose();
                }

                // The time restriction check is built for the entity looked up by installation and
                // ID. The last argument is 2.5 seconds expressed as 2500 milliseconds.
                SelectedGridObject = new ArchiveCameraGridObject(gridObject, archiveMedia,
                    new ArchiveTimeRestrictionCheck(InstallationManager.GetLightweightEntity(gridObject.Entity.InstallationID, gridObject.Entity.ID)),
                    TimeSpan.FromSeconds(2.5).TotalMilliseconds);
                // Removing the handler before adding it ensures it is attached only once.
                SelectedGridObject.TargetTimeChanged -= OnTargetTimeChanged;
                SelectedGridObject.TargetTimeChanged += OnTargetTimeChanged;

                // Subscribers see the new handled list before the selection change.
                HandledCamerasChanged?.Invoke(new List<IArchiveGridObject> { SelectedGridObject });

                SelectedGridObjectChanged?.Invoke(SelectedGridObject);
            }
        }

        private void OnTargetTimeChanged(IArchiveGridObject gridObject, long l)
        {
            TargetTimeChanged?.Invoke(gridObject, l);
        }

        /// <summary>
        /// Deregisters a grid object. (E.g. for StopStreaming)
        /// </summary>
        public void Deregister(IGridObject gridObject)
        {
            // The argument is not consulted: any held object is unhooked, disposed and cleared,
            // and an empty handled list is raised even when nothing was held.
            if (SelectedGridObject != null)
            {
                SelectedGridObject.TargetTimeChanged -= OnTargetTimeChanged;
                ((IDisposable)SelectedGridObject).Dispose();
                SelectedGridObject = null;

                SelectedGridObjectChanged?.Invoke(null);
            }
            HandledCamerasChanged?.Invoke(new List<IArchiveGridObject>());
        }

        public void Dispose()
        {
        }

        public IArchiveGridObject SelectedGridObject { get; private set; }

        /// <summary>
        /// Ignores both IDs and returns the single held object, or null.
        /// </summary>
        public IArchiveGridObject Get(Guid installationID, long entityID)
        {
            return SelectedGridObject;
        }

        /// <summary>
        /// Returns a new list with zero or one entry.
        /// </summary>
        public List<IArchiveGridObject> HandledGridObjects()
        {
            var list = new List<IArchiveGridObject>();
            if (SelectedGridObject != null)
            {
                list.Add(SelectedGridObject);
            }
            return list;
        }

        public event Action<List<IArchiveGridObject>> HandledCamerasChanged;
        public event Action<IArchiveGridObject, long> TargetTimeChanged;
        public event Action<IArchiveGridObject> SelectedGridObjectChanged;
    }
}
