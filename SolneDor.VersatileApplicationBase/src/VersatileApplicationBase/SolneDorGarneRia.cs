/*
 * Drives one video source's frames through the OV object and turns its results into rule-break
 * events and serialized tracking data. InitME loads and initializes OV with UnlockKey and LicKey
 * and applies the numbered parameters prepared by SetComplexParamters. SetLogger must run before
 * frames arrive, because it is the only place the tracking-data writer is created. ProcessFrame
 * admits one frame at a time through the InnerLoopBusy flag and hands it to InnerProcessLoop. That
 * loop advances StateMachineCount through view setup (0 and 1) and calibration (2) to normal
 * operation (3), where events are read and raised, and on every pass it sends current targets,
 * alert targets, rule outlines and counts through the writer.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using SolneDor.Base;
using GarneRia;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.VaCommon;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using SolneDor.Media;
using SolneDor.TextResources;
using ExtensionMethods;

namespace SolneDor.VersatileApplicationBase
{
    public class SolneDorGarneRia
    {
        public delegate void AsyncWriteTrackingDelegate(long a, long b, IPEndPoint c, byte[] d, long e);

        /// <summary>
        /// Replaced with a new instance by ReInit and set to null by Dispose; SetComplexParamters
        /// and DeInit check for null before using it.
        /// </summary>
        public OVWrapper OV = new OVWrapper();
        public string KeyFilePath = string.Empty;
      
        /// <summary>
        /// Guards only the check-and-set of InnerLoopBusy in ProcessFrame; the frame processing
        /// itself runs outside the lock.
        /// </summary>
        public object LockInnerLoopObject = new object();
        /// <summary>
        /// Outlines sent with every tracking frame: descriptions of queued rules, or the
        /// estimated-person boxes that GetEstimatedPersons writes after clearing the list.
        /// </summary>
        public List<VcaRuleBase> RulesForTrackigData = new List<VcaRuleBase>();
        /// <summary>
        /// Per-rule counts sent with every tracking frame, keyed by RuleID and kept by
        /// SetCountForTransfer and AddCountForTransfer.
        /// </summary>
        public List<TrackingDataCount> RuleCountsForTrackigData = new List<TrackingDataCount>();

        /// <summary>
        /// All three start at -1; MyDevicesID appears only in log text, while VideoSourceID and
        /// ServiceID are set by InitME and go into each tracking-data record.
        /// </summary>
        public long MyDevicesID = -1;
        public long ServiceID = -1;
        public long VideoSourceID = -1;

        /// <summary>
        /// Alert targets kept across frames: each frame appends new alert targets by Id and drops
        /// entries whose Id no longer appears among the current targets, so an alerted object keeps
        /// being reported while it is still tracked.
        /// </summary>
        public List<TrackingDataTarget> MyLastingAlertTargets = new List<TrackingDataTarget>();
        /// <summary>
        /// Converted rules waiting to be pushed into OV; they are pushed on the move to state 3 and
        /// again by ReactivateRules, and cleared by DeleteAllRules.
        /// </summary>
        protected IList<OV_Rule> RulesReady4Ov = new List<OV_Rule>();
        protected IList<OV_View> ViewsReady4Ov = new List<OV_View>();

        private string myDevicesName = "no name";

        /// <summary>
        /// Replaced by SetLogger, which also rebuilds the tracking-data writer around the new
        /// logger.
        /// </summary>
        private DeviceLogger Log = new DeviceLogger(LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
              
        /// <summary>
        /// Last view state seen in state 3; because it starts at UNKNOWN_VIEW, the first change to
        /// OK raises no ViewRestored.
        /// </summary>
        private OV_VIEW_STATE theOvViewState = OV_VIEW_STATE.OV_VIEW_STATE_UNKNOWN_VIEW;

        /// <summary>
        /// Subtracted from the frame timestamp for the tracking-data container, so timestamp 10000
        /// becomes 9500.
        /// </summary>
        private const int OffsetOv = -500;

        /// <summary>
        /// Session and client of the current calibration loop; -1 until SetCalibrationLoop sets
        /// them, and compared there to decide whether the writer connection must be reset.
        /// </summary>
        private long LoopSessionID = -1;
        private long LoopClientID = -1;

        /// <summary>
        /// Frame size that every frame must match; while empty, InitME or the first accepted frame
        /// fixes it, and ReInit empties it again.
        /// </summary>
        public Size OldSize = new Size(0,0);

        /// <summary>
        /// Raised by TriggerEvent with freshly allocated frame and target arrays; with no handler
        /// attached an error is logged instead.
        /// </summary>
        public event Action<object,  VaEventArgs> Rulebreak;

        /// <summary>
        /// Raised by LicenseEvent; with no handler attached an error is logged instead.
        /// </summary>
        public event Action<object, EventArgs> Licensebreak;

        /// <summary>
        /// Raised in state 3 when the view state changes to UNKNOWN_VIEW or NO_VIEW.
        /// </summary>
        public event Action<object, EventArgs> UnknownView;

        /// <summary>
        /// Raised in state 3 when the view state changes to OK from any state other than
        /// UNKNOWN_VIEW.
        /// </summary>
        public event Action<object, EventArgs> ViewRestored;

        /// <summary>
        /// Raised in state 3 when the view state changes to SIGNAL_TOO_BAD.
        /// </summary>
        public event Action<object, EventArgs> BadSignal;

        /// <summary>
        /// Overwritten by each successful estimate in GetEstimatedPersons, so after that call it
        /// holds the last one.
        /// </summary>
        public PersonCalibrationData EstimatedPerson = new PersonCalibrationData();

        public string MyDevicesName
        {
            get { return myDevicesName; }
            // Keeps the logger's device name in step so every later log line carries this name.
            set
            {
                myDevicesName = value;
                Log.DeviceName = myDevicesName;
            }
        }
        

        /// <summary>
        /// Current stored view state after Convert, as text; it only changes while in state 3.
        /// </summary>
        public string TheOvViewState { get { return theOvViewState.Convert().ToString();  } }


        /// <summary>
        /// The four callback delegates are held in fields so they stay reachable as long as this
        /// object lives; a delegate referenced only from a local could be collected while the code
        /// it was registered with still calls it.
        /// </summary>
        private GarneRia.VaLogFxn MyVaLogFxn;

        private GarneRia.CreateGuidFxn MyCreateGuidFxn;

        private GarneRia.StorageWriteFxn MyStorageWriteFxn;

        private GarneRia.StorageReadFxn MyStorageReadFxn;


        /// <summary>
        /// Copied from the video source in InitME and read by GetCalibrationresultFromPhysics when
        /// UseCameraPhysics is set.
        /// </summary>
        public CameraPhysics CameraPhysics;

        /// <summary>
        /// True while one frame is inside InnerProcessLoop; frames arriving meanwhile are counted
        /// as skipped rather than queued.
        /// </summary>
        public bool InnerLoopBusy = false;
        
        public bool Warmedup;

        /// <summary>
        /// Set only after InitME completes every step; ProcessFrame returns an empty string while
        /// it is false.
        /// </summary>
        public bool InitDone = false;

        /// <summary>
        /// Set by Dispose; InnerProcessLoop then sets InnerLoopStopped at the end of its next pass,
        /// and later passes return "loop stopped".
        /// </summary>
        public bool InnerLoopMarkedToStop = false;

        public bool InnerLoopStopped = false;

        public bool UseCameraPhysics;

        /// <summary>
        /// Write-only; the value is converted and stored in CameraViewTypeProperty, which both
        /// calibration paths and the person estimate pass on.
        /// </summary>
        public VCACameraViewType CameraViewType
        {
            set
            {
                CameraViewTypeProperty = value.Convert();
            }
        }

        /// <summary>
        /// View and calibration stage: 0 tries TryAddView, 1 waits for AddView, 2 calibrates and
        /// pushes rules, 3 reads events and view state.
        /// </summary>
        public int StateMachineCount = 0;


        public int ActualWidth;

        public int ActualHeight;

        /// <summary>
        /// FramesProccessed, FramesViolated and FramesSkipped are reported by GetFrameCount in that
        /// order.
        /// </summary>
        public long FramesProccessed;

        public long FramesViolated;

        public long FramesSkipped;

        /// <summary>
        /// FramesInRow and FramesFailedInRow count runs of accepted and dropped frames; each run is
        /// logged and reset when a frame of the other kind arrives.
        /// </summary>
        public long FramesInRow;

        public long FramesFailedInRow;

        /// <summary>
        /// Counts passes through InnerProcessLoop that were not stopped, including passes before OV
        /// is initialized; view setup starts once it exceeds 70.
        /// </summary>
        public long Processcounter;

        /// <summary>
        /// Targets from the latest CheckTargets; left unchanged if reading them fails.
        /// </summary>
        public TrackingDataTarget[] MyActualTargets;

        /// <summary>
        /// Alert targets from this frame's events; reset to null at the start of event checking and
        /// on every warmup pass.
        /// </summary>
        public TrackingDataTarget[] MyActualAlertTargets;

        /// <summary>
        /// Passed unchanged into every tracking-data record.
        /// </summary>
        public IPEndPoint CameraManagment;

        /// <summary>
        /// LicKey goes to OV.InitMemory and UnlockKey to LoadLibrary in InitME, so both must be set
        /// before InitME runs.
        /// </summary>
        public byte[] LicKey;

        public byte[] UnlockKey;

        [Obsolete]
        public static void MyCallbackTracking(IAsyncResult ar)
        {
        }

        /// <summary>
        /// Returns true only if memory initialization succeeds and every following setup step runs
        /// without an exception; InitDone mirrors that result. Stored number/value pairs are
        /// applied after the full parameter table is read, so SetComplexParamters should run first
        /// for them to take effect at start-up.
        /// </summary>
        public bool InitME(int width,int height, VideoSourceEntity videoSource, long serviceID, IPEndPoint cm, VideoAnalysis vcaChannel)
        {                     

            bool ret = false;
            // OldSize is only set when empty, so a second InitME with other dimensions keeps the
            // earlier size and ProcessFrame rejects the new frames until ReInit empties it.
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

            // Cleared before setup so ProcessFrame ignores frames while initialization runs or
            // after it fails.
            InitDone = false;

            ActualHeight = height;
            ActualWidth = width;

            Log.Debug("Init OV Lib");  
            // setUncrypted, LoadLibrary and RegisterCallbacks run outside the try, so an exception
            // from them reaches the caller instead of becoming a false result.
            OV.setUncrypted(true);

            OV.OVLib.LoadLibrary(UnlockKey, 16, IntPtr.Zero);

            MyVaLogFxn = Callbacks.Log;
            MyCreateGuidFxn = Callbacks.CreateGuid;
            MyStorageWriteFxn = Callbacks.StorageWrite;
            MyStorageReadFxn = Callbacks.StorageRead;

            OV.OVLib.RegisterCallbacks(MyVaLogFxn, 
                MyCreateGuidFxn,
                MyStorageWriteFxn,
                MyStorageReadFxn,
                null);
            
            try
            {
                // Every later step depends on this; on false the rest is skipped, an error is
                // logged and the method returns false.
                ret = OV.InitMemory(width, height, LicKey);

                if (ret)
                {
                    Log.Debug(string.Format("DeviceEntityID: {0}\n", MyDevicesID));

                    OV.GetOVLicense();

                    if (AutoAquire)
                    {
                        OV.activateAutoAquire(true);
                    }

                    if(ForceView)
                    {
                        OV.activateForceView(true);
                    }

                    // The table is kept in AllNumericParameters because SetNumberedParameter needs
                    // it to find each parameter's type.
                    AllNumericParameters = OV.GetAllAnonParametersInfo();
                    
                    WriteParameters(AllNumericParameters);
                    
                    // Pairs are applied in list order, so a number that appears twice ends with
                    // its last value.
                    foreach(var p in complexParameters)
                    {
                        SetNumberedParameter(p);
                    }
                    

                    OV.SetDefaultID();

                    InitDone = true;
                }
                else
                {
                    Log.Error("InitME", "OV.InitMemory can not initialize memory");
                }
                
            }
            catch (Exception e)
            {
                ret = false;
                Log.Error(e);
            }
            
            return ret;
        }

        /// <summary>
        /// Replaces the logger and creates a new TrackingDataWriter around it; since the writer is
        /// only created here, this must run before frames are processed or SetCalibrationLoop
        /// resets a connection.
        /// </summary>
        public void SetLogger(DeviceLogger log)
        {
            Log = log;
            MyTrackingDataWriter = new TrackingDataWriter(Log);
        }

        /// <summary>
        /// Applies one number/value pair: the number is looked up in AllNumericParameters to learn
        /// its type, the double value is cast to that type, and the parameter list that
        /// OV.SetAnonParameter returns is logged. A number missing from the table is ignored
        /// without any message.
        /// </summary>
        public void SetNumberedParameter(ComplexParameter cp)     
        {
            if(AllNumericParameters == null)
            {
                Log.Error("AllNumericParameters is null.");
                return;
            }
            // Only the number is set here; type and value are filled in once the number is matched
            // in the table.
            var p = new OV_Parameter {number= cp.Number };

            for(int i = 0;i < AllNumericParameters.Length;i++)
            {                              
                if (cp.Number == AllNumericParameters[i].parameter.number)
                {
                    p.type = AllNumericParameters[i].parameter.type;
                    switch (AllNumericParameters[i].parameter.type)
                    {
                        // Casts from double truncate toward zero for the integer types, so 2.9
                        // becomes 2 for an INT32 parameter; the boolean field takes the integer
                        // cast, so 1.0 gives 1.
                        case OV_PARAMETER_TYPE.OV_PARAMETER_BOOLEAN_TYPE: p.value.booleanVal = (int)(cp.Value); break;
                        case OV_PARAMETER_TYPE.OV_PARAMETER_FLOAT_TYPE: p.value.floatVal = (float)(cp.Value); break;
                        case OV_PARAMETER_TYPE.OV_PARAMETER_INT32_TYPE: p.value.s32Val = (int)(cp.Value); break;
                        case OV_PARAMETER_TYPE.OV_PARAMETER_UINT16_TYPE: p.value.u16Val = (ushort)(cp.Value); break;
                        case OV_PARAMETER_TYPE.OV_PARAMETER_UINT32_TYPE: p.value.u32Val = (uint)(cp.Value); break;
                        case OV_PARAMETER_TYPE.OV_PARAMETER_UINT8_TYPE: p.value.u8Val = (Byte)(cp.Value); break;
                        // An unrecognized type is still sent, with a float zero as its value.
                        default: p.value.floatVal = 0.0f; break;
                    }
                    if (OV != null)
                    {
                        Log.Info("SetParameter",$"Setting No. {cp.Number} to value {cp.Value}");
                        // Logs the parameter list returned by SetAnonParameter.
                        WriteParameters(OV.SetAnonParameter(p));
                    }
                }
                
            }
        }

        /// <summary>
        /// Logs one line per parameter with its default, minimum, maximum and current value, each
        /// read from the union field that matches its type. Entries with number 0 or an
        /// unrecognized type are left out, and a positive restartOnChange appends "need restart".
        /// </summary>
        public void WriteParameters(OV_ParameterInformation[] numericParameters)
        {
            Log.Info("WriteParameters", "List of Parameters:");
            for (int i = 0; i < numericParameters.Length; i++)
            {
                var value = "";
                var def = "";
                var min = "";
                var max = "";
                var showIt = true;
                switch (numericParameters[i].parameter.type)
                {
                    case OV_PARAMETER_TYPE.OV_PARAMETER_BOOLEAN_TYPE:
                        value = numericParameters[i].parameter.value.booleanVal.ToString();
                        def = numericParameters[i].defaultValue.booleanVal.ToString();
                        min = numericParameters[i].minValue.booleanVal.ToString();
                        max = numericParameters[i].maxValue.booleanVal.ToString();
                        break;
                    case OV_PARAMETER_TYPE.OV_PARAMETER_FLOAT_TYPE:
                        value = numericParameters[i].parameter.value.floatVal.ToString();
                        def = numericParameters[i].defaultValue.floatVal.ToString();
                        min = numericParameters[i].minValue.floatVal.ToString();
                        max = numericParameters[i].maxValue.floatVal.ToString();
                        break;
                    case OV_PARAMETER_TYPE.OV_PARAMETER_INT32_TYPE:
                        value = numericParameters[i].parameter.value.s32Val.ToString();
                        def = numericParameters[i].defaultValue.s32Val.ToString();
                        min = numericParameters[i].minValue.s32Val.ToString();
                        max = numericParameters[i].maxValue.s32Val.ToString();
                        break;
                    case OV_PARAMETER_TYPE.OV_PARAMETER_UINT16_TYPE:
                        value = numericParameters[i].parameter.value.u16Val.ToString();
                        def = numericParameters[i].defaultValue.u16Val.ToString();
                        min = numericParameters[i].minValue.u16Val.ToString();
                        max = numericParameters[i].maxValue.u16Val.ToString();
                        break;
                    case OV_PARAMETER_TYPE.OV_PARAMETER_UINT32_TYPE:
                        value = numericParameters[i].parameter.value.u32Val.ToString();
                        def = numericParameters[i].defaultValue.u32Val.ToString();
                        min = numericParameters[i].minValue.u32Val.ToString();
                        max = numericParameters[i].maxValue.u32Val.ToString();
                        break;
                    case OV_PARAMETER_TYPE.OV_PARAMETER_UINT8_TYPE:
                        value = numericParameters[i].parameter.value.u8Val.ToString();
                        def = numericParameters[i].defaultValue.u8Val.ToString();
                        min = numericParameters[i].minValue.u8Val.ToString();
                        max = numericParameters[i].maxValue.u8Val.ToString();
                        break;
                    default:
                        value = "n.n.";
                        showIt = false;
                        break;
                }
                if ((showIt) && (numericParameters[i].parameter.number != 0))
                    Log.Info("Init", $"No. {numericParameters[i].parameter.number}; def: {def}; min: {min}; max: {max}; val: {value}; type: {numericParameters[i].parameter.type}{((numericParameters[i].restartOnChange > 0) ? " need restart" : "")}");
            }
        }

        /// <summary>
        /// Opens the file read-only and reads into a char array whose length is the file's byte
        /// length; Keylength is set to that length as a side effect. A missing file throws from the
        /// FileStream constructor.
        /// </summary>
        public char[] Readfile(string Filename)
        {            
            
            using (System.IO.StreamReader oReader = new System.IO.StreamReader(new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
            {
                Keylength = (int)(oReader.BaseStream.Length);
                char[] cCharArray = new char[Keylength];
                oReader.ReadBlock(cCharArray, 0, Keylength);

                return cCharArray;
            }
        }

        /// <summary>
        /// Builds the arguments for Rulebreak: new arrays are allocated for the frame and both
        /// target lists and the contents copied in, so the handler gets arrays separate from the
        /// ones this class keeps reassigning. Width and Height are only set when a frame is given.
        /// </summary>
        public void TriggerEvent(long timestamp, string RuleName, byte[] frame, TrackingDataTarget[] targets, TrackingDataTarget[] alertTargets)
        {
            var newEvent = new VaEventArgs()
            {
                RuleName = RuleName,
                TimeStamp = timestamp,
            };

            if (frame != null)
            {
                newEvent.RuleBreakFrame = new byte[frame.Length];
            }
            else
            {
                newEvent.RuleBreakFrame = null;
            }

            if (targets != null)
            {
                //Create Copy before handing of event
                newEvent.Targets = new TrackingDataTarget[targets.Length];
                targets.CopyTo(newEvent.Targets, 0);
                
            }
            if (alertTargets != null)
            {
                //Create Copy before handing of event
                newEvent.AlertTargets= new TrackingDataTarget[alertTargets.Length];
                alertTargets.CopyTo(newEvent.AlertTargets, 0);
            }

            if (frame != null)
            {
                newEvent.Width = ActualWidth;
                
                newEvent.Height = ActualHeight;

                frame.CopyTo(newEvent.RuleBreakFrame, 0);
            }

            if (Rulebreak != null)
            {
                Rulebreak(this, newEvent);
            }
            else
            {
                Log.Error("No Rule TriggerEvents!");
            }

        }

        public void LicenseEvent()
        {
            EventArgs newEvent = new EventArgs();
            if (Licensebreak != null)
            {
                Licensebreak(this, newEvent);
            }
            else
            {
                Log.Error("No License Eventhandler!");
            }
        }



        /// <summary>
        /// Returns a new three-element array holding processed, violated and skipped counts in that
        /// order.
        /// </summary>
        public long[] GetFrameCount()
        {
            long[] FrameCount = new long[] { 0, 0, 0 };
            try
            {
                FrameCount[0] = FramesProccessed;
                FrameCount[1] = FramesViolated;
                FrameCount[2] = FramesSkipped;
            }
            catch
            {
                Log.Info("Can not get frame count.");
            }

            return FrameCount;
        }

        /// <summary>
        /// When true, each tracking frame is sent with the shifted timestamp and the loop session
        /// and client IDs instead of the normal record.
        /// </summary>
        private bool calibrationLoop;

        /// <summary>
        /// Set by Readfile to the byte length of the file it read.
        /// </summary>
        public int Keylength;
        
        /// <summary>
        /// Stores the loop flag and the session and client IDs and resets the writer connection if
        /// any of the three changed. Example: from the start values -1, -1 and false, a call (true,
        /// 5, 7) resets; repeating the same call does not.
        /// </summary>
        public void SetCalibrationLoop(bool loop,long sessionId,long clientID)
        {
            bool reset=false;
            if(LoopClientID!=clientID)
            {
                reset = true;
            }
            if (LoopSessionID != sessionId)
            {
                reset = true;
            }
            if(calibrationLoop!=loop)
            {
                reset = true;
            }
            LoopClientID = clientID;
            LoopSessionID = sessionId;
            calibrationLoop = loop;
            if(reset)
            {
                MyTrackingDataWriter.ResetConnection();    
            }
            
        }



        /// <summary>
        /// Entry point for each frame. Returns an empty string when not initialized, when another
        /// frame is still being processed, or when the size differs from OldSize; otherwise returns
        /// InnerProcessLoop's result. Only one frame runs at a time and the others are dropped, not
        /// waited for.
        /// </summary>
        public string ProcessFrame(byte[] frame, int w, int h, long timestamp)
        {


            if (InitDone == false)
            {
                return string.Empty;
            }


            // The unlocked check lets busy frames be dropped without taking the lock; the check is
            // repeated inside the lock so two threads that both saw false cannot both proceed.
            if (InnerLoopBusy == false)
            {

                lock (LockInnerLoopObject)
                {
                    if (InnerLoopBusy)
                    {
                        Log.Fatal("Thread overrunning a lock. Critical Situation!");
                        FramesSkipped++;
                        return string.Empty;
                    }
                    InnerLoopBusy = true;
                }
                // Example: with OldSize 640x480, a 1280x720 frame logs a mismatch and is dropped;
                // InnerLoopBusy is cleared first so the next frame can enter.
                if (OldSize.IsEmpty)
                {
                    OldSize = new Size(w, h);
                }
                else if (w != OldSize.Width || h != OldSize.Height)
                {
                    Log.Error($"Image Resolution Mismatch: {OldSize.Width} x {OldSize.Height} expected.{w} x {h} delivered!");
                    InnerLoopBusy = false;
                    return string.Empty;
                }
                // Example: three frames dropped while busy leave FramesFailedInRow at 3; this
                // accepted frame logs "3 frames skipped in a row" and resets it.
                FramesInRow++;
                if (FramesFailedInRow > 0)
                {
                    Log.Debug(string.Format("{0} frames skipped in a row.", FramesFailedInRow));
                    FramesFailedInRow = 0;
                }
                // Clearing InnerLoopBusy before rethrowing keeps one failing frame from blocking
                // every later one; on a normal return InnerProcessLoop clears it itself.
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
            else
            {
                // A dropped frame ends the current run of accepted frames, which is logged and
                // reset.
                FramesSkipped++;
                FramesFailedInRow++;
                if (FramesInRow > 0)
                {
                    Log.Debug(string.Format("{0} frames processed in a row.", FramesInRow));
                    FramesInRow = 0;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs one frame through OV and the setup state machine, then reports targets. Per pass:
        /// feed the frame, advance view setup or calibration, read targets and trim the lasting
        /// alert list, read events and view state in state 3, merge alert targets into the lasting
        /// list, then build and send the tracking frame. Returns "loop stopped" after a stop and an
        /// empty string otherwise.
        /// </summary>
        private string InnerProcessLoop(byte[] frame, int w, int h, long timestamp)
        {

            if (InnerLoopStopped)
            {
                return "loop stopped";
            }

            Processcounter++;
            string res = string.Empty;
            // Clears the busy flag before the early return so the next frame can enter, and pauses
            // briefly before returning while OV is not ready.
            if (OV.isInitialized() == false)
            {
                InnerLoopBusy = false;
                Thread.Sleep(10);
                return string.Empty;
            }

            OV.FrameRequested();  //Frame will be requested, aquired and pushed in the lib
            // The frame is fed to OV on every pass, including the warmup passes before view setup
            // begins.
            OV.processFrameRGB(frame, w, h);

            // View setup waits until more than 70 passes have run; on the 71st pass, state 0 calls
            // XLtryAddViews and state 1 calls XLaddViews, each of which may move the state
            // forward.
            if (StateMachineCount < 2)
            {
                if (Processcounter > 70)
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
            }

            if (StateMachineCount > 2)
            {
                GenerateMessages();
            }
            // State 2 retries CalibrateView on every frame until it succeeds; then the queued
            // rules are pushed and the state becomes 3, even if pushing them logged an error.
            if (StateMachineCount == 2)
            {


                Log.Info("Warmup done, try to calibrate view...");
                if(CalibrateView())
                {
                    InitRules4Transfer();
                    Log.Info("...transfer rules...");
                    StateMachineCount = 3;
                }
                
            }
            // True for every value this class assigns to StateMachineCount, so targets are read on
            // every pass.
            if (StateMachineCount > -1)
            {

                CheckTargets();
                // The lasting list is only trimmed when at least one target exists, so a frame
                // with no targets keeps every lasting alert target.
                if (MyActualTargets != null && MyActualTargets.Length > 0)
                {
                    DeleteInvalidTargetsFromList(ref MyLastingAlertTargets, MyActualTargets);
                }
            }
            if (StateMachineCount > 2)
            {

                CheckEventOccurances(frame, timestamp);

                // Events fire only on a change of state, and the stored state is updated after all
                // checks, so the ViewRestored test compares against the previous state.
                GarneRia.OV_VIEW_STATE ovViewState = OV.GetViewState();
                if (theOvViewState != ovViewState)
                {
                    Log.Info(string.Format("View State changed from {0} to {1}", theOvViewState, ovViewState));
                    if (ovViewState == OV_VIEW_STATE.OV_VIEW_STATE_SIGNAL_TOO_BAD)
                    {
                        BadSignal?.Invoke(this, new EventArgs());
                    }
                    if (ovViewState == OV_VIEW_STATE.OV_VIEW_STATE_UNKNOWN_VIEW || ovViewState == OV_VIEW_STATE.OV_VIEW_STATE_NO_VIEW)
                    {
                        UnknownView?.Invoke(this, new EventArgs());
                    }
                    if (ovViewState == OV_VIEW_STATE.OV_VIEW_STATE_OK && theOvViewState != OV_VIEW_STATE.OV_VIEW_STATE_UNKNOWN_VIEW)
                    {
                        ViewRestored?.Invoke(this, new EventArgs());
                    }
                    theOvViewState = ovViewState;
                }
            }
            else
            { //Warmup
                // No alert targets are reported before state 3.
                MyActualAlertTargets = null;
            }

            // Alert targets whose Id is not yet in the lasting list are appended to it.
            if (MyActualAlertTargets != null)
            {
                AddAlertTargetsToList(ref MyLastingAlertTargets, MyActualAlertTargets);
            }


            // Tracking data is built and sent on every pass; any exception in building or sending
            // is logged and the pass still finishes.
            if (StateMachineCount > -1)
            {
                try
                {
                    // The container timestamp is 500 lower than the frame's, so 10000 becomes
                    // 9500; alert targets include this frame's and the lasting ones.
                    TrackingDataContainer td_con = new TrackingDataContainer(timestamp + OffsetOv);
                    if (MyActualTargets != null)
                    {
                        td_con.Targets.AddRange(MyActualTargets);
                    }
                    if(MyActualAlertTargets != null)
                    {
                        td_con.AlertTargets.AddRange(MyActualAlertTargets);
                    }
                    if(MyLastingAlertTargets != null)
                    {
                        td_con.AlertTargets.AddRange(MyLastingAlertTargets);
                    }
                    if(RulesForTrackigData != null)
                    {
                        td_con.Rules.AddRange(RulesForTrackigData);
                    }
                    if(RuleCountsForTrackigData != null)
                    {
                        td_con.Counts.AddRange(RuleCountsForTrackigData);
                    }
                    try
                    {
                        // A failure to limit the size is only a warning; the container is
                        // serialized as it stands.
                        td_con.LimitSize(28);
                    }
                    catch (Exception e)
                    {
                        Log.Warn($"Limit Size Of Tracking Data: {e.Message}");
                    }
                    byte[] target = TrackingData.CreateTFrame(td_con, timestamp + OffsetOv);
                    // In calibration loop case, no active listener will take the normally written tracking data at the moment
                    // An additional connection and sending of data on the socket is required to send these data.
                    if (calibrationLoop)
                    {
                        TrackingDataInformation td_info_loop = new TrackingDataInformation(MyDevicesName,
                                                            VideoSourceID,
                                                            ServiceID,
                                                            CameraManagment,
                                                            target,
                                                            timestamp + OffsetOv,
                                                            true,
                                                            LoopSessionID,
                                                            LoopClientID);
                        MyTrackingDataWriter.SendTrackingData(td_info_loop);
                    }
                    else
                    {
                        // The normal record carries the unshifted timestamp and -1 for session and
                        // client, while the loop record above uses the shifted timestamp and the
                        // loop IDs.
                        TrackingDataInformation td_info = new TrackingDataInformation(MyDevicesName,
                                                            VideoSourceID,
                                                            ServiceID,
                                                            CameraManagment,
                                                            target,
                                                            timestamp,
                                                            false,
                                                            -1,
                                                            -1);
                        MyTrackingDataWriter.SendTrackingData(td_info);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e.Message);
                }
            }

            // After Dispose marks the loop, this pass finishes normally and then flags the loop as
            // stopped, which ends Dispose's wait.
            if (InnerLoopMarkedToStop)
            {
                InnerLoopStopped = true;
            }
            InnerLoopBusy = false;

            return res;
        }

        /// <summary>
        /// Compares eight bytes of a starting at startA with eight bytes of b starting at startB; a
        /// range running past either array throws.
        /// </summary>
        [Obsolete]
        private bool IsSameID(byte[] a, byte[] b, int startA, int startB)
        {

            for (int i = 0; i < 8; i++)
            {
                if (a[i + startA] != b[startB + i])
                    return false;
            }
            return true;

        }
        

        /// <summary>
        /// Formats a person sample's box, snapshot index, foot and head points for the log.
        /// </summary>
        private string GetString(OV_PersonCalibrationSample p)
        {
            return string.Format(" x: {0} y: {1} w: {2} h: {3} snapshotindex: {4} fx: {5} fy: {6} hx: {7} hy: {8}",
                                    p.baseSample.boundingBox.x, p.baseSample.boundingBox.y, p.baseSample.boundingBox.width, p.baseSample.boundingBox.height,
                                    p.baseSample.snapshotIndex,
                                    p.footPoint.x, p.footPoint.y, p.headPoint.x, p.headPoint.y);
        }

        /// <summary>
        /// Formats a vehicle sample and appends the location and centre of each of its
        /// numWheelSamples wheels.
        /// </summary>
        private string GetString(OV_VehicleCalibrationSample p)
        {
            string ret = string.Format(" x: {0} y: {1} w: {2} h: {3} snapshotindex: {4} tx: {5} ty: {6} no of wh: {7}",
                                p.baseSample.boundingBox.x, p.baseSample.boundingBox.y, p.baseSample.boundingBox.width, p.baseSample.boundingBox.height,
                                p.baseSample.snapshotIndex,
                                p.topCenterPoint.x, p.topCenterPoint.y, p.numWheelSamples);
            for (int i = 0; i < p.numWheelSamples; i++) {
                ret += string.Format(" no of wh: {0} cx: {1} cy: {2}",
                                        p.wheelSamples[i].location, p.wheelSamples[i].centerPoint.x, p.wheelSamples[i].centerPoint.y);
            }
            return ret;
        }

        /// <summary>
        /// Turns corner points into an OV rectangle by way of ImageProcessing.GetRectangle called
        /// with 1 and 1.
        /// </summary>
        private GarneRia.OV_RectangleF FromRelativePoints(Point[] points)
        {
            return FromRelativeRect(ImageProcessing.GetRectangle(points, 1, 1));
        }

        /// <summary>
        /// Copies the Rect's position and size into floats without scaling, so relative input stays
        /// relative.
        /// </summary>
        private GarneRia.OV_RectangleF FromRelativeRect(Rect r) 
        {
            return new OV_RectangleF() {
                x = (float)r.X, y = (float)r.Y, width = (float)r.Width, height = (float)r.Height
            };
        }

        /// <summary>
        /// Copies the 16-byte ID of the current view into newly allocated unmanaged memory and
        /// returns the pointer; the caller owns it and must free it with Marshal.FreeHGlobal, as
        /// CalibrateView does.
        /// </summary>
        public IntPtr GetCurrentView()
        {
            
           
            byte[] idbyte = new byte[16];
            OV.OVLib.GetViewID(OV.ovTheHandle, idbyte);
            IntPtr viewIDPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(16);
            System.Runtime.InteropServices.Marshal.Copy(idbyte, 0, viewIDPtr, 16);

            return viewIDPtr;

        } 

        /// <summary>
        /// Vehicle and person samples set by callers; GetCalibrationresultFromSamples uses them
        /// when together they hold more than two entries.
        /// </summary>
        public VehicleCalibrationData[] VehicleCalibrationData;

        public CalibrationData[] PersonCalibrationDataConfigured;

        /// <summary>
        /// Sums both array lengths, counting a null array as zero; for example 2 persons and 1
        /// vehicle give 3.
        /// </summary>
        protected uint GetNumberOfCalibrationSamples() {
            uint numberOfCalibrationSamples = 0;
            if (PersonCalibrationDataConfigured != null)
            {
                numberOfCalibrationSamples += (uint)PersonCalibrationDataConfigured.Length;
            }
            if (VehicleCalibrationData != null)
            {
                numberOfCalibrationSamples += (uint)VehicleCalibrationData.Length;
            }
            return numberOfCalibrationSamples;
        }

        /// <summary>
        /// Calibrates from camera geometry instead of samples. The configured height is multiplied
        /// by 3.2808399 before use, and the chip size value is chosen by matching the configured
        /// text against three resource strings; no match leaves 0 and logs a warning.
        /// </summary>
        private OV_STATUS GetCalibrationresultFromPhysics(IntPtr viewIDPtr)
        {
            Log.Info("CalibrateView", "Using Camera Physics enabled");
            Log.Info("CalibrateView", string.Format("Height {0}", CameraPhysics.CameraHeight));
            Log.Info("CalibrateView", string.Format("Focal Lenght {0}", CameraPhysics.FocalLength));
            Log.Info("CalibrateView", string.Format("Camera Angle {0}", CameraPhysics.CameraAngle));
            Log.Info("CalibrateView", string.Format("Chip Size {0}", CameraPhysics.ChipSize));
            float height = (float)(CameraPhysics.CameraHeight * 3.2808399);
            float lenght = (float)(CameraPhysics.FocalLength);
            float angle = CameraPhysics.CameraAngle;
            float chipsize = 0;
            if (CameraPhysics.ChipSize.Equals(Resource1.CameraPhysics_ChipSize_Half))
            {
                chipsize = 12.7f;
            }
            else if (CameraPhysics.ChipSize.Equals(Resource1.CameraPhysics_ChipSize_Third))
            {
                chipsize = 8.466666f;
            }
            else if (CameraPhysics.ChipSize.Equals(Resource1.CameraPhysics_ChipSize_Quarter))
            {
                chipsize = 6.35f;
            }
            else
            {
                Log.Warn("CalibrateView", "Chipsize is 0.0 mm");
            }

            return OV.OVLib.CalibrateViewRaw(OV.ovTheHandle, viewIDPtr, height, lenght, angle, chipsize, CameraViewTypeProperty);
        }

        /// <summary>
        /// Builds the sample array for OV.OVLib.CalibrateView: each entry has a type and an 80-byte
        /// blob holding a marshalled person or vehicle struct, persons first, then vehicles. With
        /// fewer than three configured samples the three from GetDummySamples are used instead. The
        /// entries are then laid out back to back in one unmanaged block that is freed after the
        /// call.
        /// </summary>
        private OV_STATUS GetCalibrationresultFromSamples(IntPtr viewIDPtr)
        {
            uint numberOfCalibrationSamples = GetNumberOfCalibrationSamples();
            OV_CalibrationSample[] calibrationSamples;//OV require at least 3 samples

            // Example: 2 persons and no vehicles give 2, so the dummy samples are used.
            if (numberOfCalibrationSamples > 2)
            { //Calibrate with real data
              
                calibrationSamples = new OV_CalibrationSample[numberOfCalibrationSamples];

                int currentCalibrationSample = 0;

                if (PersonCalibrationDataConfigured != null)
                {
                    // Each configured entry is wrapped in PersonCalibrationData before its points
                    // are read.
                    PersonCalibrationData[] personCalibrationData = new PersonCalibrationData[PersonCalibrationDataConfigured.Length];
                    for (int i = 0; i < PersonCalibrationDataConfigured.Length; i++)
                    {
                        personCalibrationData[i] = new PersonCalibrationData(PersonCalibrationDataConfigured[i]);
                    }

                    foreach (PersonCalibrationData calibData in personCalibrationData)
                    {                  

                        calibrationSamples[currentCalibrationSample].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_PERSON;
                        calibrationSamples[currentCalibrationSample].calibration = new byte[80];
                        OV_PersonCalibrationSample personCalibrationSample = new OV_PersonCalibrationSample();
                        personCalibrationSample.baseSample.boundingBox = FromRelativePoints(calibData.BoundingBox);
                        personCalibrationSample.baseSample.snapshotIndex = 255;
                        personCalibrationSample.headPoint.x = (float)calibData.HeadPoint.X;
                        personCalibrationSample.headPoint.y = (float)calibData.HeadPoint.Y;
                        personCalibrationSample.footPoint.x = (float)calibData.FootPoint.X;
                        personCalibrationSample.footPoint.y = (float)calibData.FootPoint.Y;
                        // The struct is marshalled into temporary unmanaged memory, those bytes
                        // are copied into the 80-byte blob and the memory is freed; the copy uses
                        // the struct's marshalled size, so that size must not exceed 80.
                        int size = System.Runtime.InteropServices.Marshal.SizeOf(personCalibrationSample);
                        IntPtr pointerToCalibrationSample = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                        Log.Info(GetString(personCalibrationSample));
                        System.Runtime.InteropServices.Marshal.StructureToPtr(personCalibrationSample, pointerToCalibrationSample, true);
                        System.Runtime.InteropServices.Marshal.Copy(pointerToCalibrationSample, calibrationSamples[currentCalibrationSample].calibration, 0, size);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(pointerToCalibrationSample);

                        currentCalibrationSample++;
                    }
                }

                if (VehicleCalibrationData != null)
                {
                    foreach (VehicleCalibrationData calibData in VehicleCalibrationData)
                    {

                        calibrationSamples[currentCalibrationSample].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_VEHICLE;
                        calibrationSamples[currentCalibrationSample].calibration = new byte[80];
                        OV_VehicleCalibrationSample carCalibrationSample = new OV_VehicleCalibrationSample();
                        carCalibrationSample.baseSample.boundingBox = FromRelativePoints(calibData.BoundingBox);
                        carCalibrationSample.baseSample.snapshotIndex = 255;
                        carCalibrationSample.topCenterPoint.x = (float)calibData.TopCenter.X;
                        carCalibrationSample.topCenterPoint.y = (float)calibData.TopCenter.Y;
                        carCalibrationSample.numWheelSamples = 0;
                        // Room for four wheels; numWheelSamples counts how many are filled.
                        carCalibrationSample.wheelSamples = new OV_WheelPositionSample[4];

                        Point undefinedPoint = new Point(-1, -1);
                        foreach (VcaTire tire in calibData.Tires)
                        {
                            // A tire is used only when neither coordinate is -1, so (-1, 0.4) and
                            // (0.3, -1) are both skipped.
                            if (tire.Position.X != undefinedPoint.X && tire.Position.Y != undefinedPoint.Y)
                            {
                                
                                // A tire type matching none of the four branches is recorded as
                                // front left.
                                OV_VEHICLE_WHEEL_LOCATION loc = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_FRONTLEFT;
                                if (tire.Type == VcaCarTire.FrontLeft)
                                {
                                    loc = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_FRONTLEFT;
                                }
                                else if (tire.Type == VcaCarTire.RearLeft)
                                {
                                    loc = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_REARLEFT;
                                }
                                else if (tire.Type == VcaCarTire.FrontRight)
                                {
                                    loc = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_FRONTRIGHT;
                                }
                                else if (tire.Type == VcaCarTire.RearRight)
                                {
                                    loc = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_REARRIGHT;
                                }

                                carCalibrationSample.wheelSamples[carCalibrationSample.numWheelSamples].location = loc;
                                carCalibrationSample.wheelSamples[carCalibrationSample.numWheelSamples].centerPoint.x = (float)tire.Position.X;
                                carCalibrationSample.wheelSamples[carCalibrationSample.numWheelSamples].centerPoint.y = (float)tire.Position.Y;
                                carCalibrationSample.numWheelSamples++;
                            }
                        }

                        int size = System.Runtime.InteropServices.Marshal.SizeOf(carCalibrationSample);
                        IntPtr pointerToCalibrationSample = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                        Log.Info(GetString(carCalibrationSample));
                        System.Runtime.InteropServices.Marshal.StructureToPtr(carCalibrationSample, pointerToCalibrationSample, true);
                        System.Runtime.InteropServices.Marshal.Copy(pointerToCalibrationSample, calibrationSamples[currentCalibrationSample].calibration, 0, size);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(pointerToCalibrationSample);

                        currentCalibrationSample++;
                    }
                }
            }
            else
            { //Calibrate with default samples

                Log.Warn("CalibrateView", "Using Dummy Calibration data, check Calibration Data! ");
                // Kept equal to the dummy array length, because the packing loop below and the
                // calibration call both use this count.
                numberOfCalibrationSamples = 3;
                calibrationSamples = GetDummySamples();
            }
            //Calibrate from data provided by application
            int sampleSize = System.Runtime.InteropServices.Marshal.SizeOf(calibrationSamples[0]);
            // Every entry has the same marshalled size, taken from the first; 4 samples of size S
            // fill offsets 0, S, 2S and 3S of a 4S-byte block.
            IntPtr ptrToManagedDataCalib = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)((uint)sampleSize * numberOfCalibrationSamples));
            IntPtr nextCalibCallDataComp = new IntPtr(); 
            nextCalibCallDataComp = ptrToManagedDataCalib;
            for (int i = 0; i < numberOfCalibrationSamples; i++)
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(calibrationSamples[i], nextCalibCallDataComp, false);
                nextCalibCallDataComp = new IntPtr(nextCalibCallDataComp.ToInt64() + sampleSize);
            }
            // The block is freed even if CalibrateView throws.
            try
            {
                return OV.OVLib.CalibrateView(OV.ovTheHandle, viewIDPtr, ptrToManagedDataCalib, numberOfCalibrationSamples, CameraViewTypeProperty, IntPtr.Zero, 0, IntPtr.Zero, 0);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrToManagedDataCalib);
            }

        }

        /// <summary>
        /// Reads the current view's ID, calibrates it from camera physics or from samples depending
        /// on UseCameraPhysics, and frees the ID pointer in every case. Returns true only for
        /// OV_STATUS_SUCCESS; any other status is logged and InnerProcessLoop tries again on the
        /// next frame.
        /// </summary>
        public bool CalibrateView()
        {

            int isCalibrated = 0;
            OV.OVLib.IsCurrentViewCalibrated(OV.ovTheHandle, ref isCalibrated);
            IntPtr viewIDPtr = GetCurrentView();
            OV_STATUS ovStatus = 0;
            try
            {
                if (UseCameraPhysics)
                {
                    ovStatus = GetCalibrationresultFromPhysics(viewIDPtr);
                }
                else
                {
                    ovStatus = GetCalibrationresultFromSamples(viewIDPtr);
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(viewIDPtr);
            }

            if (ovStatus == OV_STATUS.OV_STATUS_SUCCESS)
            {
                Log.Info("CalibrateView", "Calibration successfull");
                return true;
            }
            else
            {
                Log.Error("CalibrateView", $"Calibration failed{ovStatus}");
                return false;
            }

        }

        

        /// <summary>
        /// Fallback samples in relative image coordinates: a person, a vehicle with one front-left
        /// wheel, and a second person, each packed into an 80-byte blob the same way as configured
        /// samples.
        /// </summary>
        protected OV_CalibrationSample[] GetDummySamples() {            
            
            OV_CalibrationSample[] calibrationSamples = new OV_CalibrationSample[3];

            //Person
            calibrationSamples[0].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_PERSON;
            calibrationSamples[0].calibration = new byte[80];
            OV_PersonCalibrationSample personCalibrationSample = new OV_PersonCalibrationSample();
            personCalibrationSample.baseSample.boundingBox.height = 0.0584f;
            personCalibrationSample.baseSample.boundingBox.width = 0.0250f;
            personCalibrationSample.baseSample.boundingBox.x = 0.9275f;
            personCalibrationSample.baseSample.boundingBox.y = 0.7132f;
            personCalibrationSample.baseSample.snapshotIndex = 255;
            personCalibrationSample.headPoint.x = 0.9382f;
            personCalibrationSample.headPoint.y = 0.7132f;
            personCalibrationSample.footPoint.x = 0.9382f;
            personCalibrationSample.footPoint.y = 0.7674f;
            int size = System.Runtime.InteropServices.Marshal.SizeOf(personCalibrationSample);
            IntPtr pointerToCalibrationSample = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(personCalibrationSample, pointerToCalibrationSample, true);
            System.Runtime.InteropServices.Marshal.Copy(pointerToCalibrationSample, calibrationSamples[0].calibration, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pointerToCalibrationSample);

            //Vehicle
            calibrationSamples[1].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_VEHICLE;
            calibrationSamples[1].calibration = new byte[80];
            OV_VehicleCalibrationSample carCalibrationSample = new OV_VehicleCalibrationSample();
            carCalibrationSample.baseSample.boundingBox.height = 0.08760f;
            carCalibrationSample.baseSample.boundingBox.width = 0.1032f;
            carCalibrationSample.baseSample.boundingBox.x = 0.4597f;
            carCalibrationSample.baseSample.boundingBox.y = 0.5422f;
            carCalibrationSample.baseSample.snapshotIndex = 255;
            carCalibrationSample.topCenterPoint.x = 0.5004f;
            carCalibrationSample.topCenterPoint.y = 0.5505f;
            carCalibrationSample.numWheelSamples = 1;
            carCalibrationSample.wheelSamples = new OV_WheelPositionSample[4];
            carCalibrationSample.wheelSamples[0].location = OV_VEHICLE_WHEEL_LOCATION.OV_VEHICLE_WHEEL_FRONTLEFT;
            carCalibrationSample.wheelSamples[0].centerPoint.x = 0.5066f;
            carCalibrationSample.wheelSamples[0].centerPoint.y = 0.6214f;
            size = System.Runtime.InteropServices.Marshal.SizeOf(carCalibrationSample);
            pointerToCalibrationSample = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(carCalibrationSample, pointerToCalibrationSample, true);
            System.Runtime.InteropServices.Marshal.Copy(pointerToCalibrationSample, calibrationSamples[1].calibration, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pointerToCalibrationSample);

            //Person
            calibrationSamples[2].type = OV_CALIBRATED_OBJECT_TYPE.OV_CALIBRATED_OBJECT_PERSON;
            calibrationSamples[2].calibration = new byte[80];
            personCalibrationSample = new OV_PersonCalibrationSample();
            personCalibrationSample.baseSample.boundingBox.height = 0.0667f;
            personCalibrationSample.baseSample.boundingBox.width = 0.0219f;
            personCalibrationSample.baseSample.boundingBox.x = 0.885f;
            personCalibrationSample.baseSample.boundingBox.y = 0.5839f;
            personCalibrationSample.baseSample.snapshotIndex = 255;
            personCalibrationSample.headPoint.x = 0.8944f;
            personCalibrationSample.headPoint.y = 0.5839f;
            personCalibrationSample.footPoint.x = 0.8975f;
            personCalibrationSample.footPoint.y = 0.6465f;
            size = System.Runtime.InteropServices.Marshal.SizeOf(personCalibrationSample);
            pointerToCalibrationSample = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(personCalibrationSample, pointerToCalibrationSample, true);
            System.Runtime.InteropServices.Marshal.Copy(pointerToCalibrationSample, calibrationSamples[2].calibration, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(pointerToCalibrationSample);

            return calibrationSamples;

        }
        

        
        /// <summary>
        /// Asks OV for an estimated person at three diagonal positions, (0.25, 0.25), (0.5, 0.5)
        /// and (0.75, 0.75), in the current view. RulesForTrackigData is cleared first, including
        /// any rule outlines added there, and each successful estimate adds three outlines, so up
        /// to nine are sent with later tracking frames.
        /// </summary>
        public void GetEstimatedPersons()
        {
            RulesForTrackigData.Clear();
            byte[] idbyte = new byte[16];
            OV.OVLib.GetViewID(OV.ovTheHandle, idbyte);
            IntPtr viewIDPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(16);
            // Passed by ref to GetEstimatedHumanSample, so the call cannot change
            // CameraViewTypeProperty itself.
            OV_CAMERA_VIEW_TYPE camera_view_type = CameraViewTypeProperty;
            System.Runtime.InteropServices.Marshal.Copy(idbyte, 0, viewIDPtr, 16);
            for (int i = 1; i < 4; i++)
            {
                //single estimated person
                IntPtr estimSample = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                             System.Runtime.InteropServices.Marshal.SizeOf(default(OV_CalibrationSample)));
                //float position
                OV_PointF positionPoint = new OV_PointF(i * 0.25f, i*0.25f);
                IntPtr pointerToPositionPoint = System.Runtime.InteropServices.Marshal.AllocHGlobal(
                            System.Runtime.InteropServices.Marshal.SizeOf(positionPoint));
                System.Runtime.InteropServices.Marshal.StructureToPtr(positionPoint, pointerToPositionPoint, true);

                //query API for estimated Human Sample
                OV_STATUS estimStatus = OV.OVLib.GetEstimatedHumanSample(OV.ovTheHandle, viewIDPtr, pointerToPositionPoint, estimSample, ref camera_view_type);
                // A failed estimate is logged and that position skipped; earlier estimates and
                // their outlines stay.
                if (estimStatus == OV_STATUS.OV_STATUS_SUCCESS)
                {
                    //read estimated human sample from memory
                    OV_CalibrationSample calibData = (OV_CalibrationSample)System.Runtime.InteropServices.Marshal.PtrToStructure(estimSample, typeof(OV_CalibrationSample));

                    // The returned sample's calibration bytes are copied to unmanaged memory and
                    // read back as a person sample, reversing the packing used for calibration.
                    OV_PersonCalibrationSample personCalibrationSample = new OV_PersonCalibrationSample();
                    int personSize = System.Runtime.InteropServices.Marshal.SizeOf(personCalibrationSample);
                    IntPtr sampleCalibrationData = System.Runtime.InteropServices.Marshal.AllocHGlobal(personSize);
                    System.Runtime.InteropServices.Marshal.Copy(calibData.calibration, 0, sampleCalibrationData, personSize);
                    personCalibrationSample = (OV_PersonCalibrationSample)System.Runtime.InteropServices.Marshal.PtrToStructure(sampleCalibrationData, typeof(OV_PersonCalibrationSample));

                    // Corners run top-left, top-right, bottom-right, bottom-left: (x, y), (x+w,
                    // y), (x+w, y+h), (x, y+h).
                    EstimatedPerson.BoundingBox = new Point[4];
                    EstimatedPerson.BoundingBox[0] = new Point(personCalibrationSample.baseSample.boundingBox.x, personCalibrationSample.baseSample.boundingBox.y);
                    EstimatedPerson.BoundingBox[1] = new Point(personCalibrationSample.baseSample.boundingBox.x + personCalibrationSample.baseSample.boundingBox.width, personCalibrationSample.baseSample.boundingBox.y);
                    EstimatedPerson.BoundingBox[2] = new Point(personCalibrationSample.baseSample.boundingBox.x + personCalibrationSample.baseSample.boundingBox.width, personCalibrationSample.baseSample.boundingBox.y + personCalibrationSample.baseSample.boundingBox.height);
                    EstimatedPerson.BoundingBox[3] = new Point(personCalibrationSample.baseSample.boundingBox.x, personCalibrationSample.baseSample.boundingBox.y + personCalibrationSample.baseSample.boundingBox.height);

                    EstimatedPerson.FootPoint = new Point(personCalibrationSample.footPoint.x, personCalibrationSample.footPoint.y);
                    EstimatedPerson.HeadPoint = new Point(personCalibrationSample.headPoint.x, personCalibrationSample.headPoint.y);

                    AddEstimatedPersonToRules();

                    Log.Info("GetEstimatedHumanSample", "GetEstimatedHumanSample successfull");
                }
                else
                {
                    Log.Error("GetEstimatedHumanSample", $"GetEstimatedHumanSample failed{estimStatus}");
                }
            }

        }

        /// <summary>
        /// Scales a relative point to pixels, truncating each coordinate.
        /// </summary>
        [Obsolete]
        private System.Drawing.Point GetAbsolutPoint(Point p, int width, int height) {
            return new System.Drawing.Point((int)((float)width *p.X), (int)((float)height * p.Y));
        }



        [Obsolete]
        private void AddEstimatedPersonToTestImage() {
            if (TestImage == null) {
                TestImage = new Bitmap(OldSize.Width,OldSize.Height);
            }

            Graphics gr = System.Drawing.Graphics.FromImage(TestImage);
        }

        /// <summary>
        /// Adds three local outlines built from EstimatedPerson: the bounding box, a rectangle
        /// 0.004 wide and 0.002 high around the foot point, and one 0.002 wide and 0.004 high
        /// around the head point. Example: a foot at (0.5, 0.8) gives corners from (0.498, 0.799)
        /// to (0.502, 0.801).
        /// </summary>
        private void AddEstimatedPersonToRules()
        {
            VcaRuleBase newRule = new VcaRuleBase() { RuleBaseType = VcaRuleBaseType.LocalVcaRule };
            newRule.PolyLines.Add(new List<Point>(EstimatedPerson.BoundingBox));            
            RulesForTrackigData.Add(newRule);
            VcaRuleBase foot = new VcaRuleBase() { RuleBaseType = VcaRuleBaseType.LocalVcaRule };
            List<Point> points = new List<Point>();
            points.Add(new Point(EstimatedPerson.FootPoint.X - 0.002, EstimatedPerson.FootPoint.Y - 0.001));
            points.Add(new Point(EstimatedPerson.FootPoint.X + 0.002, EstimatedPerson.FootPoint.Y - 0.001));
            points.Add(new Point(EstimatedPerson.FootPoint.X + 0.002, EstimatedPerson.FootPoint.Y + 0.001));
            points.Add(new Point(EstimatedPerson.FootPoint.X - 0.002, EstimatedPerson.FootPoint.Y + 0.001));
            foot.PolyLines.Add(points);
            RulesForTrackigData.Add(foot);
            VcaRuleBase head = new VcaRuleBase() { RuleBaseType = VcaRuleBaseType.LocalVcaRule };
            List<Point> points2 = new List<Point>();
            points2.Add(new Point(EstimatedPerson.HeadPoint.X - 0.001, EstimatedPerson.HeadPoint.Y - 0.002));
            points2.Add(new Point(EstimatedPerson.HeadPoint.X + 0.001, EstimatedPerson.HeadPoint.Y - 0.002));
            points2.Add(new Point(EstimatedPerson.HeadPoint.X + 0.001, EstimatedPerson.HeadPoint.Y + 0.002));
            points2.Add(new Point(EstimatedPerson.HeadPoint.X - 0.001, EstimatedPerson.HeadPoint.Y + 0.002));
            head.PolyLines.Add(points2);
            RulesForTrackigData.Add(head);  
        }

        /// <summary>
        /// Sets the count of the first entry with this RuleID, or appends a new entry if none
        /// exists; the name is only used when appending.
        /// </summary>
        public void SetCountForTransfer(long id,string name, long count)
        {
            bool change = false;
            for(int i=0;i<RuleCountsForTrackigData.Count;i++)
            {
                if (RuleCountsForTrackigData[i].RuleID==id)
                {
                    RuleCountsForTrackigData[i].Count = count;
                    change = true;
                    break;
                }
            }
            if (!change)
            {
                RuleCountsForTrackigData.Add(new TrackingDataCount(id,name, count));
            }
        }

        /// <summary>
        /// Adds delta to the count of the first entry with this RuleID, or appends one starting at
        /// delta. Example: delta 3 for a new ID gives 3, then delta 2 gives 5.
        /// </summary>
        public void AddCountForTransfer(long id, string name,long delta)
        {
            bool change = false;
            for (int i = 0; i < RuleCountsForTrackigData.Count; i++)
            {
                if (RuleCountsForTrackigData[i].RuleID == id)
                {
                    RuleCountsForTrackigData[i].Count+=delta;
                    change = true;
                    break;
                }
            }
            if(!change)
            {
                RuleCountsForTrackigData.Add(new TrackingDataCount(id, name, delta));
            }
        }
        
        [Obsolete]
        private VideoAnalysisRuleOV6 CheckCounts(VideoAnalysisRuleOV6 rule)
        {
            
            return rule;
        }

        /// <summary>
        /// Runs the same trim and merge steps that InnerProcessLoop uses, in the same order.
        /// </summary>
        [Obsolete]
        private void UpdateLastingAlertTargetList(ref List<TrackingDataTarget> lastingTargets,TrackingDataTarget[] alertTargets, TrackingDataTarget[] targets)
        {
            DeleteInvalidTargetsFromList(ref lastingTargets, targets);
            AddAlertTargetsToList(ref lastingTargets, alertTargets);            

        }


        /// <summary>
        /// The Id lookup is built once from the list before appending, then each alert target whose
        /// Id is not in it is appended; entries already present are left as they are here.
        /// </summary>
        private void AddAlertTargetsToList(ref List<TrackingDataTarget> lastingTargets, TrackingDataTarget[] alertTargets)
        {
            var lookup = lastingTargets.ToLookup(t => t.Id);
            for (int i = 0; i < alertTargets.Length; i++)
            {
                if (lookup.Contains(alertTargets[i].Id) == false)
                {
                    lastingTargets.Add(alertTargets[i]);
                }
            }
        }

        /// <summary>
        /// Keeps only lasting targets whose Id occurs among the current targets and replaces each
        /// kept entry with the current target so its data is fresh. Example: lasting Ids 1, 2, 3
        /// and current Ids 2, 4 leave one entry, the current target 2.
        /// </summary>
        private void DeleteInvalidTargetsFromList(ref List<TrackingDataTarget> lastingTargets, TrackingDataTarget[] targets)
        {
            //Search not existing targets to remove
            for (int i = 0; i < lastingTargets.Count; i++)
            {
                bool storeTargetFound = false;
                for (int j = 0; j < targets.Length; j++)
                {
                    //Check Target already exists
                    if (lastingTargets[i].Id == targets[j].Id)
                    {
                        storeTargetFound = true;
                        lastingTargets[i] = targets[j];
                        break;
                    }
                }
                if (storeTargetFound == false)
                {
                    // Stepping i back after removal makes the next pass examine the entry that
                    // moved into this index.
                    lastingTargets.RemoveAt(i);
                    i--;
                }
            }

        }

        /// <summary>
        /// State 1 step: only when OV reports no view is AddView called and the state moved to 2;
        /// otherwise the state stays 1 and this runs again on the next frame.
        /// </summary>
        private void XLaddViews()
        {

            var check33 = OV.GetViewState();
            if (check33 == OV_VIEW_STATE.OV_VIEW_STATE_NO_VIEW)
            {
                // AddView's result is only logged; the state moves to 2 whatever it returns.
                Log.Debug(string.Format("PC_{1}: {0}", OV.AddView(), Processcounter));
                StateMachineCount = 2;
                check33 = OV.GetViewState();
                Log.Debug(string.Format("AddView: State: {0} GUID:",check33.ToString()));
                OV.CheckDefaultID();
            }            
            Log.Debug(string.Format("PC_{1}: {0}", check33, Processcounter));
        }

        /// <summary>
        /// State 0 step: with the view calibrating or absent it calls TryAddView, moving to 1 on
        /// VIEW_INITIALIZED_OK or to 2 on SUCCESS; with the view already OK it moves straight to 2.
        /// Any other outcome keeps state 0 for another try on the next frame.
        /// </summary>
        private void XLtryAddViews()
        {
            var check = OV.GetViewState();
            
            // Stays at this value in the log line when TryAddView is not called on this pass.
            OV_STATUS stat = (OV_STATUS)(-2);
            if (check == OV_VIEW_STATE.OV_VIEW_STATE_CALIBRATING || check == OV_VIEW_STATE.OV_VIEW_STATE_NO_VIEW)
            {
                stat = OV.TryAddView();
                if (stat == OV_STATUS.OV_STATUS_VIEW_INITIALIZED_OK)
                {                    
                    StateMachineCount = 1;
                    Log.Debug(string.Format("PC_{0}: VIEW INIT OK", Processcounter));
                    OV.CheckDefaultID();
                }
                else
                {
                        if (stat == OV_STATUS.OV_STATUS_SUCCESS)
                        {
                            StateMachineCount = 2;
                        }
                    
                }
            }
            else if (check == OV_VIEW_STATE.OV_VIEW_STATE_OK)
            {
                StateMachineCount = 2;
            }
                Log.Debug(string.Format("PC_{0}: View State: {1} AddView Status: {2}", Processcounter, check, stat));
            
        }




        /// <summary>
        /// Pushes the queued rules again once state 2 is reached; before that only a warning is
        /// logged, since the move to state 3 pushes them anyway.
        /// </summary>
        public void ReactivateRules()
        {
            if (StateMachineCount >= 2)
            {
                InitRules4Transfer();
            }
            else
            {
                Log.Warn($"Reactivating rules failed, but this is not a problem during warmup. Valid rules will be started automatically.");
            }
        }

        /// <summary>
        /// Pushes each queued rule into OV in list order; an empty queue only logs a warning.
        /// </summary>
        private void TransferRules()
        {
            if(RulesReady4Ov.Count>0)
            {
                foreach (var rule in RulesReady4Ov)
                {
                    OV.pushOVRule(rule);
                }
            }
            else
            {
                Log.Warn($"No Rules ready to transfer to the OV lib.");
            }
            
        }

        /// <summary>
        /// Fetches the default ID before pushing rules; any exception is logged and not passed on,
        /// so the state machine still advances.
        /// </summary>
        private void InitRules4Transfer()
        {

            try
            {
                OV.GetDefaultID();
                TransferRules();
                Log.Debug("rules transfered");
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

        }

        /// <summary>
        /// Reads every pending event from OV, logs it, converts target data from its slices into
        /// MyActualAlertTargets and raises Rulebreak with the current and alert targets. Returns
        /// true when at least one event was pending; a failure on one event is logged and reading
        /// continues with the next.
        /// </summary>
        private bool CheckEventOccurances(byte[] frame,long timestamp)
        {
            bool ret = false;
            // Cleared first, so alert targets describe only this frame's events; longer-lived
            // alerts come from MyLastingAlertTargets.
            MyActualAlertTargets = null;
            try
            {
                // An exception while fetching the count ends event reading for this frame and is
                // logged with the device name and pass number.
                var count = OV.GetEventCount();

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                    
                        ret = true;
                    
                        Log.Info("Event");
                        OV_EventOccurrence eventprops = new OV_EventOccurrence();
                        eventprops = OV.getNextEvent();
                        if (Log.IsDebug())
                        {
                            
                            Log.Debug(eventprops.eventText);

                            Log.Debug(string.Format("Name: {0} ID: {1} PC: {2} Name: {3}",
                                MyDevicesName,
                                MyDevicesID,
                                Processcounter,
                                eventprops.ruleName));
                            Log.Debug(string.Format("Type: {0}", eventprops.eventDescription.type));
                            Log.Debug(string.Format("Target Classification: {0}", eventprops.eventDescription.targetClassification));
                        }
                 
                        // Events without slices are logged but raise no Rulebreak.
                        if (eventprops.slices != null && eventprops.slices.Length > 0)
                        {
                            OV_Target[] tgs = new OV_Target[eventprops.slices.Length];
                            int ct = 0;
                            for (int j = 0; j < 1; j++)
                            {
                                tgs[ct++] = eventprops.slices[j].target;
                            }
                                
                            MyActualAlertTargets = ObjectVideoAdapter.ConvertTargets(tgs, MyActualAlertTargets);

                            if (MyActualTargets != null)
                            {
                                Log.Debug($"Number of Targets{MyActualTargets.Length}");
                                for (int j = 0; j < MyActualTargets.Length; j++)
                                {
                                    Log.Debug($"Target Class: {MyActualTargets[j].ClassificationType}");
                                }
                            }
                            // Rulebreak gets this frame's targets together with the alert targets
                            // converted so far.
                            TriggerEvent(timestamp, eventprops.ruleName, frame, MyActualTargets, MyActualAlertTargets);

                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(string.Format("Name: {0} ID: {1} PC: {2} ErrorMessage: {3}",

                                            MyDevicesName,
                                            MyDevicesID,
                                            Processcounter,
                                            e.Message));
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Name: {0} ID: {1} PC: {2} ErrorMessage: {3}",

                                    MyDevicesName,
                                    MyDevicesID,
                                    Processcounter,
                                    e.Message));
            }
            return ret;
        }

        /// <summary>
        /// Refreshes MyActualTargets from OV, passing the previous array to ConvertTargets; on an
        /// exception the old targets stay. The returned string is always empty.
        /// </summary>
        private string CheckTargets()
        {
            string res = string.Empty;
            try
            {
                MyActualTargets = ObjectVideoAdapter.ConvertTargets(OV.GetTargets(), MyActualTargets);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return res;
        }

        private void GenerateMessages()
        {
        }

        /// <summary>
        /// Created only by SetLogger and used for every tracking frame and for connection resets.
        /// </summary>
        private TrackingDataWriter MyTrackingDataWriter;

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

        public OV_Rule PullOVRule(OV_GUID ruleID)
        {
            return OV.PopOVRule(ruleID);
        }

        /// <summary>
        /// Builds an OV rule from a stored rule: filters, name, text and description are copied,
        /// booleans become 1 or 0, and the rule is always enabled. If the description union cannot
        /// be turned into bytes, a zero-filled 472-byte description is used when none was set. For
        /// the two multi-line tripwire types the geometry goes to the debug log, and failures there
        /// only log a warning.
        /// </summary>
        public OV_Rule SolnedorOVRule2OVRule(VideoAnalysisRuleOV rule)
        {
            var newrule = OV.newOVRule();
            newrule.eventText = rule.EventText;
            newrule.isCountEvent = (rule.IsCountEvent) ? 1 : 0;
            newrule.isEnabled = 1;
            newrule.maximumFilter = rule.MaximumFilter;
            newrule.maxSizeChangeFilter = rule.MaxSizeChangeFilter;
            newrule.minimumFilter = rule.MinimumFilter;
            newrule.ruleDescription = rule.RuleDescriptionPublic;
            try
            {
                newrule.ruleDescription.description = rule.DescriptionUnion.ToRawByte();
            }
            catch
            {
                if (newrule.ruleDescription.description == null)
                {
                    newrule.ruleDescription.description = new byte[472];
                    newrule.ruleDescription.description.Initialize();
                }
                Log.Debug("Ov6toOvWrapperRule", "Description Union incorrect");
            }
            newrule.ruleName = rule.RuleNamePublic;
            newrule.useShapeDirectionFilter = (rule.UseShapeDirectionFilter) ? 1 : 0;
            if (rule.DescriptionUnion.myType == OV_EVENT_TYPE.OV_EVENT_TYPE_MULTILINETRIPWIRE)
            {
                try
                {
                    Log.Debug("Ov6toOvWrapperRule", $"Duration :{ rule.DescriptionUnion.multiLineTripWireEventDescription.duration}");

                    Log.Debug("Ov6toOvWrapperRule", $"Tripwire 1: {rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].startPoint.x},{rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].startPoint.y} to {rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].endPoint.x},{rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[0].endPoint.y}");
                    Log.Debug("Ov6toOvWrapperRule", $"Tripwire 2: {rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].startPoint.x},{rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].startPoint.y} to {rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].endPoint.x},{rule.DescriptionUnion.multiLineTripWireEventDescription.tripwireEventDescription[1].endPoint.y}");
                }
                catch (Exception e)
                {
                    Log.Warn("Ov6toOvWrapperRule", "Triwire: " + e.Message);
                }

            }
            if (rule.DescriptionUnion.myType == OV_EVENT_TYPE.OV_EVENT_TYPE_MULTISEGMETTRIPWIRECROSSING)
            {
                try
                {
                    var temps = "";
                    temps += "Tripwire 1: ";
                    for (int i = 0; i < rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[0].tripwirePoints.numPoints; i++)
                    {
                        temps += string.Format("{0},{1}::", rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[0].tripwirePoints.points[i].x, rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[0].tripwirePoints.points[i].y);
                    }
                    Log.Debug("Ov6toOvWrapperRule", temps);
                    temps = "";
                    temps += "Tripwire 2: ";
                    for (int i = 0; i < rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[1].tripwirePoints.numPoints; i++)
                    {
                        temps += string.Format("{0},{1}::", rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[1].tripwirePoints.points[i].x, rule.DescriptionUnion.multiSegMultiLineTripwireEventDescription.tripwireEventDescription[1].tripwirePoints.points[i].y);
                    }
                    Log.Debug("Ov6toOvWrapperRule", temps);
                }
                catch
                {
                    Log.Warn("Can not convert multi segement multi line tripwire");
                }

            }

            return newrule;
        }

        /// <summary>
        /// Converts the OV6 form to VideoAnalysisRuleOV first and reuses the overload above.
        /// </summary>
        public OV_Rule SolnedorOVRule2OVRule(VideoAnalysisRuleOV6 rule)
        {
            return SolnedorOVRule2OVRule(VideoAnalysisRuleOV.FromVideoAnalysisRuleOV6(rule));
        }

        /// <summary>
        /// Queues the converted rule for OV and adds its outline to RulesForTrackigData so it is
        /// sent with tracking frames; the queue reaches OV only on the move to state 3 or through
        /// ReactivateRules.
        /// </summary>
        public void AddVideoAnalysisRuleOVAsOvRuleToSolneDorGarneRiaRulesReadyforOV(VideoAnalysisRuleOV6 rule)
        {
            RulesReady4Ov.Add(SolnedorOVRule2OVRule(rule));
            RulesForTrackigData.Add(rule.RuleDescription);
        }

        
        /// <summary>
        /// Disposes OV if initialized, returns to state 0 with no fixed frame size and creates a
        /// new OV, so InitME must run again. Processcounter is not reset, so after a restart view
        /// setup begins on the first frames instead of waiting for 70 passes.
        /// </summary>
        public void ReInit()
        {
            DeInit();                      
            StateMachineCount = 0;
            OldSize = Size.Empty;
            OV = new OVWrapper();
        }

        /// <summary>
        /// Asks the frame loop to stop and polls every 100 ms until InnerLoopStopped is set, giving
        /// up after 101 polls, about ten seconds; then disposes OV and sets it to null. Failures
        /// are only logged at debug level, and DeInit then finds OV null and does nothing.
        /// </summary>
        public void Dispose()
        {

            InnerLoopMarkedToStop = true;
            int tempi = 0;
            // If no frame is processed during the wait, the flag is never set and the full wait
            // runs.
            while (InnerLoopStopped==false)
            {
                Thread.Sleep(100);
                tempi++;
                if (tempi>100)
                {
                    break;
                }
            }

            try
            {
                 if(OV != null)
                {
                    OV.dispose();
                    OV = null;

                }

            }
            catch (Exception e)
            {
                Log.Debug(e.Message);
            }

            try
            {
                DeInit();
            }
            catch (Exception e)
            {
                Log.Debug(e.Message);
            }
        }
      
        /// <summary>
        /// Disposes OV and clears InitDone only when OV exists and reports itself initialized;
        /// otherwise does nothing.
        /// </summary>
        public void DeInit()
        {
            if (OV != null && OV.isInitialized())
            {
                OV.dispose();
                InitDone = false;
            }
        }

        /// <summary>
        /// Scales relative coordinates to pixels, truncating toward zero; width 640 with x 0.5
        /// gives 320, and x 0.999 gives 639.
        /// </summary>
        public System.Drawing.Point GetPoint(int width, int height, float x, float y)
        {
            System.Drawing.Point point = new System.Drawing.Point((int)(width * x), (int)(height * y));
            return point;
        }

        public bool IsCounting;

        public void SetCounting(bool on)
        {
            IsCounting = on;
        }

        /// <summary>
        /// Number/value pairs parsed by SetComplexParamters and applied by InitME, or at once when
        /// OV already has a handle.
        /// </summary>
        private List<ComplexParameter> complexParameters = new List<ComplexParameter>();

        /// <summary>
        /// AutoAquire and ForceView are read only by InitME, so changing them takes effect on the
        /// next initialization.
        /// </summary>
        private bool AutoAquire = false;


        private bool ForceView = false;

        /// <summary>
        /// Parses text of the form "number:value;number:value", accepting a comma as the decimal
        /// mark. Example: "12:0,5;7:3" gives (12, 0.5) and (7, 3). Pieces without exactly one colon
        /// are skipped silently and unparsable pieces are logged. The new list replaces the
        /// previous one and is applied at once if OV already has a handle.
        /// </summary>
        public void SetComplexParamters(bool autoAcquire, bool forceView, string parameters)
        {
            AutoAquire = autoAcquire;
            ForceView = forceView;


            complexParameters.Clear();
            if (parameters.Length>0)
            {
                try
                {
                    foreach (string param in parameters.Split(';'))
                    {
                        try
                        {
                            string[] numAndValue = param.Split(':');
                            if(numAndValue.Length==2)
                            {
                            // Every comma becomes a dot before parsing with the invariant culture,
                            // so "0,5" and "0.5" both give 0.5; a value with more than one
                            // separator fails to parse and is logged.
                            numAndValue[1] = numAndValue[1].Replace(",", ".");
                            complexParameters.Add(
                                new ComplexParameter(
                                    int.Parse(numAndValue[0]),
                                    double.Parse(numAndValue[1], CultureInfo.InvariantCulture)));
                            }
                        }
                        catch
                        {
                            Log.Warn("Failed to add: " + param);
                        }
                    }
                }
                catch
                {
                    Log.Warn("Failed to split: " + parameters);
                }

            }
            if (OV != null)
            {
                // Without a handle the pairs are only stored, and InitME applies them later.
                if (OV.ovTheHandle != IntPtr.Zero)
                {
                    foreach (var p in complexParameters)
                    {
                        SetNumberedParameter(p);
                    }

                }
            }
        }

        /// <summary>
        /// Filled by InitME from OV; SetNumberedParameter logs an error and returns while it is
        /// null.
        /// </summary>
        private OV_ParameterInformation[] AllNumericParameters;

        private System.Drawing.Image TestImage;

        /// <summary>
        /// Deletes rules from OV's default view, then clears queued rules, counts and outlines so
        /// nothing is pushed again by ReactivateRules or sent with later tracking frames.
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
        /// Default view type until CameraViewType is set; used by both calibration paths and by
        /// GetEstimatedPersons.
        /// </summary>
        private OV_CAMERA_VIEW_TYPE CameraViewTypeProperty = OV_CAMERA_VIEW_TYPE.OV_CAMERA_VIEW_FISHEYE_CEILING_BEST_VIEW_QUALITY_1280;
    }

}
