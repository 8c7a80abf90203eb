/*
 * Attached properties for CheckBoxes in an entity tree. ReadOnly blocks mouse and focus
 * interaction. CheckSupport hooks left mouse-up so that a shift-click either sets the checkable
 * basic and root children of a camera sequence node, or sets the sibling nodes lying between the
 * previously clicked node and the current one. The last clicked node is kept in one static field
 * shared by every CheckBox with CheckSupport, so the anchor of a range can belong to a different
 * CheckBox than the one clicked. On anything other than a CheckBox, both properties have no
 * effect.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
    public class CheckBoxAttachedProperty
    {
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.RegisterAttached("ReadOnly", typeof(bool),
             typeof(CheckBoxAttachedProperty), new PropertyMetadata(false, OnReadOnlyChange));

        public static bool GetReadOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(ReadOnlyProperty);
        }

        public static void SetReadOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(ReadOnlyProperty, value);
        }

        private static void OnReadOnlyChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CheckBox box = obj as CheckBox;
            if (box == null)
                return;
            bool value = (bool)e.NewValue;
            // With hit testing and focus turned off, the user cannot toggle the box, while code
            // and bindings can still change IsChecked.
            box.IsHitTestVisible = !value;
            box.Focusable = !value;
        }

        //---------------------------------------------------------------------
        
        public static readonly DependencyProperty CheckSupportProperty = DependencyProperty.RegisterAttached("CheckSupport", typeof(bool),
             typeof(CheckBoxAttachedProperty), new PropertyMetadata(false, OnCheckSupportChange));

        public static bool GetCheckSupport(DependencyObject obj)
        {
            return (bool)obj.GetValue(CheckSupportProperty);
        }

        public static void SetCheckSupport(DependencyObject obj, bool value)
        {
            obj.SetValue(CheckSupportProperty, value);
        }

        private static void OnCheckSupportChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CheckBox box = obj as CheckBox;
            if (box == null)
                return;
            bool value = (bool)e.NewValue;

            // Always set the handle to default! Maybe is true in oledState and the event will be executed more than one time!
            box.PreviewMouseLeftButtonUp -= CheckSupportMouse;

            if (value)
            {
                box.PreviewMouseLeftButtonUp += CheckSupportMouse;
            }
        }

        // This is a bit hacky
        private static EntityTreeNodeViewModel CurrentEntry = null;

        private static EntityTreeNodeViewModel GetCurrentEntry(object element)
        {
            FrameworkElement fe = element as FrameworkElement;
            // Returns null when the DataContext is not an EntityTreeNodeViewModel. A null anchor
            // later skips the range branch.
            return fe.DataContext as EntityTreeNodeViewModel;
        }

        private static void CheckSupportMouse(object sender, MouseButtonEventArgs e)
        {
            // Without Shift, the click only records its node as the new anchor and changes no
            // other node.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                EntityTreeNodeViewModel fromCurrentNode = CurrentEntry;
                CurrentEntry = null; // For the indicator that this Checking should be done manually

                EntityTreeNodeViewModel toCurrentNode = GetCurrentEntry(sender);
                CurrentEntry = toCurrentNode;

                // A first shift-click has no anchor, so it only has an effect on a camera sequence
                // node.
                CheckSupport(fromCurrentNode, toCurrentNode);
            }
            else
            {
                CurrentEntry = GetCurrentEntry(sender);
            }
        }

        private static void CheckSupport(EntityTreeNodeViewModel startNode, EntityTreeNodeViewModel endNode)
        {
            // This branch uses only the clicked node; the anchor is ignored.
            if (endNode != null && endNode.EntityModel.IsEqualOrSubtypeOf(EntityType.SOLNEDOR_ENTITY_CAMERASEQUENCE))
            {
                // Children get the opposite of the sequence's current state. For example, an
                // unchecked sequence checks all its checkable basic and root children.
                bool newIsChecked = !endNode.IsChecked;

                // Set all as checked
                endNode.Nodes.FindAll(
                    e => (e.EntityModel.IsEqualOrSubtypeOf(EntityType.SOLNEDOR_ENTITY_BASIC) ||
                    e.EntityModel.IsEqualOrSubtypeOf(EntityType.SOLNEDOR_ENTITY_ROOT)) &&
                    e.IsCheckable
                    ).ToList().ForEach(e => e.IsChecked = newIsChecked);

                // Reset all to not checked, but only in a Task for the UI can update the CheckBoxes
                Task testTask = new Task(() =>
                {
                    System.Threading.Thread.Sleep(10);
                    // Runs on a pool thread after about 10 ms and sets the sequence node back to
                    // its state before the click, whatever the CheckBox's own toggle did in
                    // between.
                    endNode.IsChecked = !newIsChecked;
                });
                testTask.Start();
            }
            else if (startNode != null && endNode != null &&
                startNode != endNode && startNode.Parent != null && endNode.Parent != null && startNode.Parent == endNode.Parent)
            {
                // Both indexes point into the parent's Nodes list that the two siblings share.
                int from = startNode.Parent.Nodes.IndexOf(startNode);
                int to = startNode.Parent.Nodes.IndexOf(endNode);

                // The value will not set at start and end
                if (from < to)
                {
                    // Starting one past the lower index leaves both clicked nodes out. Anchor 2
                    // and clicked 6 give x = 3, 4, 5.
                    from = from + 1;
                }
                else if (from > to)
                {
                    // The swap makes the loop always run upward, so anchor 6 and clicked 2 also
                    // give 3, 4, 5.
                    var t = from;
                    from = to;
                    to = t;

                    from = from + 1;
                }

                for (int x = from; x < startNode.Parent.Nodes.Count && x < to; x++)
                {
                    EntityTreeNodeViewModel node = startNode.Parent.Nodes[x];
                    if (node.EntityModel.IsEqualOrSubtypeOf(EntityType.SOLNEDOR_ENTITY_BASIC) ||
                        node.EntityModel.IsEqualOrSubtypeOf(EntityType.SOLNEDOR_ENTITY_ROOT))
                    {
                        if (node.IsCheckable)
                        {
                            // Nodes in the range copy the anchor's state, not the clicked node's.
                            // Nodes that are not checkable, or of another type, are skipped.
                            node.IsChecked = startNode.IsChecked;
                        }
                    }
                }
            }
        }
    }
}
