/*
 * Adapts an Action to IChangeNotificationHandler, so that OnChanged just runs the delegate.
 * NullChangeNotificationHandler is the same adapter built with no delegate.
 */
using System;

namespace SolneDor.BusinessLogic.LightweightEntities
{
    public class DelegateChangeNotificationHandler : IChangeNotificationHandler
    {
        //---------------------------------------------------------------------- 
        #region private members
        readonly private Action _callback;
  
        #endregion

        //---------------------------------------------------------------------- 
        #region constructor
        public DelegateChangeNotificationHandler(Action callback)
        {
            _callback = callback;
        }
        #endregion

        //---------------------------------------------------------------------- 
        #region IChangeNotificationHandler Members

        public void OnChanged()
        {
            // A null callback is allowed, and OnChanged then does nothing.
            if (_callback != null)
            {
                _callback();
            }
        }
        #endregion
    }

    public class NullChangeNotificationHandler : DelegateChangeNotificationHandler
    {
        /// <summary>
        /// Passing null makes OnChanged a no-op.
        /// </summary>
        public NullChangeNotificationHandler() : base(null)
        {
        }
    }
}
