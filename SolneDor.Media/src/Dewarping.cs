/*
 * Dewarps decoded fisheye video frames through one of three paths: the GrandEye SDK view in
 * GEISDKLib, a VivotekDewarping instance, or an IDewarper chosen from the render facade's
 * dewarping options. DewarpingSetImageData stores each input frame, runs DoDewarping under
 * _dewarpingLock and returns a copy of the output, or of the input until an output exists. Mouse,
 * wheel and relative PTZ input runs on tasks that take the same lock, moves the active view and
 * then calls TriggerReDewarping. That call makes a background thread push a small redraw frame
 * into the render facade, so the moved view is rendered without waiting for live video. Dispose
 * sets flags that make later frames pass through unchanged and stop the redraw thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using GEISDKLib;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.Dewarpers;

namespace SolneDor.Media
{
    public class Dewarping : IDisposable
    {
        /// <summary>
        /// Last input frame, stored by DewarpingSetImageData; the redraw thread reads its timestamp
        /// and the input handlers use its size for coordinate scaling.
        /// </summary>
        private MediaFrame _warpedSample;
        /// <summary>
        /// Output of the active path; DoDewarping writes it and DewarpingSetImageData copies it,
        /// falling back to the input while its Result is still null.
        /// </summary>
        private MediaFrame _dewarpedSample;
        private bool _firstDoDewarpingCalled;

        /// <summary>
        /// Created on the first TriggerReDewarping call; _triggerNewDewarping acts as a 0/1 flag
        /// switched with Interlocked, and Dispose sets _abortDewarpingThread to end its loop.
        /// </summary>
        private Thread _dewarpingThread;
        private int _triggerNewDewarping;
        private bool _abortDewarpingThread;

        /// <summary>
        /// A non-null _geViewInterface marks the GrandEye path for every input handler, which tests
        /// it before the Vivotek and generic dewarpers.
        /// </summary>
        private IGEIAPI _geApiInterface;
        private IGEIView _geViewInterface;

        /// <summary>
        /// Generic dewarper, built once by GetDewarper on the first frame that reaches the generic
        /// path and kept from then on.
        /// </summary>
        private IDewarper _dewarper;

        private VivotekDewarping _vivotekDewarper;

        /// <summary>
        /// Window size from SetTargetWindowSize, used by DoDewarping as the target when a concrete
        /// renderer exists and as the last fallback otherwise.
        /// </summary>
        private int _targetWidth;
        private int _targetHeight;

        /// <summary>
        /// View type last applied to the GrandEye view; DoGrandEyeDewarping compares it with the
        /// options to notice a type change.
        /// </summary>
        private uint _dewarpingMode;

        private bool _disposing;

        /// <summary>
        /// Whether the configured start position has been applied; SetAbsoluteDewarpingPosition
        /// clears it so the Vivotek or GrandEye path applies a new position on the next frame.
        /// </summary>
        private bool _absoluteStartPositionInitialized;

        private readonly RenderFacadeImpl _renderFacadeInstance;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Dewarping));

        private readonly object _dewarpingLock = new object();

        /// <summary>
        /// Limits GrandEye rendering to at most one RenderFrame call per 100 ms.
        /// </summary>
        private DateTime _lastDewarpingPTZ = DateTime.Now;

        /// <summary>
        /// Static, so the one-per-second GC limit in DewarpingGcCollect is shared by every
        /// instance.
        /// </summary>
        private static DateTime LastGcCollect = DateTime.Now;

        /// <summary>
        /// Time of the last input frame; input handlers skip the redraw trigger when a live frame
        /// arrived recently (1 s on the Vivotek path, 80 ms for mouse moves on the generic path).
        /// </summary>
        private DateTime _previousDewarpingSetImageData = DateTime.Now;


        public Dewarping(RenderFacadeImpl renderFacadeInstance)
        {
            _renderFacadeInstance = renderFacadeInstance;
        }

 
        /// <summary>
        /// Checks the cases in order, so a Bosch camera configured with Dewarping4,
        /// FourPerspectives or SinglePanorama still gets ImmerVisionDewarping. Returns null only
        /// when no options exist; any other unmatched setup gets a NothingDewarper.
        /// </summary>
        private IDewarper GetDewarper()
        {
            if (DewarpingOptions == null)
            {
                return null;
            }

            bool useImmerVision = (DewarpingOptions.DewarpingType == DewarpingType.Dewarping4 ||
                                   DewarpingOptions.DewarpingType == DewarpingType.FourPerspectives ||
                                   DewarpingOptions.DewarpingType == DewarpingType.SinglePanorama);

            // When running as a service without a main window, Dewarping24 skips Axis and falls
            // through to the Bosch or NothingDewarper case.
            bool useAxisDewarping = DewarpingOptions.DewarpingType == DewarpingType.Dewarping24 &&
                                    (!_renderFacadeInstance.VideoGraphSetupData.InitAsService || DelegateUtils.MainWindow != null);
            bool useBoschDewarping = DewarpingOptions.Manufacturer == "Bosch/VCS";

            if (useImmerVision)
            {
                return new ImmerVisionDewarping(_renderFacadeInstance);
            }
            if (useAxisDewarping)
            {
                return new AxisDewarping(_renderFacadeInstance);
            }
            if (useBoschDewarping)
            {
                return new BoschDewarping(new BoschAioProvider(), DewarpingOptions);
            }
            return new NothingDewarper(_renderFacadeInstance);
        }

        /// <summary>
        /// Reports only the generic dewarper's error, so it is OK while dewarping is disabled or
        /// while the GrandEye or Vivotek path is in use.
        /// </summary>
        public Error DewarpingError
        {
            get
            {
                if (DewarpingOptions.Enabled && _dewarper != null)
                {
                    return _dewarper.DewarpingError;
                }

                return Error.OK;
            }
        }


        /// <summary>
        /// Takes the dewarping lock, so it waits for a running dewarp or input handler. The redraw
        /// thread notices the abort flag within about 50 ms, and an exception from the generic
        /// dewarper's Dispose is logged instead of thrown.
        /// </summary>
        public void Dispose()
        {
            lock (_dewarpingLock)
            {
                _disposing = true;

                _abortDewarpingThread = true;

                if (_vivotekDewarper != null)
                {
                    _vivotekDewarper.Dispose();
                    _vivotekDewarper = null;
                }

                try
                {
                    _dewarper?.Dispose();
                }
                catch (Exception e)
                {
                    Log.Warn("Dispose", e.GetType().Name + " disposing dewarper: " + e.Message + " " + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Main per-frame entry. It returns GetCopy of the output rather than the working frame
        /// that the next call overwrites, and sets the copy's timestamp and transaction id from
        /// this input.
        /// </summary>
        public MediaFrame DewarpingSetImageData(MediaFrame decodedImage)
        {
            lock (_dewarpingLock)
            {
                // Recorded before dewarping so input handlers can tell that live frames are
                // arriving and a separate redraw is not needed.
                _previousDewarpingSetImageData = DateTime.Now;
                _warpedSample = decodedImage;
                DoDewarping();
                // Until a dewarper has produced an output frame (e.g. a Vivotek camera whose mode
                // is not known), the input is passed on, as while disposing.
                MediaFrame returnValue = (_dewarpedSample.Result != null ? _dewarpedSample : _warpedSample).GetCopy();
                returnValue.TimeStamp = decodedImage.TimeStamp;
                returnValue.TransactionID = decodedImage.TransactionID;
                return returnValue;
            }
        }

 

        /// <summary>
        /// Read live from the render facade on every access, so option changes take effect on the
        /// next frame; it can be null, which GetDewarper and the camera checks handle.
        /// </summary>
        private VsDewarping DewarpingOptions => _renderFacadeInstance.DewarpingOptions;


        /// <summary>
        /// Forces a collection at most once per 1000 ms across all instances; it is called only
        /// after a GrandEye render.
        /// </summary>
        private static void DewarpingGcCollect()
        {
            DateTime now = DateTime.Now;
            if (now - LastGcCollect > new TimeSpan(0, 0, 0, 0, 1000))
            {
                LastGcCollect = now;
                GC.Collect();
            }
        }


        /// <summary>
        /// Grandeye cameras with Dewarping4 or SinglePanorama land here and not in
        /// ImmerVisionDewarping, because DoDewarping tests this before creating a generic dewarper.
        /// </summary>
        private bool IsGrandEyeCamera()
        {
            if (DewarpingOptions == null)
            {
                return false;
            }

            return DewarpingOptions.Manufacturer == "Grandeye" &&
                   (DewarpingOptions.DewarpingType == DewarpingType.ImageCorrection ||
                    DewarpingOptions.DewarpingType == DewarpingType.Dewarping4 ||
                    DewarpingOptions.DewarpingType == DewarpingType.ImageCorrectionReal ||
                    DewarpingOptions.DewarpingType == DewarpingType.RawImage ||
                    DewarpingOptions.DewarpingType == DewarpingType.SinglePanorama);
        }

        /// <summary>
        /// Only these three fisheye types route to the Vivotek path; a Vivotek camera with any
        /// other type goes to the generic dewarper.
        /// </summary>
        private bool IsVivotekFisheyeCamera()
        {
            if (DewarpingOptions == null)
            {
                return false;
            }

            return DewarpingOptions.Manufacturer == "Vivotek" && (
                DewarpingOptions.DewarpingType == DewarpingType.FisheyeCeilingDualViewPanorama ||
                DewarpingOptions.DewarpingType == DewarpingType.FisheyeCeilingFullViewPanorama ||
                DewarpingOptions.DewarpingType == DewarpingType.FisheyeCeilingRectangular);
        }

        /// <summary>
        /// Does nothing while options are missing or disabled. Several triggers before the thread's
        /// next poll collapse into a single redraw frame, because the flag is only set to 1.
        /// </summary>
        public void TriggerReDewarping()
        {
            if (DewarpingOptions != null && DewarpingOptions.Enabled)
            {
                if (_dewarpingThread == null)
                {
                    _dewarpingThread = new Thread(ReDewarpingThreadLoop)
                    {
                        IsBackground = true,
                        Name = "DewarpingThread"
                    };
                    _dewarpingThread.Start();
                }

                Interlocked.Exchange(ref _triggerNewDewarping, 1);
            }
        }

        /// <summary>
        /// Polls every 50 ms, so a redraw follows a trigger within roughly that delay.
        /// CompareExchange resets the flag before the frame is pushed, so a trigger that arrives
        /// during the push is handled on the next pass.
        /// </summary>
        private void ReDewarpingThreadLoop()
        {
            while (!_abortDewarpingThread)
            {
                if (Interlocked.CompareExchange(ref _triggerNewDewarping, 0, 1) == 1)
                {
                    // Placeholder frame of two bytes, marked VideoDewarpFrameRedraw and sized like
                    // the source video, that makes the pipeline render the current view again.
                    var frame = new MediaFrame
                    {
                        Continue = true,
                        MediaCodec = _renderFacadeInstance.VideoGraphSetupData.VideoCodec,
                        FrameData = new byte[2],
                        Width = _renderFacadeInstance.VideoGraphSetupData.SampleWidth,
                        Height = _renderFacadeInstance.VideoGraphSetupData.SampleHeight,
                        FrameType = FrameType.VideoDewarpFrameRedraw,
                        MediaFrameHeaderParsed = true,
                        PrivacyMask = _renderFacadeInstance.PrivacyMask,
                        TimeStamp = _warpedSample.TimeStamp
                    };

                    // Wraps the same two-byte array that FrameData holds.
                    frame.MediaFrameDataArraySegment =
                        new ArraySegment<byte>((byte[])frame.FrameData);

                    _renderFacadeInstance.OnNewMediaFrame(frame);
                }

                Thread.Sleep(50);
            }
        }


        /// <summary>
        /// Picks the destination size, starting from the input size. With a view model whose
        /// concrete renderer exists, the window size is used. Without a view model, the resize
        /// target format is used (except for AVI files), then the transcoding maximum, then any
        /// stored window size. Example: a 1920x1920 input with no view model and a 640x480 resize
        /// target gives 640x480, which GetNewSize then adjusts.
        /// </summary>
        private void DoDewarping()
        {
            if (!_firstDoDewarpingCalled)
            {
                _firstDoDewarpingCalled = true;
                Log.Info("Dewarping", "Do Dewarping for Camera: " + _renderFacadeInstance.VideoGraphSetupData.CamName);
            }

            int targetWidth = _warpedSample.Width;
            int targetHeight = _warpedSample.Height;
            if (_renderFacadeInstance != null)
            {
                // A view model whose concrete renderer is missing keeps the input size; the
                // fallbacks below are skipped.
                if (_renderFacadeInstance.RenderWindowViewModel != null) //avoid has RenderWindowViewModel but NULL as value
                {
                    if (_renderFacadeInstance.RenderWindowViewModel.ConcreteRendererNotNull())
                    {
                        targetHeight = _targetHeight;
                        targetWidth = _targetWidth;
                    }
                }
                else if (_renderFacadeInstance.VideoGraphSetupData.VideoDestination != VideoDestination.AVIFile &&
                         _renderFacadeInstance.VideoGraphSetupData.TargetFormat.Resize)
                {
                    targetWidth = _renderFacadeInstance.VideoGraphSetupData.TargetFormat.Width;
                    targetHeight = _renderFacadeInstance.VideoGraphSetupData.TargetFormat.Height;
                }
                else if(_renderFacadeInstance.VideoGraphSetupData.TransCodingConfig != null)
                {
                    targetWidth = _renderFacadeInstance.VideoGraphSetupData.TransCodingConfig.MaxWidth;
                    targetHeight = _renderFacadeInstance.VideoGraphSetupData.TransCodingConfig.MaxHeight;
                }
                else if (_targetWidth != 0 || _targetHeight != 0)
                {
                    //Error case.
                    targetHeight = _targetHeight;
                    targetWidth = _targetWidth;
                }
            }
            else if (_targetWidth != 0 || _targetHeight != 0)
            {
                //Error case.
                targetHeight = _targetHeight;
                targetWidth = _targetWidth;
            }


            DoDewarping(_warpedSample.Width, _warpedSample.Height, targetWidth, targetHeight);
        }

        /// <summary>
        /// Only Bosch lets GetNewSize use a custom aspect ratio.
        /// </summary>
        private bool CustomAspectRatioSupported => DewarpingOptions.Manufacturer == "Bosch/VCS";

        /// <summary>
        /// The lock is re-entrant, so taking it again while DewarpingSetImageData already holds it
        /// is fine. Any exception is logged and swallowed, so the previous output stays in place
        /// and the caller still returns a frame.
        /// </summary>
        private void DoDewarping(int videoWidth, int videoHeight, int destinationWidth, int destinationHeight)
        {
            lock (_dewarpingLock)
            {
                // After Dispose the input becomes the output, so frames pass through untouched.
                if (_disposing)
                {
                    _dewarpedSample = _warpedSample;
                    return;
                }

                Size newSize = DewarpingHelper.GetNewSize(new Size(videoWidth, videoHeight),
                    new Size(destinationWidth, destinationHeight), CustomAspectRatioSupported);
                try
                {
                    if (IsGrandEyeCamera())
                    {
                        DoGrandEyeDewarping(videoWidth, videoHeight, newSize.Width, newSize.Height);
                    }
                    else if (IsVivotekFisheyeCamera())
                    {
                        DoVivotekDewarping(videoWidth, videoHeight, newSize.Width, newSize.Height);

                    }
                    else
                    {
                        if (_dewarper == null)
                        {
                            _dewarper = GetDewarper();

                            // A new generic dewarper is told once to apply the configured absolute
                            // position; later changes come from SetAbsoluteDewarpingPosition.
                            if (_dewarper != null && !_absoluteStartPositionInitialized)
                            {
                                _dewarper.HandleAbsolutePosition();
                                _absoluteStartPositionInitialized = true;
                            }
                        }

                        if (_dewarper != null)
                        {
                            _dewarpedSample = _dewarper.Dewarp(_warpedSample, newSize.Width, newSize.Height);
                        }
                    }

                    // Before any dewarper produced a sample this only marks the empty frame, which
                    // DewarpingSetImageData then replaces by the input.
                    _dewarpedSample.TransactionID = _warpedSample.TransactionID;
                }
                catch (Exception exception)
                {
                    Log.Error("DoDewarping",
                        "Dewarping failed: " + exception + "\nCamera type : " + DewarpingOptions.Manufacturer);
                }
            }
        }

        /// <summary>
        /// Maps the configured orientation and type to Vivotek modes. If either one is unknown, it
        /// logs and leaves the output as it was, and on the first frames that is still empty, so
        /// the input is passed on. The dewarper is built once with the first frame's size and
        /// mount; later, only the dewarp type reaches it, through UpdateWarpedImage.
        /// </summary>
        private void DoVivotekDewarping(int videoWith, int videoHeight, int newWidth, int newHeight)
        {
            VivotekDewarping.FisheyeMountType mountType = VivotekDewarping.FisheyeMountType.FE_MOUNT_WALL;
            VivotekDewarping.FisheyeDewarpType dewarpType = VivotekDewarping.FisheyeDewarpType.FE_DEWARP_RECTILINEAR;
            bool unknownMode = false;
            switch (DewarpingOptions.DewarpingOrientation)
            {
                case DewarpingOrientation.FisheyeWall:
                    mountType = VivotekDewarping.FisheyeMountType.FE_MOUNT_WALL;
                    break;
                case DewarpingOrientation.FisheyeFloor:
                    mountType = VivotekDewarping.FisheyeMountType.FE_MOUNT_FLOOR;
                    break;
                case DewarpingOrientation.FisheyeCeiling:
                    mountType = VivotekDewarping.FisheyeMountType.FE_MOUNT_CEILING;
                    break;
                default:
                    unknownMode = true;
                    break;
            }

            switch (DewarpingOptions.DewarpingType)
            {
                case DewarpingType.FisheyeCeilingRectangular:
                    dewarpType = VivotekDewarping.FisheyeDewarpType.FE_DEWARP_RECTILINEAR;
                    break;
                case DewarpingType.FisheyeCeilingFullViewPanorama:
                    dewarpType = VivotekDewarping.FisheyeDewarpType.FE_DEWARP_FULLVIEWPANORAMA;
                    break;
                case DewarpingType.FisheyeCeilingDualViewPanorama:
                    dewarpType = VivotekDewarping.FisheyeDewarpType.FE_DEWARP_DUALVIEWPANORAMA;
                    break;
                default:
                    unknownMode = true;
                    break;
            }

            if (unknownMode)
            {
                Log.Error("DoVivotekDewarping", "Unknown Orientation or DewarpType");
                return;
            }


            if (_vivotekDewarper == null)
            {
                _vivotekDewarper = new VivotekDewarping(mountType, dewarpType,
                    videoWith, videoHeight);
            }

            // Applies the configured start position once, or again after
            // SetAbsoluteDewarpingPosition clears the flag.
            if (DewarpingOptions.DewarpingPosition != null && !_absoluteStartPositionInitialized)
            {
                _vivotekDewarper.SetDewarpingPositionAbsolute(DewarpingOptions.DewarpingPosition);
                _absoluteStartPositionInitialized = true;
            }

            // Reallocates the RGB24 output (three bytes per pixel) when its size changes; 1280x720
            // needs 2,764,800 bytes.
            if (_dewarpedSample.DataArray == null || _dewarpedSample.Width != newWidth || _dewarpedSample.Height != newHeight)
            {
                _dewarpedSample = new MediaFrame(new byte[newWidth * newHeight * 3], 0,
                    FrameType.VideoRGB24Frame, Error.OK);
                _dewarpedSample.ReferenceByteArray();
                _dewarpedSample.Width = newWidth;
                _dewarpedSample.Height = newHeight;
            }

            // The third argument is the input width times four, e.g. 5120 for a 1280-wide input.
            _vivotekDewarper.UpdateWarpedImage(videoWith, videoHeight, videoWith * 4, _warpedSample.DataArray,
                _dewarpedSample.Width, _dewarpedSample.Height, dewarpType);

            // The output array goes by ref, so the Vivotek dewarper may fill it or replace it.
            _vivotekDewarper.UpdateDewarpedImage(ref _dewarpedSample.DataArray, _dewarpedSample.Width,
                _dewarpedSample.Height);
        }

        /// <summary>
        /// Lazily creates the SDK API, an RGB24 output and the view. It switches the view type when
        /// the options change, limits zoom to 20..180 and limits pan and tilt according to the wall
        /// angle. Rendering into the output happens at most every 100 ms; between renders, callers
        /// get the previous image.
        /// </summary>
        private void DoGrandEyeDewarping(int videoWidth, int videoHeight,
            int newWidth, int newHeight)
        {
            float pan = 0.0f;
            float tilt = 0.0f;
            float zoom = 0.0f;

            if (_geApiInterface == null)
            {
                _geApiInterface = new GEIAPIClass();
                // Created only together with the API; later size changes are handled by the length
                // check below.
                _dewarpedSample = new MediaFrame(new byte[newWidth * newHeight * 3], 0,
                    FrameType.VideoRGB24Frame, Error.OK);
                _dewarpedSample.Width = newWidth;
                _dewarpedSample.Height = newHeight;
            }

            InitializeGrandeyeViewInterface();

            if (_dewarpingMode != (uint)DewarpingOptions.DewarpingType)
            {
                // When switching to SinglePanorama, pan and tilt are kept and zoom is set to 180
                // before the new view type applies.
                if (DewarpingOptions.DewarpingType == DewarpingType.SinglePanorama)
                {
                    _geViewInterface.GetPTZ(ref pan, ref tilt, ref zoom);
                    _geViewInterface.AbsolutePTZ(pan, tilt, 180.0f);
                }

                _dewarpingMode = (uint)DewarpingOptions.DewarpingType;
                _geViewInterface.SetViewType((int)DewarpingOptions.DewarpingType);
            }

            if (DewarpingOptions.DewarpingPosition != null && !_absoluteStartPositionInitialized)
            {
                _geViewInterface.AbsolutePTZ(DewarpingOptions.DewarpingPosition.Pan,
                    DewarpingOptions.DewarpingPosition.Tilt, DewarpingOptions.DewarpingPosition.Zoom);
                _absoluteStartPositionInitialized = true;
            }


            // Reallocates when the byte length no longer equals newWidth * newHeight * 3.
            if (_dewarpedSample.DataArray == null || (_dewarpedSample.DataArray.Length != newHeight * newWidth * 3))
            {
                _dewarpedSample.FrameData = new byte[newHeight * newWidth * 3];
                _dewarpedSample.ReferenceByteArray();
                _dewarpedSample.Width = newWidth;
                _dewarpedSample.Height = newHeight;
            }

            _geViewInterface.GetPTZ(ref pan, ref tilt, ref zoom);
            // Zoom read from the view is limited to 20..180 and any change is pushed back; a zoom
            // of 10 becomes 20.
            if (zoom < 20.0f)
            {
                zoom = 20.0f;
                _geViewInterface.AbsolutePTZ(pan, tilt, 20.0f);
            }

            if (zoom > 180.0f)
            {
                zoom = 180.0f;
                _geViewInterface.AbsolutePTZ(pan, tilt, 180.0f);
            }


            int wallAngle = 0;
            _geApiInterface.GetWallAngle(ref wallAngle);
            // The wall angle is read back from the API; values other than -90, 0 and 90 skip the
            // pan and tilt limits.
            GEISDKLib.OrientationEnum orientation = (GEISDKLib.OrientationEnum)wallAngle;
            switch ((int)orientation)
            {
                // Tilt stays between maxTilt and 0. With zoom 60, maxTilt = -90 * 120 / 180 = -60,
                // so a tilt of -75 becomes -60 and a tilt of 5 becomes 0.
                case -90:
                {
                    float maxTilt = -90.0f * (180.0f - zoom) / 180.0f;
                    if (tilt > 0.0f)
                    {
                        _geViewInterface.AbsolutePTZ(pan, 0.0f, zoom);
                    }
                    else if (tilt < maxTilt)
                    {
                        _geViewInterface.AbsolutePTZ(pan, maxTilt, zoom);
                    }
                }
                    break;
                // Pan and tilt are both limited to 90 ± (180 - zoom) / 2. With zoom 100 the range
                // is 50..130, so a pan of 140 becomes 130; the view is only updated if something
                // changed.
                case 0:
                {
                    float panoramicRange = (180.0f - zoom) / 2.0f;
                    float maxValue = 90.0f + panoramicRange;
                    float minValue = 90.0f - panoramicRange;
                    bool panTiltZoomChanged = false;
                    
                    if (pan < minValue)
                    {
                        pan = minValue;
                        panTiltZoomChanged = true;
                    }
                    if (pan > maxValue)
                    {
                        pan = maxValue;
                        panTiltZoomChanged = true;
                    }
                    
                    if (tilt < minValue)
                    {
                        tilt = minValue;
                        panTiltZoomChanged = true;
                    }
                    if (tilt > maxValue)
                    {
                        tilt = maxValue;
                        panTiltZoomChanged = true;
                    }

                    if (panTiltZoomChanged)
                    {
                        _geViewInterface.AbsolutePTZ(pan, tilt, zoom);
                    }


                }
                    break;
                // Tilt stays between 0 and 90 * (180 - zoom) / 180; at zoom 180 the upper limit is
                // 0, so tilt is held at 0.
                case 90:
                {
                    float maxTilt = 90.0f * (180.0f - zoom) / 180.0f;
                    if (tilt < 0.0f)
                    {
                        _geViewInterface.AbsolutePTZ(pan, 0.0f, zoom);
                    }
                    else if (tilt > maxTilt)
                    {
                        _geViewInterface.AbsolutePTZ(pan, maxTilt, zoom);
                    }
                }
                    break;
            }


            DateTime now = DateTime.Now;
            if (_dewarpedSample.DataArray != null && _warpedSample.DataArray != null &&
                (now - _lastDewarpingPTZ > new TimeSpan(0, 0, 0, 0, 100)))
            {
                _lastDewarpingPTZ = now;
                // The last RenderFrame argument is 0 in Fluid render mode and 2 otherwise.
                uint bottomLeft = 2;
                if (_renderFacadeInstance.VideoSourceEntity.RenderMode == RenderModeType.Fluid)
                {
                    bottomLeft = 0;
                }

                // Passes refs to the first bytes of the input and output arrays together with
                // their sizes; both arrays were checked for null above.
                _geViewInterface.RenderFrame(ref _warpedSample.DataArray[0], (uint)_warpedSample.DataArray.Length,
                    (uint)videoWidth, (uint)videoHeight, 0,
                    ref _dewarpedSample.DataArray[0], (uint)newWidth, (uint)newHeight, bottomLeft);
                DewarpingGcCollect();
            }
        }

        /// <summary>
        /// Runs its body only once, when no view exists yet; it needs _geApiInterface to be created
        /// first, which DoGrandEyeDewarping does beforehand. Setting _dewarpingMode here keeps the
        /// type-change branch from firing on the first frame.
        /// </summary>
        private void InitializeGrandeyeViewInterface()
        {
            if (_geViewInterface == null)
            {
                _geViewInterface = new GEIViewClass();
                _geApiInterface.AddView(_geViewInterface);
                _geApiInterface.SetWallAngle((int)DewarpingOptions.DewarpingOrientation);
                _dewarpingMode = (uint)DewarpingOptions.DewarpingType;
                _geViewInterface.SetViewType((int)DewarpingOptions.DewarpingType);

                if (DewarpingOptions.DewarpingPosition != null)
                {
                    _geViewInterface.AbsolutePTZ(DewarpingOptions.DewarpingPosition.Pan,
                        DewarpingOptions.DewarpingPosition.Tilt,
                        DewarpingOptions.DewarpingPosition.Zoom);
                }
                else
                {
                    // Same defaults as the Grandeye case of SetAbsoluteDewarpingPosition; other
                    // orientations keep the SDK's starting view.
                    switch (DewarpingOptions.DewarpingOrientation)
                    {
                        case DewarpingOrientation.Ceiling:
                            _geViewInterface.AbsolutePTZ(-90.0f, 0.0f, 180.0f);
                            break;
                        case DewarpingOrientation.Wall:
                            _geViewInterface.AbsolutePTZ(90.0f, 0.0f, 180.0f);
                            break;
                        case DewarpingOrientation.Floor:
                            _geViewInterface.AbsolutePTZ(90.0f, 90.0f, 180.0f);
                            break;
                    }
                }


                _geViewInterface.UseAutoWB(1);
            }
        }

        /// <summary>
        /// Work runs on a new task, so the caller is not blocked while a frame holds the dewarping
        /// lock. The GrandEye view, the Vivotek dewarper and the generic dewarper are tried in that
        /// order.
        /// </summary>
        public void DewarpingMouseWheel(int delta)
        {
            var t = new Task(() =>
            {
                if (DewarpingOptions.Enabled)
                {
                    lock (_dewarpingLock)
                    {
                        if (_geViewInterface != null)
                        {
                            _geViewInterface.MouseWheelScroll(delta);
                            TriggerReDewarping();
                        }
                        else if (_vivotekDewarper != null)
                        {
                            _vivotekDewarper.Dewarping_MouseWheel(delta);

                            // While live frames keep arriving (one within the last second), the
                            // next frame shows the change anyway, so no redraw is triggered.
                            if(DateTime.Now - _previousDewarpingSetImageData < new TimeSpan(0, 0, 0, 1, 0))
                            {
                                return;
                            }
                            TriggerReDewarping();
                        }
                        else if (_dewarper != null)
                        {
                            _dewarper.Zoom(delta);
                            TriggerReDewarping();
                        }
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// The GrandEye view only gets moves made with the button down, scaled by the ratios of
        /// output to input size. The Vivotek dewarper gets every move but triggers a redraw only
        /// when the button is down and no frame came within 1 s; the generic dewarper uses an 80 ms
        /// window.
        /// </summary>
        public void DewarpingRelativeMouseMove(bool mouseButton, int width, int height)
        {
            var t = new Task(() =>
            {
                if (DewarpingOptions.Enabled)
                {
                    lock (_dewarpingLock)
                    {
                        if (_geViewInterface != null && mouseButton)
                        {
                            float heightRatio = _dewarpedSample.Height / (float)_warpedSample.Height;
                            float widthRatio = _dewarpedSample.Width / (float)_warpedSample.Width;
                            _geViewInterface.MouseMoved((int)(width * heightRatio), (int)(height * widthRatio));
                            TriggerReDewarping();
                        }
                        else if (_vivotekDewarper != null)
                        {
                            _vivotekDewarper.Dewarping_OnMouseDragging(mouseButton, width, height);

                            if(DateTime.Now - _previousDewarpingSetImageData < new TimeSpan(0, 0, 0, 1, 0))
                            {
                                return;
                            }
                            if (mouseButton)
                            {
                                TriggerReDewarping();
                            }
                        }
                        else if (_dewarper != null)
                        {
                            _dewarper.DewarpingRelativeMouseMove(mouseButton, width, height);
                            if(DateTime.Now - _previousDewarpingSetImageData < new TimeSpan(0, 0, 0, 0, 80))
                            {
                                return;
                            }

                            if (mouseButton)
                            {
                                TriggerReDewarping();
                            }
                        }
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// Only the GrandEye view and the generic dewarper get button presses; the Vivotek path
        /// gets none.
        /// </summary>
        public void DewarpingMouseDown(int width, int height)
        {
            var t = new Task(() =>
            {
                if (DewarpingOptions.Enabled)
                {
                    lock (_dewarpingLock)
                    {
                        if (_geViewInterface != null)
                        {
                            float heightRatio = _dewarpedSample.Height / (float)_warpedSample.Height;
                            float widthRatio = _dewarpedSample.Width / (float)_warpedSample.Width;
                            _geViewInterface.LMBChanged((byte)LButtonCode.Pressed, (int)(width * heightRatio),
                                (int)(height * widthRatio));
                        }
                        else if (_dewarper != null)
                        {
                            _dewarper.DewarpingMouseDown(width, height);
                        }
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// Mirrors DewarpingMouseDown with the Released code.
        /// </summary>
        public void DewarpingMouseUp(int width, int height)
        {
            var t = new Task(() =>
            {
                if (DewarpingOptions.Enabled)
                {
                    lock (_dewarpingLock)
                    {
                        if (_geViewInterface != null)
                        {
                            float heightRatio = _dewarpedSample.Height / (float)_warpedSample.Height;
                            float widthRatio = _dewarpedSample.Width / (float)_warpedSample.Width;
                            _geViewInterface.LMBChanged((byte)LButtonCode.Released, (int)(width * heightRatio),
                                (int)(height * widthRatio));
                        }
                        else if (_dewarper != null)
                        {
                            _dewarper.DewarpingMouseUp(width, height);
                        }
                    }
                }
            });
            t.Start();
        }



        /// <summary>
        /// All-zero speeds return before any task is started. Unlike the mouse handlers, this does
        /// not check Enabled itself; TriggerReDewarping still does.
        /// </summary>
        public void RelativePTZ(int panSpeed, int tiltSpeed, int zoomSpeed)
        {
            if (panSpeed == 0 && tiltSpeed == 0 && zoomSpeed == 0)
            {
                return;
            }

            var t = new Task(() =>
            {
                lock (_dewarpingLock)
                {
                    if (_geViewInterface != null)
                    {
                        // Speeds are scaled down by 10000 and zoom is negated: panSpeed 5000 gives
                        // 0.5, and zoomSpeed 2000 gives -0.2.
                        float panSpeedRatio = (panSpeed) / 10000.0f;
                        float tiltSpeedRatio = (tiltSpeed) / 10000.0f;
                        float zoomSpeedRatio = (-(zoomSpeed) / 10000.0f);

                        if (DewarpingOptions.DewarpingOrientation == DewarpingOrientation.Wall
                            || DewarpingOptions.DewarpingOrientation == DewarpingOrientation.Floor)
                        {
                            // Wall and Floor mounts reverse the pan direction, so panSpeed 5000
                            // gives -0.5.
                            panSpeedRatio = -(((float)(panSpeed)) / 10000.0f);
                        }

                        _geViewInterface.RelativePTZ(panSpeedRatio, tiltSpeedRatio, zoomSpeedRatio);
                        TriggerReDewarping();
                    }
                    else if (_vivotekDewarper != null)
                    {
                        _vivotekDewarper.Dewarping_RelativePT(panSpeed, tiltSpeed, zoomSpeed);

                        if(DateTime.Now - _previousDewarpingSetImageData < new TimeSpan(0, 0, 0, 1, 0))
                        {
                            return;
                        }

                        TriggerReDewarping();
                    }
                    else if (_dewarper != null)
                    {
                        // Integer division: a zoomSpeed of 250 becomes 2, and 50 becomes 0.
                        _dewarper.DewarpRelativePTZ(panSpeed, tiltSpeed, zoomSpeed / 100);
                        TriggerReDewarping();
                    }
                }
            });
            t.Start();
        }

        /// <summary>
        /// Returns a new options object with the live position of the active path; it has no
        /// position when no dewarper exists yet or when reading it throws, which is logged.
        /// </summary>
        public VsDewarping GetDewarpingOptions()
        {
            var returnValue =
                new VsDewarping(DewarpingOptions.Enabled, DewarpingOptions.DewarpingType,
                    DewarpingOptions.DewarpingOrientation)
                {
                    Manufacturer = DewarpingOptions.Manufacturer,
                    DewarpingLense = DewarpingOptions.DewarpingLense
                };

            try
            {
                if (_geViewInterface != null)
                {
                    float pan = 0.0f;
                    float tilt = 0.0f;
                    float zoom = 0.0f;
                    _geViewInterface.GetPTZ(ref pan, ref tilt, ref zoom);
                    returnValue.DewarpingPosition = new DewarpingPosition(pan, tilt, zoom);
                }
                else if (_vivotekDewarper != null)
                {
                    returnValue.DewarpingPosition = _vivotekDewarper.GetDewarpingPosition();
                }
                else if (_dewarper != null)
                {
                    returnValue.DewarpingPosition = _dewarper.GetDewarpingPosition();
                }
            }
            catch (Exception exception)
            {
                Log.Error("GetDewarpingOptions", "Exception in GetDewarpingOptions:" + exception.Message +
                                                 exception.StackTrace);
            }


            return returnValue;
        }

        /// <summary>
        /// A null position gives manufacturer defaults: for Grandeye, zoom 180 and pan and tilt by
        /// orientation; for Immervision, zoom 100; other manufacturers get a fresh
        /// DewarpingPosition. The result is written into the shared options, and either the generic
        /// dewarper applies it now or the start flag is cleared so the other paths apply it on the
        /// next frame.
        /// </summary>
        public void SetAbsoluteDewarpingPosition(DewarpingPosition dewarpingPosition)
        {
            DewarpingPosition newPosition;

            if (dewarpingPosition == null)
            {
                newPosition = new DewarpingPosition();
                switch (DewarpingOptions.Manufacturer)
                {
                    case "Grandeye":
                        switch (DewarpingOptions.DewarpingOrientation)
                        {
                            case DewarpingOrientation.Ceiling:
                                newPosition.Pan = -90.0f;
                                newPosition.Tilt = 0.0f;
                                break;
                            case DewarpingOrientation.Wall:
                                newPosition.Pan = 90.0f;
                                newPosition.Tilt = 0.0f;
                                break;
                            case DewarpingOrientation.Floor:
                                newPosition.Pan = 90.0f;
                                newPosition.Tilt = 90.0f;
                                break;
                        }

                        newPosition.Zoom = 180.0f;
                        break;
                    case "Immervision":
                        newPosition.Zoom = 100.0f;
                        break;
                }
            }
            else
            {
                newPosition = dewarpingPosition.GetCopy();
            }

            DewarpingOptions.DewarpingPosition = newPosition;

            if (_dewarper != null)
            {
                _dewarper.HandleAbsolutePosition();
            }
            else
            {
                _absoluteStartPositionInitialized = false;
            }

            TriggerReDewarping();
        }

        /// <summary>
        /// The new size is used from the next frame or redraw on; the redraw is triggered right
        /// away.
        /// </summary>
        public void SetTargetWindowSize(int width, int height)
        {
            _targetHeight = height;
            _targetWidth = width;
            TriggerReDewarping();
        }

        /// <summary>
        /// Returns the working output frame itself, without GetCopy and without taking the lock, so
        /// the next frame may change it.
        /// </summary>
        public MediaFrame GetDewarpedSample()
        {
            return _dewarpedSample;
        }
    }
}
