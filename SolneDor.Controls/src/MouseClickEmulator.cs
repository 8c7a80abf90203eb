using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Tells a click from a drag: a button released on the element it went down on, no farther from where it went down
    /// than the system's drag distance, is a click.
    /// </summary>
    public class MouseClickEmulator
    {
        private object _downSource;
        private MouseButton _downButton;
        private Point _downPosition;

        public void Down(MouseButtonEventArgs e)
        {
            _downSource = e.Source;
            _downButton = e.ChangedButton;
            _downPosition = e.GetPosition(null);
        }

        public bool IsClick(MouseButtonEventArgs e)
        {
            object downSource = _downSource;
            _downSource = null;
            if (downSource == null || downSource != e.Source || e.ChangedButton != _downButton)
            {
                return false;
            }
            Vector moved = e.GetPosition(null) - _downPosition;
            return System.Math.Abs(moved.X) <= SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(moved.Y) <= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
