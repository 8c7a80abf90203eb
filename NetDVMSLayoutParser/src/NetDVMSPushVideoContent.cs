/*
 * Holds one push-video item of a layout as an "iteminfo" XML element, keeping its fields and that
 * element in step. Parse reads an existing element, while CreateNew builds one under a viewport
 * node and numbers it after the push items already in the layout. Only the item whose SequenceID
 * is 1 carries the matrixport and matrixpassword attributes. The matrix property getters read from
 * the parent layout, and the setters report to it. SwapPushWindows exchanges numbers with a peer
 * found in m_peers, a table that only GetPushWindowIndexCount fills.
 */
using Ocularis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
 
namespace NetDVMSLayoutParser
{
    public class NetDVMSPushVideoContent : PushVideoContent
    {
        /// <summary>
        /// Keyed by SequenceID, so SwapPushWindows sees peers and numbers as they stood at the last
        /// GetPushWindowIndexCount call.
        /// </summary>
        private Dictionary<int, NetDVMSPushVideoContent> m_peers = new Dictionary<int, NetDVMSPushVideoContent>();

        internal int m_iMatrixPort = 5000;
        /// <summary>
        /// Reads come from the parent layout, not m_iMatrixPort. Writes always go to the layout
        /// with this item's SequenceID, but only item 1 also stores the value and rewrites its XML.
        /// </summary>
        public int MatrixPort 
        {
            get
            {
                return GetMatrixPort();
            }
            set
            {
                m_parentLayout.SetMatrixPort(value, SequenceID);
                if (SequenceID == 1)
                {
                    m_iMatrixPort = value;
                    SetAttributes();
                }
            }
        }

        internal string m_strMatrixPassword = "1234";
        public string MatrixPassword
        {
            get
            {
                return GetMatrixPass();
            }
            set
            {
                m_parentLayout.SetMatrixPass(value, SequenceID);
                if (SequenceID == 1)
                {
                    m_strMatrixPassword = value;
                    SetAttributes();
                }
            }
        }
        private string GetMatrixPass()
        {
            return(m_parentLayout.GetMatrixPass());
        }

        private int GetMatrixPort()
        {
            return (m_parentLayout.GetMatrixPort());
        }

        private NetDVMSLayout m_parentLayout;
        private XmlNode m_itemNode;
        /// <summary>
        /// A missing attribute keeps the base value. A parse error is swallowed and also skips the
        /// attributes after it: framerate="abc" leaves both m_iFrameRate and m_bKeepAspect
        /// unchanged.
        /// </summary>
        protected void ParseStdInfo()
        {
            try
            {
                if (m_itemNode.Attributes["imagequality"] != null)
                    m_iQuality = int.Parse(m_itemNode.Attributes["imagequality"].Value);
                if (m_itemNode.Attributes["framerate"] != null)
                    m_iFrameRate = int.Parse(m_itemNode.Attributes["framerate"].Value);
                if (m_itemNode.Attributes["maintainimageaspectratio"] != null)
                    m_bKeepAspect = bool.Parse(m_itemNode.Attributes["maintainimageaspectratio"].Value);
            }
            catch (Exception) { }
        }

        public void Parse(XmlNode node, NetDVMSLayout parentLayout)
        {
            m_parentLayout = parentLayout;
            m_itemNode = node.SelectSingleNode("iteminfo");
            ParseStdInfo();
            // Unlike ParseStdInfo, these reads are not guarded, so a missing matrixwindow
            // attribute, or missing matrix attributes on item 1, throws out of Parse.
            m_iPushSequenceID = int.Parse(m_itemNode.Attributes["matrixwindow"].Value);
            if (m_iPushSequenceID == 1)
            {
                m_iMatrixPort = int.Parse(m_itemNode.Attributes["matrixport"].Value);
                m_strMatrixPassword = m_itemNode.Attributes["matrixpassword"].Value;
            }

        }
        public override Control GetConfigControl()
        {
            NetDVMSPushVideoContentControl control = new NetDVMSPushVideoContentControl();
            control.m_content = this;
            return (control);
        }

        internal void CreateNew(NetDVMSViewPort netDVMSViewPort, NetDVMSLayout parentLayout)
        {
            m_iMatrixPort = parentLayout.m_iMatrixPort;
            m_strMatrixPassword = parentLayout.m_strMatrixPassword;
            m_parentLayout = parentLayout;
            // The count also rebuilds m_peers. With three push items already in the layout, this
            // item becomes number 4.
            m_iPushSequenceID = GetPushWindowIndexCount() + 1;
            m_itemNode = netDVMSViewPort.m_viewNode.OwnerDocument.CreateElement("iteminfo");
            
            // SetAttributes indexes matrixwindow directly, so it must exist first.
            m_itemNode.Attributes.Append( m_itemNode.OwnerDocument.CreateAttribute("imagequality"));
            m_itemNode.Attributes.Append( m_itemNode.OwnerDocument.CreateAttribute("framerate"));
            m_itemNode.Attributes.Append( m_itemNode.OwnerDocument.CreateAttribute("maintainimageaspectratio"));
           m_itemNode.Attributes.Append( m_itemNode.OwnerDocument.CreateAttribute("matrixwindow"));
            netDVMSViewPort.m_viewNode.AppendChild(m_itemNode);
            SetAttributes();
        }

