using SolneDor.Base;
using System;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Wire names for the SPC requests.
    /// </summary>
    internal static class SPCRequestNames
    {
        internal const String SetState = "SetState";
        internal const String RestoreAllAlerts = "RestoreAllAlerts";
    }

    /// <summary>
    /// Proxy for state device and alert calls; Init must run before the other calls.
    /// </summary>
    public interface SPCProxy : IDisposable
    {
        event Action<ConnectionState> ConnectionStateChanged;
        Error Init(CommunicationProtocol communicationProtocol);

        /// <summary>
        /// Sets the new status of a state device. You need to have the corresponding rights.
        /// </summary>
        /// <param name="entityID">The EntityId of the state device which status you want to change</param>
        /// <param name="newState">The id of the new status, showed in the corresponding syshook file under "SYSTEM_SignalType_AUTO"</param>
        Error SetState(long entityID, int newState, VmsTimeout timeout);

        /// <summary>
        /// Restores all alerts for the current user. So every user will get alerts about an alert category.
        /// You need to have the VmsClient right "Restore alerts".
        /// </summary>
        Error RestoreAllAlerts(VmsTimeout timeout);
    }
}
