using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// A view model that lets its items be dragged (DragDropBehaviour.DragHandler): StartDrag sets
    /// DragInfo.Data and Effects, or leaves Effects at None to refuse.
    /// </summary>
    public interface DragSource
    {
        void StartDrag(DragInfo dragInfo);
    }

    /// <summary>
    /// Used where a drag source names no handler: the item under the pointer is dragged.
    /// </summary>
    public class DefaultDragHandler : DragSource
    {
        public void StartDrag(DragInfo dragInfo)
        {
            dragInfo.Data = dragInfo.SourceItem;
            dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
        }
    }
}
