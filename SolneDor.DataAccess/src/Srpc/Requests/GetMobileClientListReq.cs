/*
 * Parameterless request for the list of mobile clients: ToGObject sends only its name through
 * Object2GObject, and FromGObject ignores the incoming object and returns a fresh instance.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class GetMobileClientListReq : SrpcRequestObject {
       

        public GetMobileClientListReq() : base() {
            Name = GET_MOBILE_CLIENT_LIST;
        }

        public static GetMobileClientListReq Create() {
            return new GetMobileClientListReq();
        }

        public static GetMobileClientListReq FromGObject(GObject obj) {
            return new GetMobileClientListReq();
        }


        public override GObject ToGObject() {
            return GObject.Object2GObject(Name);
        }
    }
}
