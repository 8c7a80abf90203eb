using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// A view model that takes drops (DragDropBehaviour.DropHandler): DragOver sets Effects to
    /// accept, Drop does the work.
    /// </summary>
    public interface DropTarget
    {
        void DragOver(DropInfo dropInfo);

        void Drop(DropInfo dropInfo);
    }

    /// <summary>
    /// Used where a drop target names no handler: nothing is taken there.
    /// </summary>
    public class DefaultDropHandler : DropTarget
    {
        public void DragOver(DropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.None;
        }

        public void Drop(DropInfo dropInfo)
        {
        }
    }
}
