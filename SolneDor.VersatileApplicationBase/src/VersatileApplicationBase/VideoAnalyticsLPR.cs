/*
 * Runs licence plate recognition for a video analytics module. A watchdog thread learns how many
 * recognizer instances may run, from the configured simultaneous-licence count or from the dongle,
 * and initialization picks an engine and creates one SolneDorArh per licence. Event-triggered
 * lanes enqueue a job after a post-trigger delay, built from a clone of the device ring buffer.
 * The free worker polls free-running lanes and enqueues single frames. Up to four queue worker
 * threads take jobs from ReconJobQueue under JobSyncObj, each locking its own recognizer instance;
 * once the LPO worker runs, results pass through LpoJobQueue so a single thread hands plates to
 * the devices.
 */
namespace SolneDor.VersatileApplicationBase
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.BusinessLogic.HeavyweightEvents;
    using SolneDor.DataAccess;
    using SolneDor.Media;
    using SolneDor.TextResources;
    using SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Plates reach a device by one of two routes. Before LpoWorkerRun has started, ProcessJob
    /// calls BufferLicensePlates itself. After it starts, recognized plates go through LpoJobQueue.
    /// The IsShutdown flag stops the queue, free and LPO worker loops, while the dongle watchdog
    /// stops on StopAllThreads.
    /// </summary>
    public class VideoAnalyticsLPR : VersatileApplicationBaseClass
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Max cores supported by the module
        /// </summary>
        public const int MAXNUMBEROFCORES = 4;

        /// <summary>
        /// Default engine
        /// </summary>
        public const string DEFAULT_ENGINE = "cmanpr-7.2.7.108:general/";

        /// <summary>
        /// delegate for delayed enqueue callback
        /// </summary>
        /// <param name="nLpr"></param>
        /// <param name="tsPostDelay"></param>
        /// <param name="timestamp"></param>
        /// <returns>LprNumber</returns>
        private delegate DelayReturnObject WaitPostDelayDelegate(int nLpr, TimeSpan tsPostDelay, long timestamp);

        /// <summary>
        /// Queue-Worker number
        /// </summary>
        private int QueWorkerNumber;

        /// <summary>
        /// Number of licences the dongle is registered to
        /// </summary>
        private int NumberOfCpuCoreLicenses;

        /// <summary>
        /// Status of dongle
        /// </summary>
        private bool DongleFoundOnce;

        /// <summary>
        /// Use second queueing
        /// </summary>
        private bool UseSecondQueueing;

        /// <summary>
        /// Thread for free workers
        /// </summary>
        private Thread FreeWorker;

        /// <summary>
        /// Thread for LPO workers
        /// </summary>
        private Thread LpoWorker;

        /// <summary>
        /// Thread for dongle
        /// </summary>
        private Thread DongleWatchDog;

        /// <summary>
        /// max load on the queue
        /// </summary>
        private int MaxQueue;

        /// <summary>
        /// Number of real cpu cores, or 1 less
        /// </summary>
        private int NumberOfCpuCores = MAXNUMBEROFCORES;

        /// <summary>
        /// We go true, if it gaps space in EU plates
        /// </summary>
        private bool GapToSpace = true;

        /// <summary>
        /// Shutdown flag
        /// </summary>
        private bool IsShutdown;

        /// <summary>
        /// Number of available queueworkers
        /// </summary>
        private int NumberOfAvailableQueueWorkers;

        /// <summary>
        /// Jobs created in time segment
        /// </summary>
        private int JobsCreatedInTime;

        /// <summary>
        /// Jobs done in time segment
        /// </summary>
        private int JobsInTime;

        /// <summary>
        /// Reconjob Queue
        /// </summary>
        private JobQueue ReconJobQueue = new JobQueue();

        /// <summary>
        /// Local arh dongle instance, limited to 4 Max
        /// </summary>
        private readonly SolneDorArh[] MyArh = new SolneDorArh[MAXNUMBEROFCORES];

        /// <summary>
        /// LPO Queue
        /// </summary>
        private readonly Queue<Job> LpoJobQueue = new Queue<Job>();

        /// <summary>
        /// Limited to 4 max
        /// </summary>
        private readonly Thread[] QueueWorker = new Thread[MAXNUMBEROFCORES];

        /// <summary>
        /// Autoresetevent
        /// </summary>
        private readonly AutoResetEvent QueueIsEmpty = new AutoResetEvent(false);

        /// <summary>
        /// Buffer TimeSpan
        /// </summary>
        private readonly TimeSpan CheckAnyway = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Some lockers
        /// </summary>
        private readonly object LockForThreadNumber = new object();
        /// <summary>
        /// Guards ReconJobQueue together with the job counters, MaxQueue and the QueueIsEmpty
        /// event, so EnqueueJob and DequeueJob always see them in a consistent state.
        /// </summary>
        private readonly object JobSyncObj = new object();
        /// <summary>
        /// Serializes the creation of queue worker slots, so each QueueWorker slot gets at most one
        /// thread.
        /// </summary>
        private readonly object CheckBlock = new object();
        /// <summary>
        /// Makes the null check and start of FreeWorker atomic, so at most one free worker thread
        /// exists.
        /// </summary>
        private readonly object CheckFreeBlock = new object();
        /// <summary>
        /// Makes the null check and start of LpoWorker atomic; with a single LPO thread,
        /// LpoWorkerRun is the only consumer of LpoJobQueue.
        /// </summary>
        private readonly object CheckLpoBlock = new object();

        /// <summary>
        /// Name of the engine
        /// </summary>
        private string SelectedEngine = "";

        /// <summary>
        /// Old dongle state
        /// </summary>
        private bool OldDongleState = true;

        /// <summary>
        /// Job stuff
        /// </summary>
        private DateTime JobsInTimeStart = DateTime.Now;

        public VideoAnalyticsLPR(int configID, IConfigFactory configFactory) : base(configID, configFactory)
        {
            ConfigID = configID;
            ReType = EntityType.VideoAnalyticsLicensePlateRecognition;
            DeviceType = EntityType.LicensePlateRecognitionLane;
            // A fixed media identifier passed on to the base class state.
            MediaID = 10012;
            try
            {
                var vaConfig = VaConfig as VideoAnalyticsConfigLicensePlateRecognition;
                // Initial capacity is the configured MaxQueueLoad, or MAXNUMBEROFCORES when
                // VaConfig is not the LPR config type. CheckQueueWorker later rescales it by the
                // number of workers.
                ReconJobQueue.Size = vaConfig != null ? vaConfig.MaxQueueLoad : MAXNUMBEROFCORES;
            }
            catch
            {
                // Any failure while reading the config falls back to the same default of
                // MAXNUMBEROFCORES.
                ReconJobQueue.Size = MAXNUMBEROFCORES;
            }

            // Lets the system status log pull the dongle details on demand through
            // GetDongleInformation.
            SystemStatusLogging.RegisterLogInformation(() => GetDongleInformation());
        }
        /// <summary>
        /// Initializing the proxies
        /// </summary>
        public override void InitProxies()
        {
            // Everything happens in InitLprHelper, which blocks until the watchdog has reported a
            // positive licence count.
            InitLprHelper();
        }

        /// <summary>
        /// Polls once per second with no timeout, so InitLprHelper, AddSpecificDevice and
        /// EntityChanged all block until WatchDongle stores a positive count. WatchDongle never
        /// sets the count back to zero, so after the first success this returns at once.
        /// </summary>
        private int GetNumberOfCpuCoreLicenses()
        {
            while (NumberOfCpuCoreLicenses == 0)
            {
                Thread.Sleep(1000);
                Log.Info("InitLPRHeper", "Wait for LPR dongle...");
            }

            return NumberOfCpuCoreLicenses;
        }

        /// <summary>
        /// Watching the dongle status
        /// </summary>
        private void WatchDongle()
        {
            // Runs an immediate first check and then one check every 60 seconds. It exits on
            // StopAllThreads rather than on the IsShutdown flag the workers use.
            while (!StopAllThreads)
            {
                // Reset to zero on every pass, so any exception below leaves zero and the pass is
                // handled as a missing licence.
                int NumberOfLicences = 0;
                try
                {
                    var vaConfig = VaConfig as VideoAnalyticsConfigLicensePlateRecognition;

                    // Has number of simultaneous licenses been set?
                    if (vaConfig.NumberOfSimultanLicenses > 0)
                    {
                        // If not exceeding module limit use that number instead of checking if dongle is actually present
                        NumberOfLicences = Math.Min(vaConfig.NumberOfSimultanLicenses, MAXNUMBEROFCORES);
                    }
                    else
                    {
                        // If not manually set, get number from hardware
                        NumberOfLicences = ArhDongle.CheckforArh();
                    }
                }
                catch (Exception ex)
                {
                    // This also catches the null reference thrown when VaConfig is not the LPR
                    // config type; such a pass counts as no licence.
                    Log.Error("WatchDongle", "Error checking USB Dongle/PCIE Card: " + ex.Message);
                }

                // OldDongleState starts true, so the first pass without a licence sends one error
                // and clears the flag. Later missing passes stay silent until a dongle is found
                // again. NumberOfCpuCoreLicenses is not cleared here, so workers keep their last
                // count.
                if (NumberOfLicences <= 0)
                {
                    if (OldDongleState)
                    {
                        try
                        {
                            Log.Error("WatchDongle", "Missing USB Key Dongle or PCIE Card.");
                            // The module IP goes in front of the localized body so recipients can
                            // tell which module lost its licence.
                            ErrorHelper.SendErrorMessage(ID, String.Format("[{0}] {1}", VaConfig.ModulIP, Resource1.StringDongleMissingBody), Resource1.StringDongleMissingSubject, EventType.VideoAnalyticsCommunicationEvent, ID, (ErrorCode)ErrorCodes.ERROR_ARH_MISSING_LICENSE, MyInstallationGuid);
                            OldDongleState = false;
                            DongleFoundOnce = false;
                        }
                        catch
                        {
                            Log.Error("WatchDongle", "Problem sending error Message.");
                        }
                    }
                }
                else
                {
                    // DongleFoundOnce is false at start and after each missing period, so the
                    // "found" message is logged once per recovery. Setting OldDongleState back to
                    // true re-arms the missing-licence alarm.
                    if (!DongleFoundOnce)
                    {
                        Log.Info("WatchDongle", "...at least one USB Key Dongle or corresponding PCI-Express Card from ARH Inc. found");
                        DongleFoundOnce = true;
                        OldDongleState = true;
                    }
                    // Acts only when the count changes. Example: a configured 6 is capped by
                    // Math.Min to 4; if the stored count was 2, it becomes 4 and the physical core
                    // count is re-read. CheckQueueWorker applies both values on the next enqueue.
                    if (NumberOfLicences != NumberOfCpuCoreLicenses)
                    {
                        NumberOfCpuCoreLicenses = NumberOfLicences;
                        Log.Info("WatchDongle", $@"Number of simultaneous licenses: {NumberOfLicences}");

                        // Until the first positive check, NumberOfCpuCores keeps its initial value
                        // of MAXNUMBEROFCORES.
                        NumberOfCpuCores = ArhDongle.GetNumberOfPhysicalCores();
                    }
                }

                // Because of the one-minute sleep, a licence change can take up to 60 seconds to
                // be noticed, and stopping can wait that long.
                Thread.Sleep(60000);
            }
            Log.Info("WatchDongle", "Stop Dongle Watchdog");
        }

        /// <summary>
        /// Init the helper
        /// </summary>
        private void InitLprHelper()
        {
            // The null check makes sure the watchdog thread is started only once, even if
            // initialization runs again.
            if (DongleWatchDog == null)
            {
                Log.Info("InitLprHelper", "Starting DongleWatchDog");
                DongleWatchDog = new Thread(WatchDongle) { Name = "Dongle Watch Dog" };
                DongleWatchDog.Start();
            }

            // Blocks until the watchdog has stored a positive count; that count decides how many
            // recognizer instances are created.
            int NumberOfInstances = GetNumberOfCpuCoreLicenses();

            try
            {
                // Looks up the entity by this module's ID, whereas AddSpecificDevice and
                // EntityChanged use VaConfig.ServiceID.
                var retVal = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(ID);

                if (retVal.Result == Error.OK)
                {
                    var runtimeEntity = retVal.ReturnValue;

                    //Arh-Instanzen erzeugen
                    if (MyArh[0] == null)
                    {
                        // Instances are created only while slot 0 is empty, one per licence
                        // counted at that moment. If the count rises later, CheckQueueWorker fills
                        // the higher slots.
                        for (int i = 0; i < NumberOfInstances; i++)
                        {
                            MyArh[i] = new SolneDorArh(i);
                        }
                    }

                    RuntimeLPR lprEntity = runtimeEntity as RuntimeLPR;
                    SolneDorArh myArh = MyArh[0];
                    if (myArh != null && lprEntity != null)
                    {
                        bool isOldEngineListUpdated = false;
                        // The installed engine list is read from instance 0 only, and it is
                        // applied to all instances.
                        List<string> enginenames = myArh.FindEngines();
                        // Update installed engines
                        if (IsEngineListUpdated(lprEntity.Engines, enginenames))
                        {
                            // IsEngineListUpdated ignores order, so only a real change in the list
                            // replaces the stored list and forces a save.
                            lprEntity.Engines = enginenames;
                            isOldEngineListUpdated = true;
                        }

                        // Fix engine selection if empty or engine is dysfunctional
                        if (lprEntity.SelectedEngine.Equals("") || !lprEntity.Engines.Contains(lprEntity.SelectedEngine))
                        {
                            // Repairs an empty or uninstalled selection. The default engine is
                            // preferred, then the first engine in the list. Example: selected "x"
                            // with engines ["a","b"] and no default gives "a". With an empty list,
                            // nothing is initialized.
                            if (lprEntity.Engines.Contains(DEFAULT_ENGINE))
                            {
                                lprEntity.SelectedEngine = DEFAULT_ENGINE;
                                InitializeLPR(lprEntity, NumberOfInstances, DEFAULT_ENGINE);
                                isOldEngineListUpdated = true;
                            }
                            // If the default engine is not available try to pick any engine instead
                            else if (lprEntity.Engines.Count < 1)
                            {
                                // In this case the instances are left without InitLPR, so
                                // recognition has no initialized engine.
                                Log.Error("InitLprHelper", "NO LICENSED ENGINE AVAILABLE.");
                            }
                            else
                            {
                                lprEntity.SelectedEngine = lprEntity.Engines[0];
                                InitializeLPR(lprEntity, NumberOfInstances, lprEntity.Engines[0]);
                                isOldEngineListUpdated = true;
                            }
                        }
                        else
                        {
                            //Only set if entry is not empty
                            SelectedEngine = (string)lprEntity.SelectedEngine;
                            // Only this branch also stores the name in the SelectedEngine field,
                            // which PrepareRecon passes to DoRecon; the repair branches above set
                            // only the entity.
                            InitializeLPR(lprEntity, NumberOfInstances, lprEntity.SelectedEngine);
                        }

                        if (isOldEngineListUpdated)
                        {
                            // Writes the changed engine list or selection back through the
                            // EntityAgent, and only when one of them changed.
                            InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.SetEntity(lprEntity);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure lands here, including the ArgumentNullException that
                // IsEngineListUpdated throws when an engine list is null. The watchdog keeps
                // running either way.
                Log.Error("", $"Error gathering or saving information about installed engines: {ex.Message}");
            }
        }

        /// <summary>
        /// Collect the expert settings in a hashtable
        /// </summary>
        /// <param name="runtimeLpr"></param>
        /// <returns></returns>
        private Hashtable AddExpertSettingsToHashtable(RuntimeLPR runtimeLpr)
        {
            // Keys are the parameter names passed to the recognizer through SetKeyValue. A null
            // entity gives an empty table.
            Hashtable ht = new Hashtable();
            if (runtimeLpr != null)
            {
                ht.Add("timeout", runtimeLpr.Timeout);
                ht.Add("contrast_min", runtimeLpr.ContrastMin);
                ht.Add("size", runtimeLpr.Size);
                ht.Add("nchar_min", runtimeLpr.NcharMin);
                ht.Add("nchar_max", runtimeLpr.NcharMax);
                ht.Add("size_min", runtimeLpr.SizeMin);
                ht.Add("size_max", runtimeLpr.SizeMax);
                ht.Add("slope", runtimeLpr.Slope);
                ht.Add("slope_min", runtimeLpr.SlopeMin);
                ht.Add("slope_max", runtimeLpr.SlopeMax);
                ht.Add("slant", runtimeLpr.Slant);
                ht.Add("slant_min", runtimeLpr.SlantMin);
                ht.Add("slant_max", runtimeLpr.SlantMax);
                ht.Add("xtoyres", runtimeLpr.XtoYres);
                ht.Add("colortype", runtimeLpr.Colortype);
                ht.Add("unicode_in_text", runtimeLpr.UnicodeInText);
            }

            return ht;
        }

        public override void StoppDevices()
        {
            // Set before the base call so the worker loops end and the Check*Worker methods refuse
            // to start new threads.
            IsShutdown = true;
            base.StoppDevices();
        }

        protected override void HandleDeviceSpecificTriggerInModule(int deviceIndex)
        {
            //Bei echtem Trigger nach postDelay die Bilder einfügen

            LPRLane lane = Devices[deviceIndex].DeviceConfig as LPRLane;
            // Only event-triggered lanes are handled here; free lanes are fed by FreeWorkerRun.
            // The trigger time is taken now so WaitPostDelay can subtract the time already spent
            // before it sleeps.
            if (lane != null && lane.Mode == LPRMode.EventTriggered)
            {
                // DelayEnqueue dem nLpr die Arbeit und wartet dann den PostDelay
                DelayEnqueue(deviceIndex, TimeSpan.FromMilliseconds(lane.PostTriggerTime), TimeConversion.DateTimeToLong(DateTime.Now));
            }
        }

        /// <summary>
        /// Add a new devices
        /// </summary>
        /// <param name="req"></param>
        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            // Get LPR-Configs
            var installation = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid);
            // ReturnValue is used without checking Result; a missing entity simply skips the
            // settings block below.
            var entity = installation.EntityAgent
                .GetHeavyweightEntityByID<HeavyweightEntity>(VaConfig.ServiceID)
                .ReturnValue;
            //Get LPR-IDs
            var serviceId = GetEntityId(req);
            // Callbacks for this service ID are registered before the device is added to Devices.
            Srpcd.RegisterServiceID(serviceId, SrpcCallBack);

            Log.Debug("AddSpecificDevice", $"Start Service: {serviceId}");

            ExtensionDeviceLPR lprDevice = new ExtensionDeviceLPR(serviceId, MyInstallationGuid);
            // The device's position in Devices is the index that jobs carry as DeviceByNumber or
            // LprNo.
            Devices.Add(lprDevice);
            lprDevice.SendAMail += VideoAnalyticsLPR_SendAMail;

            // Export and SQL settings, and the gap setting, are copied only when the entity is a
            // RuntimeLPR.
            if (entity != null && entity is RuntimeLPR)
            {
                lprDevice.XmlExportPath = (entity as RuntimeLPR).XmlExportPath;
                lprDevice.XmlExportImage = (entity as RuntimeLPR).XmlExportWithImages;
                lprDevice.Sql.Server = (entity as RuntimeLPR).SqlUrl;
                lprDevice.Sql.Username = (entity as RuntimeLPR).SqlUser;
                lprDevice.Sql.Password = (entity as RuntimeLPR).SqlPass;
                lprDevice.Sql.Database = (entity as RuntimeLPR).SqlDatabase;
                lprDevice.Sql.DataTable = (entity as RuntimeLPR).SqlTable;

                // Blocks until the watchdog reports licences, because the instance count depends
                // on them.
                int NumberOfInstances = GetNumberOfCpuCoreLicenses();

                //Arh-Instanzen erzeugen
                if (MyArh[0] == null)
                {
                    for (int i = 0; i < NumberOfInstances; i++)
                    {
                        MyArh[i] = new SolneDorArh(i);
                    }
                }

                // Applies the entity's gap setting to each instance 0 to NumberOfInstances-1.
                for (int i = 0; i < NumberOfInstances; i++)
                {
                    MyArh[i].SetGapToSpace((entity as RuntimeLPR).GapToSpace);
                }

                // Kept so that recognizer instances created later in CheckQueueWorker get the
                // same gap setting.
                GapToSpace = (entity as RuntimeLPR).GapToSpace;
            }

            //registrieren..
            var retVal = installation.EntityAgent
                .RegisterService(serviceId, DeviceType, VaConfig.ModulIP, VaConfig.ModulPort);

            // A failed registration is only logged; the state flags below are changed either way.
            if (retVal != Error.OK)
            {
                Log.Error("", $"Start Device: {retVal}");
            }
            else
            {
                // Status is set only when registration succeeded.
                installation.EntityAgent.SetStatus(serviceId);
            }

            // The module is now marked RUNNING, and STARTED is cleared on the next line.
            MyState |= ServerExtensionState.RUNNING;
            MyState &= ~ServerExtensionState.STARTED;

            // Free and LPO workers start here, at most once each; queue workers start lazily from
            // EnqueueJob.
            CheckFreeWorker();
            CheckLpoWorker();
        }

        /// <summary>
        /// Delayed queue method
        /// </summary>
        /// <param name="numberLPR"></param>
        /// <param name="postDelay"></param>
        /// <param name="triggerTimeStamp"></param>
        private void DelayEnqueue(int numberLPR, TimeSpan postDelay, long triggerTimeStamp)
        {
            if (Log.IsDebugEnabled())
            {
                Log.Debug("DelayEnqueue", $"LPR# [{numberLPR}] Delay [{postDelay.TotalMilliseconds} ms] ");
            }

            // Erstellt einen neuen Thread und delegiert die Arbeit
            WaitPostDelayDelegate workerMethod = WaitPostDelay;
            // BeginInvoke runs WaitPostDelay asynchronously so the trigger handler returns at
            // once. The delegate is passed as state so DelayedEnqueueCallback can call EndInvoke
            // on it.
            workerMethod.BeginInvoke(numberLPR, postDelay, triggerTimeStamp, DelayedEnqueueCallback, workerMethod);
        }

        private DelayReturnObject WaitPostDelay(int numberLpr, TimeSpan postDelay, long timestamp)
        {
            // Sleeps only for the part of the post delay still left. Example: a delay of 500 ms
            // with 120 ms already gone since the trigger sleeps 380 ms. At 600 ms elapsed it does
            // not sleep at all.
            long runtime = TimeConversion.NowAsLong - timestamp;
            if (postDelay.TotalMilliseconds > runtime)
            {
                postDelay = postDelay.Subtract(TimeSpan.FromMilliseconds(runtime));
                Log.Debug("", $"PostDelay:{postDelay.TotalMilliseconds} Dif: {runtime}");
                Thread.Sleep(postDelay);
            }

            // Returns the lane index and the original trigger time, so the job keeps the trigger
            // moment rather than the moment it is enqueued.
            return new DelayReturnObject(numberLpr, timestamp);
        }

        private void DelayedEnqueueCallback(IAsyncResult ar)
        {
            // EndInvoke returns WaitPostDelay's result, and it would rethrow any exception raised
            // inside WaitPostDelay.
            DelayReturnObject returnObject = ((WaitPostDelayDelegate)ar.AsyncState).EndInvoke(ar);

            ImageWithTimeStampCollection buffer = null;
            // If the device is not an ExtensionDeviceLPR or has no ring buffer, no job is created
            // and nothing is logged.
            var device = Devices[returnObject.LprNo] as ExtensionDeviceLPR;
            if (device?.RingBuffer != null)
            {
                // The clone is taken after the delay, so the job covers frames buffered up to the
                // end of the post-trigger window.
                buffer = device.RingBuffer.Clone();
            }

            if (buffer != null)
            {
                if (buffer.Count > 0)
                {
                    // Only non-empty buffers become jobs; ProcessJob relies on this when it
                    // divides by the image count for the average.
                    Job job = new Job(buffer, returnObject.LprNo, returnObject.TriggerTimeStamp);
                    int queueLength = EnqueueJob(job);

                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("", $"Job enqueued: [{queueLength}] Jobs in Queue.");
                    }
                }
                else
                {
                    // Logs the trigger time so the empty buffer can be matched to its trigger
                    // event.
                    Log.Error("", $"Job not created: Ringbuffer was empty @[{TimeConversion.LongToDateTime(returnObject.TriggerTimeStamp):HH:mm:ss.fff}] !!");
                }
            }
        }

        /// <summary>
        /// Enqueue a job
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        private int EnqueueJob(Job job)
        {
            // Uses the same lock as DequeueJob, so adding a job, counting it and signalling happen
            // as one step for the workers.
            lock (JobSyncObj)
            {
                ReconJobQueue.Add(job);
                JobsCreatedInTime++;
                // Despite its name, QueueIsEmpty signals that work is available. As an
                // AutoResetEvent it releases one waiting worker per Set.
                QueueIsEmpty.Set();

                // Queue workers are started here on demand, and watchdog changes to licence or
                // core counts take effect here.
                CheckQueueWorker();

                if (MaxQueue < ReconJobQueue.Count)
                {
                    MaxQueue = ReconJobQueue.Count;
                }
            }
            // Read after the lock is released, so the value may already differ; it is used only
            // for the debug log.
            return ReconJobQueue.Count;
        }

        /// <summary>
        /// Check the queueworkers
        /// </summary>
        private void CheckQueueWorker()
        {
            // Anzahl der aktuell zu benutzenden Queue-Worker wird ermittelt
            int InitializedQueWorkers = Math.Min(MAXNUMBEROFCORES, Math.Min(NumberOfCpuCoreLicenses, NumberOfCpuCores - 1));
            // Example: 2 licences on 8 cores gives min(4, min(2, 7)) = 2 workers. 4 licences on 4
            // cores gives 3, keeping one core free. A single core gives 0.
            if (InitializedQueWorkers != NumberOfAvailableQueueWorkers)
            {
                NumberOfAvailableQueueWorkers = InitializedQueWorkers;
                // Anzahl der verlustfrei verarbeitbaren Bilder muss angepasst werden (Koppelung an Anzahl zu startender QueueWorker)
                var vaConfig = VaConfig as VideoAnalyticsConfigLicensePlateRecognition;
                if (vaConfig != null)
                {
                    // Capacity grows with the worker count; for example, a MaxQueueLoad of 5 with
                    // 3 workers gives 15.
                    ReconJobQueue.Size = vaConfig.MaxQueueLoad * NumberOfAvailableQueueWorkers;
                }

                Log.Info("CheckQueueWorker", $@"Runing with {NumberOfAvailableQueueWorkers} cores");
            }
            // With zero workers this warning is logged on every enqueue, and jobs are queued with
            // no thread to take them.
            if (NumberOfAvailableQueueWorkers == 0)
            {
                Log.Warn("CheckQueueWorker", $@"No free CPU cores available. You only have {NumberOfCpuCores} cores.");
            }

            lock (CheckBlock)
            {
                // Slots are only ever filled. If the count drops, threads already running in
                // higher slots keep running.
                for (int i = 0; i < NumberOfAvailableQueueWorkers; i++)
                {
                    if (QueueWorker[i] == null && !IsShutdown)
                    {
                        if (Log.IsDebugEnabled())
                        {
                            Log.Debug("", "Starting QueueWorker-Thread.");
                        }
                        // Each new worker gets a recognizer instance in its slot only if none was
                        // created earlier for that index, and it gets the stored gap
                        // setting.
                        MyArh[i] = MyArh[i] ?? new SolneDorArh(i);
                        // The stored gap setting is applied to both reused and newly created
                        // instances before the thread starts.
                        MyArh[i].SetGapToSpace(GapToSpace);
                        QueueWorker[i] = new Thread(QueueWorkerRun) { Name = $"LPR Queue Worker {i}" };
                        // The thread picks its own worker number from QueWorkerNumber, not from i.
                        // Because slots fill upward from 0, the set of numbers matches the filled
                        // slots.
                        QueueWorker[i].Start();
                    }
                }
            }
        }

        /// <summary>
        /// Check the free workers
        /// </summary>
        private void CheckFreeWorker()
        {
            lock (CheckFreeBlock)
            {
                // A worker that already exists is kept, so repeated AddSpecificDevice calls start
                // no extra threads.
                if (FreeWorker != null)
                {
                    return;
                }
                if (IsShutdown == false)
                {
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("CheckFreeWorker", "Starting FreeWorker-Thread.");
                    }
                    FreeWorker = new Thread(FreeWorkerRun) { Name = "LPR Free Worker" };
                    FreeWorker.Start();
                }
            }
        }

        /// <summary>
        /// Check the Lpo Workers
        /// </summary>
        private void CheckLpoWorker()
        {
            lock (CheckLpoBlock)
            {
                // Same single-start rule as the free worker.
                if (LpoWorker != null)
                {
                    return;
                }
                if (IsShutdown == false)
                {
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug("CheckLpoWorker", "Starting LpoWorker-Thread.");
                    }

                    // Initialisierung eines Threads, der auf das (Nach-)Laden eines Bildes wartet.
                    LpoWorker = new Thread(LpoWorkerRun);
                    LpoWorker.Start();
                }
            }
        }

        /// <summary>
        /// Run the lpo worker
        /// </summary>
        private void LpoWorkerRun()
        {
            var sw = new Stopwatch();

            // Once this is set, ProcessJob stops calling BufferLicensePlates itself and queues
            // finished jobs for this thread instead.
            UseSecondQueueing = true;
            Log.Info("LpoWorkerRun", "Started LpoWorker-Thread.");

            try
            {
                while (!IsShutdown)
                {
                    try
                    {
                        if (IsShutdown)
                        {
                            continue;
                        }
                        // Count is read without the lock. This thread is the only consumer, so a
                        // non-zero count cannot drop before its Dequeue.
                        if (LpoJobQueue.Count > 0)
                        {
                            Job lpoJob;
                            lock (LpoJobQueue)
                            {
                                lpoJob = LpoJobQueue.Dequeue();
                            }
                            if (lpoJob == null)
                            {
                                continue;
                            }
                            // Jobs with no recognition results are dropped without being sent
                            // anywhere.
                            if (lpoJob.FoundPlates.Count <= 0)
                            {
                                continue;
                            }
                            sw.Restart();

                            // The device is looked up before the range checks below, so an index
                            // out of range throws and is logged by the catch at the end of the
                            // loop.
                            ExtensionDeviceLPR device = Devices[lpoJob.DeviceByNumber] as ExtensionDeviceLPR;
                            if (device != null)
                            {
                                // When TsTrigger is zero or below, only the first plate is
                                // buffered. Otherwise every plate is passed on with the total
                                // count and its index, as post-delay processing needs.
                                if (lpoJob.TsTrigger <= 0) // EVENT
                                {
                                    if (Devices.Count > lpoJob.DeviceByNumber && lpoJob.DeviceByNumber >= 0)
                                    {
                                        device.BufferLicensePlates(lpoJob.FoundPlates[0]);
                                    }
                                }
                                else // POSTDELAY
                                {
                                    if (Devices.Count > lpoJob.DeviceByNumber && lpoJob.DeviceByNumber >= 0)
                                    {
                                        for (int i = 0; i < lpoJob.FoundPlates.Count; i++)
                                        {
                                            device.BufferLicensePlates(lpoJob.FoundPlates[i], lpoJob.FoundPlates.Count, i);
                                        }
                                    }
                                }
                            }
                            sw.Stop();

                            Log.Debug("LPRWORKER", $@"{sw.ElapsedMilliseconds} ms for sending license plate in total.");
                        }
                        else
                        {
                            // An empty queue is polled every 10 ms.
                            Thread.Sleep(10);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure with one job is logged as a warning, and the loop goes on
                        // with the next one.
                        Log.Warn("LPOWorkerRun", ex.Message);
                    }
                }
            }
            catch (ThreadAbortException e)
            {
                var state = e.ExceptionState;
                Log.Error("LpoWorkerRun", $"LpoWorker-Thread aborted ! [{(state != null ? ((string)state) : "")}].");
            }

            Log.Info("LpoWorkerRun", "Finished LpoWorker-Thread.");
        }

        /// <summary>
        /// The queuer running
        /// </summary>
        private void QueueWorkerRun()
        {
            // Nr. von diesem Worker ... für LogMessages
            int WorkerNo;
            lock (LockForThreadNumber)
            {
                // Numbers are handed out from 0 in the order threads start, and each number
                // doubles as this worker's index into MyArh, which ProcessJob locks and uses.
                WorkerNo = QueWorkerNumber++;
            }

            Log.Info("QueueWorkerRun", $@"Started QueueWorker-Thread No. {WorkerNo}");

            try
            {
                while (!IsShutdown)
                {
                    // The 2-second timeout lets the loop re-check IsShutdown. On a timeout the
                    // worker does not dequeue, even if jobs remain; DequeueJob sets the event
                    // again while jobs remain, so the next waiter wakes.
                    if (QueueIsEmpty.WaitOne(CheckAnyway, true) && !IsShutdown)
                    {
                        // This can be null when another worker has already emptied the queue after
                        // the signal.
                        Job currentJob = DequeueJob();

                        if (currentJob != null)
                        {
                            ProcessJob(currentJob, WorkerNo);
                        }
                        else
                        {
                            Log.Warn("QueueWorkerRun", "Failed Dequeue! Job was null.");
                        }
                    }
                    Thread.Sleep(5);
                }
            }
            catch (ThreadAbortException e)
            {
                var state = e.ExceptionState;
                Log.Error("QueueWorkerRun", $"QueueWorker-Thread aborted ! [{(state != null ? ((string)state) : "")}].");
            }
            finally
            {
                try
                {
                    ReconJobQueue.Clear();
                    ReconJobQueue = null;
                    foreach (var dev in Devices)
                    {
                        var lprDevice = dev as ExtensionDeviceLPR;
                        if (lprDevice != null)
                        {
                            lprDevice.RingBuffer.Clear();
                            lprDevice.RingBuffer = null;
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
        /// getting the captured jobs to enqueue
        /// </summary>
        private void FreeWorkerRun()
        {
            Log.Info("FreeWorkerRun", "Started FreeWorker-Thread.");
            try
            {
                while (!IsShutdown)
                {
                    if (IsShutdown == false)
                    {
                        // Takes at most one frame per free lane on each pass, so lanes take turns.
                        // The 1 ms sleep per device means three devices cost at least 3 ms per
                        // pass.
                        for (int i = 0; i < Devices.Count; i++)
                        {
                            try
                            {
                                LPRLane lane = Devices[i].DeviceConfig as LPRLane;
                                if (lane != null && lane.Mode == LPRMode.Free)
                                {
                                    var lprDevice = Devices[i] as ExtensionDeviceLPR;
                                    if (lprDevice != null && lprDevice.ImageInputBufferMedia.Count > 0)
                                    {
                                        try
                                        {
                                            // Builds a job from a single frame and the lane index;
                                            // ProcessJob treats a negative TsTrigger as this
                                            // single-frame case.
                                            Job job = new Job(lprDevice.ImageInputBufferMedia.Dequeue(), i);
                                            EnqueueJob(job);
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Error("FreeWorkerRun", $@"Prepare Recon: {ex.Message}");
                                        }
                                    }
                                }

                                //Der cam-Thread soll nicht blockiert werden....
                                Thread.Sleep(1);
                            }
                            catch
                            {
                                // Any failure for one lane is logged at debug level, and the loop
                                // moves on to the next lane.
                                Log.Debug("FreeWorkerRun", "Freeworker is not ready");
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException e)
            {
                var state = e.ExceptionState;
                Log.Error("FreeWorkerRun", $"FreeWorker-Thread aborted ! [{(state != null ? ((string)state) : "")}].");
            }
            Log.Info("FreeWorkerRun", "Finished FreeWorker-Thread.");
        }

        /// <summary>
        /// Dequeue a job
        /// </summary>
        /// <returns></returns>
        private Job DequeueJob()
        {
            Job returnJob = null;
            lock (JobSyncObj)
            {
                // Jobs are taken oldest first, from index 0.
                if (ReconJobQueue.Count > 0)
                {
                    returnJob = ReconJobQueue[0];
                    ReconJobQueue.RemoveAt(0);

                    // JobsInTime is zero at start and after each report, so the measurement window
                    // starts at this dequeue.
                    if (JobsInTime == 0)
                    {
                        JobsInTimeStart = DateTime.Now;
                    }

                    // Durchsatzrechnung
                    if (JobsInTime > 100)
                    {
                        var timeSpan = (DateTime.Now - JobsInTimeStart).TotalSeconds;

                        double dblJobsPerSecond = JobsInTime / timeSpan;
                        double dblJobsCreatedPerSecond = JobsCreatedInTime / timeSpan;

                        Log.Info("ProcessJob", $@"Created {dblJobsCreatedPerSecond} jobs per second.");
                        Log.Info("ProcessJob", $@"Processed {dblJobsPerSecond} jobs per second.");

                        // Example: 101 jobs in a window of 20.2 s give 5.0 jobs per second.
                        // Setting the counter to -1, which the increment below raises to 0, makes
                        // the next dequeue restart the window.
                        JobsInTime = -1;
                        JobsCreatedInTime = 0;
                    }
                    JobsInTime++;
                }

                // Keeps the event in step with the queue, so the next worker wakes only while jobs
                // remain.
                if (ReconJobQueue.Count <= 0)
                {
                    QueueIsEmpty.Reset();
                }
                else
                {
                    QueueIsEmpty.Set();
                }
            }
            return returnJob;
        }

         /// <summary>
         /// Process a job
         /// </summary>
         /// <param name="job"></param>
         /// <param name="instance"></param>
        private void ProcessJob(Job job, int instance)
        {
            try
            {
                // A negative TsTrigger marks a single free-mode frame. It is recognized once and
                // always goes to LpoJobQueue, whatever the value of UseSecondQueueing.
                if (job.TsTrigger < 0) // Free-Mode Single image
                {
                    if (job.SingleShot.DataArray == null)
                    {
                        // Thrown so the catch at the end of ProcessJob logs it together with the
                        // stack trace.
                        throw new Exception("Job's SingleShot was NULL !");
                    }
                    LPObject lpObject = PrepareRecon(job.SingleShot, instance);
                    lock (LpoJobQueue)
                    {
                        LpoJobQueue.Enqueue(new Job(job.DeviceByNumber, lpObject));
                    }
                }
                else
                {
                    if (job.Buffer == null)
                    {
                        throw new Exception("Job's ImageCollection was NULL !");
                    }

                    // Gesamtlaufzeit der Erkennung einer Queue starten
                    var total = TimeConversion.DateTimeToLong(DateTime.Now);

                    ImageWithTimeStampCollection queLprImageCollection = job.Buffer;

                    // Related to post delay mode processing
                    // RingBuffer has typically changed(circular overwrites) count and content after Clone() in PerformPostDelay
                    var nPicsOfPostDelay = queLprImageCollection.Count;

                    // Nur relevant bei Post-Delay-Modus.
                    // Rechnen der Laufzeiten der einzelnen Bilder.
                    long totalRecons = 0, timeMax = long.MinValue, timeMin = long.MaxValue;

                    // Ein Thread kann beliebig viele Bilder prozessieren (Pic-Anzahl x Recon-Zeit)

                    for (int imageNo = 0; imageNo < nPicsOfPostDelay; imageNo++)
                    {
                        // Speichern der Bilder an TempFolder falls LogLevel = Debug ist
                        if (Log.IsDebugEnabled())
                        {
                            try
                            {
                                if (!Directory.Exists("images"))
                                {
                                    Directory.CreateDirectory("images");
                                }
                                // Example: a frame 150 ms after the trigger gives "T+150ms", one
                                // 40 ms before gives "T-40ms", and an offset of zero gives "T0ms".
                                long postTriggerOffset = queLprImageCollection[imageNo].TimeStamp - job.TsTrigger;
                                var image = ImageProcessing.ConvertBgrbyteArrayToImage(queLprImageCollection[imageNo].DataArray, false, queLprImageCollection[imageNo].Width, queLprImageCollection[imageNo].Height);
                                // File names hold the time, lane, image index and trigger offset,
                                // so saved debug images can be matched to log lines.
                                image.Save($"images\\LPR_{DateTime.Now:yyyyMMddHHmmss}_{job.DeviceByNumber}_{imageNo}_T{(postTriggerOffset > 0 ? "+" : "")}{postTriggerOffset}ms.jpg", ImageFormat.Jpeg);
                            }
                            catch
                            {
                                Log.Warn("ProcessJob", "Problem saving image.");
                            }
                        }

                        // Holding the instance lock for each image keeps EntityChanged, which
                        // takes the same lock, from reconfiguring this recognizer while it is in
                        // use.
                        lock (MyArh[instance])
                        {
                            //reset variable
                            long runtime;

                            // Erkennung und Rückgabe in einem Thread
                            var partTime = TimeConversion.DateTimeToLong(DateTime.Now);

                            // In second-queue mode, FoundPlates collects one result per image, and
                            // the whole job goes to the LPO worker after the last image.
                            if (UseSecondQueueing)
                            {
                                //erste queue, alles was die cpu drauf schmeißen kann....
                                //erkennen und weitermache
                                job.FoundPlates.Add(PrepareRecon(queLprImageCollection[imageNo], instance));

                                // job.Buffer.Count equals nPicsOfPostDelay because both read the
                                // same collection, so the job is queued exactly once.
                                if (imageNo == job.Buffer.Count - 1)
                                {
                                    //2te Queue, alles schön serialisiert und mit EntityListe abgleichen..
                                    lock (LpoJobQueue)
                                    {
                                        LpoJobQueue.Enqueue(job);
                                    }
                                }
                            }
                            else
                            {
                                // Without the LPO worker, each result goes straight to the device
                                // together with the image count and index.
                                var tmpLp = PrepareRecon(queLprImageCollection[imageNo], instance);

                                var device = Devices[job.DeviceByNumber] as ExtensionDeviceLPR;
                                device?.BufferLicensePlates(tmpLp, nPicsOfPostDelay, imageNo);
                            }

                            // Zeitmessung starten. Es wäre falsch die Zeit der vorherigen Erkennung einzurechnen !
                            runtime = TimeConversion.DateTimeToLong(DateTime.Now) - partTime;
                            // Example: three images taking 40, 55 and 35 ms give a total of 130
                            // ms, a min of 35, a max of 55 and an average of 43.3 ms.
                            totalRecons += runtime;
                            if (runtime < timeMin)
                            {
                                timeMin = runtime;
                            }
                            if (runtime > timeMax)
                            {
                                timeMax = runtime;
                            }
                        }
                    }

                    if (Log.IsInfoEnabled())
                    {
                        var ts = TimeSpan.FromMilliseconds(TimeConversion.DateTimeToLong(DateTime.Now) - total);
                        // nPicsOfPostDelay is positive here, because DelayedEnqueueCallback
                        // enqueues only non-empty buffers.
                        var avg = (double)totalRecons / nPicsOfPostDelay;

                        Log.Info("ProcessJob", $@"JOBINFO: Lane[{job.DeviceByNumber}] #pics[{job.Buffer.Count}] total[{ts.TotalSeconds,4:F3}s] avg[{TimeSpan.FromMilliseconds(avg).TotalSeconds,4:F3}s/pic] min[{timeMin,3}ms] max[{timeMax,3}ms] jobs pending[{ReconJobQueue.Count,2}] max load[{MaxQueue,2}]");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends only the current job; the worker thread keeps running.
                Log.Error("ProcessJob", $@"{e.Message}{e.StackTrace}");
            }
        }

        private LPObject PrepareRecon(MediaFrame mediaFrame, int instance)
        {
            // A frame without data returns null without calling the recognizer.
            if (mediaFrame.DataArray == null)
            {
                return null;
            }

            var sw = new Stopwatch();
            sw.Restart();
            LPObject lpObject = null;
            //Recon starten wenn immer eine installierte LPR-Engin vorhanden ist.
            try
            {
                //Ausgewählte Engine benutzen um die Plate zu lesen....
                if (MyArh[instance] != null)
                {
                    // Uses the shared SelectedEngine field, which is set in InitLprHelper's else
                    // branch or in EntityChanged.
                    lpObject = MyArh[instance].DoRecon(mediaFrame.DataArray, SelectedEngine,
                        mediaFrame.Width, mediaFrame.Height, mediaFrame.TimeStamp);
                    // The source frame is attached to the result, so later steps can use the image
                    // with the plate.
                    lpObject.ImageData = mediaFrame;
                }
            }
            catch (Exception e)
            {
                // Recognizer errors give a null result instead of aborting the job.
                Log.Error("", $"Error prepare recon: {e.Message}");
            }

            sw.Stop();

            if (lpObject != null)
                Log.Debug("PrepareRecon", $@"Time for {lpObject.Text} in {sw.ElapsedMilliseconds}ms");
            return lpObject;
        }

        protected override void EntityChanged()
        {
            var tmp = InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(VaConfig.ServiceID);
            HeavyweightEntity entity = tmp.ReturnValue;
            Error retVal = tmp.Result;

            RuntimeLPR lprEntity = entity as RuntimeLPR;
            // When the entity is not a RuntimeLPR, this returns early and also skips
            // base.EntityChanged.
            if (lprEntity == null)
            {
                return;
            }

            // The new export and SQL settings are pushed to every LPR device.
            if (retVal == Error.OK)
            {
                string xmlExportPath = lprEntity.XmlExportPath;
                bool xmlExportImage = lprEntity.XmlExportWithImages;

                foreach (var dev in Devices)
                {
                    var lprDevice = dev as ExtensionDeviceLPR;
                    if (lprDevice != null)
                    {
                        lprDevice.XmlExportPath = xmlExportPath;
                        lprDevice.XmlExportImage = xmlExportImage;
                        lprDevice.Sql.Server = lprEntity.SqlUrl;
                        lprDevice.Sql.Username = lprEntity.SqlUser;
                        lprDevice.Sql.Password = lprEntity.SqlPass;
                        lprDevice.Sql.Database = lprEntity.SqlDatabase;
                        lprDevice.Sql.DataTable = lprEntity.SqlTable;
                    }
                }

                // Blocks until licences are known; like the other callers, it creates instances
                // only when slot 0 is empty.
                int NumberOfInstances = GetNumberOfCpuCoreLicenses();

                //Arh-Instanzen erzeugen
                if (MyArh[0] == null)
                {
                    for (int i = 0; i < NumberOfInstances; i++)
                    {
                        MyArh[i] = new SolneDorArh(i);
                    }
                }

                //Ausgewählte Engine benutzen um die Plate zu lesen....
                SelectedEngine = lprEntity.SelectedEngine;
                //Bei einem Laufzeit-Update aktuellste Expert-Parameter für die ARH holen......
                Hashtable hashtable = AddExpertSettingsToHashtable(lprEntity);
                // Each instance is reconfigured under its own lock, so a queue worker never runs
                // recognition halfway through a change.
                for (int i = 0; i < NumberOfInstances; i++)
                {
                    lock (MyArh[i])
                    {
                        MyArh[i].SetGapToSpace(lprEntity.GapToSpace);
                        MyArh[i].SetKeyValue(hashtable);
                        // The engine is reinitialized after the gap setting and expert settings
                        // have been applied.
                        MyArh[i].InitLPR(SelectedEngine);
                    }
                }

            }
            // Reached whenever the entity is a RuntimeLPR, whether or not the lookup returned
            // Error.OK.
            base.EntityChanged();
        }

        /// <summary>
        /// Send a mail -> SMTP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void VideoAnalyticsLPR_SendAMail(object sender, SendMailEventArgs args)
        {
            // Without receivers, no mail is created.
            if (string.IsNullOrEmpty(args.Adresses))
            {
                return;
            }

            HighLevelMail mail = new HighLevelMail(InstallationManager.GetNextId(MyInstallationGuid), ID, (long)EventType.LicensePlateRecognitionMailReport, DateTime.Now)
            {
                EmailBody = args.Body,
                EmailSubject = args.Subject,
                Receivers = new ReceiverList
                {
                    Receivers = new List<String>()
                },
                Attachments = new AttachmentList
                {
                    Attachment = new List<string>()
                }
            };

            // Both separators are accepted. Example: "first;second,third" gives three receivers. A
            // trailing separator adds an empty entry.
            args.Adresses = args.Adresses.Replace(';', ',');
            var mailAdresses = args.Adresses.Split(',');

            foreach (var adr in mailAdresses)
            {
                mail.Receivers.Receivers.Add(adr);
            }

            // Attachment strings shorter than 5 characters are dropped.
            if (args.AttachmentAsBase64.Length >= 5)
            {
                mail.Attachments.Attachment.Add(args.AttachmentAsBase64);
            }

            // The mail is not sent from here; it is announced as an event through the
            // installation's EventAgent.
            InstallationManager.GetInstance().GetInstallation(MyInstallationGuid).EventAgent.Announce(mail);
        }

        /// <summary>
        /// Initialize the LPR
        /// </summary>
        /// <param name="runtimeEntity"></param>
        /// <param name="numberOfInstances"></param>
        /// <param name="engineName"></param>
        private void InitializeLPR(RuntimeLPR runtimeEntity, int numberOfInstances, String engineName)
        {
            // Expects MyArh[0] to MyArh[numberOfInstances-1] to exist. InitLPR runs first, then
            // the expert settings are applied.
            Hashtable hashtable = AddExpertSettingsToHashtable(runtimeEntity);

            //Zugriff/Lizenz/Engineinitialisierung
            for (int i = 0; i < numberOfInstances; i++)
            {
                MyArh[i].InitLPR(engineName);
                MyArh[i].SetKeyValue(hashtable);
            }
        }

        /// <summary>
        /// Provides keydisk information for logging
        /// </summary>
        /// <returns>Keydisk information</returns>
        private IEnumerable<string> GetDongleInformation()
        {
            // Registered in the constructor as the status-logging provider.
            return ArhDongle.GetDongleInformation();
        }

        /// <summary>
        /// True, if there is a change in engine list
        /// </summary>
        /// <param name="currentEngines"></param>
        /// <param name="newEngines"></param>
        /// <returns></returns>
        private bool IsEngineListUpdated(List<string> currentEngines, List<string> newEngines)
        {
            // Throws on null lists; InitLprHelper's catch logs the failure.
            if (currentEngines == null)
                throw new ArgumentNullException(nameof(currentEngines));
            if (newEngines == null)
                throw new ArgumentNullException(nameof(newEngines));

            // Comparison ignores order but counts duplicates. Example: ["b","a"] against ["a","b"]
            // is no change, while ["a","a"] against ["a"] is a change.
            return
                !currentEngines.OrderBy(t => t)
                    .SequenceEqual(newEngines.OrderBy(t => t));
        }
    }
}
