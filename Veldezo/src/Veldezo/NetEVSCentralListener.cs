/*
 * Holds one recorder's address, name, ID and connection state, plus the alerts for losing and
 * regaining its connection. It has no methods, only fields and properties, so the code that uses
 * it sets the state and fires those alerts.
 */
using DortaVo;
using System.Net.Sockets;
using NetDVMSLayoutParser;

namespace Veldezo
{
    public class NetEVSCentralListener
    {
        public enum RecorderState
        {
            NOT_INITIALIZED,
            ONLINE,
            OFFLINE
        }

        public NetEVSAlert m_lostConnectionAlert;
        public NetEVSAlert m_gotConnectionAlert;

        private string m_strRecorderIP;
        private string m_strRecorderName;
        private string m_strRecorderGuid;

        /// <summary>
        /// Starts as NOT_INITIALIZED until a caller sets ONLINE or OFFLINE through RecorderStatus.
        /// </summary>
        private RecorderState m_RecorderState = RecorderState.NOT_INITIALIZED;

        private DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetEVSAdapter", false);

        public string RecorderIP { get { return m_strRecorderIP; } set { m_strRecorderIP = value; } }
        public string RecorderName { get { return m_strRecorderName; } set { m_strRecorderName = value; } }
        public string RecorderGuid { get { return m_strRecorderGuid; } set { m_strRecorderGuid = value; } }
        public RecorderState RecorderStatus { get { return m_RecorderState; } set { m_RecorderState = value; } }
    }
}
