/*
 * Holds the bindable status of an export run as WPF dependency properties, which a window binds to
 * while a subclass does the actual work in StartExport and CancelExport. The setters of Message,
 * CameraLabel, Camera and the three flags move onto the object's Dispatcher with a blocking
 * Invoke, so a worker thread can report its progress directly. The flag getters do the same, so a
 * worker can also read them. A change of IsFinished or IsWaiting runs one static callback that
 * fires StatusChanged with the instance. CancelCommand routes the window's cancel action into the
 * subclass's CancelExport.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using SolneDor.Base;
using SolneDor.DataAccess.Viewmodels;

namespace SolneDor.Controls
{
    /// <summary>
    /// Viewobject für die Statusanzeige vo Exportvorgängen
    /// </summary>
    public abstract class ExportStatusViewModel : WindowPositioningViewModel
    {
        #region Properties
        public String Message
        {
            get
            {
                return (String)this.GetValue(MessageProperty);
            }
            set
            {
                // From a thread other than the one owning this object, the assignment runs again
                // through this same setter on the dispatcher thread. Invoke blocks until that has
                // happened, and the return stops a second SetValue on the wrong thread, which a
                // DependencyObject rejects with an exception.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Message = value;
                    }));
                    return;
                }
                this.SetValue(MessageProperty, value);
            }
        }
        public String CameraLabel
        {
            get
            {
                return (String)this.GetValue(CameraLabelProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        CameraLabel = value;
                    }));
                    return;
                }
                this.SetValue(CameraLabelProperty, value);
            }
        }
        public String Camera
        {
            get
            {
                return (String)this.GetValue(CameraProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Camera = value;
                    }));
                    return;
                }
                this.SetValue(CameraProperty, value);
            }
        }
        public String DataLabel
        {
            get
            {
                return (String)this.GetValue(DataLabelProperty);
            }
            set
            {
                // This setter has no dispatcher check, so DataLabel, Data, DurationLabel, Duration
                // and Progress must be set on the thread that owns this object, because SetValue
                // verifies access.
                this.SetValue(DataLabelProperty, value);
            }
        }
        public String Data
        {
            get
            {
                return (String)this.GetValue(DataProperty);
            }
            set
            {
                this.SetValue(DataProperty, value);
            }
        }
        public String DurationLabel
        {
            get
            {
                return (String)this.GetValue(DurationLabelProperty);
            }
            set
            {
                this.SetValue(DurationLabelProperty, value);
            }
        }
        public String Duration
        {
            get
            {
                return (String)this.GetValue(DurationProperty);
            }
            set
            {
                this.SetValue(DurationProperty, value);
            }
        }
        public bool IsFinished
        {
            get
            {
                if (!Dispatcher.CheckAccess())
                {
                    // The read is marshalled as well, so a worker thread polling the flag gets the
                    // current value instead of an access exception. Invoke<bool> returns the
                    // lambda's result synchronously.
                    return Dispatcher.Invoke<bool>(new Func<bool>(() =>
                    {
                        return IsFinished;
                    }));
                }
                return (bool)this.GetValue(IsFinishedProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        IsFinished = value;
                    }));
                    return;
                }
                this.SetValue(IsFinishedProperty, value);
            }
        }
        public bool IsError
        {
            get
            {
                if (!Dispatcher.CheckAccess())
                {
                    return Dispatcher.Invoke<bool>(new Func<bool>(() =>
                    {
                        return IsError;
                    }));
                }
                return (bool)this.GetValue(IsErrorProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        IsError = value;
                    }));
                    return;
                }
                this.SetValue(IsErrorProperty, value);
            }
        }
        public bool IsWaiting
        {
            get
            {
                if (!Dispatcher.CheckAccess())
                {
                    return Dispatcher.Invoke<bool>(new Func<bool>(() =>
                    {
                        return IsWaiting;
                    }));
                }
                return (bool)this.GetValue(IsWaitingProperty);
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        IsWaiting = value;
                    }));
                    return;
                }
                this.SetValue(IsWaitingProperty, value);
            }
        }
        public Double Progress
        {
            get
            {
                return (Double)this.GetValue(ProgressProperty);
            }
            set
            {
                this.SetValue(ProgressProperty, value);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Export abbrechen
        /// </summary>
        public ICommand CancelCommand
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Raised with the instance itself whenever IsFinished or IsWaiting changes value. It runs
        /// on the dispatcher thread, because the property callback runs there.
        /// </summary>
        public event Action<ExportStatusViewModel> StatusChanged;

        public ExportStatusViewModel()
            : base()
        {
            // The command parameter is ignored, and each execution calls the subclass's
            // CancelExport.
            CancelCommand = new RelayCommand((obj) => { CancelExport(); });
        }

        /// <summary>
        /// This change callback is registered for both IsWaiting and IsFinished. WPF calls it only
        /// when the stored value really changes, so setting IsFinished to true twice raises
        /// StatusChanged once.
        /// </summary>
        private static void OnIsFinishedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as ExportStatusViewModel).RaiseStatusChanged();
        }

        public void RaiseStatusChanged()
        {
            // Without the null check, raising the event with no handler attached would throw a
            // NullReferenceException. Because the method is public, other code can also announce a
            // status change.
            if (StatusChanged != null)
            {
                StatusChanged(this);
            }
        }

        public abstract void StartExport();
        public abstract void CancelExport();

        #region DP
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(String), typeof(ExportStatusViewModel));
        public static readonly DependencyProperty CameraLabelProperty = DependencyProperty.Register("CameraLabel", typeof(String), typeof(ExportStatusViewModel));
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register("Camera", typeof(String), typeof(ExportStatusViewModel));
        public static readonly DependencyProperty DataLabelProperty = DependencyProperty.Register("DataLabel", typeof(String), typeof(ExportStatusViewModel));
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(String), typeof(ExportStatusViewModel));
        public static readonly DependencyProperty DurationLabelProperty = DependencyProperty.Register("DurationLabel", typeof(String), typeof(ExportStatusViewModel));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(String), typeof(ExportStatusViewModel));
        /// <summary>
        /// Progress is registered without metadata, so it defaults to 0.0 and has no range check.
        /// The bool flags default to false.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(Double), typeof(ExportStatusViewModel));
        /// <summary>
        /// IsWaiting reuses the IsFinished callback, so both flags feed StatusChanged. IsError is
        /// registered without a callback and raises nothing when it changes.
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty = DependencyProperty.Register("IsWaiting", typeof(bool), typeof(ExportStatusViewModel), new PropertyMetadata(OnIsFinishedPropertyChanged));
        public static readonly DependencyProperty IsFinishedProperty = DependencyProperty.Register("IsFinished", typeof(bool), typeof(ExportStatusViewModel), new PropertyMetadata(OnIsFinishedPropertyChanged));
        public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register("IsError", typeof(bool), typeof(ExportStatusViewModel));
        #endregion
    }
}
