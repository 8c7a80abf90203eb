using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.Diagnostics;
using SolneDor.DataAccess.Srpc;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Holds every connected installation by its Guid and forwards the events of all of them, each
    /// tagged with the installation it came from.
    /// </summary>
    public interface IInstallationRepository : IDisposable
    {
        event Action<HeavyweightEvent> HeavyweightEventReceived;

        event Action<Guid, ConnectionState> ConnectionStateChanged;
        event Action<Guid> AuthorizationChanged;
        event Action<Guid> LicenseChanged;
        
        List<Guid> GetInstallationIDs();
        IInstallationFacade GetInstallationFacade(Guid installationId);
        /// <summary>
        /// Returns the concrete InstallationFacade type, while GetInstallationFacade returns the
        /// interface.
        /// </summary>
        InstallationFacade GetInstallation(Guid installationId);

        /// <summary>
        /// For service logins the caller supplies the dispatcher and a callback through which the
        /// event types it subscribes to can be changed.
        /// </summary>
        MethodResult<Guid> InitService(ServiceLoginInfo loginInfo, ISrpcDispatcher dispatcher, Action<List<long>> changeSubscribedEventTypes);
        /// <summary>
        /// The returned Guid is the key for every later lookup and for Disconnect.
        /// </summary>
        MethodResult<Guid> Init(ClientLoginInfo loginInfo, bool isOffline = false);

        Error Disconnect(Guid installationId);
    }
}
