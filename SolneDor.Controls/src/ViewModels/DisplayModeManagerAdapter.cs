using System;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// Forwards both members to the delegates passed in and holds no state of its own, so each read
    /// of CurrentDisplayMode calls the getter again.
    /// </summary>
    public class DisplayModeManagerAdapter : IDisplayModeManager
    {
        private readonly Func<DisplayMode> _getDisplayMode;
        private readonly Func<DisplayMode, bool> _trySetDisplayMode;

        /// <summary>
        /// Adapter to use a DisplayManager with delegate functions. 
        /// Application Viewmodel cannot be involved when using as AssembyReference and cannot be refactored easily into a IViewmodel.
        /// </summary>
        /// <param name="getDisplayMode"></param>
        /// <param name="trySetDisplayMode"></param>
        public DisplayModeManagerAdapter(Func<DisplayMode> getDisplayMode, Func<DisplayMode, bool> trySetDisplayMode)
        {
            _getDisplayMode = getDisplayMode;
            _trySetDisplayMode = trySetDisplayMode;
        }

        public DisplayMode CurrentDisplayMode => _getDisplayMode.Invoke();

        /// <summary>
        /// The delegate decides whether the change is accepted, and its result is returned
        /// unchanged.
        /// </summary>
        public bool TrySetDisplayMode(DisplayMode newMode)
        {
            return _trySetDisplayMode.Invoke(newMode);
        }
    }
}
