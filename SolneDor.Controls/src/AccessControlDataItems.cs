using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SolneDor.Base;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    #region Class AccessControlWorkgroup

    /// <summary>
    /// An access control workgroup contains people who are allowed to use
    /// certain devices of an access control system. The selected type (ID)
    /// determines with which of the affected access control systems this
    /// workgroup must be synchronized.
    /// </summary>
    public class AccessControlWorkgroup : AccessControlGroup
    {
        #region Life Time Management

        /// <summary>Constructor</summary>
        public AccessControlWorkgroup()
            :
            base()
        {
        }

        #endregion
    }

    #endregion

    #region Class AccessControlTokenProfile

    /// <summary>
    /// An access control token profile contains all organizations who are allowed to use
    /// cards. The selected type (ID) determines with which of the affected access control systems this
    /// profile must be synchronized.
    /// </summary>
    public class AccessControlTokenProfile : AccessControlGroup
    {
        #region Life Time Management

        /// <summary>Constructor</summary>
        public AccessControlTokenProfile()
            :
            base()
        {
        }

        #endregion
    }

    #endregion
}
