/*
 * Holds a web view item's URL. Parse reads it URL-decoded from the url attribute of iteminfo, and
 * CreateNew builds that element under the view node. SetUrl and UpdateSettings write m_strUrl back
 * into the attribute.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Web;

using Ocularis;

namespace NetDVMSLayoutParser
{ 
    public class NetDVMSWebContent : WebContent
    {
        XmlNode m_itemNode;
        public void Parse(XmlNode node)
        {
            // A missing iteminfo or url attribute throws into the catch and leaves m_strUrl
            // unchanged; "a%20b" decodes to "a b".
            m_itemNode = node.SelectSingleNode("iteminfo");
            try
            {
                m_strUrl = HttpUtility.UrlDecode(m_itemNode.Attributes["url"].Value);

            }
            catch (Exception)
            {

            }
        }
        public override Control GetConfigControl()
        {
            NetDVMSHtmlContentControl contentControl = new NetDVMSHtmlContentControl();
            contentControl.m_content = this;

            return contentControl;
        }
        /// <summary>
        /// The attribute is filled before the element is attached under the view node.
        /// </summary>
        internal void CreateNew(NetDVMSViewPort netDVMSViewPort)
        {
            m_itemNode = netDVMSViewPort.m_viewNode.OwnerDocument.CreateElement("iteminfo");
            m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("url"));
            SetAttributes();

            netDVMSViewPort.m_viewNode.AppendChild(m_itemNode);
        }
        private void SetAttributes()
        {
            m_itemNode.Attributes["url"].Value = m_strUrl;
        }

        /// <summary>
        /// Writes the new URL to the XML before raising the change event, so handlers see the
        /// updated attribute.
        /// </summary>
        internal void SetUrl(string strUrl)
        {
            m_strUrl = strUrl;
            SetAttributes();
            OnChanged(new EventArgs());
        }
        protected override void UpdateSettings()
        {
            SetAttributes();
        }

    }
}
