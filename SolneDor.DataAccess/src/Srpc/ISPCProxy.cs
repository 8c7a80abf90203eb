using System;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Interface for access to StreamProcessingCentral.
    /// </summary>
    public interface ISPCProxy : IProxy, IDisposable
    {
        /// <summary>
        /// Occures if the connection state is changed to another state, for example loss of the connection.
        /// </summary>
        event Action<ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// Set the next application state.
        /// </summary>
        /// <param name="entityID">The entity for which the application state is determined.</param>
        /// <param name="newState">The next application state.</param>
        /// <param name="timeout">The timeout which is used to wait for a response.</param>
        /// <returns>Returns an empty error object if successful, otherwise the error object to determine the cause.</returns>
        Error SetState(long entityID, int newState, VmsTimeout timeout);

        /// <summary>
        /// Restore all alerts.
        /// </summary>
        /// <param name="timeout">The timeout which is used to wait for a response.</param>
        /// <returns>Returns an empty error object if successful, otherwise the error object to determine the cause.</returns>
        Error RestoreAllAlerts(VmsTimeout timeout);
    }
}
