// Stand-in for the drop-target contract of the WPF drag-and-drop library GongSolutions.Wpf.DragDrop: only what the
// callers use. No XAML of the callers attaches the library's drop handling, so nothing here calls a drop target;
// the view models only implement the contract.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What is being dropped, and where.
    /// </summary>
    public interface IDropInfo
    {
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
