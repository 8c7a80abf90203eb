/*
 * Shows two grid rows whose sizes cycle through three stages on each click of the minimize icon,
 * and saves the stage in the shared configuration so a new instance opens the same way. Stage 0
 * shows both rows at equal star height, stage 1 collapses the first row, and stage 2 collapses
 * both. The arrow image switches between down and up to match. Camera list clicks are passed on
 * when the DataContext is an LprModeResultDetailsViewModel.
 */
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels.LPR;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls.LPR.BU
{
    /// <summary>
    /// Interaction logic for LPRModeControllContent.xaml
    /// </summary>
    public partial class LPRModeControllContent : UserControl
    {
        /// <summary>
        /// Current stage, 0, 1 or 2, kept in step with
        /// ConfigurationManager.Conf.LPRModeControlContentState.
        /// </summary>
        private int _minimizeStage;

        public LPRModeControllContent()
        {
            InitializeComponent();
            // The arrow images come from the client's image resources.
            Resources.AddStyleResources();
            // Restores the saved stage. A value other than 0, 1 or 2 matches no branch, so the
            // rows keep their XAML sizes, and a click then only writes that same value back.
            _minimizeStage = ConfigurationManager.Conf.LPRModeControlContentState;
            if (_minimizeStage == 0)
            {
                ExpandImage.Source = (BitmapImage)FindResource("ArrowDownImage");
                FirstRow.MinHeight = 100;
                FirstRow.Height = new GridLength(1, GridUnitType.Star);
                SecondRow.MinHeight = 100;
                SecondRow.Height = new GridLength(1, GridUnitType.Star);
                return;
            }

            // Stage 1 does not set ExpandImage, so it shows whatever the XAML assigns.
            if (_minimizeStage == 1)
            {
                FirstRow.MinHeight = 0;
                FirstRow.Height = new GridLength(0);
                return;
            }

            if (_minimizeStage == 2)
            {
                FirstRow.MinHeight = 0;
                FirstRow.Height = new GridLength(0);
                ExpandImage.Source = (BitmapImage)FindResource("ArrowUpImage");
                SecondRow.MinHeight = 0;
                SecondRow.Height = new GridLength(0);
            }
        }

        private void CameraListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With any other DataContext type the click does nothing.
            if (DataContext is LprModeResultDetailsViewModel)
            {
                ((LprModeResultDetailsViewModel) DataContext).CameraListView_MouseLeftButtonUp(sender, e);
            }
        }

        private void MinimizeIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {
            // Advances 0 to 1 to 2 to 0. For example, from stage 2 both rows return to star height
            // with a 100 minimum and share the space equally.
            if (_minimizeStage == 0)
            {
                FirstRow.MinHeight = 0;
                FirstRow.Height = new GridLength(0);
                _minimizeStage = 1;
            }
            else if (_minimizeStage == 1)
            {
                ExpandImage.Source = (BitmapImage)FindResource("ArrowUpImage");
                SecondRow.MinHeight = 0;
                SecondRow.Height = new GridLength(0);
                _minimizeStage = 2;
            }
            else if (_minimizeStage == 2)
            {
                ExpandImage.Source = (BitmapImage)FindResource("ArrowDownImage");
                FirstRow.MinHeight = 100;
                FirstRow.Height = new GridLength(1, GridUnitType.Star);
                SecondRow.MinHeight = 100;
                SecondRow.Height = new GridLength(1, GridUnitType.Star);
                _minimizeStage = 0;
            }

            ConfigurationManager.Conf.LPRModeControlContentState = _minimizeStage;
        }
    }
}
