using System;
using System.Collections.Generic;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// The archive tiles of a mode's layers, which its archive controller plays together: each tile that registers is
    /// handled until it deregisters.
    /// </summary>
    public class GridObjectManagerImpl : BaseGridObjectManager, IGridObjectManager
    {
        public override event Action<List<IArchiveGridObject>> HandledCamerasChanged;

        public bool HandleCameraChangeEventDirectly { get; set; }

        public override List<IArchiveGridObject> HandledGridObjects()
        {
            return new List<IArchiveGridObject>(VisibleGridObjects);
        }

        /// <summary>The controller is told of the tile that came in.</summary>
        public override void Register(IGridObject gridObject)
        {
            base.Register(gridObject);
            HandledCamerasChanged?.Invoke(new List<IArchiveGridObject> { VisibleGridObjects[VisibleGridObjects.Count - 1] });
        }

        public override void Deregister(IGridObject gridObject)
        {
            base.Deregister(gridObject);
            HandledCamerasChanged?.Invoke(new List<IArchiveGridObject>());
        }
    }
}
