using System;
using System.Xml;
using Ocularis;

namespace Veldezo
{
    /// <summary>
    /// An input of a recorder, read from its InputInfo.
    /// </summary>
    public class NetEVSInput : IInput
    {
        private string m_strGuid;
        private string m_strDisplayName;

#pragma warning disable 67
        public event InputChanged OnInputChanged;
#pragma warning restore 67

        internal void Parse(XmlNode node, XmlNamespaceManager nsMgr)
        {
            m_strGuid = XmlUtil.GetStringValue(node, "server:DeviceId", nsMgr);
            m_strDisplayName = XmlUtil.GetStringValue(node, "server:Name", nsMgr);
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public string GetTimelineUrl()
        {
            return "";
        }
    }
}
