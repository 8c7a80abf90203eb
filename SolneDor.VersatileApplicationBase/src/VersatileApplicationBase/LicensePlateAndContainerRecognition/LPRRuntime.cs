/*
 * Runs licence-plate recognition on a small pool of engine instances, one per licensed slot, each
 * fed by its own worker thread. A watchdog thread reads the licence count every minute, and setup
 * blocks until that count is positive. Trigger-based lanes wait out their post-trigger delay on a
 * pool thread and then queue a snapshot of the device ring buffer. Free-run lanes are polled by
 * one thread that queues single frames. Queue workers take jobs from a shared list guarded by
 * _jobSyncObj and signalled by _queueIsEmpty. Once the LPO worker has started, results reach
 * devices through _lpoJobQueue and that worker; before then, queue workers send them to the device
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
 using System.Linq;
 using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using AttachmentList = SolneDor.BusinessLogic.HeavyweightEvents.AttachmentList;
using SolneDor.DataAccess.Srpc;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.Media;
using SolneDor.TextResources;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    /// <summary>
    /// LPR runtime. Interfaces with the Arh Dll's.
    /// </summary>
    public class LPRRuntime : Runtime
    {
        #region Constants

        /// <summary>
        /// Upper bound for engine instances, queue worker threads and the sizes of both arrays; it
        /// is also the queue size used when the configuration cannot be read.
        /// </summary>
        public const int MAXNUMBEROFCORES = 4;

        #endregion

        #region Fields

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LPRRuntime));
        /// <summary>
        /// Engine name InitLprHelper prefers when the stored selection is empty or no longer among
        /// the engines found.
        /// </summary>
        public const string DEFAULT_ENGINE = "cmanpr-7.2.7.108:general/";
        /// <summary>
        /// Counter handed out under _lockForThreadNumber; each queue worker takes the next value as
        /// its engine instance index.
        /// </summary>
        private int _queWorkerNumber;
        /// <summary>
        /// Written only by WatchDongle. It stays zero until the first positive reading, and
        /// GetNumberOfCpuCoreLicenses blocks while it is zero.
        /// </summary>
        private int _numberOfCpuCoreLicenses;
        /// <summary>
        /// Starts at MAXNUMBEROFCORES and is replaced by the physical core count whenever the
        /// licence count changes. CheckQueueWorker subtracts one from it to leave a core free.
        /// </summary>
        private int _numberOfCpuCores = MAXNUMBEROFCORES;
        private bool _dongleFoundOnce;
        /// <summary>
        /// Starts true so that the first missing-dongle reading sends the error message once; it is
        /// then false until a dongle is found again.
        /// </summary>
        private bool _oldDongleState = true;
        private bool _gapToSpace = true;
        /// <summary>
        /// Set to true when LpoWorkerRun starts. From then on, ProcessJob collects plates on the
        /// job and hands the whole job to _lpoJobQueue instead of buffering each plate itself.
        /// </summary>
        private bool _useSecondQueueing;
        /// <summary>
        /// One engine instance per licensed slot, indexed by a worker's instance number. Each
        /// element is also the lock that serialises recognition and reconfiguration on that
        /// instance.
        /// </summary>
        private readonly SolneDorArh[] _myArh = new SolneDorArh[MAXNUMBEROFCORES];
        private Thread _freeWorker;
        private Thread _lpoWorker;
        private Thread _dongleWatchDog;
        /// <summary>
        /// Shared recognition queue, read and written under _jobSyncObj. Its Size comes from
        /// MaxQueueLoad and is scaled by the worker count in CheckQueueWorker.
        /// </summary>
        private JobQueue _reconJobQueue = new JobQueue();
        /// <summary>
        /// Results waiting for the LPO worker; enqueue and dequeue both lock on the queue itself.
        /// </summary>
        private readonly Queue<Job> _lpoJobQueue = new Queue<Job>();
        private readonly Thread[] _queueWorker = new Thread[MAXNUMBEROFCORES];
        /// <summary>
        /// Despite its name, this event is set while jobs are waiting. EnqueueJob sets it, and
        /// DequeueJob resets it when the last job is taken.
        /// </summary>
        private readonly AutoResetEvent _queueIsEmpty = new AutoResetEvent(false);
        /// <summary>
        /// Wait timeout for queue workers, so a worker notices shutdown within about two seconds
        /// even when no job arrives.
        /// </summary>
        private readonly TimeSpan _checkAnyway = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Passed to InitLPR and DoRecon. It is set from the stored selection in InitLprHelper's
        /// last branch and from the entity in EntityChanged.
        /// </summary>
        private string _selectedEngine = "";
        /// <summary>
        /// Highest queue length seen so far; it is only logged.
        /// </summary>
        private int _maxQueue;
        private int _numberOfAvailableQueueWorkers;
        /// <summary>
        /// Together with _jobsInTime and _jobsInTimeStart, counts jobs created and processed in the
        /// current window so DequeueJob can log rates per second.
        /// </summary>
        private int _jobsCreatedInTime;
        private int _jobsInTime;
        private DateTime _jobsInTimeStart = DateTime.Now;
        private string _gapToSpaceNumber = "1";
        /// <summary>
        /// Separate locks: this one for worker numbering, _jobSyncObj for the job queue and
        /// statistics, and the last three for starting each kind of worker thread only once.
        /// </summary>
        private readonly object _lockForThreadNumber = new object();
        private readonly object _jobSyncObj = new object();
        private readonly object _checkBlock = new object();
        private readonly object _checkFreeBlock = new object();
        private readonly object _checkLpoBlock = new object();
        #endregion Fields

        /// <summary>
        /// Signature of WaitPostDelay, so that DelayEnqueue can run it asynchronously with
        /// BeginInvoke and collect the result with EndInvoke.
        /// </summary>
        private delegate DelayReturnObject WaitPostDelayDelegate(int nLpr, TimeSpan tsPostDelay, long timestamp);

        #region Constructors

        public LPRRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
          : base(configID, configFactory, installationRepository)
        {
            try
            {
                // The queue size is taken from the LPR configuration. If VaConfig is not that
                // type, the cast throws and the catch falls back to MAXNUMBEROFCORES.
                _reconJobQueue.Size = ((VideoAnalyticsConfigLicensePlateRecognition)VaConfig).MaxQueueLoad;
            }
            catch
            {
                _reconJobQueue.Size = MAXNUMBEROFCORES;
            }
            // Makes the dongle details from GetDongleInformation part of the system status log.
            SystemStatusLogging.RegisterLogInformation(GetDongleInformation);
        }

        #endregion Constructors

        #region Properties

        protected override EntityType ReType
        {
            get { return EntityType.RuntimeLPR; }
        }

        protected override long MediaID
        {
            get { return 10012L; }
        }

        #endregion Properties

        #region Methods

        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeLPR();
        }

        /// <summary>
        /// InitLprHelper blocks until the watchdog reports at least one licence, so this override
        /// does not return before then.
        /// </summary>
        protected override void OnConnectAsServiceSucceeded(IEntityAgent entityAgent, RuntimeVersatileApplication entity)
        {
            base.OnConnectAsServiceSucceeded(entityAgent, entity);

            InitLprHelper();
        }

        /// <summary>
        /// Polls once per second with no timeout. It returns only after WatchDongle has stored a
        /// positive licence count, which the watchdog does on its first pass because it checks
        /// before it sleeps.
        /// </summary>
        private int GetNumberOfCpuCoreLicenses()
        {
            while (_numberOfCpuCoreLicenses == 0)
            {
                Thread.Sleep(1000);
                Log.Info("InitLPRHeper", "Wait for LPR dongle...");
            }
            return _numberOfCpuCoreLicenses;
        }

        /// <summary>
        /// Runs on the watchdog thread until shutdown. Each pass reads the licence count, reports a
        /// missing dongle once per loss, and updates the licence and core counts when they change.
        /// </summary>
        private void WatchDongle() // Watch the Dongle presens
        {
            while (!IsShuttingDown)
            {
                int dongle = 0;
                try
                {
                    // either you read the dongle number or you set it by hand
                    var config = (VideoAnalyticsConfigLicensePlateRecognition)VaConfig;
                    // A configured count takes precedence and is capped at MAXNUMBEROFCORES; for
                    // example, 6 becomes 4. A configured count of 0 or less means the hardware is
                    // queried instead.
                    dongle = config.NumberOfSimultanLicenses > 0
                        ? Math.Min(config.NumberOfSimultanLicenses, MAXNUMBEROFCORES)
                        : ArhDongle.CheckforArh();
                }
                catch (System.Exception ex)
                {
                    Log.Error("WatchDongle", "Error checking USB Dongle/PCIE Card: " + ex.Message);
                }
                // This branch also covers an exception in the check, because dongle keeps its
                // initial 0.
                if (dongle <= 0)
                {
                    // The message is sent only on the change from present to missing. If sending
                    // throws, the flags stay unchanged and the next pass tries again.
                    if (_oldDongleState)
                    {
                        try
                        {
                            Log.Error("WatchDongle", "Missing USB Key Dongle or PCIE Card.");
                            ErrorHelper.SendErrorMessage(ID, "[" + VaConfig.ModulIP + "] " + Resource1.StringDongleMissingBody, Resource1.StringDongleMissingSubject, EventType.EventSeverity1001, ErrorCode.VA_DonglemissingEngine_Error, InstallationId);
                            _oldDongleState = false;
                            _dongleFoundOnce = false;
                        }
                        catch
                        {
                            Log.Error("WatchDongle", "Problem sending error Message.");
                        }
                    }
                }
                else
                {
                    if (!_dongleFoundOnce)
                    {
                        Log.Info("WatchDongle", "...at least one USB Key Dongle or corresponding PCI-Express Card from ARH Inc. found");
                        _dongleFoundOnce = true;
                        _oldDongleState = true;
                    }
                    // A new count also re-reads the physical cores; CheckQueueWorker applies both
                    // on the next enqueue. A lower count does not stop workers that are already
                    // running.
                    if (dongle != _numberOfCpuCoreLicenses)
                    {
                        _numberOfCpuCoreLicenses = dongle;
                        Log.Info("WatchDongle", String.Format("Number of simultaneous licenses: {0}", dongle));
                        _numberOfCpuCores = ArhDongle.GetNumberOfPhysicalCores();
                    }
                }
                // With a one-minute sleep, shutdown can take up to a minute to end this loop.
                Thread.Sleep(60 * 1000);
            }
            Log.Info("WatchDongle", "Stop Dongle Watchdog");
        }

        private void InitLprHelper()
        {
            // Only the first call starts the watchdog; later calls reuse the running thread.
            if (_dongleWatchDog == null)
            {
                Log.Info("InitLprHelper", "Starting DongleWatchDog");

                // Start the watchdog
                _dongleWatchDog = new Thread(WatchDongle)
                {
                    Name = "Dongle Watch Dog"
                };
                _dongleWatchDog.Start();
            }

            var noCpuLic = GetNumberOfCpuCoreLicenses();
            try
            {
                var installationEntityAgent = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent;

                MethodResult<HeavyweightEntity> result = installationEntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(ID,  null);
                if (result.Result == Error.OK)
                {
                    HeavyweightEntity entity = result.ReturnValue;

                    // Instances are created only while slot 0 is empty, so their number is fixed
                    // by the licence count at first creation. CheckQueueWorker fills any slot it
                    // later needs.
                    if (_myArh[0] == null)
                        for (int i = 0; i < noCpuLic; i++)
                            _myArh[i] = new SolneDorArh(i);

                    var re = entity as RuntimeLPR;
                    SolneDorArh arh0 = _myArh[0];
                    if (arh0 != null && re != null)
                    {
                        // The list of installed engines is read through instance 0 only.
                        List<string> engs = arh0.FindEngines();
     
                        bool save = false;
                        // The stored list is replaced and saved only when the two lists differ
                        // regardless of order.
                        if (IsEngineListUpdated(re.Engines, engs))
                        {
                            re.Engines = engs;
                            save = true;
                        }
                        // The fallback order is the default engine if it is present, then the
                        // first engine found; with no engines, only an error is logged and nothing
                        // is initialised. For example, with engines [X, DEFAULT_ENGINE] the
                        // default is chosen.
                        if (re.SelectedEngine.Equals("") || !re.Engines.Contains(re.SelectedEngine))
                        {
                            if (re.Engines.Contains(DEFAULT_ENGINE))
                            {
                                re.SelectedEngine = DEFAULT_ENGINE;
                                InitializeLPR(re, noCpuLic, DEFAULT_ENGINE);
                                save = true;
                            }
                            else if (re.Engines.Count < 1)
                            {
                                Log.Error("InitLprHelper", "NO LICENSED ENGINE AVAILABLE.");
                            }
                            else
                            {
                                re.SelectedEngine = re.Engines[0];
                                InitializeLPR(re, noCpuLic, re.Engines[0]);
                                save = true;
                            }
                        }
                        else
                        {
                            // Keeps the stored selection and makes it the engine passed to later
                            // InitLPR and DoRecon calls.
                            _selectedEngine = re.SelectedEngine;
                             InitializeLPR(re, noCpuLic, re.SelectedEngine);
                        }

                        // The entity is written back only if the engine list or the selection
                        // changed.
                        if (save)
                        {
                            installationEntityAgent.SetEntity(re);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("", "Error gathering or saving information about installed engines: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the key/value table that SetKeyValue applies to each engine instance. A null
        /// entity yields an empty table.
        /// </summary>
        private Hashtable AddExpertSettingsToHashtable(RuntimeLPR runtimeLpr)
        {
            Hashtable settings = new Hashtable();
            if (runtimeLpr != null)
            {
                settings.Add("timeout", runtimeLpr.Timeout);
                settings.Add("contrast_min", runtimeLpr.ContrastMin);
                settings.Add("size", runtimeLpr.Size);
                settings.Add("nchar_min", runtimeLpr.NcharMin);
                settings.Add("nchar_max", runtimeLpr.NcharMax);
                settings.Add("size_min", runtimeLpr.SizeMin);
                settings.Add("size_max", runtimeLpr.SizeMax);
                settings.Add("slope", runtimeLpr.Slope);
                settings.Add("slope_min", runtimeLpr.SlopeMin);
                settings.Add("slope_max", runtimeLpr.SlopeMax);
                settings.Add("slant", runtimeLpr.Slant);
                settings.Add("slant_min", runtimeLpr.SlantMin); 
                settings.Add("slant_max", runtimeLpr.SlantMax);
                settings.Add("xtoyres", runtimeLpr.XtoYres);
                settings.Add("colortype", runtimeLpr.Colortype);
                settings.Add("unicode_in_text", runtimeLpr.UnicodeInText);
            }
            return settings;
        }
        /// <summary>
        /// Only trigger-based lanes queue a job. The trigger time is taken now, and the lane's
        /// PostTriggerTime, in milliseconds, is how long to wait before capturing the buffer.
        /// </summary>
        protected override void HandleDeviceSpecificTriggerInModule(int deviceIndex)
        {
            var lpr = Devices[deviceIndex].Entity as LPRLane;
            if (lpr != null && lpr.Mode == LPRMode.TriggerBased) // Trigger-Based
            {
                DelayEnqueue(deviceIndex, TimeSpan.FromMilliseconds(lpr.PostTriggerTime), TimeConversion.DateTimeToLong(DateTime.Now));
            }
        }

        /// <summary>
        /// Registers the SRPC callback and adds the device. Its position in Devices is the index
        /// that jobs and DelayEnqueue use. It then copies export and SQL settings, makes sure every
        /// licensed engine instance is initialised, registers the service, and starts the free-run
        /// and LPO threads.
        /// </summary>
        protected override void AddSpecificDevice(StartDeviceReq startDeviceReq)
        {
            var entityAgent = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent;
            HeavyweightEntity re = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(VaConfig.ServiceID, null).ReturnValue;

            long entityID = startDeviceReq.EntityID;

            SrpcDispatcher.RegisterServiceID(entityID, SrpcCallBack);
            Log.Debug("AddSpecificDevice", String.Format("Start Service: {0}", entityID));
            ExtensionDeviceLPR eDevice = new ExtensionDeviceLPR(InstallationId, entityID);

            eDevice.Init();

            Devices.Add(eDevice);
            eDevice.SendAMail += VideoAnalyticsLPR_SendAMail;

            // The settings and engine setup run only when the service entity is a RuntimeLPR.
            if (re != null && re as RuntimeLPR != null)
            {
                eDevice.XmlExportPath = (re as RuntimeLPR).XmlExportPath;
                eDevice.XmlExportImage = (re as RuntimeLPR).XmlExportWithImages;
                eDevice.Sql.Server = (re as RuntimeLPR).SqlUrl;
                eDevice.Sql.Username = (re as RuntimeLPR).SqlUser;
                eDevice.Sql.Password = (re as RuntimeLPR).SqlPass;
                eDevice.Sql.Database = (re as RuntimeLPR).SqlDatabase;
                eDevice.Sql.DataTable = (re as RuntimeLPR).SqlTable;

                // Blocks until the watchdog has reported a positive licence count.
                var noCpuLic = GetNumberOfCpuCoreLicenses();

                if (_myArh[0] == null)
                    for (int i = 0; i < noCpuLic; i++)
                        _myArh[i] = new SolneDorArh(i);

                _gapToSpace = (re as RuntimeLPR).GapToSpace;
                _gapToSpaceNumber = (re as RuntimeLPR).GapToSpaceNumber;

                // An instance already initialised keeps its engine, but the gap-to-space setting
                // is reapplied every time.
                for (int i = 0; i < noCpuLic; i++)
                {
                    if (!_myArh[i].LprIsInit)
                    {
                        _myArh[i].InitLPR(_selectedEngine);
                    }

                    _myArh[i].SetGapToSpace(_gapToSpace, _gapToSpaceNumber);
                }
            }

            // On success the device status is set to 0; on failure only the error is logged.
            Error ret = entityAgent.RegisterService(entityID, EntityType.GxpIpCam, VaConfig.ModulIP, VaConfig.ModulPort);
            if (ret != Error.OK)
            {
                Log.Error("", String.Format("Start Device: {0}", ret));
            }
            else
            {
                entityAgent.SetStatus(entityID, 0);
            }

            // Both checks start their thread only on the first call, so adding more devices reuses
            // the same threads.
            CheckFreeWorker();
            CheckLpoWorker();
        }

        /// <summary>
        /// Runs WaitPostDelay on a pool thread with DelayedEnqueueCallback as the completion
        /// callback. The delegate is passed as state so the callback can call EndInvoke on it.
        /// </summary>
        private void DelayEnqueue(int numberLPR, TimeSpan postDelay, long triggerTimeStamp)
        {
            if (Log.IsDebugEnabled())
            {
                Log.Debug("DelayEnqueue", String.Format("LPR# [{0}] Delay [{1} ms] ", numberLPR, postDelay.TotalMilliseconds));
            }

            WaitPostDelayDelegate wpd = WaitPostDelay;
            wpd.BeginInvoke(numberLPR, postDelay, triggerTimeStamp, DelayedEnqueueCallback, wpd);
        }

        /// <summary>
        /// Sleeps only for what remains of the delay, treating the time difference as milliseconds.
        /// For example, a 500 ms delay with the trigger 120 ms ago sleeps 380 ms; if the delay has
        /// already passed, it returns at once.
        /// </summary>
        private DelayReturnObject WaitPostDelay(int numberLpr, TimeSpan postDelay, long timestamp)
        {
            long elapsed = TimeConversion.NowAsLong - timestamp;
            if (postDelay.TotalMilliseconds > elapsed)
            {
                postDelay = postDelay.Subtract(TimeSpan.FromMilliseconds(elapsed));
                Log.Debug("", String.Format("PostDelay:{0} Dif: {1}", postDelay.TotalMilliseconds, elapsed));
                Thread.Sleep(postDelay);
            }

            return new DelayReturnObject(numberLpr, timestamp);
        }

        private void DelayedEnqueueCallback(IAsyncResult ar)
        {
            // EndInvoke returns the lane number and trigger time that were carried through the
            // delay.
            var wpd = (WaitPostDelayDelegate)ar.AsyncState;
            DelayReturnObject drtrn = wpd.EndInvoke(ar);
            ImageWithTimeStampCollection ringBuffer = null;
            var lpr = Devices[drtrn.LprNo] as ExtensionDeviceLPR;
            if (lpr?.RingBuffer != null)
            {
                // The ring buffer is cloned so the job keeps a fixed set of frames while the
                // device goes on filling its buffer.
                ringBuffer = lpr.RingBuffer.Clone();
            }
            if (ringBuffer != null)
            {
                // An empty snapshot is logged and dropped. A missing device or buffer is dropped
                // without a log entry.
                if (ringBuffer.Count > 0)
                {
                    var job = new Job(ringBuffer, drtrn.LprNo, drtrn.TriggerTimeStamp);
                    var count = EnqueueJob(job);

                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("", String.Format("Job enqueued: [{0}] Jobs in Queue.", count));
                    }
                }
                else
                {
                    Log.Error("", String.Format("Job not created: Ringbuffer was empty @[{0:HH:mm:ss.fff}] !!", TimeConversion.LongToDateTime(drtrn.TriggerTimeStamp)));
                }
            }
        }

        /// <summary>
        /// Adds the job, counts it, signals a worker and starts any missing workers, all under
        /// _jobSyncObj. The count returned is read after the lock is released, so it can already
        /// reflect other threads.
        /// </summary>
        private int EnqueueJob(Job job)
        {
            lock (_jobSyncObj)
            {
                _reconJobQueue.Add(job);

                _jobsCreatedInTime++;
                _queueIsEmpty.Set();

                CheckQueueWorker();

                if (_maxQueue < _reconJobQueue.Count)
                {
                    _maxQueue = _reconJobQueue.Count;
                }
            }

            return _reconJobQueue.Count;
        }

        private void CheckQueueWorker()
        {
            // The worker count is the smallest of the cap, the licences and the cores minus one.
            // For example, 2 licences on 8 cores give 2, 4 licences on 2 cores give 1, and a
            // single core gives 0.
            int neededWorkers = Math.Min(MAXNUMBEROFCORES, Math.Min(_numberOfCpuCoreLicenses, _numberOfCpuCores - 1));
            if (neededWorkers != _numberOfAvailableQueueWorkers)
            {
                _numberOfAvailableQueueWorkers = neededWorkers;
                var wvaConfig = VaConfig as VideoAnalyticsConfigLicensePlateRecognition;
                if (wvaConfig != null)
                {
                    // When the worker count changes, the queue size becomes MaxQueueLoad times the
                    // worker count; for example, 10 × 2 = 20.
                    _reconJobQueue.Size = wvaConfig.MaxQueueLoad * _numberOfAvailableQueueWorkers;
                }
                Log.Info("CheckQueueWorker", String.Format("Runing with {0} cores", _numberOfAvailableQueueWorkers));
            }
            if (_numberOfAvailableQueueWorkers == 0)
            {
                Log.Warn("CheckQueueWorker", String.Format("No free CPU cores available. You only have {0} cores.", _numberOfCpuCores));
            }

            // Starts a thread for every empty slot below the worker count. Threads that are
            // already running are never stopped here.
            lock (_checkBlock)
            {
                for (int i = 0; i < _numberOfAvailableQueueWorkers; ++i)
                {
                    if (_queueWorker[i] == null && !IsShuttingDown)
                    {
                        if (Log.IsDebugEnabled())
                        {
                            Log.Debug("", "Starting QueueWorker-Thread.");
                        }

                        // Each worker gets its own engine instance, created and initialised with
                        // the selected engine before its thread starts, unless the slot already
                        // holds one, which keeps its engine and expert settings.
                        _myArh[i] = _myArh[i] ?? new SolneDorArh(i);
                        if (!_myArh[i].LprIsInit)
                            _myArh[i].InitLPR(_selectedEngine);
                        _myArh[i].SetGapToSpace(_gapToSpace, _gapToSpaceNumber);

                        _queueWorker[i] = new Thread(QueueWorkerRun)
                        {
                            Name = String.Format("LPR Queue Worker {0}", i)
                        };
                        _queueWorker[i].Start();
                    }
                }
            }
        }

        /// <summary>
        /// Starts the single free-run polling thread once; later calls return at once.
        /// </summary>
        private void CheckFreeWorker()
        {
            lock (_checkFreeBlock)
            {
                if (_freeWorker != null)
                {
                    return;
                }

                if (!IsShuttingDown)
                {
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("CheckFreeWorker", "Starting FreeWorker-Thread.");
                    }

                    _freeWorker = new Thread(FreeWorkerRun)
                    {
                        Name = "LPR Free Worker"
                    };
                    _freeWorker.Start();
                }
            }
        }

        /// <summary>
        /// Starts the single thread that drains _lpoJobQueue; later calls return at once.
        /// </summary>
        private void CheckLpoWorker()
        {
            lock (_checkLpoBlock)
            {
                if (_lpoWorker != null)
                {
                    return;
                }

                if (!IsShuttingDown)
                {
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("CheckLpoWorker", "Starting LpoWorker-Thread.");
                    }

                    _lpoWorker = new Thread(LpoWorkerRun);
                    _lpoWorker.Start();
                }
            }
        }

        private void LpoWorkerRun()
        {
            var stp = new Stopwatch();
            // From this point on, ProcessJob routes trigger-job results through _lpoJobQueue to
            // this thread.
            _useSecondQueueing = true;

            Log.Info("LpoWorkerRun", "Started LpoWorker-Thread.");
            try
            {
                while (!IsShuttingDown)
                {
                    try
                    {
                        if (IsShuttingDown)
                        {
                            continue;
                        }

                        // Count is read outside the lock. Only this one thread dequeues, so a
                        // positive count means the Dequeue below finds a job.
                        if (_lpoJobQueue.Count > 0)
                        {
                            Job job;
                            lock (_lpoJobQueue)
                            {
                                job = _lpoJobQueue.Dequeue();
                            }

                            if (job == null)
                            {
                                continue;
                            }

                            // Jobs without any plate results are discarded.
                            if (job.FoundPlates.Count <= 0)
                            {
                                continue;
                            }

                            stp.Restart();

                            var device = Devices[job.DeviceByNumber] as ExtensionDeviceLPR;
                            if (device != null)
                            {
                                // A job with no positive trigger time is a single-frame job, and
                                // only its first plate is sent. Trigger jobs send every plate with
                                // the total and its index, so the device can treat them as one
                                // burst.
                                if (job.TsTrigger <= 0)
                                {
                                    if (Devices.Count > job.DeviceByNumber && job.DeviceByNumber >= 0)
                                    {
                                        device.BufferLicensePlates(job.FoundPlates[0]);
                                    }
                                }
                                else
                                {
                                    if (Devices.Count > job.DeviceByNumber && job.DeviceByNumber >= 0)
                                    {
                                        for (int i = 0; i < job.FoundPlates.Count; i++)
                                        {
                                            device.BufferLicensePlates(job.FoundPlates[i], job.FoundPlates.Count, i);
                                        }
                                    }
                                }
                            }

                            stp.Stop();
                            Log.Debug("LPRWORKER", stp.ElapsedMilliseconds + " ms for sending license plate in total.");
                        }
                        else
                        {
                            // Polls every 10 ms while no results are waiting.
                            Thread.Sleep(10);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("LPOWorkerRun", ex.Message);
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                // The abort state is shown in the log when it is a string.
                var state = ex.ExceptionState;
                Log.Error("LpoWorkerRun",
                    "LpoWorker-Thread aborted ! [" + (state != null ? (string)state : "") + "].");
            }
            Log.Info("LpoWorkerRun", "Finished LpoWorker-Thread.");
        }

        private void QueueWorkerRun()
        {
            int threadInt;
            // Numbers come from a shared counter in the order threads reach this point. That
            // number, not the slot index in _queueWorker, selects the engine instance used by this
            // worker.
            lock (_lockForThreadNumber)
            {
                threadInt = _queWorkerNumber++;
            }
            Log.Info("QueueWorkerRun", "Started QueueWorker-Thread No. " + threadInt);
            try
            {
                while (!IsShuttingDown)
                {
                    // Waits up to _checkAnyway for a job signal; on timeout it just loops to
                    // recheck shutdown. DequeueJob can still return null when another worker took
                    // the last job first.
                    if (_queueIsEmpty.WaitOne(_checkAnyway, true) && !IsShuttingDown)
                    {
                        Job job = DequeueJob();
                        if (job != null)
                        {
                            ProcessJob(job, threadInt);
                        }
                        else
                        {
                            Log.Warn("QueueWorkerRun", "Failed Dequeue! Job was null.");
                        }
                    }

                    Thread.Sleep(5);
                }
            }
            catch (ThreadAbortException ex)
            {
                var state = ex.ExceptionState;
                Log.Error("QueueWorkerRun",
                    "QueueWorker-Thread aborted ! [" + (state != null ? (string)state : "") + "].");
            }
            finally
            {
                // When the worker ends, it clears and releases the shared job queue and every
                // device ring buffer, then forces a collection. Failures are only logged.
                try
                {
                    _reconJobQueue.Clear();
                    _reconJobQueue = null;
                    foreach (var dev in Devices)
                    {
                        var ed = dev as ExtensionDeviceLPR;
                        if (ed != null)
                        {
                            ed.RingBuffer.Clear();
                            ed.RingBuffer = null;
                        }
                    }
                    GC.Collect();
                }
                catch
                {
                    Log.Error("QueueWorkerRun", "Error deleting Queues");
                }
            }
            Log.Info("QueueWorkerRun", "Finished QueueWorker-Thread.");
        }

        /// <summary>
        /// Round-robin over all devices: each pass takes at most one frame from every free-run lane
        /// (Mode 0) and sleeps 1 ms per device.
        /// </summary>
        private void FreeWorkerRun()
        {
            Log.Info("FreeWorkerRun", "Started FreeWorker-Thread.");
            try
            {
                while (!IsShuttingDown)
                {
                    for (int i = 0; i < Devices.Count; i++)
                    {
                        try
                        {
                            var lpr = Devices[i].Entity as LPRLane;
                            if (lpr != null && lpr.Mode == 0)
                            {
                                // free run
                                var device = Devices[i] as ExtensionDeviceLPR;
                                if (device != null && device.ImageInputBufferMedia.Count > 0)
                                {
                                    try
                                    {
                                        // This job is built from one frame and a device index.
                                        // ProcessJob handles jobs with a negative TsTrigger as
                                        // single-frame jobs.
                                        var job = new Job(device.ImageInputBufferMedia.Dequeue(), i);
                                        EnqueueJob(job);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("FreeWorkerRun", "Prepare Recon: " + ex.Message);
                                    }
                                }
                            }

                            Thread.Sleep(1);
                        }
                        catch
                        {
                            // Any failure while reading a device, for example during startup, is
                            // logged at debug level only, and the loop goes on.
                            Log.Debug("FreeWorkerRun", "Freeworker is not ready");
                        }
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                var state = ex.ExceptionState;
                Log.Error("FreeWorkerRun",
                    "FreeWorker-Thread aborted ! [" + (state != null ? (string)state : "") + "].");
            }
            Log.Info("FreeWorkerRun", "Finished FreeWorker-Thread.");
        }

        /// <summary>
        /// Removes the oldest job under _jobSyncObj and updates the throughput window. When the
        /// counter is zero the window restarts. Above 100 it logs rates, for example 101 jobs in
        /// 20.2 s gives 5 per second, and then sets the counter to -1 so the increment below brings
        /// it to 0.
        /// </summary>
        private Job DequeueJob()
        {
            Job job = null;
            lock (_jobSyncObj)
            {
                if (_reconJobQueue.Count > 0)
                {
                    job = _reconJobQueue[0];
                    _reconJobQueue.RemoveAt(0);

                    if (_jobsInTime == 0)
                    {
                        _jobsInTimeStart = DateTime.Now;
                    }
                    if (_jobsInTime > 100)
                    {
                        double jobsProcessed = _jobsInTime / (DateTime.Now - _jobsInTimeStart).TotalSeconds;
                        double jobsCreated = _jobsCreatedInTime / (DateTime.Now - _jobsInTimeStart).TotalSeconds;
                        Log.Info("ProcessJob", String.Format("Created {0} jobs per second.", jobsCreated));
                        Log.Info("ProcessJob", String.Format("Processed {0} jobs per second.", jobsProcessed));
                        _jobsInTime = -1;
                        _jobsCreatedInTime = 0;
                    }

                    _jobsInTime++;
                }

                // The event auto-resets when a waiter takes it. It is set again here while jobs
                // remain so that another worker wakes, and reset when the queue is empty.
                if (_reconJobQueue.Count > 0)
                {
                    _queueIsEmpty.Set();
                }
                else
                {
                    _queueIsEmpty.Reset();
                }
            }

            return job;
        }

        /// <summary>
        /// Processes one job on the given engine instance. Single-frame jobs go straight to the LPO
        /// queue; trigger jobs are recognised frame by frame with timing statistics. Any exception
        /// is logged, and the job is lost.
        /// </summary>
        private void ProcessJob(Job job, int instance)
        {
            try
            {
                // Single-frame results always go through _lpoJobQueue, whatever the value of
                // _useSecondQueueing.
                if (job.TsTrigger < 0)
                {
                    if (job.SingleShot.DataArray == null)
                    {
                        throw new Exception("Job's SingleShot was NULL !");
                    }

                    LPObject lpo = PrepareRecon(job.SingleShot, instance);
                    lock (_lpoJobQueue)
                    {
                        _lpoJobQueue.Enqueue(new Job(job.DeviceByNumber, lpo));
                    }
                }
                else
                {
                    if (job.Buffer == null)
                    {
                        throw new Exception("Job's ImageCollection was NULL !");
                    }

                    long startStp = TimeConversion.DateTimeToLong(DateTime.Now);
                    var imgCollection = job.Buffer;
                    var nJ = imgCollection.Count;

                    long ticksElapsedWithinRecon = 0;
                    long maxTicksInRecon = long.MinValue;
                    long minTicksInRecon = long.MaxValue;

                    for (int j = 0; j < nJ; j++)
                    {
                        if (Log.IsDebugEnabled())
                        {
                            try
                            {
                                // With debug logging on, every frame is saved under "images". The
                                // name holds the lane, the frame index and the offset from the
                                // trigger, so a frame 40 after the trigger ends in "T+40ms" and
                                // one 60 before in "T-60ms".
                                if (!Directory.Exists("images"))
                                {
                                    Directory.CreateDirectory("images");
                                }
                                var tsDif = imgCollection[j].TimeStamp - job.TsTrigger;
                                var b = ImageProcessing.ConvertBgrbyteArrayToImage(imgCollection[j].DataArray,
                                    false, imgCollection[j].Width, imgCollection[j].Height);
                                b.Save(string.Format("images\\LPR_{0:yyyyMMddHHmmss}_{1}_{2}_T{3}{4}ms.jpg",
                                        DateTime.Now, job.DeviceByNumber, j, ((tsDif > 0) ? "+" : ""), tsDif), ImageFormat.Jpeg);
                            }
                            catch
                            {
                                Log.Warn("ProcessJob", "Problem saving image.");
                            }
                        }

                        // Locking the instance keeps EntityChanged from reinitialising or
                        // reconfiguring it in the middle of a recognition.
                        lock (_myArh[instance])
                        {
                            var tsRecon = TimeConversion.DateTimeToLong(DateTime.Now);
                            //do the actual recon
                            if (_useSecondQueueing)
                            {
                                // Plates are collected on the job, and the job is queued only
                                // after its last frame, so the LPO worker always receives the
                                // complete burst.
                                job.FoundPlates.Add(PrepareRecon(imgCollection[j], instance));
                                if (j == job.Buffer.Count - 1)
                                {
                                    lock (_lpoJobQueue)
                                    {
                                        _lpoJobQueue.Enqueue(job);
                                    }
                                }
                            }
                            else
                            {
                                // Without the LPO worker, each plate goes to the device at once
                                // with the frame count and its index.
                                LPObject lpo = PrepareRecon(imgCollection[j], instance);
                                var device = Devices[job.DeviceByNumber] as ExtensionDeviceLPR;
                                if (device != null)
                                {
                                    device.BufferLicensePlates(lpo, nJ, j);
                                }
                            }

                            // Per-frame time feeds the total, minimum and maximum shown in the
                            // JOBINFO log line.
                            var ticksElapsedInLoop = TimeConversion.DateTimeToLong(DateTime.Now) - tsRecon;

                            ticksElapsedWithinRecon += ticksElapsedInLoop;

                            if (ticksElapsedInLoop < minTicksInRecon)
                            {
                                minTicksInRecon = ticksElapsedInLoop;
                            }

                            if (ticksElapsedInLoop > maxTicksInRecon)
                            {
                                maxTicksInRecon = ticksElapsedInLoop;
                            }
                        }
                    }

                    var elapsedInJob = TimeSpan.FromMilliseconds(TimeConversion.DateTimeToLong(DateTime.Now) - startStp);
                    // Trigger jobs are created only from non-empty buffers, so nJ is at least 1
                    // here.
                    var avgInRecon = (double)ticksElapsedWithinRecon / (double)nJ;

                    if (Log.IsInfoEnabled())
                    {
                        Log.Info("ProcessJob", String.Format("JOBINFO: Lane[{0}] #pics[{1}] total[{2,4:F3}s] avg[{3,4:F3}s/pic] min[{4,3}ms] max[{5,3}ms] jobs pending[{6,2}] max load[{7,2}]",
                            job.DeviceByNumber, job.Buffer.Count, elapsedInJob.TotalMilliseconds,
                            TimeSpan.FromMilliseconds(avgInRecon).TotalSeconds, minTicksInRecon, maxTicksInRecon, _reconJobQueue.Count, _maxQueue));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("ProcessJob", ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns null when the frame has no data, when the instance slot is empty, or when
        /// recognition throws; callers must accept a null result.
        /// </summary>
        private LPObject PrepareRecon(MediaFrame mediaFrame, int instance)
        {
            if (mediaFrame.DataArray == null)
            {
                return null;
            }

            Stopwatch stp = new Stopwatch();
            stp.Restart();
            LPObject lpo = null;
            try
            {
                if (_myArh[instance] != null)
                {
                    lpo = _myArh[instance].DoRecon(mediaFrame.DataArray, _selectedEngine, mediaFrame.Width, mediaFrame.Height, mediaFrame.TimeStamp);
                    // The source frame is attached to the result so later stages can use the
                    // image.
                    lpo.ImageData = mediaFrame;
                }
            }
            catch (Exception ex)
            {
                Log.Error("", "Error prepare recon: " + ex.Message);
            }
            stp.Stop();

            if (lpo != null)
            {
                Log.Debug("PrepareRecon", String.Format("Time for {0} in {1}ms", lpo.Text, stp.ElapsedMilliseconds));
            }
            return lpo;
        }

        /// <summary>
        /// Reloads the service entity and pushes export and SQL settings to every LPR device. It
        /// then makes sure all licensed instances exist, and applies gap-to-space and expert
        /// settings to each one under its lock. An instance that is already initialised keeps its
        /// engine; only _selectedEngine changes, and later DoRecon calls receive it.
        /// </summary>
        protected override void EntityChanged()
        {
            var entityAgent = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent;

            MethodResult<HeavyweightEntity> result = entityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(VaConfig.ServiceID, null);
            HeavyweightEntity entity = result.ReturnValue;
            Error ret = result.Result;

            RuntimeLPR re = entity as RuntimeLPR;

            // If the entity is not a RuntimeLPR, the method returns without calling the base
            // implementation.
            if (re == null)
            {
                return;
            }

            if (ret == Error.OK)
            {
                string path = re.XmlExportPath;
                bool withImg = re.XmlExportWithImages;

                foreach (Device dev in Devices)
                {
                    ExtensionDeviceLPR extDev = dev as ExtensionDeviceLPR;
                    if (extDev != null)
                    {
                        extDev.XmlExportPath = path;
                        extDev.XmlExportImage = withImg;
                        extDev.Sql.Server = re.SqlUrl;
                        extDev.Sql.Username = re.SqlUser;
                        extDev.Sql.Password = re.SqlPass;
                        extDev.Sql.Database = re.SqlDatabase;
                        extDev.Sql.DataTable = re.SqlTable;
                    }
                }

                // Blocks until the watchdog has reported a positive licence count.
                var noCpuLic = GetNumberOfCpuCoreLicenses();

                if (_myArh[0] == null)
                    for (int i = 0; i < noCpuLic; i++)
                        _myArh[i] = new SolneDorArh(i);

                _selectedEngine = re.SelectedEngine;
                Hashtable settings = AddExpertSettingsToHashtable(re);

                for (int i = 0; i < noCpuLic; i++)
                {
                    lock (_myArh[i])
                    {
                        if (!_myArh[i].LprIsInit)
                        {
                            _myArh[i].InitLPR(_selectedEngine);
                        }

                        _myArh[i].SetGapToSpace(re.GapToSpace, re.GapToSpaceNumber);
                        _myArh[i].SetKeyValue(settings);
                    }
                }
            }
            base.EntityChanged();
        }

        /// <summary>
        /// Turns a device's mail request into a mail event. An empty address string sends nothing.
        /// Semicolons are treated as commas, so two entries separated by either give two receivers.
        /// The attachment is added only when its text is at least 5 characters long.
        /// </summary>
        private void VideoAnalyticsLPR_SendAMail(object sender, SendMailEventArgs args)
        {
            if (string.IsNullOrEmpty(args.Adresses))
                return;
            var mail = new HighLevelMail(InstallationManager.GetNextId(InstallationId), ID, (long)EventType.EventSeverity1002, DateTime.Now)
            {
                EmailBody = args.Body,
                EmailSubject = args.Subject,
                Receivers = new ReceiverList
                {
                    Receivers = new List<string>()
                },
                Attachments = new AttachmentList
                {
                    Attachment = new List<string>()
                }
            };
            args.Adresses = args.Adresses.Replace(';', ',');
            foreach (string mity in args.Adresses.Split(','))
            {
                mail.Receivers.Receivers.Add(mity);
            }
            if (args.AttachmentAsBase64.Length >= 5)
            {
                mail.Attachments.Attachment.Add(args.AttachmentAsBase64);
            }
            InstallationManager.GetInstance().GetInstallation(InstallationId).EventAgent.Announce(mail);
        }

        /// <summary>
        /// Initialises any instance not yet initialised with the given engine, then applies the
        /// expert settings to all the first numberOfInstances instances.
        /// </summary>
        private void InitializeLPR(RuntimeLPR runtimeEntity, int numberOfInstances, string engineName)
        {
            Hashtable settings = AddExpertSettingsToHashtable(runtimeEntity);

            for (int i = 0; i < numberOfInstances; i++)
            {
                if (!_myArh[i].LprIsInit)
                {
                    _myArh[i].InitLPR(engineName);
                }
                _myArh[i].SetKeyValue(settings);
            }
        }

        /// <summary>
        /// Provider registered in the constructor for the system status log.
        /// </summary>
        private IEnumerable<string> GetDongleInformation()
        {
            return ArhDongle.GetDongleInformation();
        }

        /// <summary>
        /// Returns true when the lists differ once sorted, so order is ignored but duplicates
        /// count. For example, [B, A] against [A, B] gives false, and [A] against [A, A] gives
        /// true. A null list throws ArgumentNullException.
        /// </summary>
        private bool IsEngineListUpdated(List<string> currentEngines, List<string> newEngines)
        {
            if (currentEngines == null)
            {
                throw new ArgumentNullException("currentEngines");
            }

            if (newEngines == null)
            {
                throw new ArgumentNullException("newEngines");
            }

            return !currentEngines.OrderBy(t => t).SequenceEqual(newEngines.OrderBy(t => t));
        }
        #endregion Methods
    }
}
