// Stand-in for the camera tree of Lanratra's export designer: the items (cameras and their groups, each naming its
// parent) that a subclass such as 061's ExportCameraTreeViewModel loads.
using System.Collections.Generic;
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.UI.ViewModels
{
    public class CameraTreeItemViewModel
    {
        public CameraTreeItemViewModel(bool isCamera, IVideoSourceProperties videoSourceProperties, long parentId = -1L)
        {
            IsCamera = isCamera;
            VideoSourceProperties = videoSourceProperties;
            ParentId = parentId;
        }

        public bool IsCamera { get; }

        public IVideoSourceProperties VideoSourceProperties { get; }

        public string Name => VideoSourceProperties.Name;

        /// <summary>
        /// The numeric identifier of the item's source; null when it isn't a number.
        /// </summary>
        public virtual long? Id => long.TryParse(VideoSourceProperties.Identifier, out var id) ? id : (long?)null;

        /// <summary>
        /// -1 for an item at the root.
        /// </summary>
        public long ParentId { get; }
    }

    public abstract class BaseCameraTreeViewModel
    {
        public List<CameraTreeItemViewModel> CameraTreeItems { get; } = new List<CameraTreeItemViewModel>();

        public bool IsCameraTreeLoaded { get; protected set; }

        public abstract void LoadCameraTree();
    }
}
