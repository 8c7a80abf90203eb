using System;
using System.Collections.Concurrent;
using System.IO.Abstractions;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic.Sound
{
    public class NotificationSoundPlayer : INotificationSoundPlayer
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(NotificationSoundPlayer));

        private readonly ISoundPlaybackFacade _soundPlaybackFacade;
        private readonly IFileSystem _fileSystem;
        private readonly IInstallationRepository _installationRepository;
        private readonly ConcurrentDictionary<long, ITriggeredAlarm> _playedAlarms = new ConcurrentDictionary<long, ITriggeredAlarm>(); 
        private readonly ConcurrentDictionary<long, Tuple<Guid, EventNotificationDetail>> _playedEvent = new ConcurrentDictionary<long, Tuple<Guid, EventNotificationDetail>>();

        private static NotificationSoundPlayer Instance = null;

        private static readonly object InstanceLock = new object();


        private NotificationSoundPlayer(
            ISoundPlaybackFacade soundPlaybackFacade,
            IInstallationRepository installationRepository,
            IFileSystem fileSystem)
        {
            _installationRepository = installationRepository;
            _soundPlaybackFacade = soundPlaybackFacade;
            _fileSystem = fileSystem;
        }

        public static NotificationSoundPlayer GetInstance(
            ISoundPlaybackFacade soundPlaybackFacade,
            IInstallationRepository installationRepository,
            IFileSystem fileSystem)
        {
            if (ProductInfo.CurrentProduct == Product.Server)
            {
                lock (InstanceLock)
                {
                    if (Instance == null)
                    {
                        Instance = new NotificationSoundPlayer(soundPlaybackFacade, installationRepository, fileSystem);
                    }
                }
                return Instance;
            }

            return null;
        }

        public static void DisposeInstance()
        {
            lock (InstanceLock)
            {
                Instance = null;
            }
        }

        public void PlayAlarmSound(ITriggeredAlarm triggeredAlarm)
        {
            Alarm alarm = triggeredAlarm.Alarm;
            if (alarm.SoundOnActivate && triggeredAlarm.Status == AlarmStatus.Active)
            {
                StopSound();
                PlayCustomOrDefaultSound(triggeredAlarm, alarm);
            }
            else if (alarm.SoundOnTrigger)
            {
                StopSound();
                PlayCustomOrDefaultSound(triggeredAlarm, alarm);
            }
        }

        private void PlayCustomOrDefaultSound(ITriggeredAlarm triggeredAlarm, Alarm alarm)
        {
            _playedAlarms.TryAdd(triggeredAlarm.EventID, triggeredAlarm);
            if (alarm.UseCustomSound && alarm.CustomSoundId != 0)
            {
                IInstallationFacade installationFacade = _installationRepository.GetInstallationFacade(alarm.InstallationID);
                if (PlayCustomSound(installationFacade, alarm.CustomSoundId, alarm.LoopSound))
                    return;
            }

            string defaultSound = GetDefaultSound(alarm);
            PlayDefaultSound(defaultSound, alarm.LoopSound);
        }

        public void PlayEventNotificationSound(Logging loggingEvent,EventNotificationDetail notificationDetail)
        {
            StopSound();
            if (notificationDetail.PlaySound)
            {
                _playedEvent.TryAdd(loggingEvent.EventID, new Tuple<Guid, EventNotificationDetail>(loggingEvent.InstallationID, notificationDetail));
                IInstallationFacade installationFacade = _installationRepository.GetInstallationFacade(loggingEvent.InstallationID);
                PlayCustomOrDefaultSound(installationFacade, notificationDetail.SoundId, "medium.wav", notificationDetail.LoopSound);
            }
        }

        private void PlayCustomOrDefaultSound(IInstallationFacade installationFacade, long blobId, string defaultSound,
            bool loopSound)
        {
            if (blobId > 0)
            {
                if (PlayCustomSound(installationFacade, blobId, loopSound))
                    return;
            }

            PlayDefaultSound(defaultSound, loopSound);
        }

        private bool PlayCustomSound(IInstallationFacade installationFacade, long blobId, bool loopSound)
        {
            IInstallationFacade innerInstallationFacade = installationFacade;
            if (innerInstallationFacade == null) throw new ArgumentException("installationFacade must not be null");

            MethodResult<CustomMediaInfo> customMediaInfoResult = innerInstallationFacade.EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>((long)EntityID.CustomMediaInfo);

            if (customMediaInfoResult.Result != Error.OK || customMediaInfoResult.ReturnValue == null ||
                customMediaInfoResult.ReturnValue.Sounds.Find(item => item.BlobID == blobId) == null)
                return false;

            string soundFile = installationFacade.CustomMediaManager.GetMediaFile(blobId);
            return PlaySoundFile(soundFile, loopSound);
        }

        private void PlayDefaultSound(string soundName, bool loopSound)
        {
            string soundDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sound");
            string soundFile = System.IO.Path.Combine(soundDir, soundName);
            PlaySoundFile(soundFile, loopSound);
        }

        private static string GetDefaultSound(Alarm alarm)
        {
            string defaultSound = "low.wav";
            if (alarm.IsMiddlePriorityAlarm)
            {
                defaultSound = "medium.wav";
            }
            if (alarm.IsHighPriorityAlarm)
            {
                defaultSound = "high.wav";
            }

            return defaultSound;
        }


        private bool PlaySoundFile(string soundFile, bool loopSound)
        {
            if (!ExistsFile(soundFile))
            {
                return false;
            }

            try
            {
                _soundPlaybackFacade.BeginPlay(soundFile, loopSound);
            }
            catch (Exception)
            {
                _soundPlaybackFacade.PlayNoWav(soundFile, loopSound);
            }

            return true;
        }

        private bool ExistsFile(string soundFile)
        {
            try
            {
                if (!_fileSystem.FileInfo.New(soundFile).Exists)
                {
                    Log.Warn("ExistsFile", "Cannot find file " + soundFile);
                    return false;
                }
            }
            catch (Exception exc)
            {
                Log.Error("ExistsFile", "Can't create FileInfo object for " + soundFile + ": " + exc.Message);
                return false;

            }

            return true;            
        }

        public void StopSound()
        {
            _soundPlaybackFacade.StopPlay();
            _soundPlaybackFacade.StopNoWav();
        }

        public void StopAlarmSound(long eventId)
        {
            ITriggeredAlarm removedValue;
            if (_playedAlarms.TryRemove(eventId, out removedValue))
            {
                StopSound();
            }
        }

        public void StopEventNotificationSound(long eventId)
        {
            Tuple<Guid, EventNotificationDetail> removedValue;
            if (_playedEvent.TryRemove(eventId, out removedValue))
            {
                StopSound();
            }
        }

        public void ResumeAlarmSound(long eventID)
        {
            if (_playedAlarms.ContainsKey(eventID))
            {
                ITriggeredAlarm triggeredAlarm = _playedAlarms[eventID];
                Alarm alarm = _playedAlarms[eventID].Alarm;

                if (triggeredAlarm.Status == AlarmStatus.Active && alarm.SoundOnActivate)
                {
                    if (alarm.UseCustomSound && alarm.CustomSoundId != 0)
                    {
                        IInstallationFacade installationFacade =
                            _installationRepository.GetInstallationFacade(alarm.InstallationID);
                        if (PlayCustomSound(installationFacade, alarm.CustomSoundId, alarm.LoopSound))
                            return;
                    }

                    string defaultSound = GetDefaultSound(alarm);
                    PlayDefaultSound(defaultSound, alarm.LoopSound);
                }
            }
        }

        public void ResumeEventNotificationSound(long systemEventID)
        {
            Tuple<Guid,EventNotificationDetail> loggingEvent;
            if (_playedEvent.TryGetValue(systemEventID, out loggingEvent))
            {
                Guid installationId = loggingEvent.Item1;
                EventNotificationDetail notificationDetail = loggingEvent.Item2;
                if (notificationDetail.LoopSound)
                {
                    IInstallationFacade installationFacade = _installationRepository.GetInstallationFacade(installationId);
                    PlayCustomOrDefaultSound(installationFacade, notificationDetail.SoundId, "medium.wav", notificationDetail.LoopSound);
                }
            }
        }
    }
}
