/*
 * Action used on inactivity. Unlike the base, its timeout starts at 60000 instead of 0; all other
 * fields keep the base defaults.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsInactivityAction.
    /// </summary>
    [Serializable]
    public class VsInactivityAction : VsAction
    {

        #region Construktors and Destructors
        public VsInactivityAction()
        {
            Timeout = 60000;
        }
        #endregion

    }
}
