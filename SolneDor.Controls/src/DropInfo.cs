using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// What DragDropBehaviour hands a drop target while something is dragged over it or dropped:
    /// the data, the drag it comes from (null for drags from other programs), the element and item
    /// under the pointer and the position there. The handler answers with Effects. It is also the
    /// IDropInfo the map's polygons (GongSolutions' IDropTarget) are handed.
    /// </summary>
    public class DropInfo : GongSolutions.Wpf.DragDrop.IDropInfo
    {
        public DropInfo(object sender, DragEventArgs e, DragInfo dragInfo, string dataFormat)
        {
            DragInfo = dragInfo;
            VisualTarget = sender as UIElement;
            Effects = DragDropEffects.None;
            Data = e.Data.GetDataPresent(dataFormat) ? e.Data.GetData(dataFormat) : null;
            if (VisualTarget != null)
            {
                DropPosition = e.GetPosition(VisualTarget);
            }
            ItemsControl itemsControl;
            VisualTargetItem = DragInfo.FindItemContainer(e.OriginalSource as DependencyObject, VisualTarget, out itemsControl);
            TargetItem = DragInfo.GetItem(VisualTargetItem, itemsControl, VisualTarget);
            TargetCollection = itemsControl != null ? (itemsControl.ItemsSource ?? itemsControl.Items) : null;
        }

        public object Data { get; private set; }

        public DragInfo DragInfo { get; private set; }

        /// <summary>The position of the pointer relative to VisualTarget.</summary>
        public Point DropPosition { get; private set; }

        /// <summary>The element the drop target behaviour is attached to.</summary>
        public UIElement VisualTarget { get; private set; }

        /// <summary>The item container under the pointer, or null outside an items control.</summary>
        public UIElement VisualTargetItem { get; private set; }

        /// <summary>The data item under the pointer, else the data context of the target.</summary>
        public object TargetItem { get; private set; }

        public IEnumerable TargetCollection { get; private set; }

        public DragDropEffects Effects { get; set; }

        /// <summary>True when plain text is dropped (from another program); Text holds it.</summary>
        public bool IsText { get; set; }

        public string Text { get; set; }
    }
}
