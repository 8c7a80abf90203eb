/*
 * Drives an analysis library for one video source through the OV field. InitMe loads and
 * configures the library. ProcessFrame feeds it frames, and a counter-driven state machine first
 * adds a view, then calibrates it, then transfers rules; only after that are events and view-state
 * changes turned into .NET events. Each pass ends by packing current targets, alert targets, rule
 * shapes and counts into a tracking frame sent through _myTrackingDataWriter. SetLogger must run
 * before frames arrive because it creates that writer, and MyDevicesName should be set after it so
 * the new logger carries the name. The InnerLoopBusy flag lets one caller at a time run the inner
 * loop, and Dispose asks that loop to stop and waits for it before releasing OV.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.VersatileApplicationBase.VaCommon;

using GarneRia;

namespace SolneDor.VersatileApplicationBase.ObjectVideo
{
    public class SolneDorGarneRia : IDisposable
    {
        public SolneDorGarneRia()
        {
        }

        /// <summary>
        /// Added to every frame timestamp before it goes into tracking data, so a frame stamped
        /// 10000 is reported at 9500; in calibration-loop mode the sent record also carries the
        /// shifted time.
        /// </summary>
        private const int OFFSET_OV = -500;

        /// <summary>
        /// Progress of the per-frame state machine: 0 before a view is set up (XLtryAddViews may
        /// jump straight to 2), 1 while XLaddViews waits for an UNKNOWN view, 2 while CalibrateView
        /// is retried each frame, 3 once rules are transferred and events are read. ReInit sets it
        /// back to 0.
        /// </summary>
        public int StateMachineCount = 0;

        /// <summary>
        /// Replaced by ReInit and set to null by Dispose.
        /// </summary>
        public GarneRia.OVWrapper OV = new GarneRia.OVWrapper();

        /// <summary>
        /// Frame size given to InitMe; TriggerEvent copies it into the event args when a frame is
        /// attached.
        /// </summary>
        public int ActualWidth = 0;
        public int ActualHeight = 0;

        /// <summary>
        /// GetFrameCount reports these three as [processed, violated, skipped]; ProcessFrame
        /// increments FramesSkipped when a frame is dropped because the loop is busy.
        /// </summary>
        public long FramesProccessed = 0;
        public long FramesViolated = 0;
        public long FramesSkipped = 0;
        /// <summary>
        /// Run lengths: FramesInRow counts consecutive accepted frames and FramesFailedInRow
        /// consecutive busy drops; each is logged and zeroed when a frame of the other kind breaks
        /// the run.
        /// </summary>
        public long FramesInRow = 0;
        public long FramesFailedInRow = 0;

        /// <summary>
        /// Counts every InnerProcessLoop pass that gets past the stop check, including passes where
        /// OV is not yet initialised; the state machine waits until it exceeds 70, and it appears
        /// in log lines as PC_.
        /// </summary>
        public long Processcounter = 0;

        /// <summary>
        /// Latest targets from CheckTargets and alert targets from CheckEventOccurances; both are
        /// replaced each frame and fed into the tracking data.
        /// </summary>
        public TrackingDataTarget[] MyActualTargets;
        public TrackingDataTarget[] MyActualAlertTargets;

        /// <summary>
        /// Alert targets kept across frames: added when they alert and dropped once their Id no
        /// longer appears among the current targets, so an alert stays visible while its target is
        /// tracked.
        /// </summary>
        public List<TrackingDataTarget> MyLastingAlertTargets = new List<TrackingDataTarget>();

        /// <summary>
        /// Guards only the test-and-set of InnerLoopBusy in ProcessFrame; the loop itself runs
        /// outside the lock.
        /// </summary>
        public object LockInnerLoopObject = new object();
        public bool InnerLoopBusy = false;
        public bool Warmedup = false;
        public bool InitDone = false;
        /// <summary>
        /// Dispose sets InnerLoopMarkedToStop; the next InnerProcessLoop pass to reach its end then
        /// sets InnerLoopStopped, after which every later pass returns at once.
        /// </summary>
        public bool InnerLoopMarkedToStop = false;
        public bool InnerLoopStopped = false;

        /// <summary>
        /// Rule shapes and calibration helper polygons sent with every tracking frame.
        /// GetEstimatedPersons clears it, which also drops rule descriptions added by
        /// AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV.
        /// </summary>
        public List<VcaRuleBase> RulesForTrackigData = new List<VcaRuleBase>();
        /// <summary>
        /// One entry per rule ID, created on demand by GetTrackingDataCount and cleared by
        /// DeleteAllRules.
        /// </summary>
        public List<TrackingDataCount> RuleCountsForTrackigData = new List<TrackingDataCount>();

        public IPEndPoint CameraManagment;

        /// <summary>
        /// Created only by SetLogger, so SetLogger must run before SetCalibrationLoop or before the
        /// first frame that sends tracking data.
        /// </summary>
        private TrackingDataWriter _myTrackingDataWriter;
        /// <summary>
        /// Set by SetComplexParamters and read only in InitMe, so they take effect on the next
        /// initialisation.
        /// </summary>
        private bool _autoAquire = false;
        private bool _forceView = false;

        public byte[] LicKey;
        public byte[] UnlockKey;
        /// <summary>
        /// These three ids start at -1 until the host assigns them; they go into log lines and
        /// tracking records.
        /// </summary>
        public long MyDevicesID = -1;
        public long ServiceID = -1;
        public long VideoSourceID = -1;

        private string _myDevicesName = "no name";

        /// <summary>
        /// The setter pushes the name into the current logger; SetLogger replaces that logger
        /// without copying the name, so set this after SetLogger.
        /// </summary>
        public string MyDevicesName
        {
            get { return _myDevicesName; }

            set
            {
                _myDevicesName = value;
                _log.DeviceName = _myDevicesName;
            }
        }

        /// <summary>
        /// Last view state seen by the state machine, as text; it stays INVALID until
        /// StateMachineCount reaches 3 and a state is read.
        /// </summary>
        public string TheOvViewState
        {
            get { return _theOvViewState.Convert().ToString(); }
        }

        /// <summary>
        /// Named after this class's type; SetLogger replaces it wholesale.
        /// </summary>
        private DeviceLogger _log = new DeviceLogger(LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        /// <summary>
        /// Character count of the array built by the last Readfile call, taken from the file's byte
        /// length.
        /// </summary>
        public int Keylength;

        public VehicleCalibrationData[] VehicleCalibrationData;
        public CalibrationData[] PersonCalibrationDataConfigured;

        /// <summary>
        /// Rules converted for the library; TransferRules pushes them at calibration time or when
        /// ReactivateRules is called.
        /// </summary>
        protected IList<GarneRia.OV_Rule> RulesReady4Ov = new List<GarneRia.OV_Rule>();
        protected IList<GarneRia.OV_View> ViewsReady4Ov = new List<GarneRia.OV_View>();

        /// <summary>
        /// Parameter catalogue read during InitMe; SetNumberedParameter looks up parameter types
        /// here and sends nothing while it is null.
        /// </summary>
        private GarneRia.OV_ParameterInformation[] _allNumericParameters;

        /// <summary>
        /// Starts at INVALID so the first READY state does not raise ViewRestored.
        /// </summary>
        private GarneRia.OV_VIEW_STATE _theOvViewState = OV_VIEW_STATE.INVALID;

        /// <summary>
        /// Expected frame size. InitMe and ProcessFrame fill it only when it is empty, and ReInit
        /// empties it, so the first size seen after a reset is the one ProcessFrame enforces.
        /// </summary>
        public System.Drawing.Size OldSize = new System.Drawing.Size(0, 0);

        private System.Drawing.Image _testImage;

        // host applications must supply these callbacks
        private GarneRia.VaLogFxn _myVaLogFxn;

        private GarneRia.CreateGuidFxn _myCreateGuidFxn;
        private GarneRia.StorageWriteFxn _myStorageWriteFxn;
        private GarneRia.StorageReadFxn _myStorageReadFxn;

        /// <summary>
        /// Session of the current calibration loop, with _loopClientID below holding its client; -1
        /// means none. SetCalibrationLoop compares new values against these.
        /// </summary>
        private long _loopSessionID = -1L;

        private long _loopClientID = -1;

        [Obsolete]
        public static void MyCallbackTracking(IAsyncResult ar)
        {
        }

        /// <summary>
        /// a person estimatet by getEstimatedSample. The values bounding_box, head_point and foot_point are set if a sample exists.
        /// </summary>
        public PersonCalibrationData EstimatedPerson = new PersonCalibrationData();

        /// <summary>
        /// Chooses CalibrateView's path: camera physics when true, calibration samples otherwise;
        /// InitMe copies it from the analysis channel.
        /// </summary>
        public bool UseCameraPhysics = false;

        public CameraPhysics CameraPhysics;

        /// <summary>
        /// Passed to every calibration and estimation call; stays PERSPECTIVE_HORIZON until
        /// CameraViewType is set.
        /// </summary>
        GarneRia.OV_CAMERA_VIEW_TYPE _cameraViewTypeProperty = OV_CAMERA_VIEW_TYPE.PERSPECTIVE_HORIZON;

        /// <summary>
        /// Loads the library for the given frame size and returns whether initialisation worked.
        /// InitDone is cleared first and set only after memory, licence, flags, parameters and
        /// default ID are all done, so ProcessFrame drops frames until the whole sequence
        /// completes. Any exception is logged and reported as false.
        /// </summary>
        public bool InitMe(int width, int height, VideoSourceEntity videoSource, long serviceID, IPEndPoint cm, VideoAnalysis vcaChannel)
        {
            if (OldSize.IsEmpty)
            {
                OldSize.Height = height;
                OldSize.Width = width;
            }
            VideoSourceID = videoSource.ID;
            UseCameraPhysics = vcaChannel.UseCameraPhysics;
            CameraPhysics = videoSource.CameraPhysics;
            ServiceID = serviceID;
            CameraManagment = cm;
            InitDone = false;
            ActualHeight = height;
            ActualWidth = width;
            _log.Debug("Init OV Lib");
            OV.setUncrypted(true);
            // The key length passed is sizeof(int)*4, which is 16 bytes.
            OV.OVLib.LoadLibrary(UnlockKey, sizeof(int)*4, IntPtr.Zero);
            // Each callback delegate is stored in a field before registration, so it stays
            // referenced for as long as this instance lives.
            _myVaLogFxn = Callbacks.Log;
            _myCreateGuidFxn = Callbacks.CreateGuid;
            _myStorageWriteFxn = Callbacks.StorageWrite;
            _myStorageReadFxn = Callbacks.StorageRead;
            // register the callbacks with the onboard library
            OV.OVLib.RegisterCallbacks(_myVaLogFxn, _myCreateGuidFxn, _myStorageWriteFxn, _myStorageReadFxn, null);

            bool success;
            try
            {
                success = OV.InitMemory(width, height, LicKey);

                if (success)
                {
                    _log.Debug(string.Format("DeviceEntityID: {0}\n", MyDevicesID));

                    OV.GetOVLicense();

                    // Auto-acquire and force-view come from SetComplexParamters and are only
                    // switched on here when set.
                    if (_autoAquire)
                    {
                        OV.activateAutoAquire(true);
                    }
                    if (_forceView)
                    {
                        OV.activateForceView(true);
                    }

                    // The catalogue is logged first, then each stored complex parameter is
                    // applied; applying needs the catalogue to find each parameter's type.
                    _allNumericParameters = OV.GetAllAnonParametersInfo();
                    WriteParameters(_allNumericParameters);

                    foreach (ComplexParameter cp in _complexParameters)
                    {
                        SetNumberedParameter(cp);
                    }

                    // This is the last step before InitDone goes true.
                    OV.SetDefaultID();

                    InitDone = true;
                }
                else
                {
                    _log.Error("InitME", "OV.InitMemory can not initialize memory");
                }
            }
            catch (Exception ex) //ohne diese Fehler! lizenzprobleme sonst unbekannt
            {
                success = false;
                _log.Error(ex);
            }

            return success;
        }

        #region Events

        /// <summary>
        /// These events are raised synchronously on the thread running InnerProcessLoop, except
        /// Licensebreak, which LicenseEvent raises on its own caller's thread.
        /// </summary>
        public event Action<object, VaEventArgs> Rulebreak;

        public event Action<object, EventArgs> Licensebreak;

        public event Action<object, EventArgs> UnknownView;

        public event Action<object, EventArgs> ViewRestored;

        public event Action<object, EventArgs> BadSignal;

        #endregion Events

        /// <summary>
        /// Swaps the logger and creates a new tracking writer bound to it. MyDevicesName is not
        /// copied into the new logger.
        /// </summary>
        public void SetLogger(DeviceLogger log)
        {
            _log = log;
            _myTrackingDataWriter = new TrackingDataWriter(_log);
        }

        /// <summary>
        /// Set parameter with number cp to value cp
        /// </summary>
        /// <param name="cp"></param>
        public void SetNumberedParameter(ComplexParameter cp)
        {
            // Without the catalogue from InitMe the parameter's type cannot be known, so nothing
            // is sent.
            if (_allNumericParameters == null)
            {
                _log.Error("AllNumericParameters is null.");
                return;
            }
            var specificParameter = new OV_Parameter();
            specificParameter.number = cp.Number;

            // Every catalogue entry with the same number gets a call. If none matches, the
            // parameter is not applied and nothing is logged.
            for (int i = 0; i < _allNumericParameters.Length; i++)
            {
                if (cp.Number == _allNumericParameters[i].parameter.number)
                {
                    specificParameter.type = _allNumericParameters[i].parameter.type;
                    // cp.Value is a double cast to the entry's type, truncating toward zero: 3.9
                    // becomes 3 for S32 and U8, and 1.0 gives booleanVal 1.
                    switch (_allNumericParameters[i].parameter.type)
                    {
                        case OV_PARAMETER_TYPE.BOOLEAN:
                            specificParameter.value.booleanVal = (int) cp.Value;
                            break;

                        case OV_PARAMETER_TYPE.FLOAT:
                            specificParameter.value.floatVal = (float) cp.Value;
                            break;

                        case OV_PARAMETER_TYPE.S32:
                            specificParameter.value.s32Val = (Int32) cp.Value;
                            break;

                        case OV_PARAMETER_TYPE.U16:
                            specificParameter.value.u16Val = (UInt16) cp.Value;
                            break;

                        case OV_PARAMETER_TYPE.U32:
                            specificParameter.value.u32Val = (UInt32) cp.Value;
                            break;

                        case OV_PARAMETER_TYPE.U8:
                            specificParameter.value.u8Val = (byte) cp.Value;
                            break;

                        // An unrecognised type still sends the parameter, with a float value of 0.
                        default:
                            specificParameter.value.floatVal = 0.0f;
                            break;
                    }

                    if (OV != null)
                    {
                        _log.Info("SetParameter", String.Format("Setting No. {0} to value {1}", cp.Number, cp.Value));
                        // The catalogue returned by SetAnonParameter is logged in full after each
                        // change; _allNumericParameters itself is not refreshed.
                        WriteParameters(OV.SetAnonParameter(specificParameter));
                    }
                }
            }
        }

        /// <summary>
        /// Logs one line per parameter with its default, minimum, maximum and current value, each
        /// read from the union member that matches its type. Entries of unknown type and entries
        /// numbered 0 are skipped, and " need restart" is appended when restartOnChange is
        /// positive. The array must not be null.
        /// </summary>
        public void WriteParameters(GarneRia.OV_ParameterInformation[] numericParameters)
        {
            _log.Info("WriteParameters", "List of Parameters:");
            for (int i = 0; i < numericParameters.Length; i++)
            {
                string value;
                string deflt = "";
                string min = "";
                string max = "";
                bool support = true;
                switch (numericParameters[i].parameter.type)
                {
                    case OV_PARAMETER_TYPE.BOOLEAN:
                        value = numericParameters[i].parameter.value.booleanVal.ToString();
                        deflt = numericParameters[i].defaultValue.booleanVal.ToString();
                        min = numericParameters[i].minValue.booleanVal.ToString();
                        max = numericParameters[i].maxValue.booleanVal.ToString();
                        break;

                    case OV_PARAMETER_TYPE.FLOAT:
                        value = numericParameters[i].parameter.value.floatVal.ToString();
                        deflt = numericParameters[i].defaultValue.floatVal.ToString();
                        min = numericParameters[i].minValue.floatVal.ToString();
                        max = numericParameters[i].maxValue.floatVal.ToString();
                        break;

                    case OV_PARAMETER_TYPE.S32:
                        value = numericParameters[i].parameter.value.s32Val.ToString();
                        deflt = numericParameters[i].defaultValue.s32Val.ToString();
                        min = numericParameters[i].minValue.s32Val.ToString();
                        max = numericParameters[i].maxValue.s32Val.ToString();
                        break;

                    case OV_PARAMETER_TYPE.U16:
                        value = numericParameters[i].parameter.value.u16Val.ToString();
                        deflt = numericParameters[i].defaultValue.u16Val.ToString();
                        min = numericParameters[i].minValue.u16Val.ToString();
                        max = numericParameters[i].maxValue.u16Val.ToString();
                        break;

                    case OV_PARAMETER_TYPE.U32:
                        value = numericParameters[i].parameter.value.u32Val.ToString();
                        deflt = numericParameters[i].defaultValue.u32Val.ToString();
                        min = numericParameters[i].minValue.u32Val.ToString();
                        max = numericParameters[i].maxValue.u32Val.ToString();
                        break;

                    case OV_PARAMETER_TYPE.U8:
                        value = numericParameters[i].parameter.value.u8Val.ToString();
                        deflt = numericParameters[i].defaultValue.u8Val.ToString();
                        min = numericParameters[i].minValue.u8Val.ToString();
                        max = numericParameters[i].maxValue.u8Val.ToString();
                        break;

                    default:
                        value = "n.n.";
                        support = false;
                        break;
                }
                if (support && numericParameters[i].parameter.number != 0)
                {
                    _log.Info("Init", String.Format("No. {0}; def: {1}; min: {2}; max: {3}; val: {4}; type: {5}{6}", numericParameters[i].parameter.number, deflt, min, max, value, numericParameters[i].parameter.type,
                        ((numericParameters[i].restartOnChange > 0) ? " need restart" : "")));
                }
            }
        }

        /// <summary>
        /// Reads the whole file as characters and records its byte length in Keylength. The array
        /// is sized by bytes, so if decoding yields fewer characters than bytes, the tail of the
        /// array stays '\0'.
        /// </summary>
        public char[] Readfile(string filename)
        {
            var file = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
            Keylength = (int) file.BaseStream.Length;
            var sz = new char[Keylength];
            file.ReadBlock(sz, 0, Keylength);

            return sz;
        }

        /// <summary>
        /// Write-only; converts to the library's view type used by the calibration and estimation
        /// calls.
        /// </summary>
        public VCACameraViewType CameraViewType
        {
            set
            {
                _cameraViewTypeProperty = value.Convert();
            }
        }

        /// <summary>
        /// Packages a rule break and raises Rulebreak synchronously; during processing this runs
        /// while InnerLoopBusy is still set. Targets, alert targets and the frame are copied into
        /// new arrays, so handlers get their own arrays. Width and Height are filled only when a
        /// frame is attached. With no subscribers, only an error is logged.
        /// </summary>
        public void TriggerEvent(long timestamp, string ruleName, byte[] frame, TrackingDataTarget[] targets, TrackingDataTarget[] alertTargets)
        {
            VaEventArgs e = new VaEventArgs();
            e.RuleName = ruleName;
            e.TimeStamp = timestamp;
            e.RuleBreakFrame = frame == null ? null : new byte[frame.Length];
            if (targets != null)
            {
                e.Targets = new TrackingDataTarget[targets.Length];
                targets.CopyTo(e.Targets, 0);
            }
            if (alertTargets != null)
            {
                e.AlertTargets = new TrackingDataTarget[alertTargets.Length];
                alertTargets.CopyTo(e.AlertTargets, 0);
            }
            if (frame != null)
            {
                e.Width = ActualWidth;
                e.Height = ActualHeight;
                frame.CopyTo(e.RuleBreakFrame, 0);
            }
            if (Rulebreak != null)
            {
                Rulebreak(this, e);
            }
            else
            {
                _log.Error("No Rule TriggerEvents!");
            }
        }

        /// <summary>
        /// Raises Licensebreak with empty args, logging an error when nobody subscribes.
        /// </summary>
        public void LicenseEvent()
        {
            EventArgs e = new EventArgs();

            if (Licensebreak != null)
            {
                Licensebreak(this, e);
            }
            else
            {
                _log.Error("No License Eventhandler!");
            }
        }

        /// <summary>
        /// Returns a snapshot of the public counters in the order [processed, violated, skipped].
        /// </summary>
        public long[] GetFrameCount()
        {
            var counts = new long[3];
            try
            {
                counts[0] = FramesProccessed;

                counts[1] = FramesViolated;

                counts[2] = FramesSkipped;
            }
            catch
            {
                _log.Info("Can not get frame count.");
            }

            return counts;
        }

        /// <summary>
        /// Thread unsave reading and writing of calibration data
        /// </summary>
        public void SetCalibrationLoop(bool loop, long sessionId, long clientID)
        {
            // The writer's connection is reset only when loop mode, session or client actually
            // changes. Repeating (true, 5, 9) does nothing, while (true, 5, 10) resets it. The
            // fields start at false, -1 and -1, so a first call with (false, -1, -1) does not
            // reset.
            bool resetConnection = _loopClientID != clientID || _loopSessionID != sessionId || _calibrationLoop != loop;

            _loopClientID = clientID;
            _loopSessionID = sessionId;
            _calibrationLoop = loop;

            if (resetConnection)
            {
                _myTrackingDataWriter.ResetConnection();
            }
        }

        private bool _calibrationLoop = false;

        public bool IsCounting = false;

        /// <summary>
        /// Entry point for each frame; returns an empty string unless InnerProcessLoop yields text.
        /// A frame is dropped with an empty result while init is incomplete, while another call is
        /// inside the loop, or when w and h differ from OldSize. Only the busy case counts as
        /// skipped.
        /// </summary>
        public string ProcessFrame(byte[] frame, int w, int h, long timestamp)
        {
            if (!InitDone)
            {
                return string.Empty;
            }

            // The busy flag is checked once without the lock so a busy instance drops the frame
            // cheaply. It is then set under the lock, so only one caller at a time runs
            // InnerProcessLoop. If two callers pass the unlocked check together, the second one
            // finds the flag already set, logs a fatal message and drops the frame.
            if (!InnerLoopBusy)
            {
                lock (LockInnerLoopObject)
                {
                    if (InnerLoopBusy)
                    {
                        _log.Fatal("Thread overrunning a lock. Critical Situation!");
                        return string.Empty;
                    }
                    
                    InnerLoopBusy = true; // we're using the instance so lock it.
                }

                // The first frame after a reset fixes the expected size. A later frame of another
                // size is rejected and the busy flag released, so the next frame can try.
                if (OldSize.IsEmpty)
                    OldSize = new System.Drawing.Size(w, h);
                else
                {
                    if (w != OldSize.Width || h != OldSize.Height)
                    {
                        _log.Error(string.Format("Image Resolution Mismatch: {0} x {1} expected.{2} x {3} delivered!", OldSize.Width, OldSize.Height, w, h));
                        InnerLoopBusy = false;
                        return string.Empty;
                    }
                }

                FramesInRow++;

                // For example, three busy drops followed by this frame log "3 frames skipped in a
                // row" and start a new run.
                if (FramesFailedInRow != 0)
                {
                    _log.Debug(string.Format("{0} frames skipped in a row.", FramesFailedInRow));

                    FramesFailedInRow = 0;
                }

                // InnerProcessLoop clears InnerLoopBusy itself when it completes. This catch
                // clears the flag when it throws, so the instance does not stay busy, then
                // rethrows to the caller.
                try
                {
                    return InnerProcessLoop(frame, w, h, timestamp);
                }
                catch
                {
                    InnerLoopBusy = false;
                    throw;
                }
            }

            // Reached only when InnerLoopBusy was already set at the unlocked check.
            FramesSkipped++;

            FramesFailedInRow++;

            if (FramesInRow != 0)
            {
                _log.Debug(string.Format("{0} frames processed in a row.", FramesInRow));

                FramesInRow = 0; // it is important to put this behind else check because frames could be alternating skipped and not skipped 
            }

            return string.Empty;
        }

        /// <summary>
        /// One pass of the state machine for a frame: hand the frame over, advance view setup or
        /// calibration, read targets and events, update the lasting alert list and send tracking
        /// data. Returns "loop stopped" once stopping has completed, otherwise an empty string.
        /// </summary>
        private string InnerProcessLoop(byte[] frame, int w, int h, long timestamp)
        {
            if (InnerLoopStopped)
            {
                return "loop stopped";
            }

            Processcounter++;

            string checktarget = string.Empty;

            // While OV is not initialised, the frame is dropped after a 10 ms pause.
            // Processcounter has already been raised, so these frames still count toward the
            // 70-pass warmup.
            if (!OV.isInitialized())
            {
                InnerLoopBusy = false;

                Thread.Sleep(10);

                return string.Empty;
            }

            // The frame is handed over before any target, event or view-state query, so those
            // reads follow this frame.
            OV.FrameRequested();

            OV.processFrameRGB(frame, w, h);

            // Warmup: view setup starts on the 71st counted pass. At 0 a view is tried and at 1 it
            // is added; either step may set the count to 2, and calibration below then runs on the
            // same pass.
            if (StateMachineCount < 2 && Processcounter > 70)
            {
                if (StateMachineCount < 1)
                {
                    XLtryAddViews();
                }
                else
                {
                    XLaddViews();
                }
            }

            if (StateMachineCount > 2)
            {
                GenerateMessages();
            }

            // Calibration is retried on every frame until it succeeds. Only then are rules
            // transferred and the count moved to 3, which enables event reading.
            if (StateMachineCount == 2) {
                _log.Info("Warmup done, try to calibrate view...");

                if (CalibrateView()) {
                    InitRules4Transfer();

                    _log.Info("...transfer rules...");

                    StateMachineCount++;
                }
            }

            // With the values this class assigns (0 to 3), this condition holds on every pass, so
            // targets are read each frame.
            if (StateMachineCount > -1)
            {
                CheckTargets();

                // The lasting list is pruned only when current targets exist; a frame with no
                // targets leaves earlier alerts in place.
                if (MyActualTargets != null && MyActualTargets.Length > 0)
                {
                    DeleteInvalidTargetsFromList(ref MyLastingAlertTargets, MyActualTargets);
                }
            }

            // Events and view-state changes are read only after calibration and rule transfer.
            // Before that, alert targets are cleared so nothing is added to the lasting list.
            if (StateMachineCount > 2)
            {
                CheckEventOccurances(frame, timestamp);

                GarneRia.OV_VIEW_STATE ret = OV.GetViewState();

                // Events fire only on a change. UNKNOWN or INVALID raises UnknownView, BAD_SIGNAL
                // raises BadSignal, and READY raises ViewRestored unless the previous state was
                // INVALID, so the first READY after start raises nothing. Other states are only
                // logged and stored.
                if (_theOvViewState != ret)
                {
                    _log.Info(string.Format("View State changed from {0} to {1}", _theOvViewState, ret));

                    switch (ret)
                    {
                        case OV_VIEW_STATE.UNKNOWN:
                        case OV_VIEW_STATE.INVALID:

                            if (UnknownView != null)
                                UnknownView.Invoke(this, new EventArgs());
                            break;
                        case OV_VIEW_STATE.BAD_SIGNAL:
                            if (BadSignal != null)
                                BadSignal(this, new EventArgs());
                            break;

                        case OV_VIEW_STATE.READY:
                            if (_theOvViewState != OV_VIEW_STATE.INVALID)
                                if (ViewRestored != null)
                                    ViewRestored(this, new EventArgs());
                            break;
                    }
                    _theOvViewState = ret;
                }
            }
            else
            {
                MyActualAlertTargets = null;
            }

            // New alert targets join the lasting list after the pruning above, so they stay at
            // least until the next frame's prune.
            if (MyActualAlertTargets != null)
            {
                AddAlertTargetsToList(ref MyLastingAlertTargets, MyActualAlertTargets);
            }

            if (StateMachineCount > -1)
            {
                try
                {
                    // Tracking data is stamped with OFFSET_OV applied. Alert targets are this
                    // frame's alerts plus the lasting list, so a target added to the lasting list
                    // on this pass appears in both.
                    TrackingDataContainer td = new TrackingDataContainer(timestamp + OFFSET_OV);

                    if (MyActualTargets != null)
                        td.Targets.AddRange(MyActualTargets);

                    if (MyActualAlertTargets != null)
                        td.AlertTargets.AddRange(MyActualAlertTargets);

                    if (MyLastingAlertTargets != null)
                        td.AlertTargets.AddRange(MyLastingAlertTargets);

                    if (RulesForTrackigData != null)
                        td.Rules.AddRange(RulesForTrackigData);

                    if (RuleCountsForTrackigData != null)
                        td.Counts.AddRange(RuleCountsForTrackigData);


                    // LimitSize is asked to trim the container to 28. If it throws, a warning is
                    // logged and the untrimmed data is still sent.
                    const int maximumMessageSize = 28;
                    try
                    {
                        td.LimitSize(maximumMessageSize);
                    }
                    catch (Exception ex)
                    {
                        _log.Warn(String.Format("Limit Size Of Tracking Data: {0}", ex.Message));
                    }
                    
                    byte[] theTframe = TrackingData.CreateTFrame(td, timestamp + OFFSET_OV);

                    // In calibration-loop mode the record carries the shifted timestamp, the flag
                    // true, and the loop's session and client ids. Otherwise it carries the raw
                    // timestamp, false, and -1 for both ids.
                    if (_calibrationLoop)
                    {
                        TrackingDataInformation tdi = new TrackingDataInformation(MyDevicesName, VideoSourceID, ServiceID, CameraManagment, theTframe, timestamp + OFFSET_OV, true, _loopSessionID, _loopClientID);
                        _myTrackingDataWriter.SendTrackingData(tdi);
                    }
                    else
                    {
                        TrackingDataInformation tdi = new TrackingDataInformation(MyDevicesName, VideoSourceID, ServiceID, CameraManagment, theTframe, timestamp, false, -1, -1);
                        _myTrackingDataWriter.SendTrackingData(tdi);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building or sending tracking data is logged, including a
                    // missing writer when SetLogger was never called; the pass then completes
                    // normally.
                    _log.Error(ex.Message);
                }
            }

            // Stopping completes at the end of a pass, after tracking data has been sent; Dispose
            // waits for this flag.
            if (InnerLoopMarkedToStop)
            {
                InnerLoopStopped = true;
            }

            // Releasing the busy flag last lets the next ProcessFrame call in.
            InnerLoopBusy = false;
            return checktarget;
        }

        #region DefaultID

        [Obsolete]
        private bool IsSameID(byte[] a, byte[] b, int startA,int startB)
        {
            for (int i = 0; i < 8; i++)
            {
                if (a[i+startA] != b[startB + i])
                {
                    return false;
                }
            }

            return true;
        }

        #endregion  

        #region Calibration

        /// <summary>
        /// Provides a textual representation of an <see cref="OV_PersonCalibrationSample"/> instance.
        /// </summary>
        /// <param name="p">The sample that should be converted.</param>
        /// <returns>A string containing the textual representation of the given sample.</returns>
        private string GetString(OV_PersonCalibrationSample p)
        {
            return
                String.Format(
                    " x: {0} y: {1} w: {2} h: {3} snapshotindex: {4} fx: {5} fy: {6} hx: {7} hy: {8}",
                    p.baseSample.boundingBox.x,
                    p.baseSample.boundingBox.y,
                    p.baseSample.boundingBox.width,
                    p.baseSample.boundingBox.height,
                    p.baseSample.snapshotIndex,
                    p.footPoint.x,
                    p.footPoint.y,
                    p.headPoint.x,
                    p.headPoint.y);
        }

        /// <summary>
        /// Provides a textual representation of an <see cref="OV_VehicleCalibrationSample"/> instance.
        /// </summary>
        /// <param name="p">The sample that should be converted.</param>
        /// <returns>A string containing the textual representation of the given sample.</returns>
        private string GetString(OV_VehicleCalibrationSample p)
        {
            var s =
                String.Format(
                    " x: {0} y: {1} w: {2} h: {3} snapshotindex: {4} tx: {5} ty: {6} no of wh: {7}",
                    p.baseSample.boundingBox.x,
                    p.baseSample.boundingBox.y,
                    p.baseSample.boundingBox.width,
                    p.baseSample.boundingBox.height,
                    p.baseSample.snapshotIndex,
                    p.topCenterPoint.x,
                    p.topCenterPoint.y,
                    p.numWheelSamples);

            // Appends one segment per wheel actually filled, counting by numWheelSamples rather
            // than the array length of four.
            for (var i = 0; i < p.numWheelSamples; i++)
            {
                s += String.Format(
                    " no of wh: {0} cx: {1} cy: {2}",
                    p.wheelSamples[i].location,
                    p.wheelSamples[i].centerPoint.x,
                    p.wheelSamples[i].centerPoint.y);
            }

            return s;
        }

        /// <summary>
        /// <para>Converts a set of relative points to an <see cref="OV_RectangleF"/>.</para>
        /// </summary>
        /// <param name="points">The points that should be converted.</param>
        /// <returns>An <see cref="OV_RectangleF"/> describing the given point set.</returns>
        private OV_RectangleF FromRelativePoints(Point[] points)
        {
            Rect r = points.GetRectangle(1, 1);
            return FromRelativeRect(r);
        }

        /// <summary>
        /// <para>Converts a <see cref="Rect"/> to an <see cref="OV_RectangleF"/>.</para>
        /// </summary>
        /// <param name="r">The <see cref="Rect"/> that should be converted.</param>
        /// <returns>An <see cref="OV_RectangleF"/> describing the given <see cref="Rect"/>.</returns>
        private OV_RectangleF FromRelativeRect(Rect r)
        {
            var ovr = new OV_RectangleF();
            ovr.x = (float) r.X;
            ovr.y = (float) r.Y;
            ovr.width = (float) r.Width;
            ovr.height = (float) r.Height;

            return ovr;
        }

        /// <summary>
        /// Retrieves the view id of the current view and stores it in an unmanaged memory block.
        /// </summary>
        /// <returns>An <see cref="IntPtr"/> to the unmanaged memory block that contains the view id.</returns>
        public IntPtr GetCurrentView()
        {
            var viewID = new byte[16];
            OV.OVLib.GetViewID(OV.ovTheHandle, viewID);

            // The caller owns the returned block and must release it with Marshal.FreeHGlobal, as
            // CalibrateView does in its finally block.
            var viewIDptr = Marshal.AllocHGlobal(viewID.Length);
            Marshal.Copy(viewID, 0, viewIDptr, viewID.Length);

            return viewIDptr;
        }

        /// <summary>
        /// Returns the total number of samples that can be used for the calibration of the
        /// currently active ObjectVideo engine.
        /// </summary>
        /// <returns>The total number of calibration samples available.</returns>
        protected uint GetNumberOfCalibrationSamples()
        {
            // Null arrays count as zero. For example, two person samples and one vehicle sample
            // give 3, the minimum GetCalibrationresultFromSamples needs before it uses configured
            // data.
            uint numSamples = 0;
            if (PersonCalibrationDataConfigured != null)
            {
                numSamples += (uint) PersonCalibrationDataConfigured.Length;
            }
            if (VehicleCalibrationData != null)
            {
                numSamples += (uint) VehicleCalibrationData.Length;
            }
            return numSamples;
        }

        /// <summary>
        /// <para>Calibrates the currently active view based on <see cref="CameraPhysics"/>.</para>
        /// </summary>
        /// <param name="viewIDPtr">Points to an unmanaged memory block containing the id of the
        /// view that should be calibrated.</param>
        /// <returns>An <see cref="OV_STATUS"/> describing the outcome of the calibration process.</returns>
        private OV_STATUS GetCalibrationresultFromPhysics(IntPtr viewIDPtr)
        {
            _log.Info("CalibrateView", "Using Camera Physics enabled");
            _log.Info("CalibrateView", String.Format("Height {0}", CameraPhysics.CameraHeight));
            _log.Info("CalibrateView", String.Format("Focal Lenght {0}", CameraPhysics.FocalLength));
            _log.Info("CalibrateView", String.Format("Camera Angle {0}", CameraPhysics.CameraAngle));
            _log.Info("CalibrateView", String.Format("Chip Size {0}", CameraPhysics.ChipSize));

            // CameraHeight is scaled by 3.2808399 before the call, so a height of 5 becomes about
            // 16.404.
            var cameraHeight = (float) (CameraPhysics.CameraHeight * 3.2808399);

            float focalLength = (float) CameraPhysics.FocalLength;

            float cameraAngle = CameraPhysics.CameraAngle;

            float chipSize = 0;

            // ChipSize text is matched against the resource strings: Half gives 12.7, Third
            // 8.466666 and Quarter 6.35. Any other text leaves 0 and only logs a warning;
            // calibration still runs with that value.
            if (CameraPhysics.ChipSize.Equals(TextResources.Resource1.CameraPhysics_ChipSize_Half))
                chipSize = 12.7f;
            else
                if (CameraPhysics.ChipSize.Equals(TextResources.Resource1.CameraPhysics_ChipSize_Third))
                chipSize = 8.466666f;
            else
                    if (CameraPhysics.ChipSize.Equals(TextResources.Resource1.CameraPhysics_ChipSize_Quarter))
                chipSize = 6.35f;
            else
                _log.Warn("CalibrateView", "Chipsize is 0.0 mm");

            return OV.OVLib.CalibrateViewRaw(OV.ovTheHandle, viewIDPtr, cameraHeight, focalLength, cameraAngle, chipSize, _cameraViewTypeProperty);
        }

        /// <summary>
        /// Calibrates the currently active view based on calibration samples.
        /// </summary>
        /// <param name="viewIDPtr">Points to an unmanaged memory block containing the id of the 
        /// view that should be calibrated.</param>
        /// <returns>An <see cref="OV_STATUS"/> describing the outcome of the calibration process.</returns>
        private OV_STATUS GetCalibrationresultFromSamples(IntPtr viewIDPtr)
        {
            var numSamples = GetNumberOfCalibrationSamples();

            OV_CalibrationSample[] calibrationSamples;
            // At least three samples are needed. With fewer, the three dummy samples are used
            // instead, and numSamples is set to 3 so the packing loop below matches the array.
            if (numSamples > 2)
            {
                calibrationSamples = new OV_CalibrationSample[numSamples];

                // Persons fill the array first, then vehicles; i runs across both loops, so each
                // sample lands in its own slot.
                int i = 0;
                if (PersonCalibrationDataConfigured != null)
                {
                    var calibrationData = new PersonCalibrationData[PersonCalibrationDataConfigured.Length];
                    for (int j = 0; j < PersonCalibrationDataConfigured.Length; j++)
                    {
                        calibrationData[j] = new PersonCalibrationData(PersonCalibrationDataConfigured[j]);
                    }

                    foreach (PersonCalibrationData data in calibrationData)
                    {
                        calibrationSamples[i].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_PERSON;
                        // Each sample is marshalled into an 80-byte buffer, and sampleSize bytes
                        // are copied into it, so the marshalled structure must fit in 80 bytes.
                        calibrationSamples[i].calibration = new byte[80];

                        var theSample = new OV_PersonCalibrationSample();
                        theSample.baseSample.boundingBox = FromRelativePoints(data.BoundingBox);
                        theSample.baseSample.snapshotIndex = 255;
                        theSample.headPoint.x = (float) data.HeadPoint.X;
                        theSample.headPoint.y = (float) data.HeadPoint.Y;
                        theSample.footPoint.x = (float) data.FootPoint.X;
                        theSample.footPoint.y = (float) data.FootPoint.Y;

                        int sampleSize = Marshal.SizeOf(theSample);
                        var samplePtr = Marshal.AllocHGlobal(sampleSize);

                        _log.Info(GetString(theSample));

                        // StructureToPtr writes the sample into temporary unmanaged memory,
                        // Marshal.Copy moves those bytes into the managed buffer, and the
                        // temporary block is freed right away.
                        Marshal.StructureToPtr(theSample, samplePtr, true);
                        Marshal.Copy(samplePtr, calibrationSamples[i].calibration, 0, sampleSize);
                        Marshal.FreeHGlobal(samplePtr);

                        i++;
                    }
                }
                if (VehicleCalibrationData != null)
                {
                    foreach (VehicleCalibrationData data in VehicleCalibrationData)
                    {
                        calibrationSamples[i].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_VEHICLE;
                        calibrationSamples[i].calibration = new byte[80];

                        var theSample = new OV_VehicleCalibrationSample();
                        theSample.baseSample.boundingBox = FromRelativePoints(data.BoundingBox);
                        theSample.baseSample.snapshotIndex = 255;
                        theSample.topCenterPoint.x = (float) data.TopCenter.X;
                        theSample.topCenterPoint.y = (float) data.TopCenter.Y;
                        theSample.numWheelSamples = 0;
                        // Four wheel slots exist, so at most four tires with valid positions fit;
                        // numWheelSamples counts the filled slots.
                        theSample.wheelSamples = new OV_WheelPositionSample[4];
                        System.Drawing.Point invalidWheelPos = new System.Drawing.Point(-1, -1);
                        foreach (VcaTire wheel in data.Tires)
                        {
                            // A tire is skipped if either coordinate equals -1, not only when both
                            // do; for example (-1, 0.4) is left out.
                            if (wheel.Position.X != invalidWheelPos.X && wheel.Position.Y != invalidWheelPos.Y)
                            {
                                OV_VEHICLE_WHEEL_LOCATION location = new OV_VEHICLE_WHEEL_LOCATION();

                                // A tire type other than Front, Rear or Side keeps the default
                                // location value.
                                switch (wheel.Type)
                                {
                                    case VcaCarTire.Front:
                                        location = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_LOCATION_FRONT;
                                        break;

                                    case VcaCarTire.Rear:
                                        location = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_LOCATION_REAR;
                                        break;

                                    case VcaCarTire.Side:
                                        location = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_LOCATION_SIDE;
                                        break;
                                }
                                theSample.wheelSamples[theSample.numWheelSamples].location = location;
                                theSample.wheelSamples[theSample.numWheelSamples].centerPoint.x = (float)wheel.Position.X;
                                theSample.wheelSamples[theSample.numWheelSamples].centerPoint.y = (float)wheel.Position.Y;
                                theSample.numWheelSamples++;
                            }
                        }

                        int sampleSize = Marshal.SizeOf(theSample);
                        var samplePtr = Marshal.AllocHGlobal(sampleSize);

                        _log.Info(GetString(theSample));

                        Marshal.StructureToPtr(theSample, samplePtr, true);
                        Marshal.Copy(samplePtr, calibrationSamples[i].calibration, 0, sampleSize);
                        Marshal.FreeHGlobal(samplePtr);

                        i++;
                    }
                }
            }
            else
            {
                _log.Warn("CalibrateView", "Using Dummy Calibration data, check Calibration Data! ");
                numSamples = 3;

                // Use dummy calibration samples according to OV manual if
                // no calibration data can be retrieved from vms database
                calibrationSamples = GetDummySamples();
            }

            // All samples are packed back to back into one unmanaged block of sampleStructSize *
            // numSamples bytes. With 3 samples, the pointer advances by one struct size per step.
            var sampleStructSize = Marshal.SizeOf(calibrationSamples[0]);
            IntPtr calibDatPtr = Marshal.AllocHGlobal((int) (sampleStructSize*numSamples));

            IntPtr ptr = calibDatPtr;
            for (int i = 0; i < numSamples; i++)
            {
                Marshal.StructureToPtr(calibrationSamples[i], ptr, false);
                ptr = ptr + sampleStructSize;
            }

            // do calibration of the view
            try
            {
                return OV.OVLib.CalibrateView(
                    OV.ovTheHandle,
                    viewIDPtr,
                    calibDatPtr,
                    numSamples,
                    _cameraViewTypeProperty,
                    IntPtr.Zero,
                    0,
                    IntPtr.Zero,
                    0);
            }
            finally
            {
                Marshal.FreeHGlobal(calibDatPtr);
            }
        }

        /// <summary>
        /// Calibrates the currently active view.
        /// </summary>
        /// <returns>A value indicating whether calibration was successful or not.</returns>
        public bool CalibrateView()
        {
            int viewID = 0;

            OV.OVLib.IsCurrentViewCalibrated(OV.ovTheHandle, ref viewID);

            //The View ID has to be reset in order to calibrate the next view !!
            IntPtr viewIDPtr = GetCurrentView();

            OV_STATUS ret = 0;
            try
            {
                // UseCameraPhysics picks the path; either way the view pointer is freed in
                // finally.
                ret = UseCameraPhysics ? GetCalibrationresultFromPhysics(viewIDPtr) : GetCalibrationresultFromSamples(viewIDPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(viewIDPtr);
            }

            // Only OV_SUCCESS counts as calibrated. Any other status is logged, and
            // InnerProcessLoop retries on the next frame.
            if (ret == OV_STATUS.OV_SUCCESS)
            {
                _log.Info("CalibrateView", "Calibration successfull");
                return true;
            }
            _log.Error("CalibrateView", String.Format("Calibration failed{0}", ret));
            return false;
        }

        /// <summary>
        /// <para>Retrieves three dummy calibration samples as described in the OV manual
        /// (see chapter 4.5.2) in case no proper calibration data could be retrieved
        /// from the database.</para>
        /// </summary>
        /// <returns>A set of three dummy calibration samples.</returns>
        protected OV_CalibrationSample[] GetDummySamples()
        {
            // Returns person, vehicle, person in that order. Each uses relative coordinates
            // between 0 and 1 and is marshalled into an 80-byte buffer like a configured sample;
            // the vehicle has one wheel with the default location.
            var calibrationData = new OV_CalibrationSample[3];

            calibrationData[0].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_PERSON;
            calibrationData[0].calibration = new byte[80];
            var personCal = new OV_PersonCalibrationSample();
            personCal.baseSample.boundingBox.height = 0.0584f;
            personCal.baseSample.boundingBox.width = 0.0250f;
            personCal.baseSample.boundingBox.x = 0.9275f;
            personCal.baseSample.boundingBox.y = 0.7132f;
            personCal.baseSample.snapshotIndex = 255;
            personCal.headPoint.x = 0.9382f;
            personCal.headPoint.y = 0.7132f;
            personCal.footPoint.x = 0.9382f;
            personCal.footPoint.y = 0.7674f;

            int sampleSize = Marshal.SizeOf(personCal);
            var samplePtr = Marshal.AllocHGlobal(sampleSize);
            Marshal.StructureToPtr(personCal, samplePtr, true);
            Marshal.Copy(samplePtr, calibrationData[0].calibration, 0, sampleSize);
            Marshal.FreeHGlobal(samplePtr);


            calibrationData[1].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_VEHICLE;
            calibrationData[1].calibration = new byte[80];
            var vehicleCal = new OV_VehicleCalibrationSample();
            vehicleCal.baseSample.boundingBox.height = 0.0876f;
            vehicleCal.baseSample.boundingBox.width = 0.1032f;
            vehicleCal.baseSample.boundingBox.x = 0.4597f;
            vehicleCal.baseSample.boundingBox.y = 0.5422f;
            vehicleCal.baseSample.snapshotIndex = 255;
            vehicleCal.topCenterPoint.x = 0.5004f;
            vehicleCal.topCenterPoint.y = 0.5505f;
            vehicleCal.numWheelSamples = 1;
            vehicleCal.wheelSamples = new OV_WheelPositionSample[4];
            vehicleCal.wheelSamples[0].location = new OV_VEHICLE_WHEEL_LOCATION();
            vehicleCal.wheelSamples[0].centerPoint.x = 0.5066f;
            vehicleCal.wheelSamples[0].centerPoint.y = 0.6214f;

            sampleSize = Marshal.SizeOf(vehicleCal);
            samplePtr = Marshal.AllocHGlobal(sampleSize);
            Marshal.StructureToPtr(vehicleCal, samplePtr, true);
            Marshal.Copy(samplePtr, calibrationData[1].calibration, 0, sampleSize);
            Marshal.FreeHGlobal(samplePtr);


            calibrationData[2].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_PERSON;
            calibrationData[2].calibration = new byte[80];
            personCal = new OV_PersonCalibrationSample();
            personCal.baseSample.boundingBox.height = 0.0667f;
            personCal.baseSample.boundingBox.width = 0.0219f;
            personCal.baseSample.boundingBox.x = 0.8850f;
            personCal.baseSample.boundingBox.y = 0.5839f;
            personCal.baseSample.snapshotIndex = 255;
            personCal.headPoint.x = 0.8944f;
            personCal.headPoint.y = 0.5839f;
            personCal.footPoint.x = 0.8975f;
            personCal.footPoint.y = 0.6465f;

            sampleSize = Marshal.SizeOf(personCal);
            samplePtr = Marshal.AllocHGlobal(sampleSize);
            Marshal.StructureToPtr(personCal, samplePtr, true);
            Marshal.Copy(samplePtr, calibrationData[2].calibration, 0, sampleSize);
            Marshal.FreeHGlobal(samplePtr);

            return calibrationData;
        }

        /// <summary>
        /// Asks for an estimated person at foot points (0.25, 0.25), (0.5, 0.5) and (0.75, 0.75) in
        /// the current view. RulesForTrackigData is cleared first. Each success overwrites
        /// EstimatedPerson and appends three helper shapes, so after three successes the list holds
        /// nine shapes and EstimatedPerson holds the last estimate. Failures are logged and the
        /// loop continues.
        /// </summary>
        public void GetEstimatedPersons()
        {
            RulesForTrackigData.Clear();

            var currentViewID = new byte[16];
            OV.OVLib.GetViewID(OV.ovTheHandle, currentViewID);
            IntPtr calibVwIdPtr = Marshal.AllocHGlobal(currentViewID.Length);

            // Starts from the configured view type and is passed by ref, so a call may change the
            // value used by later iterations.
            var calibrationResult = _cameraViewTypeProperty;
            Marshal.Copy(currentViewID, 0, calibVwIdPtr, currentViewID.Length);

            int sampleSize = Marshal.SizeOf(new OV_CalibrationSample());

            for (int i = 1; i < 4; i++)
            {
                // store the pointer to the calibration sample
                IntPtr calibSamplePtr = Marshal.AllocHGlobal(sampleSize);

                var p = new OV_PointF(i*0.25f, i*0.25f);
                IntPtr footpoint = Marshal.AllocHGlobal(Marshal.SizeOf(p));
                Marshal.StructureToPtr(p, footpoint, true);
                
                var ovStatus = OV.OVLib.GetEstimatedHumanSample(OV.ovTheHandle, calibVwIdPtr, footpoint, calibSamplePtr, ref calibrationResult);

                if (ovStatus == OV_STATUS.OV_SUCCESS)
                {
                    // The result comes back as a generic sample, and its calibration bytes are
                    // unmarshalled again as a person sample.
                    var theSample =
                        (OV_CalibrationSample)
                            Marshal.PtrToStructure(calibSamplePtr, typeof (OV_CalibrationSample));

                    var thePersonSample = new OV_PersonCalibrationSample();
                    int size = Marshal.SizeOf(thePersonSample);
                    var ptr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(theSample.calibration, 0, ptr, size);
                    thePersonSample = (OV_PersonCalibrationSample) Marshal.PtrToStructure(ptr, typeof (OV_PersonCalibrationSample));

                    // Corners run (x, y), (x+w, y), (x+w, y+h), (x, y+h), taken from the returned
                    // bounding box.
                    EstimatedPerson.BoundingBox = new System.Windows.Point[4];
                    EstimatedPerson.BoundingBox[0] = new Point(thePersonSample.baseSample.boundingBox.x, thePersonSample.baseSample.boundingBox.y);
                    EstimatedPerson.BoundingBox[1] = new Point(thePersonSample.baseSample.boundingBox.x + thePersonSample.baseSample.boundingBox.width, thePersonSample.baseSample.boundingBox.y);
                    EstimatedPerson.BoundingBox[2] = new Point(thePersonSample.baseSample.boundingBox.x + thePersonSample.baseSample.boundingBox.width, thePersonSample.baseSample.boundingBox.y + thePersonSample.baseSample.boundingBox.height);
                    EstimatedPerson.BoundingBox[3] = new Point(thePersonSample.baseSample.boundingBox.x, thePersonSample.baseSample.boundingBox.y + thePersonSample.baseSample.boundingBox.height);
                    EstimatedPerson.FootPoint = new Point(thePersonSample.footPoint.x, thePersonSample.footPoint.y);
                    EstimatedPerson.HeadPoint = new Point(thePersonSample.headPoint.x, thePersonSample.headPoint.y);
                    AddEstimatedPersonToRules();
                    _log.Info("GetEstimatedHumanSample", "GetEstimatedHumanSample successfull");
                }
                else
                {
                    _log.Error("GetEstimatedHumanSample", String.Format("GetEstimatedHumanSample failed{0}", ovStatus));
                }
            }
        }

        [Obsolete]
        private System.Drawing.Point GetAbsolutPoint(Point p, int width, int height)
        {
            // Scales a relative point to pixels, truncating toward zero.
            return new System.Drawing.Point((int) (width*p.X), (int) (height*p.Y));
        }

        [Obsolete]
        private void AddEstimatedPersonToTestImage()
        {
            if (_testImage == null)
            {
                _testImage = new System.Drawing.Bitmap(OldSize.Width, OldSize.Height);
            }
        
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(_testImage);
      
        }

        /// <summary>
        /// Adds three CalibrationHelperValues shapes: the estimated box, a rectangle 0.004 wide and
        /// 0.002 high around the foot, and one 0.002 wide and 0.004 high around the head. For a
        /// foot at (0.5, 0.8), the foot corners are (0.498, 0.799), (0.502, 0.799), (0.502, 0.801)
        /// and (0.498, 0.801).
        /// </summary>
        private void AddEstimatedPersonToRules()
        {
            
            var currEstimationBox = new VcaRuleBase();
            currEstimationBox.RuleBaseType = VcaRuleBaseType.CalibrationHelperValues;
            currEstimationBox.PolyLines.Add(new List<Point>(EstimatedPerson.BoundingBox));
            RulesForTrackigData.Add(currEstimationBox);

            var foot = new VcaRuleBase();
            foot.RuleBaseType = VcaRuleBaseType.CalibrationHelperValues;
            var footList = new List<Point>() { new Point(EstimatedPerson.FootPoint.X - 0.002, EstimatedPerson.FootPoint.Y - 0.001), new Point(EstimatedPerson.FootPoint.X + 0.002, EstimatedPerson.FootPoint.Y - 0.001), new Point(EstimatedPerson.FootPoint.X + 0.002, EstimatedPerson.FootPoint.Y + 0.001), new Point(EstimatedPerson.FootPoint.X - 0.002, EstimatedPerson.FootPoint.Y + 0.001) };
            foot.PolyLines.Add(footList);
            RulesForTrackigData.Add(foot);

            var head = new VcaRuleBase();
            head.RuleBaseType = VcaRuleBaseType.CalibrationHelperValues;
            var headlist = new List<Point>() { new Point(EstimatedPerson.HeadPoint.X - 0.001, EstimatedPerson.HeadPoint.Y - 0.002), new Point(EstimatedPerson.HeadPoint.X + 0.001, EstimatedPerson.HeadPoint.Y - 0.002), new Point(EstimatedPerson.HeadPoint.X + 0.001, EstimatedPerson.HeadPoint.Y + 0.002), new Point(EstimatedPerson.HeadPoint.X - 0.001, EstimatedPerson.HeadPoint.Y + 0.002) };
            head.PolyLines.Add(headlist);
            RulesForTrackigData.Add(head);
        }

        #endregion  

        #region COUNTING

        public void SetCountForTransfer(long id, string name, long count)
        {
            // Overwrites the count for a rule; after AddCountForTransfer(7, n, 3) on a new rule,
            // SetCountForTransfer(7, n, 10) leaves 10.
            GetTrackingDataCount(id, name).Count = count;
        }

        public void AddCountForTransfer(long id, string name, long delta)
        {
            // Adds delta, creating the entry at 0 first, so two calls with delta 2 on a new rule
            // give 4.
            GetTrackingDataCount(id, name).Count += delta;
        }

        /// <summary>
        /// Matches on RuleID only; name is used when creating an entry and ignored for an existing
        /// one.
        /// </summary>
        private TrackingDataCount GetTrackingDataCount(long id,string name)
        {
            TrackingDataCount tdc = RuleCountsForTrackigData.FirstOrDefault(d=> d.RuleID.Equals(id));
            if (tdc == null)
            {
                 tdc = new TrackingDataCount(id, name, 0);
                RuleCountsForTrackigData.Add(tdc);
            }

            return tdc;
        }

        [Obsolete]
        private VideoAnalysisRuleOV6 CheckCounts(VideoAnalysisRuleOV6 rule)
        {
            return rule;
        }

        #endregion

        #region Targets

        [Obsolete]
        private void UpdateLastingAlertTargetList(ref List<TrackingDataTarget> lastingTargets, TrackingDataTarget[] alertTargets, TrackingDataTarget[] targets)
        {
            DeleteInvalidTargetsFromList(ref lastingTargets, targets);
            AddAlertTargetsToList(ref lastingTargets, alertTargets);
        }

        /// <summary>
        /// Adds each alert target whose Id is not already in the lasting list. The lookup is built
        /// once before the loop, so two alerts with the same new Id in one call are both added.
        /// </summary>
        private void AddAlertTargetsToList(ref List<TrackingDataTarget> lastingTargets, TrackingDataTarget[] alertTargets)
        {
            var lastingTargetSet = lastingTargets.ToLookup(t => t.Id);
            foreach (TrackingDataTarget target in alertTargets)
            {
                if (!lastingTargetSet.Contains(target.Id))
                {
                    lastingTargets.Add(target);
                }
            }
        }

        /// <summary>
        /// Keeps only lasting entries whose Id is among the current targets, replacing each kept
        /// entry with the current target object so its data is fresh. After RemoveAt, i steps back
        /// so the entry that moved into that index is checked next. With lasting Ids [1, 2, 3] and
        /// current [3], index 0 is removed twice, leaving [3].
        /// </summary>
        private void DeleteInvalidTargetsFromList(ref List<TrackingDataTarget> lastingTargets, TrackingDataTarget[] targets)
        {
            for (int i = 0; i < lastingTargets.Count; i++)
            {
                bool found = false;

                foreach (TrackingDataTarget target in targets)
                {
                    if (lastingTargets[i].Id == target.Id)
                    {
                        found = true;

                        lastingTargets[i] = target;

                        break;
                    }
                }

                if (found == false)
                {
                    lastingTargets.RemoveAt(i);
                    i--;
                }
            }
        }
        #endregion

        #region OvStateMachine

        /// <summary>
        /// Second setup step: only when the view state is UNKNOWN is a view added and the count
        /// moved to 2. Any other state keeps the count at 1, so the step is retried on the next
        /// frame.
        /// </summary>
        private void XLaddViews()
        {
            OV_VIEW_STATE state = OV.GetViewState();

            if (state == OV_VIEW_STATE.UNKNOWN)
            {
                _log.Debug(string.Format("PC_{0}: {1}", Processcounter, OV.AddView()));

                StateMachineCount = 2;
                state = OV.GetViewState();
                _log.Debug(string.Format("AddView: State: {0} GUID:", state));
                OV.CheckDefaultID();
            }

            _log.Debug(string.Format("PC_{0}: {1}", Processcounter, state));
        }
        /// <summary>
        /// First setup step. From READY_HAS_LIGHTING or UNKNOWN a view is tried: OV_VIEW_INIT moves
        /// the count to 1, and OV_SUCCESS moves it straight to 2. A READY view moves to 2 without a
        /// try. Any other state or result leaves the count at 0 for another attempt.
        /// </summary>
        private void XLtryAddViews()
        {
            OV_VIEW_STATE viewState = OV.GetViewState();
            // -2 only fills the log line when no try was made.
            OV_STATUS tryAddViewState = (OV_STATUS)(-2);

            if (viewState == OV_VIEW_STATE.READY_HAS_LIGHTING || viewState == OV_VIEW_STATE.UNKNOWN)
            {
                tryAddViewState = OV.TryAddView();
                if (tryAddViewState == OV_STATUS.OV_VIEW_INIT)
                {
                    StateMachineCount=1;
                    _log.Debug(string.Format("PC_{0}: VIEW INIT OK", Processcounter));
                    OV.CheckDefaultID();
                }
                else if (tryAddViewState == OV_STATUS.OV_SUCCESS)
                {
                    StateMachineCount=2; //recalibrate
                }
            }
            else if (viewState == OV_VIEW_STATE.READY)
            {
                StateMachineCount = 2;//recalibrate
            }
            _log.Debug(string.Format("PC_{0}: View State: {1} AddView Status: {2}", Processcounter, viewState, tryAddViewState));
        }

        #endregion

        #region Rules

        /// <summary>
        /// Removes rules from the library's default view and clears the converted rules, counts and
        /// tracking shapes, calibration helper shapes included.
        /// </summary>
        public void DeleteAllRules()
        {
            DeleteAllRulesFromViews();
            RulesReady4Ov.Clear();
            RuleCountsForTrackigData.Clear();
            RulesForTrackigData.Clear();
        }

        private void DeleteAllRulesFromViews()
        {
            OV.DeleteAllRulesFromDefaultView();
        }

        /// <summary>
        /// Pushes RulesReady4Ov again once StateMachineCount is at least 2. Before that, only a
        /// warning is logged, because the state machine transfers the rules itself after
        /// calibration succeeds.
        /// </summary>
        public void ReactivateRules()
        {
            if (StateMachineCount >= 2)
            {
                InitRules4Transfer();
            }
            else
            {
                _log.Warn("Reactivating rules failed, but this is not a problem during warmup. Valid rules will be started automatically.");
            }
        }

        /// <summary>
        /// Pushes each converted rule in list order; an empty list is only logged.
        /// </summary>
        private void TransferRules()
        {
            if (RulesReady4Ov.Count > 0)
            {
                foreach (OV_Rule rl in RulesReady4Ov)
                {
                    OV.pushOVRule(rl);
                }
            }
            else
            {
                _log.Warn("No Rules ready to transfer to the OV lib.");
            }
        }

        /// <summary>
        /// Deletes the rule with the given ruleId.
        /// </summary>
        /// <param name="ruleID">The rule that should be deleted.</param>
        public GarneRia.OV_Rule PullOVRule(OV_GUID ruleID)
        {
            return OV.PopOVRule(ruleID);
        }

        [Obsolete]
        public OV_EventDescription Convert(VcaRuleBase r)
        {
            return new OV_EventDescription(true);
        }

        [Obsolete]
        public OV_EventDescritionUnionModificationClass ConvertRaw(VcaRuleBase r)
        {
            return new OV_EventDescritionUnionModificationClass();
        }

        /// <summary>
        /// Builds a library rule from a host rule. Booleans become 1 or 0, isEnabled is always 1,
        /// and the description bytes come from DescriptionUnion.ToRawByte. If that throws, a zeroed
        /// 472-byte description is used unless the public description already carried bytes. For
        /// the two tripwire types the first two tripwires are logged; an error in that logging only
        /// gives a warning, and the rule is still returned.
        /// </summary>
        public OV_Rule SolnedorOVRule2OVRule(VideoAnalysisRuleOV rule)
        {
            OV_Rule newOVRule = OV.newOVRule();
            newOVRule.eventText = rule.EventText;
            newOVRule.isCountEvent = rule.IsCountEvent ? 1 : 0;
            newOVRule.isEnabled = 1; // use only enabled rules
            newOVRule.maximumFilter = rule.MaximumFilter;
            newOVRule.maxSizeChangeFilter = rule.MaxSizeChangeFilter;
            newOVRule.minimumFilter = rule.MinimumFilter;
            newOVRule.ruleDescription = rule.RuleDescriptionPublic;

            try
            {
                newOVRule.ruleDescription.description = rule.DescriptionUnion.ToRawByte();
            }
            catch
            {
                if (newOVRule.ruleDescription.description == null)
                {
                    newOVRule.ruleDescription.description = new byte[472];
                    newOVRule.ruleDescription.description.Initialize();
                }

                _log.Debug("Ov6toOvWrapperRule", "Description Union incorrect");
            }

            newOVRule.ruleName = rule.RuleNamePublic;
            newOVRule.useShapeDirectionFilter = rule.UseShapeDirectionFilter ? 1 : 0;

            if (rule.DescriptionUnion.myType == OV_EVENT_TYPE.OV_EVENT_TRIPWIRE_IN_OUT)
            {
                try
                {
                    _log.Debug("Ov6toOvWrapperRule", string.Format("Duration :{0}", rule.DescriptionUnion.multiLineTripWireEventDescription.duration));

                    _log.Debug("Ov6toOvWrapperRule",
                        string.Format("Tripwire 1: {0},{1} to {2},{3}",
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].startPoint.x,
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].startPoint.y,
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].endPoint.x,
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].endPoint.y));

                    _log.Debug("Ov6toOvWrapperRule",
                        string.Format("Tripwire 2: {0},{1} to {2},{3}",
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].startPoint.x,
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].startPoint.y,
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].endPoint.x,
                        rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].endPoint.y));
                }
                catch (Exception ex)
                {
                    _log.Warn("Ov6toOvWrapperRule", "Triwire: " + ex.Message);
                }
            }

            if (rule.DescriptionUnion.myType == OV_EVENT_TYPE.OV_EVENT_MULTI_SEG_MULTI_LINE_TRIPWIRE_IN_OUT)
            {
                try
                {
                    string t = string.Empty;

                    t += "Tripwire 1: ";
                    for (int i = 0; i < rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[0].tripwirePoints.numPoints; i++)
                    {
                        t += string.Format("{0},{1}::",
                            rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[0].tripwirePoints.points[i].x,
                            rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[0].tripwirePoints.points[i].y);
                    }

                    _log.Debug("Ov6toOvWrapperRule", t);

                    t = string.Empty;

                    t += "Tripwire 2: ";

                    for (int i = 0; i < rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[1].tripwirePoints.numPoints; i++)
                    {
                        t += string.Format("{0},{1}::",
                            rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[1].tripwirePoints.points[i].x,
                            rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[1].tripwirePoints.points[i].y);
                    }

                    _log.Debug("Ov6toOvWrapperRule", t);
                }
                catch
                {
                    _log.Warn("Can not convert multi segement multi line tripwire");
                }
            }
            return newOVRule;
        }

        public OV_Rule SolnedorOVRule2OVRule(VideoAnalysisRuleOV6 rule)
        {
            // Converts the OV6 rule with FromVideoAnalysisRuleOV6, then reuses the conversion
            // above.
            return SolnedorOVRule2OVRule(VideoAnalysisRuleOV.FromVideoAnalysisRuleOV6(rule));
        }

        public void AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV(VideoAnalysisRuleOV6 rule)
        {
            // Queues the converted rule for the next TransferRules and adds its description to the
            // shapes sent with tracking data; nothing reaches the library until calibration or
            // ReactivateRules.
            RulesReady4Ov.Add(SolnedorOVRule2OVRule(rule));
            RulesForTrackigData.Add(rule.RuleDescription);
        }

        #endregion

        #region MAIN

        /// <summary>
        /// Fetches the default ID, then pushes the queued rules. Exceptions are logged and not
        /// rethrown, so InnerProcessLoop still moves the count to 3 after a failed transfer.
        /// </summary>
        private void InitRules4Transfer()
        {
            try
            {
                OV.GetDefaultID();
                TransferRules();
                _log.Debug("rules transfered");
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Reads all events queued for this frame and raises Rulebreak once for each event that has
        /// slices. MyActualAlertTargets is reset first and ends holding the alert targets of the
        /// last such event. A failure on one event is logged and the next event is still read; a
        /// failure getting the count is logged and ends the pass. Returns true when the count was
        /// positive.
        /// </summary>
        private bool CheckEventOccurances(byte[] frame, long timestamp)
        {
            bool result = false;

            MyActualAlertTargets = null;

            try
            {
                int eventCount = OV.GetEventCount();

                for (int i = 0; i < eventCount; i++)
                {
                    try
                    {
                        result = true;

                        _log.Info("Event");

                        OV_EventOccurrence ev = new OV_EventOccurrence();
                        ev = OV.getNextEvent();

                        if (_log.IsDebug())
                        {
                            _log.Debug(ev.eventText);
                            _log.Debug(string.Format("Name: {0} ID: {1} PC: {2} Name: {3}", MyDevicesName, MyDevicesID, Processcounter, ev.ruleName));
                            _log.Debug(string.Format("Type: {0}", ev.eventDescription.type));
                            _log.Debug(string.Format("Target Classification: {0}", ev.eventDescription.targetClassification));
                        }

                        if (ev.slices != null)
                        {
                            if (ev.slices.Length > 0)
                            {
                                var myTargetsOffendingTmp = new OV_Target[ev.slices.Length];

                                int j = 0;

                                for (int h = 0; h < 1; h++)
                                {
                                    myTargetsOffendingTmp[j++] = ev.slices[h].target;
                                }

                                MyActualAlertTargets = myTargetsOffendingTmp.ConvertTargets(MyActualAlertTargets);

                                if (MyActualTargets != null)
                                {
                                    _log.Debug(string.Format("Number of Targets{0}", MyActualTargets.Length));
                                    foreach (var t in MyActualTargets)
                                        _log.Debug(string.Format("Target Class: {0}", t.ClassificationType));
                                }

                                // Handlers receive copies of the current targets and of this
                                // event's alert targets, together with the frame.
                                TriggerEvent(timestamp, ev.ruleName, frame, MyActualTargets, MyActualAlertTargets);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Name: {0} ID: {1} PC: {2} ErrorMessage: {3}", MyDevicesName, MyDevicesID, Processcounter, ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Name: {0} ID: {1} PC: {2} ErrorMessage: {3}", MyDevicesName, MyDevicesID, Processcounter, ex.Message));
            }

            return result;
        }

        /// <summary>
        /// Replaces MyActualTargets with the converted OV.GetTargets result. If that throws, the
        /// previous targets stay and the error is logged. The returned string is always empty.
        /// </summary>
        private string CheckTargets()
        {
            string ret = string.Empty;
            try
            {
                MyActualTargets = OV.GetTargets().ConvertTargets(MyActualTargets);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            return ret;
        }

        void GenerateMessages()
        {
        }

        /// <summary>
        /// Disposes OV only when it reports itself initialised, and only then clears InitDone; a
        /// null or uninitialised OV leaves InitDone as it was.
        /// </summary>
        public void DeInit()
        {
            if (OV != null)
            {
                if (OV.isInitialized())
                {
                    OV.dispose();
                    InitDone = false;
                }
            }
        }

        /// <summary>
        /// Tears down and swaps in a fresh wrapper, resetting the state machine and the expected
        /// frame size; the new wrapper is set up only by InitMe. Processcounter and the stored view
        /// state are kept, so the 70-pass warmup is already met on the next pass.
        /// </summary>
        public void ReInit()
        {
            DeInit();

            StateMachineCount = 0;

            OldSize = System.Drawing.Size.Empty;

            OV = new GarneRia.OVWrapper();
        }

        /// <summary>
        /// Asks the processing loop to stop and waits in 100 ms steps for it to confirm, giving up
        /// after 101 sleeps, about 10.1 seconds. Confirmation comes only from the end of an
        /// InnerProcessLoop pass, so with no frames arriving the full wait is spent. OV is then
        /// disposed and set to null, so the DeInit call that follows finds no wrapper. Errors from
        /// both steps are logged at debug level.
        /// </summary>
        public void Dispose()
        {
            InnerLoopMarkedToStop = true;

            if (!InnerLoopStopped)
            {
                int counter = 0;
                while (!InnerLoopStopped)
                {
                    Thread.Sleep(100);
                    counter++;
                    if (counter>100) {
                        break;
                    }
                }
            }

            try
            {
                if (OV != null)
                {
                    OV.dispose();
                    OV = null;
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message);
            }

            try
            {
                DeInit();
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message);
            }
        }


        #endregion

        #region Utility

        /// <summary>
        /// Converts relative coordinates to pixels, truncating toward zero: width 640 with x 0.5
        /// gives 320, and x 0.999 gives 639.
        /// </summary>
        public System.Drawing.Point GetPoint(int width, int height, float x, float y)
        {
            return new System.Drawing.Point((int)(width * x), (int)(height * y));
        }

        public void SetCounting(bool on)
        {
            IsCounting = on;
        }

        #endregion  

        #region ComplexParameters

        /// <summary>
        /// Parses "number:value" pairs separated by ';' and replaces the stored list. A comma in a
        /// value is read as a decimal point, so "12:0,5;7:3" gives (12, 0.5) and (7, 3). Pairs that
        /// do not split into exactly two parts are skipped silently, and pairs that fail to parse
        /// are logged and skipped. parameters must not be null.
        /// </summary>
        public void SetComplexParamters(bool autoAcquire, bool forceView, string parameters)
        {
            _autoAquire = autoAcquire;
            _forceView = forceView;
            _complexParameters.Clear();
            if (parameters.Length > 0)
            {
                try
                {
                    string[] single = parameters.Split(';');

                    foreach (string s in single)
                    {
                        try
                        {
                            string[] keyvalue = s.Split(':');

                            if (keyvalue.Length == 2)
                            {
                                keyvalue[1] = keyvalue[1].Replace(",", ".");
                                _complexParameters.Add(new ComplexParameter(int.Parse(keyvalue[0]), double.Parse(keyvalue[1], CultureInfo.InvariantCulture)));
                            }
                        }
                        catch
                        {
                            _log.Warn("Failed to add: " + s);
                        }
                    }
                }
                catch
                {
                    _log.Warn("Failed to split: " + parameters);
                }
            }
            // With a live handle the parameters take effect now; otherwise InitMe applies them
            // after loading. The auto-acquire and force-view flags are used only by InitMe.
            if (OV != null)
            {
                if (OV.ovTheHandle != IntPtr.Zero)
                {
                    foreach (ComplexParameter cp in _complexParameters)
                    {
                        SetNumberedParameter(cp);
                    }
                }
            }
        }

        #endregion  

        /// <summary>
        /// Filled by SetComplexParamters and applied by it and by InitMe; ReInit leaves it
        /// untouched.
        /// </summary>
        private List<ComplexParameter> _complexParameters = new List<ComplexParameter>();

        public delegate void AsyncWriteTrackingDelegate(long messageID, long videoSourceEntityId, IPEndPoint cmgrAddress, byte[] data, long time);
    }
}
