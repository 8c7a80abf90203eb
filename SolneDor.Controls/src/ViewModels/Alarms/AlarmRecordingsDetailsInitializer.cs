/*
 * Finds the recordings that cover an alarm's time and adds them to the alarm view model. Init
 * collects candidate IDs from three sources: the alarm's recording cameras, the IDs the shared
 * archive camera cache returns for them, and the physical parent of the alarm's cause when that
 * cause is a SIPASSDEVICE. It then starts one background task per ID. Each task asks a media
 * source agent for the alarm range at the alarm time. The continuation moves itself onto the
 * owning thread through DelegateUtils before it touches the view model.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ArchiveMode;
using KnownType = SolneDor.Base.EntityType;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.Alarms
{
    internal class AlarmRecordingsDetailsInitializer : IAlarmDetailsInitializer
    {
        private readonly IInstallationFacade _installationFacade;
        private readonly AlarmViewModel _viewModel;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmRecordingsDetailsInitializer));

        /// <summary>
        /// Static, so one cache is shared by every instance.
        /// </summary>
        private static readonly ArchiveCameraCache ArchiveCamCache = new ArchiveCameraCache();



        private HeavyweightEntities.TriggeredAlarm TriggeredAlarm => _viewModel.TriggeredAlarm;


        public bool Initialized { get; protected set; }


        internal AlarmRecordingsDetailsInitializer(IInstallationFacade installationFacade, AlarmViewModel viewModel)
        {
            _installationFacade = installationFacade;
            _viewModel = viewModel;
        }

        public void Init()
        {
            Initialized = true;

            IEntityAgent entityAgent = _installationFacade.EntityAgent;
            // A copy, so extra IDs can be appended without changing the alarm's own list.
            // Duplicate IDs are not removed, and each entry gets its own query.
            List<long> cameraIDs = new List<long>(TriggeredAlarm.RecordingCameraIDs);

            foreach (long id in ArchiveCamCache.GetCameraIDs(TriggeredAlarm.RecordingCameraIDs))
            {
                cameraIDs.Add(id);
            }

            LightweightEntity causeCamera = entityAgent.GetLightweightEntity(TriggeredAlarm.Event.CauseID);
            if (causeCamera != null && causeCamera.Type == KnownType.SIPASSDEVICE)
            {
                LightweightEntity sipassDevice = causeCamera.GetPhysicalParent();
                if (sipassDevice != null)
                {
                    cameraIDs.Add(sipassDevice.ID);
                }
            }

            long time = TimeConversion.DateTimeToLong(TriggeredAlarm.Time);

            foreach (long camID in cameraIDs)
            {
                long camID1 = camID;
                var task = new Task<MethodResult<Range>>(() => GetAlarmRange(camID1, time));
                // Attached before Start. The continuation runs whether the task completes normally
                // or throws.
                task.ContinueWith(GetAlarmRangeCallback);
                task.Start();
            }
        }

        private MethodResult<Range> GetAlarmRange(long videoSourceID, long time)
        {
            // The agent is disposed as soon as the range call returns. The call is bounded by
            // VmsTimeout.Default.
            using (MediaSourceAgent mediaSourceAgent = new MediaSourceAgent(TriggeredAlarm.InstallationID, videoSourceID))
            {
                return mediaSourceAgent.GetAlarmRange(time, VmsTimeout.Default);
            }
        }

        private void GetAlarmRangeCallback(Task<MethodResult<Range>> task)
        {
            // Re-posts itself through DelegateUtils and returns, so the view model is only touched
            // from the thread that passes CheckAccess.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new System.Action<Task<MethodResult<Range>>>(GetAlarmRangeCallback), task);
                return;
            }

            string alarmName = TriggeredAlarm.Alarm.Name;

            // Checked before task.Result, because reading Result on a faulted task throws. Every
            // failure below is only logged at Info level, and no entry is added.
            if (task.Exception != null)
            {
                Log.Info(nameof(GetAlarmRangeCallback), alarmName, "Exception in GetAlarmRange task: " + (task.Exception?.ToString()));

                return;
            }

            if (task.Result == null)
            {
                Log.Info(nameof(GetAlarmRangeCallback), alarmName, "task.Result is null");

                return;
            }

            if (task.Result.Result != Error.OK)
            {
                Log.Info(nameof(GetAlarmRangeCallback), alarmName, "Error in GetAlarmRange task: " + task.Result.Result);

                return;
            }

            var range = task.Result.ReturnValue;

            // Only ranges marked as recording are used. The recording entity is looked up by
            // range.ID, must carry the ReadRecording right, and is shown with the range's own
            // start and stop rather than the alarm time.
            if (range != null && range.IsRecording)
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(TriggeredAlarm.InstallationID);
                if (installation == null)
                {
                    return;
                }

                LightweightEntity recording = installation.EntityAgent.GetLightweightEntity(range.ID);

                if (recording != null && recording.CurrentUserHasRight(RightType.ReadRecording))
                {
                    _viewModel.Recordings.Add(new ArchiveDetailsRecordingViewModel(recording, range.Start, range.Stop));
                }
            }
        }
    }
}
