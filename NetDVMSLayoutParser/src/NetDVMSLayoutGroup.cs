/*
 * Models a tree of layout groups held as XML from a SOAP server, and sends edits back. Load builds
 * an unnamed root whose children are top-level groups from GetViewGroups. Each top-level group
 * then fetches its own GetViewGroupData document and builds nested groups and layouts over nodes
 * inside it. All edits change that shared document in place, and its change events set the
 * top-level group's m_bChanged flag. Save on the root posts each top-level group's data back with
 * SetViewGroupData under a raised DataVersion.
 */
using System;
using System.Xml;
using Ocularis;
using System.Collections;
using System.Collections.Generic;
using OcularisSharedTools;

namespace NetDVMSLayoutParser
{
    public class NetDVMSLayoutGroup : ILayoutGroup
    {
        #region Private members

        // Sub layout groups
        private System.Collections.Generic.Dictionary<string, ILayoutGroup> m_childGroups = new Dictionary<string, ILayoutGroup>();

        // Layouts
        private System.Collections.Generic.Dictionary<string, Layout> m_layouts = new Dictionary<string, Layout>();

        // Id of the group
        private string m_strGuid = "Guid Not Set";
        // Display name for the group
        private string m_strDisplayName = "Display Name Not Set";

        int m_iUserGroupID;

        /// <summary>
        /// Set only on top-level groups by GetGroupInfo: the whole GetViewGroupData response, so
        /// the nodes of every nested group and layout below this group live inside this document.
        /// </summary>
        System.Xml.XmlDocument m_docViewGroupInfo;
        System.Xml.XmlNamespaceManager m_nsManager;

        /// <summary>
        /// True only for groups built by Parse from the GetViewGroups list; such groups cannot be
        /// renamed or take layouts directly.
        /// </summary>
        bool m_bTopLevelNode;
        bool m_bReadOnly;
        internal string m_strShortCut = "";
        /// <summary>
        /// Version number read from the server data; SaveGroup increments it before each send.
        /// </summary>
        private int m_iDataVersion = -1;
        /// <summary>
        /// Set by the document change handlers, so it is only ever set on the top-level group that
        /// owns the document, not on nested groups.
        /// </summary>
        bool m_bChanged;
        /// <summary>
        /// Parse clears this for top-level groups; groups from AddGroup or ParseViewGroup keep the
        /// default true.
        /// </summary>
        bool m_bCanBeDeleted = true;
        bool m_bCanAddChildGroup = true;
        Ocularis.INVRAdapter m_parentAdapter;

        NetDVMSLayoutGroup m_parentGroup;

        /// <summary>
        /// The XML element that represents this group: the ViewGroupInfo node for top-level groups,
        /// or a "group" element of the data document for nested ones.
        /// </summary>
        System.Xml.XmlNode m_viewGroupNode;
        /// <summary>
        /// The "groups" element under which child group elements are added and removed.
        /// </summary>
        System.Xml.XmlNode m_childGroupNode;
        System.Xml.XmlNode m_dataVersionNode;
        /// <summary>
        /// The ViewGroupData element of the server response; SaveGroup copies its version and XML
        /// children into the outgoing request.
        /// </summary>
        System.Xml.XmlNode m_nodeVGData;
        #endregion // Private members

        #region Public members

        /// <summary>
        /// Reports a pending change if this group or any descendant is flagged, searching depth
        /// first and stopping at the first flagged one; the cast assumes every child is a
        /// NetDVMSLayoutGroup.
        /// </summary>
        public bool Changed
        {
            get
            {
                if (m_bChanged)
                    return true;
                foreach (ILayoutGroup child in m_childGroups.Values)
                {
                    if (((NetDVMSLayoutGroup)child).Changed)
                        return true;
                }
                return false;
            }
            // Setting clears the flag on this group and, recursively, on every descendant.
            set
            {
                m_bChanged = false;
                foreach (ILayoutGroup child in m_childGroups.Values)
                {
                    ((NetDVMSLayoutGroup)child).Changed = false;
                }
            }
        }


