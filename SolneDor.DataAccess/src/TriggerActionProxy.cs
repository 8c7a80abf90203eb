/*
 * Builds a TriggerAction method call from its arguments and sends it through the inherited
 * TrySend, returning only the error code.
 */
namespace SolneDor.DataAccess
{
    using SolneDor.Base;

    public class TriggerActionProxy : Proxy
    {
        public Error TriggerAction(long clientID, long ptzLockTimeout, long actionID, long alarmScenarioID, long alarmID, long duration, byte[] data, VmsTimeout timeout)
        {
            GObject methodCall = new GObject(GObject.TYPE.METHOD_CALL, "TriggerAction");
            methodCall.AddChild(new GObject(clientID));
            methodCall.AddChild(new GObject(ptzLockTimeout));
            methodCall.AddChild(new GObject(actionID));
            methodCall.AddChild(new GObject(alarmScenarioID));
            methodCall.AddChild(new GObject(alarmID));
            methodCall.AddChild(new GObject(duration));
            // A null data argument is replaced by a placeholder byte-array child named data, so
            // the call always carries seven children in the same order.
            methodCall.AddChild(data == null ? new GObject(GObject.TYPE.BYTEARRAY, "data", true) : new GObject(data));
            var result = this.TrySend(methodCall, true, timeout);
            return result.Result;
        }
    }
}
