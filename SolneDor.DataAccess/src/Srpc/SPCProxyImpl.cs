namespace SolneDor.DataAccess.Srpc
{
    using SolneDor.Base;

    public class SPCProxyImpl : Proxy, ISPCProxy
    {
        /// <summary>
        /// Set the state of an alert.
        /// </summary>
        /// <param name="entityID">The alert id.</param>
        /// <param name="newState">The new state of the alert.</param>
        /// <param name="timeout">The timeout for the operation.</param>
        /// <returns>Returns whether the call was successful.</returns>
        public Error SetState(long entityID, int newState, VmsTimeout timeout)
        {
            // The arguments are added in order: entity id first, then the new state.
            var callObject = new GObject(GObject.TYPE._RPC_METHOD_CALL, "SetState", false);
            callObject.AddChild(new GObject(entityID));
            callObject.AddChild(new GObject(newState));
            // Blocks until the send finishes or the timeout elapses, then returns its error.
            return TrySend(callObject, false, timeout, false).Result;
        }

        /// <summary>
        /// Restore all alerts to the inactive state.
        /// </summary>
        /// <param name="timeout">The timeout of the operation.</param>
        /// <returns>Returns whether the call was successfull</returns>
        public Error RestoreAllAlerts(VmsTimeout timeout)
        {
            // Takes no arguments; only the method name is sent, and the call blocks like SetState.
            var callObject = new GObject(GObject.TYPE._RPC_METHOD_CALL, "RestoreAllAlerts", false);
            return TrySend(callObject, false, timeout, false).Result;
        }
    }
}