        internal System.Xml.XmlNode GetViewGroupNode()
        {
            return m_viewGroupNode;
        }

        #endregion

        #region Implementation of ILayoutGroup

        public IEnumerable<ILayoutGroup> ChildGroups()
        {
            return m_childGroups.Values;
        }

        public IEnumerable<Layout> Layouts()
        {
            return m_layouts.Values;
        }

        /// <summary>
        /// Get uuid of this group.
        /// </summary>
        /// <returns>An uuid</returns>
        public string GetID()
        {
            return m_strGuid;
        }

        /// <summary>
        /// Get display name of group
        /// </summary>
        /// <returns>A string</returns>
        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// Get the id for the UserGroup that owns this group
        /// </summary>
        /// <returns>An integer</returns>
        public int GetUserGroupID()
        {
            return m_iUserGroupID;
        }

        /// <summary>
        /// Can a child group be added?
        /// </summary>
        /// <returns>Can a child group be added?</returns>
        public bool CanAddGroup()
        {
            return m_bCanAddChildGroup;
        }

        /// <summary>
        /// Add a new child group.
        /// </summary>
        /// <param name="strName">The new display name</param>
        /// <returns>The new group</returns>
        public ILayoutGroup AddGroup(string strName)
        {
            // CreateNew appends the new element to this group's "groups" node; when that node is
            // inside a loaded data document, the insert flags the owning top-level group as
            // changed.
            NetDVMSLayoutGroup pg = new NetDVMSLayoutGroup();
            pg.CreateNew(this, strName);
            // The key is a fresh Guid, so this Add does not meet an existing key.
            m_childGroups.Add(pg.GetID(), pg);
            return pg;
        }

        public bool CanDeleteChildGroup(ILayoutGroup childGroup)
        {
            NetDVMSLayoutGroup cgroup = (NetDVMSLayoutGroup)childGroup;
            // Deletion needs both a deletable child and a writable parent, so top-level groups,
            // whose m_bCanBeDeleted is false, are never removed.
            return cgroup.m_bCanBeDeleted && !m_bReadOnly;
        }

        public void DeleteChildGroup(ILayoutGroup childGroup)
        {
            try
            {
                if (!CanDeleteChildGroup(childGroup))
                    return;
                // The child is dropped from the dictionary before its node is removed; any
                // exception here is swallowed, and the call then does nothing more.
                m_childGroups.Remove(childGroup.GetID());
                NetDVMSLayoutGroup cgroup = (NetDVMSLayoutGroup)childGroup;
                m_childGroupNode.RemoveChild(cgroup.m_viewGroupNode);
            }
            catch (Exception)
            {
            }
        }

        public bool CanChangeName()
        {
            // Top-level names come from the server list, so they are excluded even when writable.
            return m_bReadOnly == false && m_bTopLevelNode == false;
        }

