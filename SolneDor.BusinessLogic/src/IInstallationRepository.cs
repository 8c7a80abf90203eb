using SolneDor.Base;
using SolneDor.BusinessLogic.Joystick;
using System.Collections.Generic;
using InstallationID = System.Guid;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Interface for the InstallationManager.
    /// </summary>
    public partial interface IInstallationRepository
    {
        /// <summary>
        /// Gets the PatrolManager
        /// </summary>
        IPatrolManager PatrolManager { get; }

        /// <summary>
        /// Returns a list of all installation ids for all connected installations.
        /// </summary>
        /// <returns>List of all connected installations.</returns>
        List<InstallationID> GetInstallationIDs();

        /// <summary>
        /// Initializes the <see cref="IInstallationRepository"/>.
        /// Please note, that in case of an error it is necessary to call the Dispose
        /// method of the <see cref="IInstallationRepository"/>.
        /// </summary>
        /// <param name="loginInfo">Login information to be used when trying to log into the installation.</param>
        /// <param name="isOffline">Flag indicating if it's an offline installation</param>
        /// <returns>Installation ID and the <see cref="SolneDor.Base.Error"/> object containing error and exception.</returns>
        MethodResult<InstallationID> Init(ClientLoginInfo loginInfo, bool isOffline = false);

        /// <summary>
        /// Initializes the <see cref="IInstallationRepository"/> from a service.
        /// </summary>
        /// <param name="dispatcher">SRPC dispatcher to be used to authenticate on server.</param>
        /// <param name="changeSubscribedEventTypes">Callback invoked if the list of subscribed event types changed</param>
        /// <returns>Installation ID and the <see cref="SolneDor.Base.Error"/> object containing error and exception.</returns>
        MethodResult<InstallationID> InitService(ServiceLoginInfo loginInfo, SolneDor.DataAccess.Srpc.ISrpcDispatcher dispatcher, System.Action<List<long>> changeSubscribedEventTypes);

        /// <summary>
        /// Disconnects an installation from the <see cref="IInstallationRepository"/>.
        /// </summary>
        /// <param name="installationID">Installation ID of the installation to be disconnected.</param>
        /// <returns>Error indicates if the installation could be disconected successfully.</returns>
        Error Disconnect(InstallationID installationID);

        /// <summary>
        /// Returns the <see cref="IInstallationFacade"/> of the installation with the specified ID.
        /// </summary>
        /// <param name="installationID">ID of the installation, for which to return the <see cref="IInstallationFacade"/>.</param>
        /// <returns>Returns the <see cref="IInstallationFacade"/> of the installation with the specified ID.</returns>
        IInstallationFacade GetInstallationFacade(InstallationID installationID);

        /// <summary>
        /// Returns the number of installations preset in the installation manager
        /// </summary>
        int Count();
    }
}
