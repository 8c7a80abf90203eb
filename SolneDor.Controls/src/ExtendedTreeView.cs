/*
 * Extends the WPF TreeView with a bindable SelectedEntry dependency property. On every selection
 * change it copies SelectedItem into SelectedEntry, because SelectedItem itself is read-only.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class ExtendedTreeView : TreeView
    {
        public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register(
            "SelectedEntry",
            typeof(object),
            typeof(ExtendedTreeView));

        public ExtendedTreeView()
            : base()
        {
            SelectedItemChanged += OnSelectedItemChanged;
        }

        public object SelectedEntry
        {
            get { return GetValue(SelectedEntryProperty); }
            set { SetValue(SelectedEntryProperty, value); }
        }
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null selection, for example after the selected item is removed, is not copied, so
            // SelectedEntry keeps the last non-null item.
            if (SelectedItem != null)
            {
                SelectedEntry = SelectedItem;
            }
        }
    }
}