        public bool SetDisplayName(string name)
        {
            try
            {
                if (m_viewGroupNode == null)
                    return false;

                if (IsReadOnly())
                    return false;

                // Writes the name into the XML first, so the document change event marks the owner
                // as changed; if the node has no displayname attribute, the exception is caught
                // and false is returned.
                m_viewGroupNode.Attributes["displayname"].Value = name;
                m_strDisplayName = name;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Is the group read only?
        /// </summary>
        /// <returns>True if read only</returns>
        public bool IsReadOnly()
        {
            return m_bReadOnly;
        }

        /// <summary>
        /// Can a layout be deleted from this group?
        /// </summary>
        /// <param name="layout">The layout</param>
        /// <returns>Layout deletable?</returns>
        public bool CanDeleteLayout(Layout layout)
        {
            return m_bReadOnly == false;
        }


        public void DeleteLayout(Layout layout)
        {
            // Removes the layout by id and then detaches its node from this group's "views"
            // element, which flags the owning document as changed.
            m_layouts.Remove(layout.GetID());
            NetDVMSLayout layout1 = (NetDVMSLayout)layout;
            m_viewGroupNode.SelectSingleNode("views").RemoveChild(layout1.m_viewNode);
        }

        /// <summary>
        /// Can one add a layout to this layoutgroup?
        /// </summary>
        /// <returns>True or False</returns>
        public bool CanAddLayout()
        {
            // Top-level groups can only hold child groups, not layouts.
            if (m_bTopLevelNode)
                return false;
            return m_bReadOnly == false;
        }

        /// <summary>
        /// Builds &lt;group displayname id shortcut&gt; holding empty groups, views and properties
        /// elements. It is created in the parent's own document and appended to the parent's
        /// "groups" node, so the new group is written out with the parent's data.
        /// </summary>
        private void CreateNew(NetDVMSLayoutGroup parentGroup, string strName)
        {
            m_strDisplayName = strName;
            XmlDocument docxml = parentGroup.m_childGroupNode.OwnerDocument;
            XmlElement viewNode = docxml.CreateElement("group");
            m_viewGroupNode = viewNode;

            //Display name
            XmlAttribute dpAttr = docxml.CreateAttribute("displayname");
            dpAttr.Value = strName;
            m_viewGroupNode.Attributes.Append(dpAttr);

            //ID
            m_strGuid = Guid.NewGuid().ToString();
            XmlAttribute idAttr = docxml.CreateAttribute("id");
            idAttr.Value = m_strGuid;
            m_viewGroupNode.Attributes.Append(idAttr);

            //Shortcut
            XmlAttribute shAttr = docxml.CreateAttribute("shortcut");
            shAttr.Value = "";
            m_viewGroupNode.Attributes.Append(shAttr);

            XmlElement groupNode = docxml.CreateElement("groups");
            m_viewGroupNode.AppendChild(groupNode);
            m_childGroupNode = groupNode;

            XmlElement viewsNode = docxml.CreateElement("views");
            m_viewGroupNode.AppendChild(viewsNode);

            XmlElement propsNode = docxml.CreateElement("properties");
            m_viewGroupNode.AppendChild(propsNode);

            parentGroup.m_childGroupNode.AppendChild(m_viewGroupNode);
        }

        /// <summary>
        /// Load layout groups from the management server
        /// </summary>
        /// <param name="adapter">The adapter used for the requests</param>
        /// <param name="nsManager">Namespace manager</param>
        public void Load(INVRAdapter adapter, System.Xml.XmlNamespaceManager nsManager)
        {
            // The root has an empty id and a fixed name; it is never parsed and has no XML node of
            // its own.
            m_strDisplayName = "root";
            m_strGuid = "";

            m_parentAdapter = adapter;

            string strPostData = "";

            // A null response leaves the root with no children; a non-null one that is not XML
            // makes LoadXml throw out of this method.
            string strresponse = ((ISoapHandler)adapter).PostSoapRequest("GetViewGroups", strPostData, TimeSpan.FromSeconds(10));

            if (strresponse != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strresponse);

                // Lets set the child nodes
                foreach (XmlNode child in doc.SelectNodes("//soap:Envelope/soap:Body/server:GetViewGroupsResponse/server:GetViewGroupsResult/server:ViewGroupInfo", nsManager))
                {
                    NetDVMSLayoutGroup pg = new NetDVMSLayoutGroup();
                    pg.m_parentAdapter = m_parentAdapter;
                    // Entries that fail to parse are skipped rather than added; Dictionary.Add
                    // throws if two entries share an id.
                    if (pg.Parse(child, nsManager))
                        m_childGroups.Add(pg.GetID(), pg);
                }
            }
        }


        /// <summary>
        /// Parse a XML node
        /// </summary>
        /// <param name="viewnode">The node</param>
        /// <param name="nsManager">Namespace manager</param>
        /// <returns>If successful true</returns>
        private bool Parse(System.Xml.XmlNode viewnode, System.Xml.XmlNamespaceManager nsManager)
        {
            try
            {
                // Every group reached here is top-level: it cannot be deleted and later gets its
                // layouts from its own data request.
                m_bCanBeDeleted = false;
                m_viewGroupNode = viewnode;
                m_bTopLevelNode = true;
                m_strGuid = viewnode.SelectSingleNode("server:Id", nsManager).InnerText;
                m_strDisplayName = viewnode.SelectSingleNode("server:Name", nsManager).InnerText;
                // Boolean.Parse accepts only "True" or "False" in any case; other text throws and
                // the group is skipped.
                m_bReadOnly = Boolean.Parse(viewnode.SelectSingleNode("server:ReadOnly", nsManager).InnerText);
                // A name equal to this fixed marker string is shown as the translated "Private"
                // text instead.
                if (m_strDisplayName.ToString() == "4BF8A8B0-54AB-4E82-994F-98D8E9584176")
                    m_strDisplayName = OcularisSharedTools.Translator.Lookup("Private"); // Private
                GetGroupInfo(nsManager);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Get the layoutgroup info from server
        /// </summary>
        private void GetGroupInfo(System.Xml.XmlNamespaceManager nsManager)
        {
            try
            {
                m_nsManager = nsManager;

                string strPostData = "<viewGroupId>" + m_strGuid + "</viewGroupId>";

                // Handlers are detached from any earlier document before it is replaced, so a
                // discarded document can no longer flag this group.
                if (m_docViewGroupInfo != null)
                {
                    m_docViewGroupInfo.NodeChanged -= m_docViewGroupInfo_Changed;
                    m_docViewGroupInfo.NodeInserted -= m_docViewGroupInfo_Changed;
                    m_docViewGroupInfo.NodeRemoved -= m_docViewGroupInfo_Changed;
                }

                m_docViewGroupInfo = new XmlDocument();
                m_docViewGroupInfo.LoadXml(((ISoapHandler)m_parentAdapter).PostSoapRequest("GetViewGroupData", strPostData, TimeSpan.FromSeconds(10)));
                System.Xml.XmlNode nodeVGDataResult = m_docViewGroupInfo.SelectSingleNode("//soap:Envelope/soap:Body/server:GetViewGroupDataResponse/server:GetViewGroupDataResult", nsManager);

                m_nodeVGData = m_docViewGroupInfo.SelectSingleNode("//soap:Envelope/soap:Body/server:GetViewGroupDataResponse/server:GetViewGroupDataResult/server:ViewGroupData", nsManager);
                m_dataVersionNode = m_nodeVGData.SelectSingleNode("server:DataVersion", nsManager);
                // Int32.Parse throws on missing or non-numeric text; the catch below then leaves
                // the group without layouts or change tracking.
                m_iDataVersion = Int32.Parse(m_dataVersionNode.InnerText);
                System.Xml.XmlNode viewGroupNode = m_nodeVGData.SelectSingleNode("server:ViewGroupDataXml/viewgroup", nsManager);
                // Create the group by default
                System.Xml.XmlNode groupsNode = m_nodeVGData.SelectSingleNode("server:ViewGroupDataXml/viewgroup/groups", nsManager);
                // When the data has no groups element, the missing wrapper elements are created
                // down to it, so ParseViewGroup and later AddGroup calls always find a "groups"
                // node.
                if (groupsNode == null)
                {
                    System.Xml.XmlNode viewGroupDataXmlNode = m_nodeVGData.SelectSingleNode("server:ViewGroupDataXml", nsManager);
                    if (viewGroupDataXmlNode == null)
                    {
                        // The wrapper is created in the server namespace so the "server:" queries
                        // here and in SaveGroup find it; viewgroup and groups are created without
                        // a namespace to match the unprefixed query.
                        viewGroupDataXmlNode = m_docViewGroupInfo.CreateElement("ViewGroupDataXml", ((ISoapHandler)m_parentAdapter).GetServerNS());
                        m_nodeVGData.AppendChild(viewGroupDataXmlNode);
                    }

                    if (viewGroupNode == null)
                    {
                        viewGroupNode = m_docViewGroupInfo.CreateElement("viewgroup");
                        viewGroupDataXmlNode.AppendChild(viewGroupNode);
                    }
                    if (groupsNode == null)
                    {
                        groupsNode = m_docViewGroupInfo.CreateElement("groups");
                        viewGroupNode.AppendChild(groupsNode);
                    }
                }
                // Lets parse the document of the layouts
                ParseViewGroup(this, viewGroupNode, nsManager);
                // Subscribing only after parsing and adding default nodes keeps the load itself
                // from marking the group as changed.
                m_docViewGroupInfo.NodeChanged += m_docViewGroupInfo_Changed;
                m_docViewGroupInfo.NodeInserted += m_docViewGroupInfo_Changed;
                m_docViewGroupInfo.NodeRemoved += m_docViewGroupInfo_Changed;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shared handler for change, insert and remove events on the data document.
        /// </summary>
        void m_docViewGroupInfo_Changed(object sender, XmlNodeChangedEventArgs e)
        {
            m_bChanged = true;
        }

        /// <summary>
        /// Parse the xmldocument we got the GetViewGroup
        /// </summary>
        /// <param name="parentGroup">If independent this is null</param>
        /// <param name="groupNode">The view group data node</param>
        /// <param name="nsManager">Namespace manager</param>
        private void ParseViewGroup(NetDVMSLayoutGroup parentGroup, System.Xml.XmlNode groupNode, System.Xml.XmlNamespaceManager nsManager)
        {
            // A null node (no viewgroup element) leaves the group with no children, layouts or
            // groups node.
            if (groupNode == null)
                return;

            // Child groups
            m_childGroupNode = groupNode.SelectSingleNode("groups");
            // Each child group copies its identity from the element's displayname, id and shortcut
            // attributes; a missing attribute throws a NullReferenceException, which GetGroupInfo
            // catches, stopping the parse.
            foreach (System.Xml.XmlNode child in groupNode.SelectNodes("./groups/group", nsManager))
            {
                NetDVMSLayoutGroup pg = new NetDVMSLayoutGroup();
                pg.m_parentAdapter = m_parentAdapter;
                pg.m_parentGroup = this;
                // parentGroup is the group whose XML is being parsed (this for a top-level call,
                // pg for recursion), so read-only passes down from the top-level group to every
                // descendant.
                pg.m_bReadOnly = parentGroup.m_bReadOnly;
                pg.m_strDisplayName = child.Attributes["displayname"].Value;
                pg.m_strGuid = child.Attributes["id"].Value;
                pg.m_viewGroupNode = child;
                pg.m_strShortCut = child.Attributes["shortcut"].Value;
                // Recurses with the child as its own parent so its subgroups and views are parsed
                // the same way.
                pg.ParseViewGroup(pg, child, nsManager);
                m_childGroups.Add(pg.m_strGuid, pg);
            }
            foreach (System.Xml.XmlNode child in groupNode.SelectNodes("./views/view", nsManager))
            {
                NetDVMSLayout pg = new NetDVMSLayout();
                pg.m_bReadOnly = parentGroup.m_bReadOnly;
                pg.m_parentAdapter = m_parentAdapter;
                pg.m_parentGroup = this;
                // Layouts whose Parse fails are left out.
                if (pg.Parse(child, nsManager, this, m_parentAdapter))
                    m_layouts.Add(pg.GetID(), pg);
            }
        }

        private void SaveGroup()
        {
            // The version's text node is edited in place; this fires NodeChanged and sets
            // m_bChanged, which the next lines clear.
            System.Xml.XmlNode version = m_dataVersionNode.ChildNodes[0];
            // Example: a stored version of 7 becomes 8 in both the field and the XML before
            // sending; the increment happens even if the send later fails.
            version.Value = (++m_iDataVersion).ToString();
            // Raising the version marks the document as changed; the whole document goes out now,
            // so only a failed send below flags the group again.
            m_bChanged = false;
            // The request is built by hand as a full SOAP envelope with the token and group id,
            // then posted raw.
            System.Xml.XmlDocument docxml = new System.Xml.XmlDocument();
            docxml.AppendChild(docxml.CreateXmlDeclaration("1.0", "utf-8", "no"));

            System.Xml.XmlElement soapEnvelopeElement = docxml.CreateElement("soap:Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelopeElement.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
            soapEnvelopeElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            docxml.AppendChild(soapEnvelopeElement);

            System.Xml.XmlElement soapBodyElement = docxml.CreateElement("soap:Body", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelopeElement.AppendChild(soapBodyElement);

            System.Xml.XmlElement setViewGroupDataElement = docxml.CreateElement("SetViewGroupData", ((ISoapHandler)m_parentAdapter).GetServerNS());
            soapBodyElement.AppendChild(setViewGroupDataElement);

            System.Xml.XmlElement tokenElement = docxml.CreateElement("token", ((ISoapHandler)m_parentAdapter).GetServerNS());
            tokenElement.AppendChild(docxml.CreateTextNode(((ISoapHandler)m_parentAdapter).GetTokenString()));
            setViewGroupDataElement.AppendChild(tokenElement);

            System.Xml.XmlElement viewGroupIdElement = docxml.CreateElement("viewGroupId", ((ISoapHandler)m_parentAdapter).GetServerNS());
            viewGroupIdElement.AppendChild(docxml.CreateTextNode(m_strGuid));
            setViewGroupDataElement.AppendChild(viewGroupIdElement);

            System.Xml.XmlElement viewGroupdataElement = docxml.CreateElement("viewGroupdata", ((ISoapHandler)m_parentAdapter).GetServerNS());
            setViewGroupDataElement.AppendChild(viewGroupdataElement);

            // ImportNode copies the DataVersion, XmlVersion and ViewGroupDataXml elements into the
            // new request document, leaving the originals in place.
            viewGroupdataElement.AppendChild(docxml.ImportNode(m_nodeVGData.SelectSingleNode("server:DataVersion", m_nsManager), true));
            viewGroupdataElement.AppendChild(docxml.ImportNode(m_nodeVGData.SelectSingleNode("server:XmlVersion", m_nsManager), true));
            if (m_nodeVGData.SelectSingleNode("server:ViewGroupDataXml", m_nsManager) != null)
            {
                viewGroupdataElement.AppendChild(docxml.ImportNode(m_nodeVGData.SelectSingleNode("server:ViewGroupDataXml", m_nsManager), true));
                // Only a null response counts as failure and flags the group again; any returned
                // text counts as success.
                string strresponse = ((ISoapHandler)m_parentAdapter).PostRawSoapRequest("SetViewGroupData", docxml.InnerXml, TimeSpan.FromSeconds(10));
                if (strresponse == null)
                    m_bChanged = true;
            }
            else
                m_bChanged = true;
        }

        public void Save()
        {
            m_bChanged = false;
            // Every top-level child is sent, changed or not, so each Save raises every child's
            // version by one.
            foreach (NetDVMSLayoutGroup child in m_childGroups.Values)
            {
                // Changes will be saved in all child groups
                child.SaveGroup();
            }

            // A child whose send failed is still flagged, and then the whole tree stays flagged.
            if (!Changed)
                Changed = false;
        }
       
        /// <summary>
        /// Create a new layout
        /// </summary>
        /// <param name="desc">the visual behavour</param>
        /// <param name="strName">The name</param>
        /// <returns>The new layout</returns>
        public Ocularis.Layout AddLayout(Ocularis.LayoutDescription desc, string strName)
        {
            // NetDVMSLayout.Create builds the layout and its XML node, which is then added under
            // this group's "views" element, so the group's node must have one.
            NetDVMSLayout pg = new NetDVMSLayout();
            pg.Create(m_parentAdapter, this, desc, strName);
            m_layouts.Add(pg.GetID(), pg);
            m_viewGroupNode.SelectSingleNode("views").AppendChild(pg.m_viewNode);

            return pg;
        }

        public override string ToString()
        {
            return GetDisplayName();
        }

        #endregion // Implementation of ILayoutGroup

    }
}