        /// <summary>
        /// Writes every field back onto the element. The matrix attributes are created and filled
        /// only while SequenceID is 1, which lets them follow the number after a swap. Any
        /// exception, such as the cast failing, is swallowed.
        /// </summary>
        private void SetAttributes()
        {
            try
            {
                ((XmlElement)m_itemNode).SetAttribute("imagequality", m_iQuality.ToString());
                ((XmlElement)m_itemNode).SetAttribute("framerate", m_iFrameRate.ToString());
                ((XmlElement)m_itemNode).SetAttribute("maintainimageaspectratio", m_bKeepAspect.ToString());
                m_itemNode.Attributes["matrixwindow"].Value = m_iPushSequenceID.ToString();
                if (SequenceID == 1)
                {
                    if (m_itemNode.Attributes["matrixport"] == null)
                        m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("matrixport"));
                    if (m_itemNode.Attributes["matrixpassword"] == null)
                        m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("matrixpassword"));
                    m_itemNode.Attributes["matrixpassword"].Value = m_strMatrixPassword;
                    m_itemNode.Attributes["matrixport"].Value = m_iMatrixPort.ToString();
                }
            }
            catch (Exception) { }
        }

        protected override void UpdateSettings()
        {
            SetAttributes();
        }

        internal void SwapPushWindows(int peerPushWindow)
        {
            // Swapping a window with itself is a no-op.
            if (peerPushWindow == SequenceID)
            return;
            NetDVMSPushVideoContent peer = GetPushWindowByIndex(peerPushWindow);

            // The matrix attributes travel with number 1. They are removed from the item holding
            // it and created empty on the other, along with the values, and SetAttributes fills
            // them in once the numbers are exchanged. For example, swapping 1 with 3 moves both
            // attributes to the peer, which then becomes 1.
            if (SequenceID == 1)
            {
                m_itemNode.Attributes.RemoveNamedItem("matrixport");
                m_itemNode.Attributes.RemoveNamedItem("matrixpassword");
                peer.m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("matrixport"));
                peer.m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("matrixpassword"));
                peer.m_iMatrixPort = m_iMatrixPort;
                peer.m_strMatrixPassword = m_strMatrixPassword;
            }
            if (peer.SequenceID == 1)
            {
                peer.m_itemNode.Attributes.RemoveNamedItem("matrixport");
                peer.m_itemNode.Attributes.RemoveNamedItem("matrixpassword");
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("matrixport"));
                m_itemNode.Attributes.Append(m_itemNode.OwnerDocument.CreateAttribute("matrixpassword"));
                m_iMatrixPort = peer.m_iMatrixPort;
                m_strMatrixPassword = peer.m_strMatrixPassword;
            }
            // The numbers are exchanged only after the attributes have moved, because the checks
            // above depend on the old numbers.
            int tempID = peer.SequenceID;
            peer.SequenceID = SequenceID;
            SequenceID = tempID;

            // Both elements must be rewritten, since both matrixwindow values changed.
            SetAttributes();
            peer.SetAttributes();

            m_parentLayout.UpdateMatrixWindowList();
        }

        private NetDVMSPushVideoContent GetPushWindowByIndex(int iID)
        {
            return (m_peers[iID]);
        }

        /// <summary>
        /// Returns the number of push items among the layout's viewports while refilling m_peers
        /// from them. Two items with the same SequenceID make Add throw.
        /// </summary>
        internal int GetPushWindowIndexCount()
        {
            m_peers.Clear();
            int iRet = 0;
            foreach (NetDVMSViewPort viewPort in m_parentLayout.Viewports())
            {
                if(viewPort.GetContent() is NetDVMSPushVideoContent)
                {
                    NetDVMSPushVideoContent content = (NetDVMSPushVideoContent)viewPort.GetContent();
                    m_peers.Add(content.SequenceID, content);
                    iRet++;
                }
            }
            return(iRet);
        }
        
        /// <summary>
        /// Gives the display text, for example "Push Video 2" for SequenceID 2.
        /// </summary>
        public override string ToString()
        {
            return ("Push Video " + SequenceID);
        }
    }
}
