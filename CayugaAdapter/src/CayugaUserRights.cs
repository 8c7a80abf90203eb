/*
 * Answers user-rights queries with mostly fixed values. Log-off, minimize, browse, live view and
 * every named privilege are granted, while the user ID comes from the parent adapter and setup
 * access comes from a field that other code sets.
 */
using System.Collections.Generic;
using Ocularis;

namespace CayugaAdapter
{
    class CayugaUserRights : IUserRights
    {
        internal CayugaAdapter _parent;
        internal bool _bViewSetup;

        #region IUserRights
        public bool CanLogOffClient
        {
            get
            {
                return true;
            }
            // Assignments are accepted but discarded, so the getter keeps returning true.
            set
            {
            }
        }

        public bool CanMinimizeClient
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public bool GetPrivilege(string sRight)
        {
            return true;
        }

        public int GroupID
        {
            get
            {
                return 0;
            }
        }

        public Dictionary<string, bool> Privileges
        {
            get
            {
                // A new empty dictionary is built on each call, so changes made to it are not
                // kept.
                return new Dictionary<string, bool>();
            }
        }

        public int UserID
        {
            get
            {
                return _parent.UserID;
            }
        }

        public bool ViewBrowse
        {
            get
            {
                return true;
            }
        }

        public bool ViewLive
        {
            get
            {
                return true;
            }
        }

        public bool ViewSetup
        {
            get
            {
                return _bViewSetup;
            }
        }
        #endregion
    }
}
