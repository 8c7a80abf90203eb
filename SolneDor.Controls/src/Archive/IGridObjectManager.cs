using System;
using System.Collections.Generic;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Keeps the archive tiles that play together: tiles register and deregister as they come and
    /// go, and the archive controller follows their selection and target times.
    /// </summary>
    public interface IGridObjectManager
    {
        event Action<List<IArchiveGridObject>> HandledCamerasChanged;
        event Action<IArchiveGridObject, long> TargetTimeChanged;
        event Action<IArchiveGridObject> SelectedGridObjectChanged;

        /// <summary>
        /// A layer sets this while it swaps a camera, so the change reaches the controller at once.
        /// </summary>
        bool HandleCameraChangeEventDirectly { get; set; }

        IArchiveGridObject SelectedGridObject { get; }

        void Register(IGridObject gridObject);

        void Deregister(IGridObject gridObject);

        IArchiveGridObject Get(Guid installationID, long entityID);

        List<IArchiveGridObject> HandledGridObjects();
    }
}
