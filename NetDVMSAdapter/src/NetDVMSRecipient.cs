/*
 * Reads an email recipient from an XML node, taking its id from the guid attribute and its label
 * from the name child, and keeps the parent adapter. The getters only return what Parse stored.
 */
using System;
using System.Xml;

namespace NetDVMSAdapter
{
    /// <summary>
    /// NetDVMS outgoing email recipient which can be used as trigger action.
    /// </summary>

    internal class NetDVMSRecipient : Ocularis.IRecipient
    {
        private string m_strGuid;
        private string m_strLabel;
        private NetDVMSAdapterImpl m_parentAdapter;

        DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        public NetDVMSRecipient()
        {
        }

        /// <summary>
        /// Parses emailRecipient node
        /// </summary>
        /// <param name="node"> emailRecipient XmlNode</param>
        internal bool Parse(XmlNode node, NetDVMSAdapterImpl parentAdapter)
        {
            try
            {
                // The adapter is stored before anything that can throw, so it stays set even when
                // parsing fails.
                m_parentAdapter = parentAdapter;
                // A missing guid attribute makes the indexer return null and throws here. The
                // catch then logs and returns false, leaving the label unset.
                m_strGuid = node.Attributes["guid"].Value;
                // The relative path "name" matches direct children only.
                m_strLabel = node.SelectSingleNode("name").InnerText;
                return true;
            }
            catch(Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strLabel;
        }
    }
}
