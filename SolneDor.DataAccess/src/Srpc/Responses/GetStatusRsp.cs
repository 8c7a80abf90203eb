/*
 * Reply to a status request with a single 4-byte Status value at child 0. ToString shows only the
 * request name, not the status.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class GetStatusRsp : SrpcResponseObject {
        /// <summary>
        /// Stays 0 until it is set, unlike the -1 defaults on the error codes of other responses.
        /// </summary>
        public int Status;

        public static GetStatusRsp FromGObject(GObject obj) {
            var response = new GetStatusRsp();
            response.Status = obj.GetChildAt(0).AsInt4;
            return response;
        }

        public GetStatusRsp() {
            Name = GET_STATUS;
        }

        public override string ToString() {
            return "GetStatusRsp [" + Name + "]";
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, Name);

            gobject.AddChild(new GObject(Status));

            return gobject;
        }
    }
}
