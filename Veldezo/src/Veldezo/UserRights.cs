/*
 * Holds a user's three SmartClient view permissions, which are read from an XML rights node by
 * Parse or fixed by CreateRestrictive, since the private constructor blocks direct creation. The
 * flags can't change after creation, and the IUserRights members read them. User and group IDs,
 * the minimize and log-off rights and named privileges return fixed values.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Ocularis;

namespace Veldezo
{
    //Implementation of IUserRights
    public class UserRights : IUserRights
    {
        /// <summary>
        /// Each of the three flags starts false and is set only inside Parse or CreateRestrictive.
        /// </summary>
        private bool m_viewBrowse = false; //SmartClient Browse permission
        private bool m_viewLive = false; //SmartClient Live Permission
        private bool m_viewSetup = false; //SmartClient Setup

        //use one of the create methods instead
        private UserRights()
        {
        }

        public static UserRights Parse(XmlNode node, XmlNamespaceManager ns)
        {
            UserRights ur = new UserRights();
            
            
            // The text is compared case-insensitively to "true", so "TRUE" grants the right, while
            // "1" or "yes" leaves it false.
            if(string.Compare(node.SelectSingleNode("server:SmartClientLive", ns).InnerText,"true",StringComparison.OrdinalIgnoreCase)==0)
            {
                ur.m_viewLive=true;
            }
            if(string.Compare(node.SelectSingleNode("server:SmartClientBrowse", ns).InnerText,"true",StringComparison.OrdinalIgnoreCase)==0)
            {
                ur.m_viewBrowse=true;
            }
            if(string.Compare(node.SelectSingleNode("server:SmartClientSetup", ns).InnerText,"true",StringComparison.OrdinalIgnoreCase)==0)
            {
                ur.m_viewSetup=true;
            }

            return ur;
        }

        public static UserRights CreateRestrictive()
        {
            UserRights ur = new UserRights();
            ur.m_viewBrowse = false;
            ur.m_viewLive = true;
            ur.m_viewSetup = false;

            return ur;
        }

        #region IUserRights Members

        public bool ViewBrowse 
        {
            get 
            {
                return this.m_viewBrowse;
            }
        }

        public bool ViewLive 
        {
            get 
            {
                return this.m_viewLive;
            }
        }

        public bool ViewSetup 
        {
            get 
            {
                return this.m_viewSetup;
            }
        }

        public int UserID
        {
            get 
            {
                // -1 is returned for every instance, since no user ID is read from the rights
                // node.
                return -1;
            }
        }

        public int GroupID
        {
            get 
            {
                return -1;
            }
        }

        //Defines if the user is allowed to minimize the client            
        public bool CanMinimizeClient
        {
            get 
            {
                return true;
            }
            // The assigned value is discarded, so the getter keeps returning true.
            set
            {
                //not implemented
            }
        }

        //Defines if the user is allowed to log off
        public bool CanLogOffClient
        {
            get 
            {
                return true;
            }
            set
            {
                //not implemented
            }
        }

        //Collection of user defined privileges
        public Dictionary<string, bool> Privileges
        {
            get 
            {
                // A new empty dictionary is built on each read, so entries a caller adds are not
                // kept.
                return new Dictionary<string,bool>();
            }
        }

        /// <summary>
        /// Returns true for any name, null included, since sRight is never read.
        /// </summary>
        public bool GetPrivilege(string sRight)
        {
            return true; //privilege based security model is not supported
        }
               
        #endregion
    }
}
