using System;
using System.Windows.Input;
using Lanratra.Export.Advanced.Contract.Export;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Export
{
    /// <summary>
    /// Defines the basic properties of an export status.
    /// </summary>
    public abstract class ExportStatusViewModel : WindowPositioningViewModel
    {
        protected const float PROGRESS = 25;
        protected const int MIN = 0;
        protected const int MAX = 100;

        #region Properties/Attributes/Commands

        private string _message;
        /// <summary>
        /// Label that summarizes the export status.
        /// </summary>
        public string Message
        {
            get => _message;
            set => Set(ref _message,value);
        }

        private string _cameraLabel;
        /// <summary>
        /// Cameralabel that will be shown.
        /// </summary>
        public string CameraLabel
        {
            get => _cameraLabel;
            set => Set(ref _cameraLabel, value);
        }

        private string _camera;
        /// <summary>
        /// Cameraname that will be shown.
        /// </summary>
        public string Camera
        {
            get => _camera;
            set => Set(ref _camera, value);
        }

        private string _dataLabel;
        /// <summary>
        /// Datalabel that will be shown.
        /// </summary>
        public string DataLabel
        {
            get => _dataLabel;
            set => Set(ref _dataLabel, value);
        }

        private string _data;
        /// <summary>
        /// Exportdata that will be shown.
        /// </summary>
        public string Data
        {
            get => _data;
            set => Set(ref _data, value);
        }

        private string _durationLabel;
        /// <summary>
        /// Durationlabel that will be shown.
        /// </summary>
        public string DurationLabel
        {
            get => _durationLabel;
            set => Set(ref _durationLabel, value);
        }

        private string _duration;
        /// <summary>
        /// Durationdata that will be shown.
        /// </summary>
        public string Duration
        {
            get => _duration;
            set => Set(ref _duration, value);
        }

        private bool _isFinished;
        /// <summary>
        /// determines if the export was finished.
        /// </summary>
        public bool IsFinished
        {
            get => _isFinished;
            set 
            {
                // Set returns true only when the value really changed, so repeated assignments of
                // the same state raise no StatusChanged.
                if(Set(ref _isFinished, value))
                    RaiseStatusChanged();
            }
        }

        private bool _isError;
        /// <summary>
        /// determines if the export was failed.
        /// </summary>
        public bool IsError
        {
            get => _isError;
            // Unlike IsFinished and IsWaiting, changing IsError does not raise StatusChanged;
            // listeners only learn of it through property change notification.
            set => Set(ref _isError, value);
        }

        private bool _isWaiting;
        /// <summary>
        /// determines if the export is waiting.
        /// </summary>
        public bool IsWaiting
        {
            get => _isWaiting;
            set
            {
                // Waiting shares the StatusChanged path with finishing, so a listener must read
                // both flags to tell which state changed.
                if(Set(ref _isWaiting, value))
                    RaiseStatusChanged();
            }
        }

        private double _progress;
        /// <summary>
        /// Export progress in percent.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set => Set(ref _progress, value);
        }

        /// <summary>
        /// Cancels an export.
        /// </summary>
        public ICommand CancelCommand { get; }
        #endregion

        #region Constructor

        public ExportStatusViewModel()
        {
            // The command parameter is ignored; every execution calls CancelExport, so the
            // subclass must tolerate cancel being requested at any time.
            CancelCommand = new RelayCommand((obj) => CancelExport());
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Responsible for starting an export.
        /// </summary>
        public abstract void StartExport();

        /// <summary>
        /// Responsible for cancelling an export.
        /// </summary>
        public abstract void CancelExport();

        /// <summary>
        /// Checks that the progressvalue between 0-100.
        /// </summary>
        /// <param name="progressValue">Current progressvalue.</param>
        protected int CheckProgressValue(int progressValue)
        {
            // Clamps to the range MIN to MAX, so -5 becomes 0 and 130 becomes 100; values already
            // inside are returned unchanged.
            if (progressValue < MIN)
                progressValue = MIN;
            if(progressValue > MAX)
                progressValue = MAX;

            return progressValue;
        }

        /// <summary>
        /// Event that notifies another ViewModel about status changes.
        /// </summary>
        public event Action<ExportStatusViewModel> StatusChanged;

        /// <summary>
        /// Public so that other code can force a notification even when no flag changed; handlers
        /// receive this instance.
        /// </summary>
        public void RaiseStatusChanged()
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            StatusChanged?.Invoke(this);
        }
        #endregion
    }
}
