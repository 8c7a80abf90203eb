using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// A device that works on a camera: it reads its analytics entity, plays the entity's camera and hands each frame
    /// to the device (OnRequestedImageSingleFrames), and sends the device's tracking data to the camera's device
    /// manager.
    /// </summary>
    public abstract class ExtensionDevice : Device
    {
        /// <summary>Width of the frames a device asks its camera for.</summary>
        private const int FrameWidth = 640;

        private ITrackingDataWriter _trackingDataWriter;

        /// <summary>Sends the device's tracking data to its camera's device manager.</summary>
        protected ITrackingDataWriter TrackingDataWriter => _trackingDataWriter = _trackingDataWriter ?? new TrackingDataWriter(DeviceLog);

        protected ExtensionDevice(IEntityAgent entityAgent, long id, bool workingWithImages) : base(id)
        {
            EntityAgent = entityAgent;
            MyInstallationGuid = entityAgent?.InstallationID ?? Guid.Empty;
            WorkingWithImages = workingWithImages;
            DeviceLog = new DeviceLogger(LoggerFactory.GetLogger(GetType()));
        }

        protected ExtensionDevice(Guid installationId, long id, bool workingWithImages)
            : this(InstallationManager.GetInstance().GetInstallation(installationId)?.EntityAgent, id, workingWithImages)
        {
            MyInstallationGuid = installationId;
        }

        public DeviceLogger DeviceLog { get; }

        protected IEntityAgent EntityAgent { get; }

        public Guid MyInstallationGuid { get; }

        /// <summary>The device's analytics entity (the same object as Entity).</summary>
        public AnalyticsDevice DeviceConfig { get; protected set; }

        public CameraGridObjectImpl CameraGridObject { get; protected set; }

        protected object CameraGridObjectLock { get; } = new object();

        /// <summary>The stream the device asks its camera for.</summary>
        protected StreamMode RequestedStreamType { get; set; } = StreamMode.Play;

        public StreamMode CurrentStreamType => CameraGridObject?.StreamMode ?? RequestedStreamType;

        /// <summary>The frames waiting for the device's image worker (the device keeps them few).</summary>
        protected List<MediaFrame> ImageWorkerList { get; } = new List<MediaFrame>();

        protected object ImageWorkerListLock { get; } = new object();

        protected Thread ImageWorker { get; set; }

        /// <summary>Whether the device works on its camera's frames; cleared when it stops.</summary>
        protected bool WorkingWithImages { get; set; }

        /// <summary>No frame came yet since the start or the last change of size.</summary>
        protected bool FirstFrameEver { get; set; } = true;

        protected System.Windows.Size OldSize { get; set; }

        /// <summary>Size (pixels or bytes) of the last frame, to notice a change.</summary>
        protected long Oldsize { get; set; }

        public bool RestartInProgress { get; protected set; }

        /// <summary>Writes the images of the device's alerts.</summary>
        protected VaFileWriter TheFileWriter { get; set; }

        protected virtual long ImageCounter { get; set; }

        /// <summary>The camera is fed its original frames instead of decoded ones.</summary>
        protected virtual bool OriginalFormat => false;

        /// <summary>Reads the entity and, when it is enabled, its lists and its camera's frames.</summary>
        public override Error Init()
        {
            var error = LoadEntity();
            if (error != Error.OK || DeviceConfig == null)
            {
                return error;
            }

            if (!DeviceConfig.Enabled)
            {
                EntityDisabled();
                return Error.OK;
            }

            AddDeviceLists();
            if (WorkingWithImages)
            {
                InitCam4Service(OriginalFormat);
            }
            return Error.OK;
        }

        protected virtual Error LoadEntity()
        {
            var result = EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(Id, VmsTimeout.Default);
            if (result.Result != Error.OK || result.ReturnValue == null)
            {
                DeviceLog.Error(nameof(LoadEntity), $"Cannot read entity {Id}: {result.Result}");
                return result.Result != Error.OK ? result.Result : new Error(ErrorCode.OBJECTNOTINSERVICE);
            }

            Entity = result.ReturnValue as DeviceEntity;
            DeviceConfig = result.ReturnValue as AnalyticsDevice;
            if (DeviceConfig != null)
            {
                CameraID = DeviceConfig.CameraID;
            }
            DeviceLog.DeviceName = result.ReturnValue.Name;
            return Error.OK;
        }

        /// <summary>Reads the lists (groups, plates ...) the device checks against.</summary>
        protected virtual void AddDeviceLists()
        {
        }

        /// <summary>Plays the device's camera and asks it for its frames.</summary>
        public virtual void InitCam4Service(bool originalFormat = false)
        {
            var camera = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(CameraID, VmsTimeout.Default);
            if (camera.Result != Error.OK || camera.ReturnValue == null)
            {
                DeviceLog.Error(nameof(InitCam4Service), $"Cannot read camera {CameraID}: {camera.Result}");
                return;
            }

            lock (CameraGridObjectLock)
            {
                CameraGridObject = new CameraGridObjectImpl(camera.ReturnValue, RequestedStreamType);
                CameraGridObject.RegisterForFrames(OnRequestedImageSingleFrames,
                    originalFormat ? MediaFrameTargetFormat.OriginalFrameTargetFormat : new MediaFrameTargetFormat(FrameType.ByteArray, FrameWidth));
                var error = CameraGridObject.Init();
                if (error != Error.OK)
                {
                    DeviceLog.Error(nameof(InitCam4Service), $"Camera {camera.ReturnValue.Name}: {error}");
                }
                CameraGridObject.Play();
            }
        }

        /// <summary>Counts a frame of the camera; the device works on it in its override.</summary>
        protected virtual void OnRequestedImageSingleFrames(MediaFrame mediaFrame)
        {
            ImageCounter++;
        }

        /// <summary>Stops the camera and plays it again (after a change of camera or of its stream).</summary>
        protected void ReInitCam()
        {
            RestartInProgress = true;
            try
            {
                StopCamera();
                FirstFrameEver = true;
                if (WorkingWithImages && DeviceConfig != null && DeviceConfig.Enabled)
                {
                    InitCam4Service(OriginalFormat);
                }
            }
            finally
            {
                RestartInProgress = false;
            }
        }

        public virtual void InternalRestart()
        {
            ReInitCam();
        }

        /// <summary>The camera sends frames again after it had lost its signal.</summary>
        public virtual void RecoverVideoSignal()
        {
        }

        /// <summary>Moves an archive stream to a time (Goto exactly).</summary>
        protected ErrorCode ArchiveGoTo(long timestamp, bool play)
        {
            var error = CameraGridObject.Goto(GotoMode.Exactly, timestamp);
            if (error == Error.OK && play)
            {
                CameraGridObject.Play();
            }
            return error.Code;
        }

        /// <summary>The device's entity (or camera) changed: it is read again, a new camera is played.</summary>
        internal override void EntityChanged()
        {
            var cameraId = CameraID;
            if (LoadEntity() != Error.OK || DeviceConfig == null)
            {
                return;
            }

            if (!DeviceConfig.Enabled)
            {
                EntityDisabled();
            }
            else if (cameraId != CameraID)
            {
                ReInitCam();
            }
        }

        /// <summary>Whether an event (other than a change of the device's entity) needs the device restarted.</summary>
        internal virtual bool RestartRequired(HeavyweightEvent evt) => false;

        /// <summary>The entity was disabled: the camera is stopped.</summary>
        protected virtual void EntityDisabled()
        {
            StopCamera();
        }

        /// <summary>The location of a service (the device manager of a camera).</summary>
        protected IPEndPoint LocateService(long id)
        {
            var result = EntityAgent.LocateService(id);
            if (result.Result != Error.OK || result.ReturnValue == null || !IPAddress.TryParse(result.ReturnValue.ServiceHost, out var address))
            {
                DeviceLog.Error(nameof(LocateService), $"Cannot locate service {id}: {result.Result}");
                return null;
            }
            return new IPEndPoint(address, result.ReturnValue.ServicePort);
        }

        /// <summary>Sends the device's tracking data of a frame to its camera's device manager.</summary>
        protected void SendTrackingData(TrackingDataContainer container)
        {
            var cameraManagement = LocateService(CameraID);
            if (cameraManagement == null)
            {
                return;
            }

            var frame = TrackingData.CreateTFrame(container, container.TimeStamp);
            TrackingDataWriter.SendTrackingData(new TrackingDataInformation(DeviceLog.DeviceName, CameraID, Id, cameraManagement, frame, container.TimeStamp));
        }

        /// <summary>The state of the device's view (analytics with a view of their own).</summary>
        public virtual string GetViewState() => string.Empty;

        /// <summary>The device's counters (analytics that count).</summary>
        public virtual string GetCountData() => string.Empty;

        /// <summary>A rule of the device was triggered (by an action).</summary>
        public virtual void AnnounceTrigger(string ruleName, long timestamp)
        {
        }

        public override void Dispose()
        {
            WorkingWithImages = false;
            StopCamera();
            _trackingDataWriter?.ResetConnection();
            base.Dispose();
        }

        private void StopCamera()
        {
            lock (CameraGridObjectLock)
            {
                if (CameraGridObject != null)
                {
                    CameraGridObject.DeregisterForFrames(OnRequestedImageSingleFrames);
                    CameraGridObject.Stop();
                    CameraGridObject.Dispose();
                    CameraGridObject = null;
                }
            }
        }
    }
}
