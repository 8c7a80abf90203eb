/*
 * Attaches a Drop command to WPF canvases. Setting the property on a Canvas subscribes to its Drop
 * event, and clearing it unsubscribes. Each drop runs the command with a tuple of the canvas and
 * the drag arguments.
 */
namespace SolneDor.Controls
{
    using System;
    using SolneDor.Base;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;

    public class CanvasBehavior
    {

        public static void SetDrop(DependencyObject target, ICommand value)
        {
            target.SetValue(DropProperty, value);
        }

        public static ICommand GetDrop(DependencyObject target)
        {
            return (ICommand)target.GetValue(DropProperty);
        }

        /// <summary>
        /// The change callback reacts only to null-to-command and command-to-null transitions, so
        /// swapping one command for another keeps the single existing subscription.
        /// </summary>
        public static DependencyProperty DropProperty =
        DependencyProperty.RegisterAttached("Drop", typeof(ICommand),
        typeof(CanvasBehavior),
        new FrameworkPropertyMetadata((ICommand)null,
        new PropertyChangedCallback(CalculateNewSize)));

        public static void ElementMouseDoubleClick(object sender, DragEventArgs e)
        {
            UIElement elemnt = (UIElement)sender;
            // The command is read at drop time, so a swapped command takes effect without
            // resubscribing.
            ICommand command = (ICommand)elemnt.GetValue(DropProperty);
            command.Execute(new Tuple<UIElement, DragEventArgs>(elemnt, e));
        }

        private static void CalculateNewSize(DependencyObject target,
          DependencyPropertyChangedEventArgs e)
        {
            Canvas canvas = target as Canvas;

            if (canvas != null)
            {
                if (e.NewValue != null && e.OldValue == null)
                {
                    canvas.Drop += new DragEventHandler(ElementMouseDoubleClick);
                }
                else if (e.NewValue == null && e.OldValue != null)
                {
                    // Removal works with a fresh delegate because delegates to the same static
                    // method compare equal.
                    canvas.Drop -= new DragEventHandler(ElementMouseDoubleClick);
                };
            }
        }
    }
}
