/*
 * Start action whose constructor sets the timeout to 0, which already equals the base default.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsStartAction.
    /// </summary>
    [Serializable]
    public class VsStartAction : VsAction
    {

        #region Construktors and Destructors
        public VsStartAction()
        {
            Timeout = 0;
        }
        #endregion

    }
}
