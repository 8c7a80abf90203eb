/*
 * Adds an attached property that makes a ListViewItem run an ICommand when it is double-clicked.
 * Setting the property fires the change callback, which subscribes to the item's MouseDoubleClick
 * event and executes the command with the item's DataContext as its parameter.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    public static class ListViewItemMouseCommandBehavior
    {
        /// <summary>
        /// The metadata callback passes only the new value on, so the handler always captures the
        /// command assigned at the moment the property was set.
        /// </summary>
        public static readonly DependencyProperty MouseDoubleClickCommandProperty =
            DependencyProperty.RegisterAttached("MouseDoubleClickCommand",
                typeof(ICommand),
                typeof(ListViewItemMouseCommandBehavior),
                new FrameworkPropertyMetadata((ICommand)null,
                    new PropertyChangedCallback((DependencyObject obj, DependencyPropertyChangedEventArgs e) =>
                    {
                        OnMouseDoubleClickCommandChanged(obj, (ICommand)e.NewValue);
                    })
                )
            );

        public static ICommand GetMouseDoubleClickCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(MouseDoubleClickCommandProperty);
        }

        public static void SetMouseDoubleClickCommand(
          DependencyObject d, ICommand value)
        {
            d.SetValue(MouseDoubleClickCommandProperty, value);
        }

        private static void OnMouseDoubleClickCommandChanged(
     DependencyObject d, ICommand command)
        {
            // A null command hooks nothing; an element that is not a ListViewItem is ignored too.
            if (command == null) return;

            var element = d as ListViewItem;
            if (element != null)
            {
                // The DataContext is read when the click happens, not when the handler is
                // attached, so a recycled item passes its current data object.
                element.MouseDoubleClick +=
                  (obj, e) => command.Execute(element.DataContext);
            }
        }
    }
}
