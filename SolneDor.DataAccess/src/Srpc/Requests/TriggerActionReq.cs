/*
 * Carries a trigger-action request and converts it to and from a GObject tree, whose children are
 * read by position. FromGObject accepts two layouts, told apart by child count. ToGObject always
 * writes the seven-child layout that starts with the client ID, so ServiceID never appears in its
 * output.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests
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
            base.Name = TRIGGER_ACTION;
        }

        public static TriggerActionReq FromGObject(GObject obj)
        {
            TriggerActionReq request = new TriggerActionReq();

            // Seven children is the layout ToGObject writes. Any other count is read as the
            // service layout: for six children, ServiceID comes from child 0, and ClientID and
            // PTZLockTimeout stay 0.
            if (obj.ChildCount == 7)
            {
                request.ClientID = obj.GetChildAt(0).AsInt8;
                request.PTZLockTimeout = obj.GetChildAt(1).AsInt8;
                request.ActionID = obj.GetChildAt(2).AsInt8;
                request.AlarmScenarioEntityID = obj.GetChildAt(3).AsInt8;
                request.AlarmID = obj.GetChildAt(4).AsInt8;
                request.Duration = obj.GetChildAt(5).AsInt8;
                // A null data child leaves Data null, which matches the null byte array ToGObject
                // writes when Data is null.
                if (!obj.GetChildAt(6).IsNull)
                {
                    request.Data = obj.GetChildAt(6).AsByteArray;
                }
            }
            else
            {
                request.ServiceID = obj.GetChildAt(0).AsInt8;
                request.ActionID = obj.GetChildAt(1).AsInt8;
                request.AlarmScenarioEntityID = obj.GetChildAt(2).AsInt8;
                request.AlarmID = obj.GetChildAt(3).AsInt8;
                request.Duration = obj.GetChildAt(4).AsInt8;
                if (!obj.GetChildAt(5).IsNull)
                {
                    request.Data = obj.GetChildAt(5).AsByteArray;
                }
            }

            return request;
        }

        public override GObject ToGObject()
        {
            // The children get names, but FromGObject reads them only by index, so the order of
            // the AddChild calls below must stay in step with the indexes used there.
            GObject obj = new GObject(GObject.TYPE.COMPLEX, TRIGGER_ACTION, false);

            obj.AddChild(new GObject("clientID", this.ClientID));
            obj.AddChild(new GObject("lockTimeout", this.PTZLockTimeout));
            obj.AddChild(new GObject("action", this.ActionID));
            obj.AddChild(new GObject("alarmszenario", this.AlarmScenarioEntityID));
            obj.AddChild(new GObject("alarm", this.AlarmID));
            obj.AddChild(new GObject("duration", this.Duration));
            // The data child is written as a null byte array when Data is null.
            if (this.Data == null)
            {
                obj.AddChild(new GObject(GObject.TYPE.BYTE_ARRAY, "data", true));
            }
            else
            {
                obj.AddChild(new GObject(this.Data) { Name = "data" });
            }

            return obj;
        }
    }
}
