namespace SolneDor.BusinessLogic.PTZ
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic.Camera;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using System;

    /// <summary>
    /// Tracks the one active camera for PTZ control, with its lock, priority and preset state, and
    /// raises events when these change.
    /// </summary>
    public interface IPTZManager : IDisposable
    {
        event Action ActiveCameraChanged;
        event Action<CamLock> ActiveCameraCamLockChanged;
        event Action<CamPriority> ActiveCameraCamPriorityChanged;
        event Action ActiveCameraPresetsChanged;
        event Action ActiveCameraAbsolutePTZChanged;
        event Action<MediaFrame> NewPresetInfoEvent;
        event Action AuthDataChanged;

        IPTZCamera PTZCameraProxy { get; }
        VideoSourceEntity ActiveEntity { get; }
        LightweightEntity ActiveLightweightEntity { get; }
        VsFeatures ActiveVsFeatures { get; }
        bool PTZEnabled { get; }

        /// <summary>
        /// The timeout is passed through as given; its unit is not fixed by this contract.
        /// </summary>
        Error PTZLock(long timeout);

        Error PTZUnlock();

        /// <summary>
        /// These lock and priority properties describe the active camera and change together with
        /// the ActiveCameraCamLockChanged and ActiveCameraCamPriorityChanged events.
        /// </summary>
        bool PTZLockActive { get; }
        string PTZLockUserName { get; }
        bool PTZPriorityActive { get; }
        string PTZPriorityEntityName { get; }
        string PTZPriorityEntityType { get; }

        /// <summary>
        /// Register the camera as active camera
        /// </summary>
        /// <param name="cam">The active camera</param>
        void RegisterActiveCamera(IMediaAgent cam);
        /// <summary>
        /// Deregister the camera as active camera
        /// </summary>
        void DeregisterActiveCamera();
        /// <summary>
        /// The camera which is registered as active camera
        /// </summary>
        IMediaAgent RegisteredCamera { get; }
    }
}
