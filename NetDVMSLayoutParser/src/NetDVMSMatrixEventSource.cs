/*
 * Takes the matrix port and password from a view port's push-video content when parsed; the cast
 * throws if the content is of another type. Start always succeeds, Stop does nothing, and this
 * code never raises OnAdapterEvent.
 */
using Ocularis;

namespace NetDVMSLayoutParser
{
    public class NetDVMSMatrixEventSource : IAdapterEventSource
    {
        private int m_iPort = -1;
        private string m_strPassword = "";

        internal bool Parse(NetDVMSViewPort view)
        {
            NetDVMSPushVideoContent pvc = (NetDVMSPushVideoContent)view.GetContent();
            m_iPort = pvc.MatrixPort;
            m_strPassword = pvc.MatrixPassword;
            return true;
        }

        public bool Start()
        {
            return true;
        }

        public void Stop()
        {
        }

        public event AdapterEventHandler OnAdapterEvent;
    }
}
