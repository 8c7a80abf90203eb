/*
 * Lets XAML attach a command to a ListViewItem so that it runs on double-click with the item's
 * DataContext as its parameter. Setting the attached property triggers
 * OnMouseDoubleClickCommandChanged, which subscribes the MouseDoubleClick handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.AccessControl
{
   public static class ListViewItemMouseCommandBehavior
   {
      public static readonly DependencyProperty MouseDoubleClickCommandProperty =
          DependencyProperty.RegisterAttached(
              "MouseDoubleClickCommand",
              typeof(ICommand),
              typeof(ListViewItemMouseCommandBehavior),
              new FrameworkPropertyMetadata((DependencyObject obj, DependencyPropertyChangedEventArgs e) => OnMouseDoubleClickCommandChanged(obj, (ICommand)e.NewValue)));

      public static ICommand GetMouseDoubleClickCommand(DependencyObject d)
      {
         return (ICommand)d.GetValue(MouseDoubleClickCommandProperty);
      }

      public static void SetMouseDoubleClickCommand(DependencyObject d, ICommand value)
      {
         d.SetValue(MouseDoubleClickCommandProperty, value);
      }

      /// <summary>
      /// A null value returns before any wiring, and only ListViewItem targets get a handler. Each
      /// non-null value adds its own handler that captures that command, and nothing here removes
      /// earlier handlers.
      /// </summary>
      private static void OnMouseDoubleClickCommandChanged(DependencyObject d, ICommand command)
      {
         //if value is not set in xaml, return
         if (command == null)
         {
            return;
         }

         ListViewItem element = d as ListViewItem;
         if (element != null)
         {
            element.MouseDoubleClick += (obj, e) =>
             {
                command.Execute(element.DataContext);
             };
         }

      }
   }
}
