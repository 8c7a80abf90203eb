/*
 * Specialises the archive player view model for single-camera playback. Selected media source
 * changes go through the base class handling and are then announced on a public delegate field,
 * and the jog dial, shuttle and joystick button overrides have empty bodies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

using SolneDor.BusinessLogic;
using SolneDor.Base;
using MigraDocCore.DocumentObjectModel;

namespace SolneDor.Controls
{
    public class SingleArchivePlayerViewModel : ArchivePlayerViewModelImpl
    {
        #region Fields

        /// <summary>
        /// Raised after the base class has handled the change of selected media source.
        /// </summary>
        public EventHandler SelectedMediaSourceChanged;

        #endregion

        #region Construction
        public SingleArchivePlayerViewModel()
            : base()
        {
        }
        #endregion

        #region Public Methods
        protected override void OnSelectedMediaSourceChange(ArchiveMediaSourceViewModel oldValue, ArchiveMediaSourceViewModel newValue)
        {
            base.OnSelectedMediaSourceChange(oldValue, newValue);

            // The field is null until something subscribes, so raising it is skipped then; being a
            // plain public field, outside code can also overwrite or clear it.
            if (this.SelectedMediaSourceChanged != null)
            {
                this.SelectedMediaSourceChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Joystick input is ignored in single-camera playback.
        /// </summary>
        protected override void OnJogDial(long joystickId, long value)
        {
        }

        /// <summary>
        /// Shuttle input is dropped, as the jog dial is.
        /// </summary>
        protected override void OnShuttle(long joystickId, long value)
        {
        }

        protected override void OnJoystickButton(long joystickId, JoystickButtonAction jba)
        {
        }

        #endregion
    }
}
