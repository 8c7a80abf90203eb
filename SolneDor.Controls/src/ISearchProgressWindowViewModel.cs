using System;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.TextResources;

using SolneDor.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// Bindable state for a search progress window. Its dependency properties may only be set on
    /// the thread that created it; the Update methods move there themselves.
    /// </summary>
    public class ISearchProgressWindowViewModel : DependencyObject
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(""));
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty NumberOfFramesToProgressProperty = DependencyProperty.Register("NumberOfFramesToProgress", typeof(int), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(0));
        public int NumberOfFramesToProgress
        {
            get { return (int)GetValue(NumberOfFramesToProgressProperty); }
            set { SetValue(NumberOfFramesToProgressProperty, value); }
        }

        public static readonly DependencyProperty NumberOfFramesProgressedProperty = DependencyProperty.Register("NumberOfFramesProgressed", typeof(int), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(0));
        public int NumberOfFramesProgressed
        {
            get { return (int)GetValue(NumberOfFramesProgressedProperty); }
            set { SetValue(NumberOfFramesProgressedProperty, value); }
        }

        public static readonly DependencyProperty NumberOfFramesFoundProperty = DependencyProperty.Register("NumberOfFramesFound", typeof(int), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(0));
        public int NumberOfFramesFound
        {
            get { return (int)GetValue(NumberOfFramesFoundProperty); }
            set { SetValue(NumberOfFramesFoundProperty, value); }
        }

        public static readonly DependencyProperty FPSProperty = DependencyProperty.Register("FPS", typeof(int), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(0));
        public int FPS
        {
            get { return (int)GetValue(FPSProperty); }
            set { SetValue(FPSProperty, value); }
        }

        /// <summary>
        /// Holds the progress percentage copied from VaProgressInformation, not a state code.
        /// </summary>
        public static readonly DependencyProperty ProgressStateProperty = DependencyProperty.Register("ProgressState", typeof(int), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(0));
        public int ProgressState
        {
            get { return (int)GetValue(ProgressStateProperty); }
            set { SetValue(ProgressStateProperty, value); }
        }

        public static readonly DependencyProperty TimeLeftAsStringProperty = DependencyProperty.Register("TimeLeftAsString", typeof(string), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(""));
        public string TimeLeftAsString
        {
            get { return (string)GetValue(TimeLeftAsStringProperty); }
            set { SetValue(TimeLeftAsStringProperty, value); }
        }

        /// <summary>
        /// When true the view shows only an activity indicator instead of frame counts.
        /// </summary>
        public static readonly DependencyProperty ShowActivityBarOnlyProperty = DependencyProperty.Register("ShowActivityBarOnly", typeof(bool), typeof(ISearchProgressWindowViewModel), new UIPropertyMetadata(false));
        public bool ShowActivityBarOnly
        {
            get { return (bool)GetValue(ShowActivityBarOnlyProperty); }
            set { SetValue(ShowActivityBarOnlyProperty, value); }
        }

        /// <summary>
        /// Stays null until Init runs, and the property raises no change notification, so Init must
        /// be called before the view binds to it.
        /// </summary>
        public ICommand CancelCommand { get; protected set; }

        bool _cancelledProperty = false;
        public bool Cancelled { get { return _cancelledProperty; } set { _cancelledProperty = value; } }

        private Action _cancelDelegate = null;
        private string _minuteShortcut = Resource1.Common_Shortcut_Minute;
        private string _secondsShortcut = Resource1.Common_Shortcut_Second;

        public ISearchProgressWindowViewModel()
        {
            this.Caption = Resource1.ProgressBarCaption;
        }

        /// <summary>
        /// Call once before showing the window; with a null delegate, Cancel still sets Cancelled.
        /// </summary>
        public void Init(System.Action cancelDelegate, bool showActivityBarOnly = false)
        {
            this.ShowActivityBarOnly = showActivityBarOnly;

            _cancelDelegate = cancelDelegate;
            this.CancelCommand = new RelayCommand((param) => this.CancelCommandHandler());
        }

        public void CancelCommandHandler()
        {
            // The flag is set before the delegate runs, so a worker polling IsCancelled sees it
            // even if the delegate blocks or throws.
            this.Cancelled = true;
            if (_cancelDelegate != null)
            {
                _cancelDelegate();
            }
        }

        public void UpdateProgressState(VaProgressInformation value)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Invoke is synchronous: the calling worker thread waits until the UI thread has
                // applied the values.
                this.Dispatcher.Invoke(new Action<VaProgressInformation>(this.UpdateProgressState), value);
                return;
            }

            this.ProgressState = value.ProgressPercentage;
            this.NumberOfFramesFound = value.NumberOfEvents;
            // The source rate is in thousandths of a frame per second and integer division
            // truncates: 25500 becomes 25.
            this.FPS = value.MilliWorkingFramerate / 1000;
            this.NumberOfFramesToProgress = (int)value.NumberOfFramesToBeProcessed;
            this.NumberOfFramesProgressed = (int)value.NumberOfFramesProcessed;
        }

        public void UpdateTimeLeft(int minutes, int seconds)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<int, int>(this.UpdateTimeLeft), minutes, seconds);
                return;
            }

            // No zero padding: 3 minutes 7 seconds gives "3 <minute shortcut> 7 <second
            // shortcut>".
            this.TimeLeftAsString = string.Format("{0} {1} {2} {3}", minutes, _minuteShortcut, seconds, _secondsShortcut);
        }

        /// <summary>
        /// Polling alternative to the cancel delegate, for workers that check between frames.
        /// </summary>
        public bool IsCancelled()
        {
            return this.Cancelled;
        }
    }
}
