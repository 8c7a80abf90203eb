/*
 * Parameterless ping request that serializes to its name alone. FromGObject does not read its
 * argument and returns a new PingReq, the same as Create.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class PingReq : SrpcRequestObject {
        public PingReq() : base() {
            Name = PING;
        }

        public static PingReq Create() {
            return new PingReq();

        }

        public static PingReq FromGObject(GObject obj) {
            return new PingReq();
        }

        public override GObject ToGObject()
        {
            return GObject.Object2GObject(Name);
        }
    }
}
