/*
 * Stop action whose constructor sets the timeout to 0, which already equals the base default.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsStopAction.
    /// </summary>
    [Serializable]
    public class VsStopAction : VsAction
    {

        #region Construktors and Destructors
        public VsStopAction()
        {
            Timeout = 0;
        }
        #endregion

    }
}
