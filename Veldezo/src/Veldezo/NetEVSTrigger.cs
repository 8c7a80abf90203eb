using System;
using System.Xml;
using Ocularis;

namespace Veldezo
{
    /// <summary>
    /// An event type of the management server, read from its EventTypeInfo, that the user can
    /// trigger.
    /// </summary>
    public class NetEVSTrigger : ITrigger, IDevice
    {
        private string m_strGuid;
        private string m_strDisplayName;
        private NetEVSAdapter m_parentAdapter;

        internal bool Parse(NetEVSAdapter adapter, XmlNode node, XmlNamespaceManager nsMgr)
        {
            m_parentAdapter = adapter;
            m_strGuid = XmlUtil.GetStringValue(node, "server:EventTypeId", nsMgr);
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

        public void Trigger()
        {
            m_parentAdapter.ActivateTrigger(this);
        }
    }
}
