/*
 * Sends relative mouse moves and button clicks through the Win32 mouse_event call, and can repeat
 * a move every 20 ms on a timer while a nonzero step is set.
 */
using System;
using System.Threading;

namespace SolneDor.BusinessLogic.Joystick
{
    internal class MouseEmulator
    {
        //Konstanten für mouse_event
        private const int MOUSE_EVENT_F_MOVE = 0x0001;
        private const int MOUSE_EVENT_F_LEFT_DOWN = 0x0002;
        private const int MOUSE_EVENT_F_LEFT_UP = 0x0004;
        private const int MOUSE_EVENT_F_RIGHT_DOWN = 0x0008;
        private const int MOUSE_EVENT_F_RIGHT_UP = 0x0010;

        private readonly Timer _timer;
        private bool _continuous;
        private int _continuousMoveX;
        private int _continuousMoveY;

        public MouseEmulator()
        {
            _continuous = false;
            // The timer is created stopped; only ContinuousMove starts and stops it.
            _timer = new Timer(TimerCallback);
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

        /// <summary>
        /// Runs on a thread-pool thread and reads the latest step fields, so a new step takes
        /// effect on the next tick.
        /// </summary>
        private void TimerCallback(Object state)
        {
            Move(_continuousMoveX, _continuousMoveY);
        }

        /// <summary>
        /// A nonzero x or y starts the 20 ms timer only if it is not already running, so repeated
        /// calls just change the step, and (0, 0) stops it. Example: ContinuousMove(3, 0) moves the
        /// pointer 3 units right about 50 times a second.
        /// </summary>
        internal void ContinuousMove(int x, int y)
        {
            _continuousMoveX = x;
            _continuousMoveY = y;
            if (x != 0 || y != 0)
            {
                if (!_continuous)
                {
                    _continuous = true;
                    _timer.Change(20, 20);
                }
            }
            else
            {
                _continuous = false;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        internal void Move(int deltaX, int deltaY)
        {
            // Without the absolute flag, dx and dy are relative to the current pointer position.
            mouse_event(MOUSE_EVENT_F_MOVE, deltaX, deltaY, 0, 0);
        }

        internal void Button(int number, bool down)
        {
            // Button 1 is the right button, and every other number maps to the left button.
            int downOrUp = down ? MOUSE_EVENT_F_LEFT_DOWN : MOUSE_EVENT_F_LEFT_UP;
            if (number == 1)
            {
                downOrUp = down ? MOUSE_EVENT_F_RIGHT_DOWN : MOUSE_EVENT_F_RIGHT_UP;
            }

            mouse_event(downOrUp, 0, 0, 0, 0);
        }
    }
}
