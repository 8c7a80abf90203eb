using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Ocularis;
using VAPIXDriver;

namespace ACCAdapter
{
    /// <summary>
    /// ocularis interface for user rights (allowing us to select? options without showing all options)
    /// </summary>
    [ComVisible(true)]
    public class ACCUserRights : IUserRights
    {
        /// <summary>
        /// Fixed rights: live and browse allowed, setup denied, user and group zero for everyone.
        /// </summary>
        public bool ViewBrowse
        {
            get { return true; }
        }

        public bool ViewLive
        {
            get { return true; }
        }

        public bool ViewSetup
        {
            get { return false; }
        }

        public int UserID
        {
            get { return 0; }
        }

        public int GroupID
        {
            get { return 0; }
        }

        public bool CanMinimizeClient
        {
            get
            {
                return true;
            }
            set
            {
                // Rights are read only; setting either flag throws.
                throw new NotSupportedException();
            }
        }
        public bool CanLogOffClient
        {
            get
            {
                return true;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public Dictionary<string, bool> Privileges
        {
            get
            {
                // Returns a new empty dictionary each call, so changes to it are lost.
                return new Dictionary<string, bool>();
            }
        }

        /// <summary>
        /// getter to see if a privelege is active
        /// </summary>
        /// <param name="sRight">name of the privelege you need to test for</param>
        /// <returns>hard coded to true</returns>
        public bool GetPrivilege(string sRight)
        {
            // Every privilege request is traced and granted whatever the name.
            Trace.WriteLine("Asking for " + sRight);

            return true;
        }
    }
}
