/*
 * View model for a dialog that collects a name and a comment for a camera. Its OK and Cancel
 * commands hand control back through the OkCallback and CancelCallback delegates that the owner
 * sets. The dialog position is read from the ManualAlarmWindowLocation configuration entry and
 * written back to it through the base class's store hooks.
 */
using System;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls.ViewModels
{
    public class AlarmUserCommentViewModel : WindowPositioningViewModel
    {
        /// <summary>
        /// Set by the owner before the dialog is shown; if left null, OK or Cancel does nothing.
        /// </summary>
        public Action OkCallback;
        public Action CancelCallback;

        private string _cameraName;
        public string CameraName
        {
            get { return _cameraName; }
            set { this.Set(ref _cameraName, value, false, "CameraName"); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set 
            { 
                // Set returns true only on an actual change, and only then is OK re-evaluated,
                // because its enablement depends on Name.
                if (this.Set(ref _name, value, false, "Name"))
                    this.OkCommand?.FireCanExecuteChanged();
            }
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set 
            { 
                if (this.Set(ref _comment, value, false, "Comment"))
                    this.OkCommand?.FireCanExecuteChanged();
            }
        }

        public RelayCommand OkCommand { get; }

        public RelayCommand CancelCommand { get; }

        public AlarmUserCommentViewModel(string cameraName)
        {
            // The commands are created before Name and Comment are assigned below, so those
            // setters can refresh OK's state.
            OkCommand = new RelayCommand(Ok, OkCanExecute);
            CancelCommand = new RelayCommand(Cancel);

            WindowPositionTop = ConfigurationManager.Conf.ManualAlarmWindowLocation.Top;
            WindowPositionLeft = ConfigurationManager.Conf.ManualAlarmWindowLocation.Left;

            CameraName = cameraName;
            Name = String.Empty;
            Comment = String.Empty;
        }

        void Ok(Object state)
        {
            OkCallback?.Invoke();
        }

        bool OkCanExecute(Object state)
        {
            // Any non-empty name enables OK, even one made only of spaces; Comment is not
            // required.
            return !String.IsNullOrEmpty(Name);
        }

        void Cancel(Object state)
        {
            CancelCallback?.Invoke();
        }

        protected override void StoreNewWindowPositionTop()
        {
            ConfigurationManager.Conf.ManualAlarmWindowLocation.Top = (int)WindowPositionTop;
        }

        protected override void StoreNewWindowPositionLeft()
        {
            ConfigurationManager.Conf.ManualAlarmWindowLocation.Left = (int)WindowPositionLeft;
        }
    }

}
