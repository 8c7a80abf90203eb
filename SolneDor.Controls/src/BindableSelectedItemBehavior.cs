/*
 * Registers an attached SelectedItem property of type object. When its value on a TreeView changes
 * to non-null, the tree's SelectedItemChanged event gets a handler, and when it changes to null,
 * that handler is removed again.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public static class BindableSelectedItemBehavior
    {
        #region SelectedItem Property

        public static object GetRowCount(DependencyObject obj)
        {
            return obj.GetValue(SelectedItemProperty);
        }

        public static void SetRowCount(DependencyObject obj, int value)
        {
            obj.SetValue(SelectedItemProperty, value);
        }

        public static object GetSelectedItem(DependencyObject obj)
        {
            return obj.GetValue(SelectedItemProperty);
        }

        public static void SetSelectedItem(DependencyObject obj, object value)
        {
            obj.SetValue(SelectedItemProperty, value);
        }

        // Using a DependencyProperty as the backing store for SelectedItem.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.RegisterAttached("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new FrameworkPropertyMetadata(OnSelectedItemChanged));

        /// <summary>
        /// Runs on every change of the attached value. A sender that is not a TreeView still passes
        /// through here but is left untouched, because both branches check the cast result before
        /// touching any event.
        /// </summary>
        static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast is done once up front so the attach and detach branches share it.
            TreeView tree = sender as TreeView;

            if (e.NewValue != null)
            {
                if (tree != null)
                    tree.SelectedItemChanged += OnTreeViewSelectedItemChanged;
            }
            else
            {
                if (tree != null)
                    tree.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        static void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object newValue = e.NewValue;
        }
        #endregion
    }
}
