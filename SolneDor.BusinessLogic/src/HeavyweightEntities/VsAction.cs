/*
 * Holds a reference to an action for a video server: whether it is enabled, which action and
 * service it points to, and a timeout. The subclasses only change the constructor defaults.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsAction.
    /// </summary>
    /// 
    [Serializable]
    public class VsAction
    {

        #region Members
        public bool Enabled;
        public long ActionID = -1;
        public long ServiceID = -1;
        public long Timeout;
        #endregion

        #region Constructors and Destructors

        public VsAction()
        {
        }

        #endregion

        #region Overrides
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var action = obj as VsAction;

            // Two actions are equal when all four fields match by value. A non-VsAction argument
            // yields null from the cast and so compares unequal.
            return action != null &&
                   Enabled == action.Enabled &&
                   ActionID == action.ActionID &&
                   ServiceID == action.ServiceID &&
                   Timeout == action.Timeout;
        }

        public override int GetHashCode()
        {
            // XORs the hashes of the same four fields that Equals compares, so equal actions
            // always get equal hash codes.
            return Enabled.GetHashCode() ^
                   ActionID.GetHashCode() ^
                   ServiceID.GetHashCode() ^
                   Timeout.GetHashCode();
        }
        #endregion
    }
}
