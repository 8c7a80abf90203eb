/*
 * Extends the channel allocation request with a token byte array and sends it under its own
 * request name. RequesterID stays at child 0 as in the base request, and the token goes at child
 * 1.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Srpc.Requests {
    public class AllocateTranscodingChannelWithTokenRequest : AllocateTranscodingChannelReq {
        public byte[] TokenBytes { get; set; }

        public AllocateTranscodingChannelWithTokenRequest() : base() {
            Name = ALLOCATE_TRANSCODING_CHANNEL_WITH_TOKEN;
        }

        /// <summary>
        /// Hides the base FromGObject with new, so a caller must call this type's method to get the
        /// token back; the base method builds a plain AllocateTranscodingChannelReq from child 0
        /// only.
        /// </summary>
        public static new AllocateTranscodingChannelWithTokenRequest FromGObject(GObject obj) {
            AllocateTranscodingChannelWithTokenRequest request = new AllocateTranscodingChannelWithTokenRequest();
            request.RequesterID = obj.GetChildAt(0).AsInt8;
            request.TokenBytes = obj.GetChildAt(1).AsByteArray;

            return request;
        }

        public override GObject ToGObject() {
            var gobject = new GObject(GObject.TYPE.OBJECT, ALLOCATE_TRANSCODING_CHANNEL_WITH_TOKEN);

            gobject.AddChild(new GObject(RequesterID));
            gobject.AddChild(new GObject(TokenBytes));

            return gobject;
        }
    }
}
