/*
 * Carries the connection reply for a video server, an IP string and an int port, as a GObject with
 * the IP at child 0 and the port at child 1.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRConnectionInfoRsp : SrpcResponseObject
    {
        private string _ip;

        private int _port;

        /// <summary>
        /// The object initializer runs after the parameterless constructor, so the decoded values
        /// replace its defaults of an empty IP and port -1.
        /// </summary>
        public static GenericDVRConnectionInfoRsp FromGObject(GObject genericDVRConnectionRspObject)
        {
            return new GenericDVRConnectionInfoRsp
            {
                _ip = genericDVRConnectionRspObject.GetChildAt(0).AsString,
                _port = genericDVRConnectionRspObject.GetChildAt(1).AsInt4
            };
        }

        public GenericDVRConnectionInfoRsp()
        {
            Name = GenericDVRGetConnectionInfo;
            _ip = string.Empty;
            _port = -1;
        }

        /// <summary>
        /// Stores ip and port as given, without checking them.
        /// </summary>
        public GenericDVRConnectionInfoRsp(string ip, int port)
        {
            Name = GenericDVRGetConnectionInfo;
            _ip = ip;
            _port = port;
        }

        public override string ToString()
        {
            return string.Format("GenericDVRConnectionInfoRsp with IP: {0} and port: {1}", _ip, _port);
        }

        public override GObject ToGObject()
        {
            var message = new GObject(GObject.TYPE.T_DEFAULT, Name);
            message.AddChild(new GObject(_ip));
            message.AddChild(new GObject(_port));
            return message;
        }
    }
}
