/*
 * Archive player view model for a single media source. Jog dial, shuttle and joystick button input
 * are ignored, play passes through only at speed 1 or -1, and the selected source is the first
 * visible one, or null when none is visible.
 */
using System;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class SingleArchivePlayerViewModel : ArchivePlayerViewModel
    {
        public SingleArchivePlayerViewModel(IDispatcherWrapper dispatcherWrapper, SolneDor.Controls.Archive.IArchiveController controller) 
            : base(dispatcherWrapper, controller, null, null)
        {
        }

        /// <summary>
        /// Lets base handling finish first, then notifies listeners of SelectedMediaSourceChanged.
        /// </summary>
        protected override void OnSelectedMediaSourceChange(IArchiveMediaSourceViewModel oldValue, IArchiveMediaSourceViewModel newValue)
        {
            base.OnSelectedMediaSourceChange(oldValue, newValue);
            SelectedMediaSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public EventHandler SelectedMediaSourceChanged;

        protected override void OnJogDial(long joystickId, long value)
        {
        }

        protected override void OnShuttle(long joystickId, long value)
        {
        }

        protected override void OnJoystickButton(long joystickId, SolneDor.Base.JoystickButtonAction jba)
        {
        }

        /// <summary>
        /// Play requests at any other speed are ignored.
        /// </summary>
        protected override void OnPlay()
        {
            if (Math.Abs(Controller.Speed) == 1)
            {
                base.OnPlay();
            }
        }

        protected override IArchiveMediaSourceViewModel GetSelectedMediaSource()
        {
            if (VisibleMediaSources.Count > 0)
            {
                return VisibleMediaSources[0];
            }
            return null;
        }
    }
}
