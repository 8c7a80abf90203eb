using System;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.Dewarpers
{
    /// <summary>
    /// Dewarps the picture of a fisheye camera (an equidistant 180 degree lens whose image circle fills the shorter
    /// side) into a rectilinear view that can be panned, tilted and zoomed, or into a full or dual panorama. The warped
    /// input has 4 bytes a pixel (B, G, R, unused), the dewarped output 3 (B, G, R).
    /// </summary>
    public class VivotekDewarping : IDisposable
    {
        public enum FisheyeMountType { FE_MOUNT_WALL, FE_MOUNT_CEILING, FE_MOUNT_FLOOR }

        public enum FisheyeDewarpType { FE_DEWARP_RECTILINEAR, FE_DEWARP_FULLVIEWPANORAMA, FE_DEWARP_DUALVIEWPANORAMA }

        private const float MinimumZoom = 20f;
        private const float MaximumZoom = 120f;
        private readonly FisheyeMountType _mountType;
        private FisheyeDewarpType _dewarpType;
        private byte[] _warped = new byte[0];
        private int _warpedWidth;
        private int _warpedHeight;
        private int _warpedStride;
        private float _pan;
        private float _tilt;
        private float _zoom = 90f;
        private int _lastDragX = -1;
        private int _lastDragY = -1;

        public VivotekDewarping(FisheyeMountType mountType, FisheyeDewarpType dewarpType, int sourceWidth, int sourceHeight)
        {
            _mountType = mountType;
            _dewarpType = dewarpType;
            _warpedWidth = sourceWidth;
            _warpedHeight = sourceHeight;
            // A ceiling or floor camera looks along its axis; the first view looks half way to the horizon.
            _tilt = mountType == FisheyeMountType.FE_MOUNT_WALL ? 0f : 45f;
        }

        /// <summary>Pan in degrees (0..360), tilt away from the lens axis in degrees (0..90), zoom as the field of view in degrees.</summary>
        public void SetDewarpingPositionAbsolute(DewarpingPosition position)
        {
            _pan = position.Pan;
            _tilt = position.Tilt;
            _zoom = Math.Max(MinimumZoom, Math.Min(MaximumZoom, position.Zoom));
            Normalize();
        }

        public DewarpingPosition GetDewarpingPosition()
        {
            return new DewarpingPosition(_pan, _tilt, _zoom);
        }

        public void UpdateWarpedImage(int width, int height, int stride, byte[] data, int dewarpedWidth, int dewarpedHeight, FisheyeDewarpType dewarpType)
        {
            _warpedWidth = width;
            _warpedHeight = height;
            _warpedStride = stride;
            _warped = data;
            _dewarpType = dewarpType;
        }

        public void UpdateDewarpedImage(ref byte[] dewarped, int width, int height)
        {
            if (dewarped == null || dewarped.Length < width * height * 3)
            {
                dewarped = new byte[width * height * 3];
            }
            if (_warped == null || _warpedWidth <= 0 || _warpedHeight <= 0)
            {
                return;
            }

            double radius = Math.Min(_warpedWidth, _warpedHeight) / 2.0;
            double centerX = _warpedWidth / 2.0;
            double centerY = _warpedHeight / 2.0;
            double focal = width / 2.0 / Math.Tan(ToRadians(_zoom) / 2);
            double tilt = ToRadians(_tilt);
            double pan = ToRadians(_pan);

            for (int v = 0; v < height; v++)
            {
                for (int u = 0; u < width; u++)
                {
                    double theta;
                    double phi;
                    if (_dewarpType == FisheyeDewarpType.FE_DEWARP_RECTILINEAR)
                    {
                        // The ray of the output pixel, turned by the tilt away from the lens axis and by the pan around it.
                        double x = u - width / 2.0;
                        double y = v - height / 2.0;
                        double z = focal;
                        double y2 = y * Math.Cos(tilt) + z * Math.Sin(tilt);
                        double z2 = -y * Math.Sin(tilt) + z * Math.Cos(tilt);
                        theta = Math.Atan2(Math.Sqrt(x * x + y2 * y2), z2);
                        phi = Math.Atan2(y2, x) + pan;
                    }
                    else
                    {
                        // Panoramas unroll the image circle: the column is the direction around the axis, the row
                        // runs from the rim (top) to the centre; the dual panorama shows each half of the circle in one
                        // half of the picture.
                        bool dual = _dewarpType == FisheyeDewarpType.FE_DEWARP_DUALVIEWPANORAMA;
                        int rows = dual ? height / 2 : height;
                        int row = dual ? v % Math.Max(1, rows) : v;
                        double turn = dual ? Math.PI : 2 * Math.PI;
                        phi = pan + (dual && v >= rows ? Math.PI : 0) + turn * u / width;
                        theta = Math.PI / 2 * (1 - row / (double)Math.Max(1, rows));
                    }

                    double r = radius * theta / (Math.PI / 2);
                    int sx = (int)(centerX + r * Math.Cos(phi));
                    int sy = (int)(centerY + r * Math.Sin(phi));
                    int target = (v * width + u) * 3;
                    if (r > radius || sx < 0 || sy < 0 || sx >= _warpedWidth || sy >= _warpedHeight)
                    {
                        dewarped[target] = dewarped[target + 1] = dewarped[target + 2] = 0;
                        continue;
                    }
                    int source = sy * _warpedStride + sx * 4;
                    if (source + 2 >= _warped.Length)
                    {
                        continue;
                    }
                    dewarped[target] = _warped[source];
                    dewarped[target + 1] = _warped[source + 1];
                    dewarped[target + 2] = _warped[source + 2];
                }
            }
        }

        /// <summary>A wheel step up narrows the view (zooms in), down widens it.</summary>
        public void Dewarping_MouseWheel(int delta)
        {
            _zoom -= Math.Sign(delta) * 5f;
            Normalize();
        }

        /// <summary>Dragging with the button held turns the view by the distance moved; releasing ends the drag.</summary>
        public void Dewarping_OnMouseDragging(bool mouseButton, int x, int y)
        {
            if (!mouseButton)
            {
                _lastDragX = _lastDragY = -1;
                return;
            }
            if (_lastDragX >= 0)
            {
                _pan -= (x - _lastDragX) * _zoom / 360f;
                _tilt += (y - _lastDragY) * _zoom / 360f;
                Normalize();
            }
            _lastDragX = x;
            _lastDragY = y;
        }

        /// <summary>Speeds as a PTZ joystick gives them (-10000..10000): one full speed step turns the view by 5 degrees.</summary>
        public void Dewarping_RelativePT(int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            _pan += panSpeed / 2000f;
            _tilt += tiltSpeed / 2000f;
            _zoom -= zoomSpeed / 2000f;
            Normalize();
        }

        public void Dispose()
        {
            _warped = new byte[0];
        }

        private void Normalize()
        {
            _pan = (_pan % 360f + 360f) % 360f;
            _tilt = Math.Max(0f, Math.Min(90f, _tilt));
            _zoom = Math.Max(MinimumZoom, Math.Min(MaximumZoom, _zoom));
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180;
    }
}
