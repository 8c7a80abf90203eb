/*
 * Dewarps RGB video frames through a native plugin loaded from a DLL, and steers the plugin's pan,
 * tilt and zoom view from mouse and zoom input. Dewarp reallocates its unmanaged input and output
 * buffers and reloads the plugin whenever the frame size changes. For each frame it converts the
 * input to RGBA, runs the plugin and converts the result back into a reused RGB frame. Relative
 * moves, zoom requests and absolute start positions all read and write pan, tilt and zoom on view
 * 0, with tilt and pan clamped per mounting orientation. A zoom value above 1 is held as a
 * separate zoomed-out state reached through a scroll step, and the position getter reports that
 * state as zoom 2.
 */
using System;
using System.Runtime.InteropServices;
using OnSSIDewarpingWrapper;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.Dewarpers
{
    public class AxisDewarping : IDewarper
    {
        /// <summary>
        /// Dewarp hands out copies of this frame. It starts out carrying a not-initialised error,
        /// so a failure before the first successful dewarp still reports an error.
        /// </summary>
        private MediaFrame _dewarpedSample = new MediaFrame(new Error(ErrorCode.DewarpingSsiPluginNotInitialized));
        private readonly RenderFacadeImpl _renderFacadeInstance;
        private byte[] _inputRgba;
        private byte[] _outputRgba;
        /// <summary>
        /// The unmanaged output buffer. Its byte size is kept in _outputBytes so Dewarp can tell
        /// when a larger target needs a new buffer.
        /// </summary>
        private IntPtr _outputPtr;
        private int _outputBytes;
        private IntPtr _inputPtr;

        /// <summary>
        /// The last input frame. Its size decides whether the next frame needs reinitialisation,
        /// and mouse coordinates are normalised by its width and height.
        /// </summary>
        private MediaFrame _warpedSample;

        private OnSSIDewarping _onSSIDewarping;
        public AxisDewarping(RenderFacadeImpl renderFacadeInstance)
        {
            _renderFacadeInstance = renderFacadeInstance;
        }

        /// <summary>
        /// Replaces any previous plugin instance, loads the DLL relative to the working directory,
        /// applies the orientation and layout codes, and sizes the managed RGBA staging buffer at 4
        /// bytes per pixel. A failed load or any exception yields DewarpingSsiPluginNotFound; only
        /// the exception case is logged.
        /// </summary>
        protected Error InitPlugin(int videowidth, int videoheight)
        {
            try
            {
                _onSSIDewarping?.Dispose();
                _onSSIDewarping = new OnSSIDewarping();
                const string dllPath = @".\AXISDewarpingPlugin.dll";
                if(!_onSSIDewarping.Load(dllPath))               
                    return new Error(ErrorCode.DewarpingSsiPluginNotFound);
                _onSSIDewarping.SetOrientation(GetOrientation());
                _onSSIDewarping.SetLayout(GetOnSsiDewarpingType());

                // Example: 1920x1080 needs 8,294,400 bytes. An existing buffer of exactly that
                // length is reused.
                if (_inputRgba == null || _inputRgba.Length != videowidth * videoheight * 4)
                    _inputRgba = new byte[videowidth * videoheight * 4];
            }
            catch (Exception e)
            {
                Log.Error(nameof(InitPlugin), "Error while loading Plugin. Exception : " + e);
                return new Error(ErrorCode.DewarpingSsiPluginNotFound);
            }
            return Error.OK;
        }

        /// <summary>
        /// Layout code passed to the plugin: 1 for AXISCARD and -1 for any other type.
        /// </summary>
        protected virtual int GetOnSsiDewarpingType()
        {
            if (_renderFacadeInstance.DewarpingOptions.DewarpingType == DewarpingType.AXISCARD)
                return 1;
            return -1;
        }

        /// <summary>
        /// Maps the configured orientation to the plugin's code: WallFront 1, CeilingMounted 0,
        /// WallInvers 2, and anything else -1. LimitTilt and LimitPan branch on the same three
        /// orientations.
        /// </summary>
        protected virtual int GetOrientation()
        {
            if (_renderFacadeInstance.DewarpingOptions.DewarpingOrientation == DewarpingOrientation.WallFront)
                return 1;
            if (_renderFacadeInstance.DewarpingOptions.DewarpingOrientation == DewarpingOrientation.CeilingMounted)
                return 0;
            if (_renderFacadeInstance.DewarpingOptions.DewarpingOrientation == DewarpingOrientation.WallInvers)
                return 2;
            return -1;
        }

        /// <summary>
        /// Frees the plugin and both unmanaged buffers and zeroes the pointers, so a repeated call
        /// frees nothing twice. A later Dewarp sees the null plugin and reinitialises.
        /// </summary>
        public void Dispose()
        {
            _onSSIDewarping?.Dispose();
            _onSSIDewarping = null;

            if (_inputPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(_inputPtr);
            _inputPtr = IntPtr.Zero;

            if (_outputPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(_outputPtr);
            _outputPtr = IntPtr.Zero;
        }

        /// <summary>
        /// Errors are reported through each returned frame's Result, and this property always
        /// reports OK.
        /// </summary>
        public Error DewarpingError => Error.OK;
       
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AxisDewarping));
        /// <summary>
        /// Set once the configured start position has been applied. HandleAbsolutePosition clears
        /// it so the next frame applies the position again.
        /// </summary>
        private bool _absoluteStartPositionInitialised;

        /// <summary>
        /// Returns a copy of the dewarped frame, sized as the plugin reports it. On failure it
        /// returns a frame carrying the error or a copy of the input. The first frame, a size
        /// change or a missing plugin triggers reallocation of both unmanaged buffers, a plugin
        /// reload and a full zoom-out.
        /// </summary>
        public unsafe MediaFrame Dewarp(MediaFrame newMediaFrame, int targetWidth, int targetHeight)
        {
            if (_warpedSample.Width != newMediaFrame.Width || _warpedSample.Height != newMediaFrame.Height
                || _onSSIDewarping == null || _inputRgba == null ||
                _inputRgba.Length != newMediaFrame.Width * newMediaFrame.Height * 4)
            {
                if (_inputPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(_inputPtr);

                // The input buffer is sized from the input frame; the output buffer holds the
                // larger of the input and target pixel counts.
                _inputPtr = Marshal.AllocHGlobal(newMediaFrame.Width * newMediaFrame.Height * 4);

                if (_outputPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(_outputPtr);

                // Example: a 1920x1080 input with a 1280x720 target gives max(2,073,600, 921,600)
                // * 4 = 8,294,400 bytes.
                _outputBytes = Math.Max(newMediaFrame.Width * newMediaFrame.Height, targetWidth * targetHeight) * 4;
                _outputPtr = Marshal.AllocHGlobal(_outputBytes);

                var error = InitPlugin(newMediaFrame.Width, newMediaFrame.Height);

                if (error != Error.OK)
                {
                    _dewarpedSample.Result = error;
                    return _dewarpedSample.GetCopy();
                }
                // A freshly loaded plugin starts in the zoomed-out state.
                ZoomOutCompletely();
            }
            // This line is reached only when initialisation succeeded or was not needed. An init
            // failure returns earlier and leaves the previous frame in place.
            _warpedSample = newMediaFrame;

            // Grows the output buffer when the target needs more than the buffer holds, for
            // example when the target was enlarged while the input size stayed the same.
            if (targetWidth * targetHeight * 4 > _outputBytes)
            {
                if (_outputPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(_outputPtr);
                _outputBytes = targetWidth * targetHeight * 4;
                _outputPtr = Marshal.AllocHGlobal(_outputBytes);
            }

            try
            {
                // The plugin is fed 4 bytes per pixel, so the RGB input is widened to RGBA and
                // copied into unmanaged memory.
                ImageProcessing.RgbToRgba(_warpedSample.DataArray, _warpedSample.Width,
                                          _warpedSample.Height, ref _inputRgba);
                Marshal.Copy(_inputRgba, 0, _inputPtr, _inputRgba.Length);
                if (_renderFacadeInstance.DewarpingOptions.DewarpingPosition != null && !_absoluteStartPositionInitialised)
                {
                    SetAbolutePTZ(_renderFacadeInstance.DewarpingOptions.DewarpingPosition.Pan,
                                 _renderFacadeInstance.DewarpingOptions.DewarpingPosition.Tilt,
                                 _renderFacadeInstance.DewarpingOptions.DewarpingPosition.Zoom);
                    _absoluteStartPositionInitialised = true;
                }
                // A non-zero result rejects the frame before dewarping. The result is logged and
                // the error is returned on the current dewarped frame.
                int result = _onSSIDewarping.CheckFrame(_inputPtr.ToPointer(), 4, _warpedSample.Width,
                                                        _warpedSample.Height);
                if (result != 0)
                {
                    Log.Error("DoDewarping",
                              " Checking Dewarping Frame for " + this + " result: " + result);
                    _dewarpedSample.Result = new Error(ErrorCode.DewarpingSsiPluginCheckFailed);
                    return _dewarpedSample.GetCopy();
                }

                // Output width, height and pitch are passed by pointer and read back after the
                // call, and those read-back values size the result.
                int inputpitchLocal = _warpedSample.Width * 4;
                int outwidthLocal = targetWidth;
                int outheightLocal = targetHeight;
                int outpitchLocal = targetWidth * 4;

                int* pOutwidth = &outwidthLocal;
                int* pOutheight = &outheightLocal;
                int* pOutpitch = &outpitchLocal;

                var dewarpResult = _onSSIDewarping.DewarpFrame(_inputPtr.ToPointer(), 4,
                            _warpedSample.Width, _warpedSample.Height, inputpitchLocal, _outputPtr.ToPointer(),
                            pOutwidth, pOutheight, pOutpitch);

                // Negative results are failures; zero and positive results count as success.
                if (dewarpResult >= 0)
                {
                    // The RGB result frame is reused while the output size stays the same.
                    // Otherwise it is reallocated at 3 bytes per pixel.
                    if (_dewarpedSample.Width != outwidthLocal
                        || _dewarpedSample.Height != outheightLocal)
                    {
                        _dewarpedSample = new MediaFrame(
                            new byte[outwidthLocal * outheightLocal * 3], 0, FrameType.Rgb, Error.OK);
                        _dewarpedSample.ReferenceByteArray();
                        _dewarpedSample.Width = outwidthLocal;
                        _dewarpedSample.Height = outheightLocal;
                    }
                    // The staging copy of the plugin output is pitch times height bytes. With a
                    // pitch of 1280*4 and a height of 720 that is 3,686,400 bytes.
                    if (_outputRgba == null || _outputRgba.Length != outpitchLocal * outheightLocal)
                        _outputRgba = new byte[outpitchLocal * outheightLocal];

                    Marshal.Copy(_outputPtr, _outputRgba, 0,
                                 outpitchLocal * outheightLocal);
                    ImageProcessing.RgbaToRgb(_outputRgba, outwidthLocal,
                                              outheightLocal, ref _dewarpedSample.DataArray);

                    _dewarpedSample.FrameData = _dewarpedSample.DataArray;
                }
                else
                {
                    Log.Error("DoDewarping",
                              " Error Dewarping Frame for " + this + " result: " + dewarpResult);
                    _dewarpedSample.Result = new Error(ErrorCode.DewarpingSsiPluginDewarpFailed);
                    _dewarpedSample = _warpedSample.GetCopy();
                }
            }
            catch (Exception e)
            {
                // Any exception while converting, checking or dewarping is logged, and a copy of
                // the input frame becomes the result.
                Log.Info("DoDewarping", "Exception: " + e);
                _dewarpedSample.Result = new Error(ErrorCode.DewarpingSsiPluginDewarpException);
                _dewarpedSample = _warpedSample.GetCopy();
            }

            return _dewarpedSample.GetCopy();
        }

        /// <summary>
        /// Changes only the zoom term; DewarpRelativePTZ does the scaling.
        /// </summary>
        public void Zoom(int zoomSpeed)
        {
            DewarpRelativePTZ(0, 0, zoomSpeed);
        }

        /// <summary>
        /// Makes the next Dewarp call reapply the configured start position.
        /// </summary>
        public void HandleAbsolutePosition()
        {
            _absoluteStartPositionInitialised = false;
        }

        /// <summary>
        /// Turns a drag into a relative pan and tilt. The cursor is normalised by the frame size,
        /// differenced against the last remembered position, and scaled by the current zoom value
        /// times 1,000,000. Example: moving 1% of the width at zoom 1 gives -10,000, which
        /// DewarpRelativePTZ turns into a pan change of -1. The horizontal sign is inverted and the
        /// vertical is not. While zoomed out, the reported zoom of 2 doubles the step.
        /// </summary>
        public void DewarpingRelativeMouseMove(bool mouseButton, int x, int y)
        {
            if (!mouseButton)
                return;

            if (!_renderFacadeInstance.DewarpingOptions.Enabled)
                return;

            float currentMvRelativeX = (float)x / (float)(_warpedSample.Width) - _lastMousePositionX;
            float currentMvRelativeY = (float)y / (float)(_warpedSample.Height) - _lastMousePositionY;

            // The position is remembered before moving so the next event measures from here.
            RememberRelativeMousePosition(x,y);

            float scalingFactor = GetDewarpingPosition().Zoom * 1000000f;

            DewarpRelativePTZ((int)-(currentMvRelativeX * scalingFactor),
                              (int)(currentMvRelativeY * scalingFactor), 0);
        }

        /// <summary>
        /// gets the dewarpers position in absolute ptz values
        /// </summary>
        public unsafe DewarpingPosition GetDewarpingPosition()
        {
            float* fPan = null;
            float* fTilt = null;
            float* fZoom = null;

            float fPanv = 0;
            float fTiltv = 0;
            float fZoomv = 0;

            fPan = &fPanv;
            fTilt = &fTiltv;
            fZoom = &fZoomv;

            int viewid = 0;

            _onSSIDewarping.GetPanTiltZoom(fPan, fTilt, fZoom, viewid);

            if (_zoomedOutCompletely)
            {
                fZoomv = 2f;
            }
            return new DewarpingPosition(fPanv, fTiltv, fZoomv);
        }

        /// <summary>
        /// Every mouse-down reaches the plugin. The drag start is recorded only when dewarping is
        /// enabled, the same condition DewarpingRelativeMouseMove checks.
        /// </summary>
        public void DewarpingMouseDown(int x, int y)
        {
            _onSSIDewarping.HandleMouseDown(x,y);
            if (_renderFacadeInstance.DewarpingOptions.Enabled)
                RememberRelativeMousePosition(x,y);
        }

        private void RememberRelativeMousePosition(int x, int y)
        {
            _lastMousePositionX = (float)x / (float)(_warpedSample.Width);
            _lastMousePositionY = (float)y / (float)(_warpedSample.Height);
        }

        public void DewarpingMouseUp(int x, int y)
        {
        }

        /// <summary>
        /// Adds x/10000 to pan and y/10000 to tilt, subtracts z/10000 from zoom, then clamps the
        /// values and applies them to view 0. Crossing zoom 1 in either direction instead switches
        /// the zoomed-out state and drops that step's pan and tilt. Example: zoom 0.95 with z =
        /// -1000 gives 1.05, which enters the zoomed-out state.
        /// </summary>
        public unsafe void DewarpRelativePTZ(int x, int y, int z)
        {
            float pan;
            float tilt;
            float zoom;

            float* fPan = &pan;
            float* fTilt = &tilt;
            float* fZoom = &zoom;

            _onSSIDewarping.GetPanTiltZoom(fPan, fTilt, fZoom, 0);
            pan += x / 10000f;
            tilt += y / 10000f;
            zoom -= z / 10000f;

            if (!_zoomedOutCompletely && zoom > 1f)
            {
                ZoomOutCompletely();
                return;
            }
            if (_zoomedOutCompletely && zoom < 1f)
            {
                CancelZoomOutCompletely();
                return;
            }

            // Tilt is clamped before pan, and both are clamped against the new zoom value.
            tilt = LimitTilt(zoom, tilt);
            pan = LimitPan(zoom, pan);

            _onSSIDewarping.SetPanTiltZoom(pan, tilt, zoom, 0, false);
        }

        /// <summary>
        /// True while the plugin is held in the zoomed-out state reached by scrolling past zoom 1.
        /// </summary>
        private bool _zoomedOutCompletely;
        private float _lastMousePositionX;
        private float _lastMousePositionY;

        /// <summary>
        /// A zoom of 1 or less leaves the zoomed-out state before the position is applied. A zoom
        /// above 1 is applied first and then turned into the zoomed-out state, which resets zoom to
        /// 1 and scrolls once.
        /// </summary>
        private void SetAbolutePTZ(float pan, float tilt, float zoom)
        {
            if (zoom <= 1)
            {
                CancelZoomOutCompletely();
            }
            if (_zoomedOutCompletely)
            {
                _onSSIDewarping.SetPanTiltZoom(pan, tilt, zoom, 0, false);
            }
            else
            {
                _onSSIDewarping.SetPanTiltZoom(pan, tilt, zoom, 0, false);
            }
            if (zoom > 1)
            {
                ZoomOutCompletely();    
            }
        }

        /// <summary>
        /// Sets zoom to 1 first so the scroll step always starts from the same level.
        /// CancelZoomOutCompletely does the same with the opposite scroll direction.
        /// </summary>
        private void ZoomOutCompletely()
        {
            SetZoomLevel1();
            _onSSIDewarping.HandleMouseScroll(-1);
            _zoomedOutCompletely = true;
        }

        private void CancelZoomOutCompletely()
        {
            SetZoomLevel1();
            _onSSIDewarping.HandleMouseScroll(1);
            _zoomedOutCompletely = false;
        }

        /// <summary>
        /// Keeps the current pan and tilt while forcing zoom to 1. Pan and tilt are clamped against
        /// the zoom read before the change.
        /// </summary>
        private unsafe void SetZoomLevel1()
        {
            float pan;
            float tilt;
            float zoom;

            float* fPan = &pan;
            float* fTilt = &tilt;
            float* fZoom = &zoom;

            _onSSIDewarping.GetPanTiltZoom(fPan, fTilt, fZoom, 0);

            tilt = LimitTilt(zoom, tilt);
            pan = LimitPan(zoom, pan);
            _onSSIDewarping.SetPanTiltZoom(pan, tilt, 1, 0, false); 
        }

        /// <summary>
        /// The tilt limit moves linearly with zoom. At zoom 1 the border is 8 + 43.67 * 0.978 ≈
        /// 50.71, so WallInvers keeps tilt at or above 50.71 and WallFront keeps it at or below
        /// -50.71. CeilingMounted keeps it within ±(82 - 42.71) ≈ ±39.29. Other orientations pass
        /// through unchanged.
        /// </summary>
        private float LimitTilt(float zoom, float tilt)
        {
            var orientation = _renderFacadeInstance.DewarpingOptions.DewarpingOrientation;
            if (orientation == DewarpingOrientation.WallInvers)
            {
                float borderY = 8f + 43.67f * (zoom - 0.022f);
                tilt = Math.Max(borderY, tilt);
            }
            else if (orientation == DewarpingOrientation.WallFront)
            {
                float borderY = 8f + 43.67f * (zoom - 0.022f);
                tilt = Math.Min(-borderY, tilt);
            }
            else if (orientation == DewarpingOrientation.CeilingMounted)
            {
                float borderY = 82f - 43.67f * (zoom - 0.022f);
                tilt = Math.Min(borderY, tilt);
                tilt = Math.Max(-borderY, tilt);
            }
            return tilt;
        }

        /// <summary>
        /// Only CeilingMounted limits pan, to ±(80 - 49.07 * (zoom - 0.022)), which is about ±32.01
        /// at zoom 1.
        /// </summary>
        private float LimitPan(float zoom, float pan)
        {
            if (_renderFacadeInstance.DewarpingOptions.DewarpingOrientation == DewarpingOrientation.CeilingMounted)
            {
                float borderX = 80f - 49.07f * (zoom - 0.022f);

                pan = Math.Min(borderX, pan);
                pan = Math.Max(-borderX, pan);
            }

            return pan;
        }

    }
}
