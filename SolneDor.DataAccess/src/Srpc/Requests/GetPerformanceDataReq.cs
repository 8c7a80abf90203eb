/*
 * Parameterless request for performance data: ToGObject sends only the name, and FromGObject
 * discards its input and returns a new instance.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class GetPerformanceDataReq : SrpcRequestObject {
        public GetPerformanceDataReq() : base() {
            Name = GET_PERFORMANCE_DATA;
        }

        public override GObject ToGObject() {
            return GObject.Object2GObject(Name);
        }

        public static GetPerformanceDataReq FromGObject(GObject obj) {
            return new GetPerformanceDataReq();
        }
    }
} 
