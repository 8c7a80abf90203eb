using System;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.Camera;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Control interface for user intended movement of a camera
    /// </summary>
    public interface PTZManager : IDisposable
    {
        /// <summary>
        /// This event is thrown if another camera gets active. 
        /// The event must be fired before the active camera
        /// is sent (for example, to dewarpingform).
        /// </summary>
        event Action ActiveCameraChanged;

        /// <summary>
        /// This event is thrown if the currently active cams cam
        /// lock, or important fields respectivly, changes.
        /// </summary>
        event Action<CamLock> ActiveCameraCamLockChanged;

        /// <summary>
        /// This event is thrown if the currently active cams cam
        /// priority, or important fields respectivly, changes.
        /// </summary>
        event Action<CamPriority> ActiveCameraCamPriorityChanged;

        /// <summary>
        /// This event is thrown if presets are added or removed
        /// to or from the currently active camera. This event must be
        /// fired after the camera is sent.
        /// </summary>
        event Action ActiveCameraPresetsChanged;

        /// <summary>
        /// This event is thrown if another camera is activated or an absolute ptz of the active camera is called
        /// and the two new fields are to be updated.
        /// </summary>
        event Action ActiveCameraAbsolutePTZChanged;

        /// <summary>
        /// Raised with a MediaFrame that carries preset information for the active camera. Handlers
        /// receive the frame as is and should not rely on it being copied.
        /// </summary>
        event Action<MediaFrame> NewPresetInfoEvent;

        /// <summary>
        /// This event is thrown if the authentification data of the EntityManager changes, so that the ControlFormX can update its links.
        /// </summary>
        event Action AuthDataChanged;

        /// <summary>
        /// The PTZCamera proxy object currently associated with a camera
        /// that is registered at PTZ manager "roof".
        /// </summary>
        PTZCamera/*!*/ PTZCameraProxy { get; }

        /// <summary>
        /// The entity associated with the registered camera.
        /// Warning: May be null!
        /// </summary>
        VideoSourceEntity ActiveEntity { get; }

        /// <summary>
        /// Gets the active lightweight entity, used to show active entity details
        /// in preset menu, so could be everything, which provides a Record- and DeviceID
        /// and a Name property.
        /// 
        /// In preset view this is surved by PTZPresetMenuItem object
        /// </summary>
        LightweightEntity ActiveLightweightEntity { get; }

        /// <summary>
        /// The video feature set of the actively registered camera.
        /// </summary>
        VsFeatures/*!*/ ActiveVsFeatures { get; }

        /// <summary>
        /// Gets a value indicating the ptz state.
        /// </summary>
        /// <value><c>true</c> if ptz is enabled, otherwise <c>false</c>.</value>
        bool PTZEnabled { get;  }

        /// <summary>
        /// Has to get, "2nd" after PTZEnabled, if PTZ not possible.
        /// </summary>
        bool PTZLockActive { get; }
        /// <summary>
        /// Name of the user who holds the PTZ lock. It is meaningful only when PTZLockActive is
        /// true, and is read after PTZEnabled as described above. When no lock is active, callers
        /// should not rely on its value. Likewise, PTZPriorityEntityName and PTZPriorityEntityType
        /// below apply only when PTZPriorityActive is true. The documented order of events must be
        /// kept: ActiveCameraChanged fires before the camera is handed on, and
        /// ActiveCameraPresetsChanged fires after. Listeners such as the dewarping form depend on
        /// that order to read a consistent active camera. ActiveEntity may be null even while a
        /// camera is registered, and RegisteredCamera is null after DeregisterActiveCamera.
        /// </summary>
        string PTZLockUserName { get; }

        /// <summary>
        /// Gets a value indicating whether [PTZ priority active].
        /// </summary>
        /// <value><c>true</c> if [PTZ priority active]; otherwise, <c>false</c>.</value>
        bool PTZPriorityActive { get; }
        /// <summary>
        /// Gets the name of the PTZ priority entity.
        /// </summary>
        /// <value>The name of the PTZ priority entity.</value>
        string PTZPriorityEntityName { get; }
        /// <summary>
        /// Gets the type of the PTZ priority entity.
        /// </summary>
        /// <value>The type of the PTZ priority entity.</value>
        string PTZPriorityEntityType { get; }

        /// <summary>
        /// Registers an active camera at the PTZ infrastructure, so GUI elements know which
        /// camera is to be controlled.
        /// </summary>
        /// <param name="cam">The active camera to be controlled.</param>
        void RegisterActiveCamera(IMediaAgent cam);

        /// <summary>
        /// In general to counterpart to the RegisterCamera method.
        /// </summary>
        void DeregisterActiveCamera(); 

        /// <summary>
        /// Gets the registered camera.
        /// </summary>
        /// <value>The registered camera, may be null, if no camera has been set at PTZManager.</value>
        IMediaAgent RegisteredCamera { get;  }
    }
}
