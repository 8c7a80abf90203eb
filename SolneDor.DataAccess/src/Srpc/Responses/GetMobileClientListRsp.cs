/*
 * Holds the mobile client entries returned for a client-list request. Each entry is one direct
 * child of the tagged object: ToGObject calls MobileClientInfo.ToGObject for each item and
 * FromGObject calls MobileClientInfo.FromGObject for each child, keeping the order.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Responses {
    public class GetMobileClientListRsp : SrpcResponseObject {
        /// <summary>
        /// The list is created in the constructor, and entries are added only through
        /// AddMobileClientInfo or FromGObject; no getter exposes it here.
        /// </summary>
        private readonly List<MobileClientInfo> _infosProperty;

        public GetMobileClientListRsp() {
            Name = GET_MOBILE_CLIENT_LIST;
            _infosProperty = new List<MobileClientInfo>();
        }

        public static GetMobileClientListRsp FromGObject(GObject getMobileClientListRspObject) {
            var response = new GetMobileClientListRsp();

            foreach (var child in getMobileClientListRspObject.GetChildren()) {
                response._infosProperty.Add(MobileClientInfo.FromGObject(child));
            }

            return response;
        }

        public void AddMobileClientInfo(MobileClientInfo info) {
            _infosProperty.Add(info);
        }

        public override string ToString() {
            return $"GetMobileClientListRsp with {_infosProperty.Count} connected clients";
        }

        public override GObject ToGObject() {
            var obj = new GObject(GObject.TYPE.OBJECT, Name);
            _infosProperty.ForEach(info => obj.AddChild(info.ToGObject()));
            return obj;
        }
    }
}
