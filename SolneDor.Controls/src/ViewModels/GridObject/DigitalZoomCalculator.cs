/*
 * Turns key zoom, PTZ speed commands, pans and absolute zoom requests into view transforms on an
 * IDigitalZoomControl, and mirrors each result into the click-to-track matrix. Each internal entry
 * point returns at once while the control is disposing, and re-invokes itself through the
 * dispatcher when called off its thread. When CanZoom is true, the control zooms itself and the
 * render matrix is reset to identity. Otherwise the calculator edits RenderViewMatrix directly,
 * limiting scale with LimitZoomFactor and clamping offsets with CheckPanBounds. Every change ends
 * in ApplyZoomToClick2Track, which builds the overlay matrix from whichever source the mode uses.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.DigitalZoom;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.GridObject
{
    internal class DigitalZoomCalculator
    {
        /// <summary>
        /// Divisors from PTZ speeds to zoom step and pan/tilt shift; ZoomSpeed 50000 gives a factor
        /// of 1 + 50000/500000 = 1.1, PanSpeed 250000 gives a shift of 0.25.
        /// </summary>
        private const double ZOOM_SPEED_STEP = 500000;
        private const double PAN_SPEED_STEP = 1000000;
        private const double TILT_SPEED_STEP = 1000000;

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly IDigitalZoomControl _digitalZoomControl;


        /// <summary>
        /// Half the difference between view and video image size, the border on each side; view
        /// 1000 wide with image 800 gives 100.
        /// </summary>
        private double BlackBorderX => (_digitalZoomControl.ViewWidth - _digitalZoomControl.VideoImageWidth) / 2;
        private double BlackBorderY => (_digitalZoomControl.ViewHeight - _digitalZoomControl.VideoImageHeight) / 2;

        /// <summary>
        /// Image size after the control's DPI scaling, used only for the click-to-track matrices.
        /// </summary>
        private double DpiScaledVideoImageWidth => _digitalZoomControl.GetScaledWidth(_digitalZoomControl.VideoImageWidth);
        private double DpiScaledVideoImageHeight => _digitalZoomControl.GetScaledHeight(_digitalZoomControl.VideoImageHeight);

        public DigitalZoomCalculator(IDispatcherWrapper dispatcherWrapper, IDigitalZoomControl digitalZoomControl)
        {
            _dispatcherWrapper = dispatcherWrapper;
            _digitalZoomControl = digitalZoomControl;
        }

        internal void KeyZoomInAndOut(bool zoomIn)
        {
            if (_digitalZoomControl.IsDisposing)
            {
                return;
            }

            // The marshalled call runs the body on the dispatcher thread, and this call then exits
            // so the work is not done twice.
            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<bool>(KeyZoomInAndOut), zoomIn);
                return;
            }

            // Zooms about the view center by 10% per call; 1.1 and 1/1.1 are inverses, so one step
            // in and one out cancel.
            Point middle = new Point(_digitalZoomControl.ViewWidth / 2, _digitalZoomControl.ViewHeight / 2);
            if (zoomIn)
            {
                ZoomToPoint(middle, 1.1);
            }
            else
            {
                ZoomToPoint(middle, 1 / 1.1);
            }
        }

        internal void DigitalPTZPositionForDigitalZoomChanged(PTZState newState)
        {
            if (_digitalZoomControl.IsDisposing)
            {
                return;
            }

            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<PTZState>(DigitalPTZPositionForDigitalZoomChanged), newState);
                return;
            }

            if (_digitalZoomControl.CanZoom)
            {
                // Self-zooming mode: reset the render matrix, shift the zoom window by pan and
                // sign-inverted tilt, then zoom about the center.
                _digitalZoomControl.RenderViewMatrix = Transform.Identity.Value;

                double zoomFactor = 1 + (newState.ZoomSpeed / ZOOM_SPEED_STEP);
                double translateX = newState.PanSpeed / PAN_SPEED_STEP;
                double translateY = -newState.TiltSpeed / TILT_SPEED_STEP;
                _digitalZoomControl.MoveZoomWindow(translateX, translateY);

                double centerX = _digitalZoomControl.ViewWidth / 2;
                double centerY = _digitalZoomControl.ViewHeight / 2;
                ZoomToPoint(new Point(centerX, centerY), zoomFactor);
            }
            else
            {
                // Otherwise the render matrix is shifted by speed/1000, with pan negated and tilt
                // not. ZoomToPoint then scales it and clamps the offsets.
                Matrix m = _digitalZoomControl.RenderViewMatrix;

                double zoomFactor = 1 + (newState.ZoomSpeed / ZOOM_SPEED_STEP);
                m.Translate(-newState.PanSpeed / 1000, newState.TiltSpeed / 1000);
                _digitalZoomControl.RenderViewMatrix = m;

                double centerX = _digitalZoomControl.ViewWidth / 2;
                double centerY = _digitalZoomControl.ViewHeight / 2;
                ZoomToPoint(new Point(centerX, centerY), zoomFactor);
            }
        }

        internal void PanToPoint(Point point, Rect startRect)
        {
            if (_digitalZoomControl.IsDisposing)
            {
                return;
            }

            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<Point, Rect>(PanToPoint), point, startRect);
                return;
            }

            try
            {
                if (_digitalZoomControl.CanZoom)
                {
                    _digitalZoomControl.RenderViewMatrix = Transform.Identity.Value;
                    // point is a displacement in view pixels; dividing by the image area (view
                    // minus both borders) gives a fraction of the image. startRect moves by that
                    // fraction of its own size. Example: view 1000, borders 100, point.X 80 gives
                    // -0.1, so a rect 0.5 wide moves by -0.05.
                    double scorreggiaX = -point.X / (_digitalZoomControl.ViewWidth - BlackBorderX * 2);
                    double scorreggiaY = -point.Y / (_digitalZoomControl.ViewHeight - BlackBorderY * 2);
                    startRect.X += scorreggiaX * startRect.Width;
                    startRect.Y += scorreggiaY * startRect.Height;
                    _digitalZoomControl.ZoomToRectAbsolute(startRect);
                }
                else
                {
                    Matrix m = _digitalZoomControl.RenderViewMatrix;
                    // Otherwise point becomes the absolute offset, then is clamped to the image.
                    m.OffsetX = point.X;
                    m.OffsetY = point.Y;
                    CheckPanBounds(ref m);
                    _digitalZoomControl.RenderViewMatrix = m;
                }

                ApplyZoomToClick2Track();
            }
            catch (Exception e)
            {
                // Logged at info level and swallowed; the view keeps whatever transform was set
                // before the failure.
                Log.Info(nameof(PanToPoint), $"Exception: {e}");
            }
        }

        internal void ZoomToPoint(Point middle, double zoomFactor)
        {
            if (_digitalZoomControl.IsDisposing)
            {
                return;
            }

            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<Point, double>(ZoomToPoint), middle, zoomFactor);
                return;
            }

            try
            {
                if (_digitalZoomControl.CanZoom)
                {
                    // Scale yields the DPI-scaled image size. middle is moved from view into image
                    // coordinates by removing the centering gap, then divided by that size, giving
                    // 0 to 1 inside the image. Example: view 1000, scaled 800, X 500 gives
                    // (500-100)/800 = 0.5.
                    _digitalZoomControl.Scale(_digitalZoomControl.VideoImageWidth,
                        _digitalZoomControl.VideoImageHeight, out double width, out double height);
                    _digitalZoomControl.RenderViewMatrix = Transform.Identity.Value;
                    middle.X -= (_digitalZoomControl.ViewWidth - width) / 2;
                    middle.Y -= (_digitalZoomControl.ViewHeight - height) / 2;
                    double x = middle.X / width;
                    double y = middle.Y / height;
                    _digitalZoomControl.ZoomToPoint(new Point(x, y), zoomFactor);
                }
                else
                {
                    Matrix m = _digitalZoomControl.RenderViewMatrix;
                    // The factor is limited first so the resulting scale stays between 1 and
                    // ZoomLimit, then applied about middle, then the offsets are clamped.
                    LimitZoomFactor(m, ref zoomFactor);
                    m.ScaleAtPrepend(zoomFactor, zoomFactor, middle.X, middle.Y);
                    CheckPanBounds(ref m);
                    _digitalZoomControl.RenderViewMatrix = m;
                }

                ApplyZoomToClick2Track();
            }
            catch (Exception e)
            {
                Log.Info(nameof(ZoomToPoint), $"Exception: {e}");
            }
        }

        internal void ApplyZoomToClick2Track()
        {
            if (_digitalZoomControl.IsDisposing)
            {
                return;
            }

            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action(ApplyZoomToClick2Track));
                return;
            }

            // Self-zooming mode reads the control's absolute zoom; otherwise the render matrix is
            // the source.
            if (_digitalZoomControl.CanZoom)
            {
                ApplyZoomToClick2Track(_digitalZoomControl.GetAbsoluteZoom());
            }
            else
            {
                ApplyZoomToClick2Track(_digitalZoomControl.RenderViewMatrix);
            }
        }

        private void ApplyZoomToClick2Track(Matrix matrix)
        {
            // Converts between raw and DPI-scaled image size; image 800 with scaled 640 gives a
            // left border of 80 and a factor of 1.25. The factor and M11 are used for both axes,
            // and M22 is not read.
            double blackBorderXLeft = (_digitalZoomControl.VideoImageWidth - DpiScaledVideoImageWidth) / 2;
            double blackBorderYLeft = (_digitalZoomControl.VideoImageHeight - DpiScaledVideoImageHeight) / 2;
            double widthFactor = _digitalZoomControl.VideoImageWidth / DpiScaledVideoImageWidth;

            Matrix rc = new Matrix(matrix.M11 * widthFactor, 0, 0, matrix.M11 * widthFactor,
            // OffsetX starts at blackborder
            // BlackBorderX is scaled with M11. we want the point before, so we have to scale back
            matrix.OffsetX - blackBorderXLeft - BlackBorderX * (1 - matrix.M11),
            matrix.OffsetY - blackBorderYLeft - BlackBorderY * (1 - matrix.M11));

            _digitalZoomControl.Click2TrackMatrix = rc;
        }

        private void ApplyZoomToClick2Track(ZoomInfo info)
        {
            // InverseTopLeft is a fraction of the image, scaled by the DPI-scaled size and zoom to
            // pixel offsets; X 0.1, width 640, zoom 2 gives 128.
            double offsetX = info.InverseTopLeft.X * DpiScaledVideoImageWidth * info.ZoomFactor;
            double offsetY = info.InverseTopLeft.Y * DpiScaledVideoImageHeight * info.ZoomFactor;

            Matrix rc = new Matrix(info.ZoomFactor, 0,
                                   0, info.ZoomFactor,
                                  offsetX, offsetY);

            _digitalZoomControl.Click2TrackMatrix = rc;
        }

        internal void ZoomToMatrix(ZoomInfo info)
        {
            if (_digitalZoomControl.IsDisposing)
            {
                return;
            }

            if (!_dispatcherWrapper.CheckAccess())
            {
                _dispatcherWrapper.Invoke(new Action<ZoomInfo>(ZoomToMatrix), info);
                return;
            }

            try
            {
                if (_digitalZoomControl.CanZoom)
                {
                    // Self-zooming mode passes info straight through after resetting the render
                    // matrix.
                    _digitalZoomControl.RenderViewMatrix = Transform.Identity.Value;
                    _digitalZoomControl.SetAbsoluteZoom(info);
                }
                else
                {
                    // InverseTopLeft goes from image fraction to view pixels: times image size,
                    // minus border, times zoom. Example: X -0.1, width 800, border 100, zoom 2
                    // gives -80, -180, -360. info is changed in place.
                    info.InverseTopLeft.X *= _digitalZoomControl.VideoImageWidth;
                    info.InverseTopLeft.Y *= _digitalZoomControl.VideoImageHeight;
                    // this can be negative, if theres still a black border
                    info.InverseTopLeft.X -= BlackBorderX;
                    info.InverseTopLeft.Y -= BlackBorderY;
                    info.InverseTopLeft.X *= info.ZoomFactor;
                    info.InverseTopLeft.Y *= info.ZoomFactor;

                    Matrix m = new Matrix(info.ZoomFactor, 0, 0, info.ZoomFactor, info.InverseTopLeft.X, info.InverseTopLeft.Y);
                    CheckPanBounds(ref m);
                    _digitalZoomControl.RenderViewMatrix = m;
                }

                ApplyZoomToClick2Track();
            }
            catch (Exception e)
            {
                // Exceptions are swallowed in every case but logged only while the control is not
                // disposing.
                if (!_digitalZoomControl.IsDisposing)
                {
                    Log.Error(nameof(ZoomToMatrix), "The following exception occurred: " + e);
                }
            }
        }

        /// <summary>
        /// Clamps the offsets so the scaled image shows no more than the border at any edge, using
        /// M11 for both axes. Top is checked before bottom and left before right, so the bottom and
        /// right limits win if they conflict. Since the view equals image plus two borders, both
        /// limits are 0 at M11 1 and the unzoomed view cannot be panned. With no border, image and
        /// view height 600 and M11 2, OffsetY must lie in -600..0.
        /// </summary>
        private void CheckPanBounds(ref Matrix m)
        {
            // top left and bottom right corner of the picture in the player
            // coordinates are scaled with m.M11
            double left = BlackBorderX * m.M11;
            double right = (_digitalZoomControl.VideoImageWidth + BlackBorderX) * m.M11;
            double top = BlackBorderY * m.M11;
            double bottom = (_digitalZoomControl.VideoImageHeight + BlackBorderY) * m.M11;

            // top has to be negative, because top generally is on 0 and if it's
            // negative we'd get the black border
            if (m.OffsetY > -top + BlackBorderY)
            {
                m.OffsetY = -top + BlackBorderY;
            }

            // bottom
            if (m.OffsetY < -bottom + _digitalZoomControl.ViewHeight - BlackBorderY)
            {
                m.OffsetY = -bottom + _digitalZoomControl.ViewHeight - BlackBorderY;
            }

            // left
            if (m.OffsetX > -left + BlackBorderX)
            {
                m.OffsetX = -left + BlackBorderX;
            }

            // right
            if (m.OffsetX < -right + _digitalZoomControl.ViewWidth - BlackBorderX)
            {
                m.OffsetX = -right + _digitalZoomControl.ViewWidth - BlackBorderX;
            }
        }

        private void LimitZoomFactor(Matrix m, ref double zoomFactor)
        {
            // Rounds to two decimals, then keeps M11*zoomFactor between 1 and ZoomLimit. A zoom in
            // at the limit or a zoom out at scale 1 becomes 1, and an overshoot is cut to land
            // exactly on the bound. M11 1.05 with 1/1.1 gives 0.91 and 0.9555, so the factor
            // becomes 1/1.05. m is a copy and only read.
            zoomFactor = Math.Round(zoomFactor, 2);
            if ((zoomFactor > 1 && m.M11 >= _digitalZoomControl.ZoomLimit) ||
                (zoomFactor < 1 && m.M11 <= 1))
            {
                zoomFactor = 1;
            }

            if (zoomFactor > 1 && (zoomFactor * m.M11 > _digitalZoomControl.ZoomLimit))
            {
                zoomFactor = _digitalZoomControl.ZoomLimit / m.M11;
            }

            if (zoomFactor < 1 && zoomFactor * m.M11 < 1)
            {
                zoomFactor = 1 / m.M11;
            }
        }
    }
}
