/*
 * Action for network failures. Its constructor sets it to disabled with zero timeout, the same
 * values the base fields already default to.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsNetworkFailureAction.
    /// </summary>
    [Serializable]
    public class VsNetworkFailureAction : VsAction
    {

        #region Construktors and Destructors
        public VsNetworkFailureAction()
        {
            Enabled = false;
            Timeout = 0;
        }
        #endregion

    }
}
