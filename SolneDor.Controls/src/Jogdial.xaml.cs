/*
 * A spring-return jog dial: dragging, the mouse wheel and fixed-position buttons drive the Knob
 * element, and most handlers copy the knob's value into the Value dependency property afterwards.
 * A drag begins in the left-button-down handler, which records the press point and sets
 * _isPressed. Each later move with the button held converts the pointer position to an angle,
 * snaps it with PointParser, keeps it out of the band between 135 and 225, and may mirror it.
 * Releasing the button returns the knob and Value to 0. Losing focus, the mouse leaving or losing
 * capture also ends the drag. Drag and wheel share PointParser, so both land on the same 15-unit
 * steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for Jogdial.xaml
    /// </summary>
    public partial class Jogdial : UserControl
    {
        /// <summary>
        /// Set only by a left-button press on the dial. Release, focus loss, mouse leave, capture
        /// loss or a move with the button up clears it. Mouse moves change the knob only while it
        /// is set.
        /// </summary>
        private bool _isPressed;
        /// <summary>
        /// Found lazily by walking up from the ellipse under the pointer, then cached so both
        /// handlers measure positions on the same canvas. If no canvas is found, the handler
        /// returns without acting.
        /// </summary>
        private Canvas _templatedCanvas;
        /// <summary>
        /// The press position, read only on the first move of a drag to test whether the drag began
        /// right of X=150.
        /// </summary>
        private Point _startMousePoint;
        /// <summary>
        /// Value mirrors Knob.Value. Every handler here that changes the knob, except the
        /// capture-loss one, copies it across straight away.
        /// </summary>
        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Jogdial));

        public double Value
        {
            get => (double) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Jogdial()
        {
            InitializeComponent();
            // Starts Value from the knob's value after the markup has loaded, so the two agree
            // before any input.
            Value = Knob.Value;
        }

        /// <summary>
        /// Reset on release, so the left-move direction test runs once per drag.
        /// </summary>
        private bool _isFirstTime = true;
        private void EllipseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release springs the dial back: the knob and Value go to 0, and the drag state is
            // reset for the next press.
            _isPressed = false;
            Knob.Value = 0;
            Value = Knob.Value;
            _startMousePoint = new Point(0, 0);
            _isFirstTime = true;
        }

        #region Knob Point Setting
        /// <summary>
        /// Snaps to the nearest multiple of 15 within 0–135 and 225–360, rounding halves up, and
        /// maps 352.5–360 to 0. For example, 22.4 gives 15 and 22.5 gives 30. Values strictly
        /// between 135 and 225, below 0, or above 360 pass every test and come back unchanged.
        /// </summary>
        private double PointParser(double value)
        {
            if (value < 7.5 && value >= 0)
            {
                value = 0;
                return value;
            }
            if (value >= 7.5 && value < 22.5)
            {
                value = 15;
                return value;
            }
            if (value >= 22.5 && value < 37.5)
            {
                value = 30;
                return value;
            }
            if (value >= 37.5 && value < 52.5)
            {
                value = 45;
                return value;
            }
            if (value >= 52.5 && value < 67.5)
            {
                value = 60;
                return value;
            }
            if (value >= 67.5 && value < 82.5)
            {
                value = 75;
                return value;
            }
            if (value >= 82.5 && value < 97.5)
            {
                value = 90;
                return value;
            }
            if (value >= 97.5 && value < 112.5)
            {
                value = 105;
                return value;
            }
            if (value >= 112.5 && value < 127.5)
            {
                value = 120;
                return value;
            }
            if (value >= 127.5 && value <= 135)
            {
                value = 135;
                return value;
            }
            if (value >= 352.5 && value <= 360)
            {
                value = 0;
                return value;
            }
            if (value < 352.5 && value >= 337.5)
            {
                value = 345;
                return value;
            }
            if (value < 337.5 && value >= 322.5)
            {
                value = 330;
                return value;
            }
            if (value < 322.5 && value >= 307.5)
            {
                value = 315;
                return value;
            }
            if (value < 307.5 && value >= 292.5)
            {
                value = 300;
                return value;
            }
            if (value < 292.5 && value >= 277.5)
            {
                value = 285;
                return value;
            }
            if (value < 277.5 && value >= 262.5)
            {
                value = 270;
                return value;
            }
            if (value < 262.5 && value >= 247.5)
            {
                value = 255;
                return value;
            }
            if (value < 247.5 && value >= 232.5)
            {
                value = 240;
                return value;
            }
            if (value <= 232.5 && value >= 225)
            {
                value = 225;
                return value;
            }
            //stay on the last posistion
            return value;
        }
        #endregion

        private void EllipseMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_isPressed)
                {
                    if (_templatedCanvas == null)
                    {
                        _templatedCanvas = MyHelper.FindParent<Canvas>(  e.Source as Ellipse );
                        if (_templatedCanvas == null)
                            return;
                    }

                    Point mousePoint = e.GetPosition(_templatedCanvas);



                    bool isRight = false;
                    // On the first move only, a press right of X=150 followed by a leftward move
                    // flags the drag for mirroring.
                    if (_startMousePoint.X > 150 && (mousePoint.X - _startMousePoint.X < 0) && _isFirstTime)
                    {
                        isRight = true;
                    }

                    _isFirstTime = false;

                    double angleRadians = MyHelper.GetAngleR( mousePoint, 150);
                    // Scales the radian angle by the knob's range per full turn. With Minimum 0
                    // and Maximum 360, π/2 becomes 90.
                    double angle = (Knob.Maximum - Knob.Minimum) * angleRadians / (2 * Math.PI);



                    // The snap happens before the band check. For example, 150 passes PointParser
                    // unchanged and is then pinned to 135, while 200 is pinned to 225, so the knob
                    // never rests inside the band.
                    angle = PointParser(angle);
                    if (angle >= 135 && angle <= 180)
                    {
                        angle = 135;
                    }
                    else
                        if (angle <= 225 && angle > 180)
                    {
                        angle = 225;
                    }

                    // Mirroring after snapping keeps the result on a step: 90 becomes 270.
                    if (isRight)
                        angle = 360 - angle;

                    Knob.Value = angle;
                    Value = Knob.Value;
                }
            }
            else
            {
                _isPressed = false;
            }
        }

        /// <summary>
        /// Only records where the drag starts. The knob does not move until the first mouse move.
        /// </summary>
        private void EllipseMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (_templatedCanvas == null)
            {
                _templatedCanvas = MyHelper.FindParent<Canvas>(e.Source as Ellipse);
                if (_templatedCanvas == null)
                    return;
            }

            Point mousePoint = e.GetPosition(_templatedCanvas);
            _startMousePoint = mousePoint;
            _isPressed = true;

        }

        private void EllipseMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // Adds half a step, so PointParser carries the value to the next step: from 0, 7.5
                // snaps to 15, and from 345, 352.5 snaps to 0. From 135, the sum 142.5 is pinned
                // back to 135, so wheel-up stops at the band edge.
                double plusValue = Knob.Value + 7.5;

                if (plusValue >= 135 && plusValue <= 180)
                {
                    plusValue = 135;
                }
                else if (plusValue <= 225 && plusValue > 180)
                {
                    plusValue = 225;
                }
                else if (plusValue == 360)
                {
                    plusValue = 0;
                }
                plusValue = PointParser(plusValue);
                Knob.Value = plusValue;
                Value = Knob.Value;
            }

            if (e.Delta < 0)
            {
                // Uses 7.6 instead of 7.5 so the result crosses below the half-step boundary. From
                // 15, 7.5 would snap back to 15, while 7.4 snaps to 0. From 240, 232.4 snaps to
                // 225, and from 225, 217.4 is pinned back to 225.
                double minValue = Knob.Value - 7.6;

                if (minValue >= 135 && minValue <= 180)
                {
                    minValue = 135;
                }
                else if (minValue <= 225 && minValue > 180)
                {
                    minValue = 225;
                }
                else if (minValue <= 0)
                {
                    // 352.4 lies in PointParser's 345 step, so wheel-down from 0 wraps to 345.
                    minValue = 352.4;
                }
                minValue = PointParser(minValue);
                Knob.Value = minValue;
                Value = Knob.Value;
            }


        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss and mouse leave end any drag but leave the knob where it is.
            _isPressed = false;
        }

        private void UserControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _isPressed = false;
        }

        private void UserControl_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Capture loss ends the drag and also zeroes the knob.
            _isPressed = false;
            Knob.Value = 0;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            _isPressed = false;
        }

        private void Right1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each Right button jumps straight to one step: Right1 through Right9 give 15 up to
            // 135.
            Knob.Value = 360 - 345;
            Value = Knob.Value;
        }

        private void Right2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 330;
            Value = Knob.Value;
        }

        private void Right3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 315;
            Value = Knob.Value;
        }

        private void Right4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 300;
            Value = Knob.Value;
        }

        private void Right5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 285;
            Value = Knob.Value;
        }

        private void Right6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 270;
            Value = Knob.Value;
        }

        private void Right7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 255;
            Value = Knob.Value;
        }

        private void Right8_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 240;
            Value = Knob.Value;
        }

        private void Right9_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 225;
            Value = Knob.Value;
        }

        private void Left1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Left1 through Left9 give 345 down to 225, mirroring the Right buttons.
            Knob.Value = 360 - 15;
            Value = Knob.Value;
        }

        private void Left2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 30;
            Value = Knob.Value;
        }

        private void Left3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 45;
            Value = Knob.Value;
        }

        private void Left4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 60;
            Value = Knob.Value;
        }

        private void Left5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 75;
            Value = Knob.Value;
        }

        private void Left6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 90;
            Value = Knob.Value;
        }

        private void Left7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 105;
            Value = Knob.Value;
        }

        private void Left8_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 120;
            Value = Knob.Value;
        }

        private void Left9_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Knob.Value = 360 - 135;
            Value = Knob.Value;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Recenters the knob and Value at 0, the same result as releasing a drag.
            Knob.Value = 0;
            Value = Knob.Value;
        }
    }
}
