/*
 * Turns left-button drags over a WPF control into integer pixel deltas passed to a callback. The
 * events are subscribed in the constructor and unsubscribed in Dispose. _lastPoint holds the
 * previous position while the left button stays down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public class ControlMouseMoveHandler : IDisposable
    {
        private readonly Control _control;
        private readonly Action<int, int> _mouseMoveAction;
        /// <summary>
        /// Null means there is no reference point, so the next qualifying move only records its
        /// position.
        /// </summary>
        private Point? _lastPoint;

        public ControlMouseMoveHandler(
            Control control,
            Action<int, int> mouseMoveAction
        )
        {
            _control = control;
            _mouseMoveAction = mouseMoveAction;

            _control.MouseEnter += OnMouseEnter;
            _control.MouseLeave += OnMouseLeave;
            _control.MouseMove += OnMouseMove;
        }

        public void Dispose()
        {
            _control.MouseEnter -= OnMouseEnter;
            _control.MouseLeave -= OnMouseLeave;
            _control.MouseMove -= OnMouseMove;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the control ends the drag, so re-entering does not produce a jump from the
            // old position.
            _lastPoint = null;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            var computeDelta = DoHandleMouseEvent(e);

            if (!computeDelta)
            {
                // Entering without the left button pressed clears the reference point, so a drag
                // cannot start from a stale point.
                _lastPoint = null;
                return;
            }

            // Positions are taken relative to the root element rather than the control, because
            // GetPosition is passed null.
            _lastPoint = e.GetPosition(null);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var computeDelta = DoHandleMouseEvent(e);
            if (!computeDelta)
            {
                _lastPoint = null;
                return;
            }

            var point = e.GetPosition(null);

            // The first move after a reset sends nothing and only stores the point.
            if (_lastPoint != null)
            {
                // The casts truncate toward zero, so 3.7 becomes 3. The fraction is lost because
                // _lastPoint moves to the exact point.
                var deltaX = (int) (point.X - _lastPoint.Value.X);
                var deltaY = (int) (point.Y - _lastPoint.Value.Y);

                _mouseMoveAction(deltaX, deltaY);
            }

            _lastPoint = point;
        }

        private bool DoHandleMouseEvent(MouseEventArgs e)
        {
            // Only a pressed left button counts as a drag; any other button state resets the
            // reference point.
            return e.LeftButton == MouseButtonState.Pressed;
        }
    }
}
