using System;
using System.Xml;
using Ocularis;

namespace Veldezo
{
    /// <summary>
    /// An output of a recorder, read from its OutputInfo; commands go to the recorder that holds it.
    /// </summary>
    public class NetEVSRelay : IRelay, IDevice
    {
        private string m_strGuid;
        private string m_strDisplayName;

        internal NetEVSRecorder ParentRecorder { get; private set; }

        internal bool Parse(XmlNode node, NetEVSRecorder recorder, XmlNamespaceManager nsMgr)
        {
            ParentRecorder = recorder;
            m_strGuid = XmlUtil.GetStringValue(node, "server:DeviceId", nsMgr);
            m_strDisplayName = XmlUtil.GetStringValue(node, "server:Name", nsMgr);
            return m_strGuid != "error";
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public void Open()
        {
            ParentRecorder.ParentAdapter.ActivateRelay(this);
        }

        public void Close()
        {
            ParentRecorder.ParentAdapter.DeactivateRelay(this);
        }

        public void Pulse(TimeSpan ts)
        {
            ParentRecorder.ParentAdapter.PulseRelay(this, ts);
        }

        /// <summary>
        /// A pulse of no length leaves its duration to the recorder.
        /// </summary>
        public void Pulse()
        {
            Pulse(TimeSpan.Zero);
        }
    }
}
