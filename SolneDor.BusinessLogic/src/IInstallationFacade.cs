/*
 * Declares one installation as the client sees it: its ID, connection state changes and offline
 * mode, and the agents and repositories for entities, events, alarms, licenses, recognition,
 * rights and tokens. It also holds the core service locations and the login data, and it extends
 * IDisposable, so a facade is released through Dispose.
 */
using System;
using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IInstallationFacade : IDisposable
    {
        Guid InstallationID { get; set; }
        /// <summary>
        /// The event passes the installation ID with the new state, so one handler can serve
        /// several installations.
        /// </summary>
        event Action<Guid, ConnectionState> ConnectionStateChanged;
        bool IsOfflineMode { get; }
        IEntityAgent EntityAgent { get; }
        IEntityCameraAccessAgent<SharingEntity> EntitySharingAgent { get; }
        IEntityCameraAccessAgent<RestrictedEntity> EntityRestrictingAgent { get; }
        IPersonalLayersAgent PersonalLayerAgent { get; }
        IExportPreparationAgent ExportPreparationAgent { get; }
        IEventAgent EventAgent { get; }
        IAlarmRepository AlarmRepository { get; }
        ILicenseAgent LicenseAgent { get; }
        IRecognitionAgent RecognitionAgent { get; }
        IAuthorizationAgent AuthAgent { get; }
        AlarmAgent AlarmAgent { get; }
        ICustomMediaManager CustomMediaManager { get; }
        JwtToken.ITokenAgent TokenAgent { get; }
        SolneDor.DataAccess.ICommunicationProtocolFactory CommunicationProtocolFactory { get; }
        SolneDor.DataAccess.Srpc.ISrpcRequestNameRepository SrpcRequestNameRepository { get; }
        /// <summary>
        /// The success value is a string with two byte arrays, the same shape that
        /// ILoginProvider.Login returns.
        /// </summary>
        MethodResult<Tuple<string, byte[], byte[]>> IsAuthorized(ClientLoginInfo loginInfo);
        string Salt { get; set; }
        void Announce(HeavyweightEvent evt);
        SolneDor.DataAccess.LocateServiceResult MainCoreServiceLocation { get; }

        SolneDor.DataAccess.LocateServiceResult PreferredCoreServiceLocation { get; }

        void DisconnectExistingProxy();
        bool IsMainCoreServiceAvailable { get; }
        bool InstallationIsOlderThanClient { get; }
        bool InstallationIsNewerThanClient { get; }
        ClientLoginInfo LoginInfo { get; set; }
        long ClientId { get; }
        HeavyweightEntities.Profile CurrentUserProfile { get; }
    }
}
