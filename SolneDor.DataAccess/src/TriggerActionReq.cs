/*
 * Converts a trigger-action request to and from a GObject map. ToGObject always writes seven named
 * children: client ID, lock timeout, action, alarm scenario, alarm, duration and data. FromGObject
 * accepts that seven-child form and also a shorter form that starts with a service ID.
 */
#pragma warning disable 0109
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class TriggerActionReq : SrpcRequestObject
    {
        public long ServiceID;
        public long ActionID;
        public long ClientID;
        public long PTZLockTimeout;
        public long AlarmScenarioEntityID;
        public long AlarmID;
        public long Duration;
        public byte[] Data;

        public TriggerActionReq()
        {
            Name = TriggerAction;
        }

        public static TriggerActionReq FromGObject(GObject obj)
        {
            TriggerActionReq o;
            // Seven children match ToGObject's layout. Any other count is read as service ID,
            // action, alarm scenario, alarm, duration and data at indexes 0 to 5, which leaves
            // ClientID and PTZLockTimeout at 0.
            if (obj.ChildCount == 7)
            {
                o = new TriggerActionReq() { ClientID = obj.GetChildAt(0).AsInt8, PTZLockTimeout = obj.GetChildAt(1).AsInt8, ActionID = obj.GetChildAt(2).AsInt8, AlarmScenarioEntityID = obj.GetChildAt(3).AsInt8, AlarmID = obj.GetChildAt(4).AsInt8, Duration = obj.GetChildAt(5).AsInt8, };
                // Data stays null when the last child is null.
                if (!obj.GetChildAt(6).IsNull)
                {
                    o.Data = obj.GetChildAt(6).AsByteArray;
                }
                return o;
            }
            else
            {
                o = new TriggerActionReq() { ServiceID = obj.GetChildAt(0).AsInt8, ActionID = obj.GetChildAt(1).AsInt8, AlarmScenarioEntityID = obj.GetChildAt(2).AsInt8, AlarmID = obj.GetChildAt(3).AsInt8, Duration = obj.GetChildAt(4).AsInt8, };
                if (!obj.GetChildAt(5).IsNull)
                {
                    o.Data = obj.GetChildAt(5).AsByteArray;
                }
                return o;
            }
        }

        public override GObject ToGObject()
        {
            // ServiceID is not written, so a round trip through this object always takes the
            // seven-child branch and does not keep it.
            GObject retVal = new GObject(GObject.TYPE.MAP, TriggerAction);
            retVal.AddChild(new GObject("clientID", ClientID));
            retVal.AddChild(new GObject("lockTimeout", PTZLockTimeout));
            retVal.AddChild(new GObject("action", ActionID));
            retVal.AddChild(new GObject("alarmszenario", AlarmScenarioEntityID));
            retVal.AddChild(new GObject("alarm", AlarmID));
            retVal.AddChild(new GObject("duration", Duration));
            // A null Data is written as a null byte array child.
            retVal.AddChild(Data == null ? new GObject(GObject.TYPE.BYTE_ARRAY, "data", true) : new GObject(Data) { Name = "data" });
            return retVal;
        }
    }
}
