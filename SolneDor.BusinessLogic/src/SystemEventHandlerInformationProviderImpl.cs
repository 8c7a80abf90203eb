using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The system event handler's view of the connected installations, through the installation manager: their
    /// events, their event manager and the current user's profile.
    /// </summary>
    public class SystemEventHandlerInformationProviderImpl : SystemEventHandlerInformationProvider, ISystemEventHandlerInformationProvider
    {
        /// <summary>The event manager entity has the same ID on every installation.</summary>
        private const long EventManagerID = 4;

        public SystemEventHandlerInformationProviderImpl()
        {
            InstallationManager.GetInstance().HeavyweightEventReceived += OnHeavyweightEventReceived;
        }

        public Action<HeavyweightEvent> HeavyweightEventReceived { get; set; }

        public IEnumerable<Guid> AllInstallationIDs => InstallationManager.GetInstance().GetInstallationIDs();

        public MethodResult<List<HeavyweightEvent>> GetEvents(Guid installationID, long[] eventIDs, EventType[] eventTypes, long start, long stop)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            return installation == null
                ? new MethodResult<List<HeavyweightEvent>>(new Error(ErrorCode.ObjectNotFound))
                : installation.EventAgent.GetEvents(eventIDs, eventTypes, null, null, null, null, start, stop, -1, VmsTimeout.Default);
        }

        public MethodResult<EventManager> GetEventManagerEntity(Guid installationID)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            return installation == null
                ? new MethodResult<EventManager>(new Error(ErrorCode.ObjectNotFound))
                : ((IEntityRepository)installation.EntityAgent).GetHeavyweightEntityByID<EventManager>(EventManagerID);
        }

        public Profile GetCurrentUserProfile(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID)?.CurrentUserProfile;
        }

        public void Dispose()
        {
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnHeavyweightEventReceived;
        }

        private void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            HeavyweightEventReceived?.Invoke(evt);
        }
    }
}
