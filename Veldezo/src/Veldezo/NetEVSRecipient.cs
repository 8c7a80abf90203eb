using System;
using System.Xml;
using Ocularis;

namespace Veldezo
{
    /// <summary>
    /// A matrix monitor of the management server, read from its MatrixMonitorInfo, that cameras
    /// can be sent to.
    /// </summary>
    public class NetEVSRecipient : IRecipient
    {
        private string m_strGuid;
        private string m_strDisplayName;

        internal bool Parse(XmlNamespaceManager nsMgr, XmlNode node, NetEVSAdapter adapter)
        {
            m_strGuid = XmlUtil.GetStringValue(node, "server:MatrixMonitorId", nsMgr);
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
    }
}
