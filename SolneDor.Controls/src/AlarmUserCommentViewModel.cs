/*
 * Backs a dialog that collects a name and a comment for a camera alarm, with OK and Cancel
 * commands that forward to callbacks set by the caller. Editing Name or Comment makes WPF re-query
 * whether OK may run, and OK is enabled only while Name is non-empty. The window position is read
 * from the manual-alarm location in configuration at construction, and the store hooks called by
 * the base class write it back there.
 */
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    public class AlarmUserCommentViewModel : WindowPositioningViewModel
    {
        public static readonly DependencyProperty CameraNameProperty =
             DependencyProperty.Register("CameraName", typeof(string), typeof(AlarmUserCommentViewModel),
                new UIPropertyMetadata(string.Empty, null));

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof (string), typeof (AlarmUserCommentViewModel),
                                        new UIPropertyMetadata(string.Empty, OnChange));

        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register("Comment", typeof (string), typeof (AlarmUserCommentViewModel),
                                        new UIPropertyMetadata(string.Empty, OnChange));

        public string CameraName
        {
            get { return (string)GetValue(CameraNameProperty); }
            set { SetValue(CameraNameProperty, value); }
        }

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string Comment
        {
            get { return (string) GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        /// <summary>
        /// WPF calls this for changes to Name and Comment. It re-raises CanExecuteChanged so that a
        /// button bound to OKCommand re-evaluates OKCanExecute.
        /// </summary>
        private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = source as AlarmUserCommentViewModel;
            viewModel.OnChange();
        }

        private void OnChange()
        {
            OKCommand.FireCanExecuteChanged();
        }

        public RelayCommand OKCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public System.Action OKCallback;
        public System.Action CancelCallback;

        public AlarmUserCommentViewModel(string cameraName)
            : base()
        {
            WindowPositionTop = ConfigurationManager.Conf.ManualAlarmWindowLocation.Top;
            WindowPositionLeft = ConfigurationManager.Conf.ManualAlarmWindowLocation.Left;
            this.CameraName = cameraName;
            // Name and Comment are set before OKCommand exists. Assigning string.Empty equals the
            // registered default, so no change callback fires and OnChange is not reached while
            // OKCommand is still null.
            this.Name = string.Empty;
            this.Comment = string.Empty;
            OKCommand = new RelayCommand(OK, OKCanExecute);
            CancelCommand = new RelayCommand(Cancel);
        }

        private void OK(object state)
        {
            if( OKCallback != null )
                OKCallback();
        }

        /// <summary>
        /// Only Name controls OK. A null or empty Name disables it, but a Name of a single space
        /// enables it, because no trimming is done here. Comment may stay empty.
        /// </summary>
        private bool OKCanExecute(object state)
        {
            return (this.Name != null) && 
                   (!this.Name.Equals(string.Empty));
        }

        private void Cancel(object state)
        {
            if( CancelCallback != null )
                CancelCallback();
        }

        protected override void StoreNewWindowPositionTop()
        {
            // The cast drops any fraction, so a top of 120.7 is stored as 120.
            ConfigurationManager.Conf.ManualAlarmWindowLocation.Top = (int)WindowPositionTop;
        }

        protected override void StoreNewWindowPositionLeft()
        {
            ConfigurationManager.Conf.ManualAlarmWindowLocation.Left = (int)WindowPositionLeft;
        }
    }
}
