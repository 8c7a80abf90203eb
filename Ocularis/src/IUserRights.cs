/*
 * Read-only view of a user's rights and IDs, plus two settable client flags and a privilege lookup
 * by name.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IUserRights
    {
        bool ViewBrowse { get; }

        bool ViewLive { get; }
        
        bool ViewSetup { get; }

        int UserID { get; }

        int GroupID { get; }

        bool CanMinimizeClient { get; set; }

        bool CanLogOffClient { get; set; }

        /// <summary>
        /// This member is hidden from COM, so COM callers query privileges by name through
        /// GetPrivilege.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        Dictionary<string, bool> Privileges {
            get; 
        }

        bool GetPrivilege(string sRight);
    }
}
