using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// What DragDropBehaviour knows of a drag from the moment the button or finger went down on a
    /// drag source: where, on which element and item. The drag handler fills Data and Effects.
    /// </summary>
    public class DragInfo
    {
        public DragInfo(object sender, Point dragStartPosition, MouseButtonEventArgs e)
            : this(sender, dragStartPosition, e.OriginalSource)
        {
        }

        public DragInfo(object sender, Point dragStartPosition, TouchEventArgs e)
            : this(sender, dragStartPosition, e.OriginalSource)
        {
        }

        private DragInfo(object sender, Point dragStartPosition, object originalSource)
        {
            DragStartPosition = dragStartPosition;
            VisualSource = sender as UIElement;
            Effects = DragDropEffects.None;
            ItemsControl itemsControl;
            VisualSourceItem = FindItemContainer(originalSource as DependencyObject, VisualSource, out itemsControl);
            SourceItem = GetItem(VisualSourceItem, itemsControl, VisualSource);
            SourceCollection = itemsControl != null ? (itemsControl.ItemsSource ?? itemsControl.Items) : null;
        }

        public Point DragStartPosition { get; private set; }

        /// <summary>The element the drag source behaviour is attached to.</summary>
        public UIElement VisualSource { get; private set; }

        /// <summary>The item container under the pointer, or null outside an items control.</summary>
        public UIElement VisualSourceItem { get; private set; }

        /// <summary>The data item under the pointer, else the data context of the source.</summary>
        public object SourceItem { get; private set; }

        public IEnumerable SourceCollection { get; private set; }

        /// <summary>What is dragged; set by the drag handler. Without data no drag starts.</summary>
        public object Data { get; set; }

        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// The innermost item container between the element hit and the element the behaviour sits
        /// on, with the items control that generated it.
        /// </summary>
        internal static UIElement FindItemContainer(DependencyObject hit, UIElement root, out ItemsControl itemsControl)
        {
            itemsControl = null;
            for (var element = hit; element != null && element != root; element = GetParent(element))
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(element);
                if (owner != null && element is UIElement container)
                {
                    itemsControl = owner;
                    return container;
                }
            }
            return null;
        }

        internal static object GetItem(UIElement container, ItemsControl itemsControl, UIElement root)
        {
            if (container != null && itemsControl != null)
            {
                return itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            }
            return (root as FrameworkElement)?.DataContext;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        }
    }
}
