/*
 * Dewarps RGB frames through the Bosch GPU dewarper and forwards mouse, zoom and PTZ input to it.
 * Dewarp clamps the target size and rebuilds the dewarper and unmanaged buffers when the input
 * size changes. It applies a configured start position once, then feeds RGBA frames through
 * AddFrame and Dewarp and converts the output into a new RGB frame. An internal zoom factor below
 * 1 means pass-through: after the first dewarped frame, input frames are returned unchanged. Zoom
 * and PTZ calls leave pass-through by raising the factor to 1. Mouse coordinates are scaled from
 * input-frame pixels to target pixels.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Bosch_GPUDewarperAIO_dotNet;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.Dewarpers
{
    public class BoschDewarping : IDewarper
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BoschDewarping));

        /// <summary>
        /// A value below 1 means pass-through. It starts at -1, so frames pass through until a
        /// start position, zoom or PTZ call sets a value of 1 or more.
        /// </summary>
        private float _internalZoomFactor = -1f;

        //Input
        private int _originWidth;
        private int _originHeight;

        //Output
        private int _targetWidth;
        private int _targetHeight;

        //mediaFrame transform
        private byte[] _inputRgba;
        private byte[] _outputRgba;

        //Bitmap data
        private IntPtr _input;
        private IntPtr _output;

        //Init
        private bool _dewarperInitialized;
        /// <summary>
        /// Set once the configured start position has been applied, and cleared by
        /// HandleAbsolutePosition.
        /// </summary>
        private bool _absoluteStartPositionInitialised;

        //Dewarper data
        private readonly VsDewarping _dewarpingOptions;
        /// <summary>
        /// The last cursor position in input-frame pixels, used as the zoom anchor when leaving
        /// pass-through.
        /// </summary>
        private Point _mousePoint;
        private DSDK_AIO _boschDewarper;
        readonly BoschAioProvider _provider;
        /// <summary>
        /// Holds the result of the last initialisation attempt.
        /// </summary>
        public Error DewarpingError { get; private set; }= Error.OK;

        public BoschDewarping(BoschAioProvider provider, VsDewarping dewarpingOptions)
        {
            _provider = provider;
            _dewarpingOptions = dewarpingOptions;
        }



        /// <summary>
        /// Releases any previous dewarper and buffers and records the input size. It then allocates
        /// a managed RGBA staging buffer plus unmanaged input and output buffers of width*height*4
        /// bytes each. The output can be sized from the input because Dewarp never lets the target
        /// exceed the input. On an exception the recorded size is reset to 0, so the next frame
        /// retries.
        /// </summary>
        private Error Init(MediaFrame newMediaFrame)
        {
            try
            {
                Dispose();
                _originWidth = newMediaFrame.Width;
                _originHeight = newMediaFrame.Height;

                if (_inputRgba == null || _inputRgba.Length != newMediaFrame.Width * newMediaFrame.Height * 4)
                    _inputRgba = new byte[newMediaFrame.Width * newMediaFrame.Height * 4];

                InitBoschDewarper();

                _input = Marshal.AllocCoTaskMem(newMediaFrame.Width * newMediaFrame.Height * 4);
                _output = Marshal.AllocCoTaskMem(newMediaFrame.Width * newMediaFrame.Height * 4);
            }
            catch (Exception e)
            {
                Log.Error("InitPlugin", "Error while loading Bosch Plugin. Exception : " + e);
                _originWidth = 0;
                _originHeight = 0;
                return new Error(ErrorCode.DewarpingSsiPluginNotFound);
            }

            return Error.OK;
        }

        /// <summary>
        /// Maps the options to Bosch settings. The mode is dual panorama for BOSCHDUAL and EPTZ
        /// otherwise. Mounting is ceiling or wall for the matching Bosch orientations and floor
        /// otherwise. The model is one of the two named fisheye lenses, or AIOD_LC_IVA for any
        /// other lens name.
        /// </summary>
        private void InitBoschDewarper()
        {
            _boschDewarper = _provider.GetDewarper();
            E_AIOD_DewarpingMode mode = E_AIOD_DewarpingMode.AIOD_DM_EPTZ;
            if (_dewarpingOptions.DewarpingType == DewarpingType.BOSCHDUAL)
                mode = E_AIOD_DewarpingMode.AIOD_DM_DUAL_PANORAMA;

            E_AIOD_CameraMounting mounting = E_AIOD_CameraMounting.AIOD_CM_FLOOR;

            if (_dewarpingOptions.DewarpingOrientation == DewarpingOrientation.BoschCeiling)
                mounting = E_AIOD_CameraMounting.AIOD_CM_CEILING;
            else if (_dewarpingOptions.DewarpingOrientation == DewarpingOrientation.BoschWall)
                mounting = E_AIOD_CameraMounting.AIOD_CM_WALL;

            E_AIOD_CameraModel model = E_AIOD_CameraModel.AIOD_LC_IVA;
            switch (_dewarpingOptions.DewarpingLense.Name)
            {
                case "Fisheye_7000_180":
                    model = E_AIOD_CameraModel.AIOD_CM_FISHEYE_7000_180;
                    break;
                case "Fisheye_7000_360":
                    model = E_AIOD_CameraModel.AIOD_CM_FISHEYE_7000_360;
                    break;
            }

            // Cleared so that at least one frame runs through the new dewarper, even in
            // pass-through mode.
            _dewarperInitialized = false;
            _boschDewarper.Init(IntPtr.Zero, mode, model, mounting);
        }

        public void Dispose()
        {
            _boschDewarper?.Destroy();
            _boschDewarper?.Dispose();
            _boschDewarper = null;

            if (_input != IntPtr.Zero)
                Marshal.FreeCoTaskMem(_input);
            _input = IntPtr.Zero;

            if (_output != IntPtr.Zero)
                Marshal.FreeCoTaskMem(_output);
            _output = IntPtr.Zero;
        }

        public MediaFrame Dewarp(MediaFrame newMediaFrame, int targetWidth, int targetHeight)
        {
            // A target under 100 in either dimension becomes 100x100; for example, 80x300 becomes
            // 100x100. Each side is then capped at the input size.
            if (targetWidth < 100 || targetHeight < 100)
            {
                targetWidth = 100;
                targetHeight = 100;
            }

            if (targetWidth > newMediaFrame.Width) targetWidth = newMediaFrame.Width;
            if (targetHeight > newMediaFrame.Height) targetHeight = newMediaFrame.Height;

            // Kept for mapping mouse coordinates into the output.
            _targetWidth = targetWidth;
            _targetHeight = targetHeight;

            if (_boschDewarper == null
                || newMediaFrame.Width != _originWidth
                || newMediaFrame.Height != _originHeight)
            {
                DewarpingError = Init(newMediaFrame);
                if (DewarpingError != Error.OK) return newMediaFrame;
            }

            if (_dewarpingOptions.DewarpingPosition != null && !_absoluteStartPositionInitialised)
            {
                _boschDewarper.SetAbsolutePTZ(0,
                    _dewarpingOptions.DewarpingPosition.Pan,
                    _dewarpingOptions.DewarpingPosition.Tilt,
                    _dewarpingOptions.DewarpingPosition.Zoom);
                _internalZoomFactor = _dewarpingOptions.DewarpingPosition.Zoom;
                _absoluteStartPositionInitialised = true;
            }

            // Once the dewarper has processed a frame, pass-through mode skips conversion
            // entirely.
            if (_internalZoomFactor < 1 && _dewarperInitialized)
            {
                //Output stream is the same as input steam
                return newMediaFrame;
            }

            ImageProcessing.RgbToRgba(newMediaFrame.DataArray, newMediaFrame.Width,
                                      newMediaFrame.Height, ref _inputRgba);
            Marshal.Copy(_inputRgba, 0, _input, _inputRgba.Length);

            _boschDewarper.AddFrame(_input, (uint)(newMediaFrame.Width), (uint)(newMediaFrame.Height),
                (uint)newMediaFrame.Width * 4);
            // The output pitch is 4 bytes per pixel, matching the RGBA layout that DewarpedSample
            // copies back.
            bool result = _boschDewarper.Dewarp(_output, (uint)targetWidth, (uint)targetHeight, (uint)targetWidth * 4);

            _dewarperInitialized = true;
            if (_internalZoomFactor < 1)
            {
                //Output stream is the same as input steam
                return newMediaFrame;
            }

            if (result) return DewarpedSample(targetWidth, targetHeight);
            // whatever is wrong here we keep returning original frame 
            return newMediaFrame;
        }

        /// <summary>
        /// Builds a new RGB frame on every call but reuses the RGBA staging array when its size
        /// matches. It copies pitch*height bytes from the unmanaged output, for example 400*4*300 =
        /// 480,000 bytes for a 400x300 target.
        /// </summary>
        private MediaFrame DewarpedSample(int targetWidth, int targetHeight)
        {
            var outwidthLocal = targetWidth;
            var outheightLocal = targetHeight;
            var outpitchLocal = targetWidth * 4;
            var _dewarpedSample = new MediaFrame(new byte[targetWidth * targetHeight * 3], 0, FrameType.Rgb, Error.OK);
            _dewarpedSample.ReferenceByteArray();
            _dewarpedSample.Width = targetWidth;
            _dewarpedSample.Height = targetHeight;
            if (_outputRgba == null || _outputRgba.Length != outpitchLocal * outheightLocal)
                _outputRgba = new byte[outpitchLocal * outheightLocal];
            Marshal.Copy(_output, _outputRgba, 0,
                         outpitchLocal * outheightLocal);
            ImageProcessing.RgbaToRgb(_outputRgba, outwidthLocal,
                                      outheightLocal, ref _dewarpedSample.DataArray);

            _dewarpedSample.FrameData = _dewarpedSample.DataArray;
            return _dewarpedSample;
        }

        /// <summary>
        /// Leaving pass-through sets the factor to 1 and sends a zero-speed zoom event at the last
        /// cursor position, mapped to target pixels. Otherwise the speed is divided by 120 in
        /// integer arithmetic, so 240 becomes 2 and anything under 120 becomes 0. The factor then
        /// becomes the current zoom plus speed/6, for example 1.5 + 2/6 ≈ 1.83.
        /// </summary>
        public void Zoom(int zoomSpeed)
        {
            if (_internalZoomFactor < 1 && zoomSpeed > 0)
            {
                _internalZoomFactor = 1;
                zoomSpeed = 0;
                int x2 = (int)(_targetWidth * (_mousePoint.X / _originWidth));
                int y2 = (int)(_targetHeight * (_mousePoint.Y / _originHeight));
                _boschDewarper.MouseEvent(E_AIOD_MouseEvent.AIOD_ME_ZOOM, x2, y2, zoomSpeed);
                return;
            }
            float fPan = 0;
            float fTilt = 0;
            float fZoom = 0;
            _boschDewarper.GetAbsolutePTZ(0, ref fPan, ref fTilt, ref fZoom);
            zoomSpeed /= 120;
            _internalZoomFactor = fZoom + zoomSpeed / 6f;
            _boschDewarper.MouseEvent(E_AIOD_MouseEvent.AIOD_ME_ZOOM, (int)fPan, (int)fTilt, zoomSpeed);
        }

        /// <summary>
        /// Makes the next Dewarp call reapply the configured start position.
        /// </summary>
        public void HandleAbsolutePosition()
        {
            _absoluteStartPositionInitialised = false;
        }

        /// <summary>
        /// gets the dewarpers position in absolute ptz values
        /// </summary>
        public DewarpingPosition GetDewarpingPosition()
        {
            float fTilt = 0;
            float fZoom = 0;
            float fPan = 0;
            if (_internalZoomFactor < 1)
                fZoom = _internalZoomFactor;
            else
                _boschDewarper.GetAbsolutePTZ(0, ref fPan, ref fTilt, ref fZoom);

            return new DewarpingPosition(fPan, fTilt, fZoom);
        }

        /// <summary>
        /// Scales input-frame coordinates to target pixels: with a 1920-wide input and a 960-wide
        /// target, x = 480 becomes 240.
        /// </summary>
        public void DewarpingMouseDown(int x, int y)
        {
            int x2 = (int)(_targetWidth * (x / (float)_originWidth));
            int y2 = (int)(_targetHeight * (y / (float)_originHeight));
            _boschDewarper.MouseEvent(E_AIOD_MouseEvent.AIOD_ME_MOUSEDOWN, x2, y2, 0);
        }

        public void DewarpingMouseUp(int x, int y)
        {
            int x2 = (int)(_targetWidth * (x / (float)_originWidth));
            int y2 = (int)(_targetHeight * (y / (float)_originHeight));
            _boschDewarper.MouseEvent(E_AIOD_MouseEvent.AIOD_ME_MOUSEUP, x2, y2, 0);
        }

        /// <summary>
        /// The cursor is always recorded for Zoom, but a move event is sent only while the button
        /// is held.
        /// </summary>
        public void DewarpingRelativeMouseMove(bool mouseButton, int x, int y)
        {
            _mousePoint.X = x;
            _mousePoint.Y = y;

            if (mouseButton)
            {
                int x2 = (int)(_targetWidth * (x / (float)_originWidth));
                int y2 = (int)(_targetHeight * (y / (float)_originHeight));
                _boschDewarper.MouseEvent(E_AIOD_MouseEvent.AIOD_ME_MOUSE_MOVE, x2, y2, 0);
            }
        }

        /// <summary>
        /// A positive zoom speed in pass-through sets the factor to 1 and drops the zoom step, but
        /// pan and tilt are still applied. A zero zoom speed in pass-through does nothing. Pan and
        /// tilt change by speed/500000, inverted for CeilingInvers, and zoom changes by speed/1000.
        /// The new zoom becomes the internal factor.
        /// </summary>
        public void DewarpRelativePTZ(int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            if (_internalZoomFactor < 1 && zoomSpeed > 0)
            {
                _internalZoomFactor = 1;
                zoomSpeed = 0;
            }
            if (_internalZoomFactor < 1 && zoomSpeed == 0) return;
            float fTilt = 0;
            float fZoom = 0;
            float fPan = 0;
            _boschDewarper.GetAbsolutePTZ(0, ref fPan, ref fTilt, ref fZoom);

            int orientation = _dewarpingOptions.DewarpingOrientation == DewarpingOrientation.CeilingInvers ? -1 : 1;

            fPan += (panSpeed / 500000f) * orientation;
            fTilt += (tiltSpeed / 500000f) * orientation;
            fZoom += (zoomSpeed) / 1000f;

            _internalZoomFactor = fZoom;
            _boschDewarper.SetAbsolutePTZ(0, fPan, fTilt, fZoom);
        }

    }
}
