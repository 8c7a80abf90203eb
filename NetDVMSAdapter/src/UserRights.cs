/*
 * Holds the user's three view rights, browse, live and setup. It builds them from an XML node or
 * as a default that grants only live viewing. The constructor is private, so instances come only
 * from Parse or CreateRestrictive, and the flags never change afterwards. The ids are fixed at -1
 * and the privilege members return fixed values.
 */
using Ocularis;
using System;
using System.Xml;
using System.Collections.Generic;

namespace NetDVMSAdapter
{
    public class UserRights : Ocularis.IUserRights
    {
        private bool m_viewBrowse = false;
        private bool m_viewLive = false;
        private bool m_viewSetup = false;

        private UserRights()
		{
		}

        public static UserRights Parse(XmlNode node) {
            UserRights userRights = new UserRights();
            // The match is ordinal and ignores case, so "YES" or "Yes" grant the right. Any other
            // text leaves it false. A missing child element throws out of Parse, since nothing
            // catches it.
            if (String.Compare(node.SelectSingleNode("viewbrowse").InnerText, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                userRights.m_viewBrowse = true;
            if (String.Compare(node.SelectSingleNode("viewlive").InnerText, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                userRights.m_viewLive = true;
            if (String.Compare(node.SelectSingleNode("viewsetup").InnerText, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                userRights.m_viewSetup = true;
            
            return userRights;
        }

        /// <summary>
        /// Only live viewing is set; browse and setup stay false.
        /// </summary>
        public static UserRights CreateRestrictive() {
            UserRights userRights = new UserRights();
            userRights.m_viewLive = true;
            return userRights;
        }

        public bool ViewBrowse {
            get { return m_viewBrowse; }
        }

        public bool ViewLive
        {
            get { return m_viewLive; }
        }

        public bool ViewSetup
        {
            get { return m_viewSetup; }
        }

        public int UserID
        {
            // The user id is always -1, and so is GroupID.
            get { return -1; }
        }

        public int GroupID
        {
            get { return -1; }
        }

        public Boolean CanMinimizeClient
        {
            get { return true; }
            // The value is discarded, so the getter keeps returning true.
            set { }
        }

        public Boolean CanLogOffClient
        {
            get { return true; }
            set { }
        }

        public Dictionary<string, bool> Privileges
        {
            // A new empty dictionary is built on each read, so entries added to it are never kept.
            get { return new Dictionary<string, bool>(); }
        }

        public bool GetPrivilege(string sRight)
        {
            return true;
        }
    }
}
