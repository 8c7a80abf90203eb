/*
 * Reads one trigger from an XML node: its upper-cased guid, its text as display name, and its type
 * attribute mapped to an enum value. Trigger passes this object to the parent adapter to fire it.
 * GetAlert builds a fresh alert from the same id, name and adapter. Parse must run before either
 * call.
 */
using System;
using System.Xml;

namespace NetDVMSAdapter
{
    /// <summary>
    /// NetDVMS trigger object.
    /// </summary>

    internal class NetDVMSTrigger : Ocularis.ITrigger, Ocularis.IDevice
    {
        private string m_strID;
        private string m_strDisplayName;
        private NetDVMSAdapterImpl m_parentAdapter;
        public NetDVMSTriggerType m_type;
        internal string m_strTriggerHost;

        public enum NetDVMSTriggerType
        {
            UNKNOWN = 0,
            GENERIC=1,
            MANUAL=2,
        }

        public bool Parse(XmlNode eventNode, NetDVMSAdapterImpl adapter)
        {
            m_parentAdapter = adapter;
            // There is no try block here. A missing guid or type attribute throws to the caller
            // instead of returning false, and a successful parse always returns true.
            m_strID = eventNode.Attributes["guid"].Value.ToUpper();
            m_strDisplayName = eventNode.InnerText;

            // The mapping is exact and case-sensitive: "Manual" gives MANUAL, "Generic" gives
            // GENERIC, and any other text, such as "manual", gives UNKNOWN.
            switch(eventNode.Attributes["type"].Value)
            {
                case "Manual":
                    m_type = NetDVMSTriggerType.MANUAL;
                    break;
                case "Generic":
                    m_type = NetDVMSTriggerType.GENERIC;
                    break;
                default:
                    m_type = NetDVMSTriggerType.UNKNOWN;
                    break;
            }
            return true;
        }

        public string GetID()
        {
            return m_strID;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// Trigger NetDVMS trigger through the parent adapter.
        /// </summary>
        public void Trigger()
        {
            m_parentAdapter.ExecuteTrigger(this);
        }

        /// <summary>
        /// Gets the alert for this trigger.
        /// </summary>
        /// <returns>NetDVMSAlert for trigger</returns>
        internal NetDVMSAlert GetAlert()
        {
            // Each call creates a new alert, so repeated calls never share one instance.
            NetDVMSAlert alert = new NetDVMSAlert();
            alert.SetValues(m_strID, m_strDisplayName, false, true, this.m_parentAdapter);
            return alert;
        }
    }
}
