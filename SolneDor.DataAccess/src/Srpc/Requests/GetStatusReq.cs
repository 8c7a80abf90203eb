/*
 * Parameterless status request that serializes as just its name. FromGObject ignores the object it
 * is given, so Create and FromGObject both yield the same empty request.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class GetStatusReq : SrpcRequestObject {
       

        public GetStatusReq() : base() {
            Name = GET_STATUS;
        }

        public static GetStatusReq Create() {
            return new GetStatusReq();
        }

        public static GetStatusReq FromGObject(GObject obj) {
            return new GetStatusReq();
        }


        public override GObject ToGObject() {
            return GObject.Object2GObject(Name);
        }
    }
}
