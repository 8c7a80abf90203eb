/*
 * Code-behind for the timeline user control. It hides the second row of the root grid at start and
 * lets the expand button toggle that row together with a darker header background and an indicator
 * image. On load, it passes the control and its labels to ColorUpdater.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace SolneDor.Controls.ArchiveMode
{
    public partial class TimeLineControl : UserControl
    {
        private bool _additionalInfoPanelHidden = true;

        public TimeLineControl()
        {
            InitializeComponent();
            // Row 1 starts collapsed to zero height, which matches the initial hidden flag.
            RootLayout.RowDefinitions[1].Height = new System.Windows.GridLength(0, GridUnitType.Pixel);
        }

        private void EpandButton_Click(object sender, RoutedEventArgs e)
        {
            // Showing gives row 1 star height and a dark header. Hiding sets it back to zero
            // pixels with a transparent header.
            if (_additionalInfoPanelHidden)
            {
                var bc = new BrushConverter();
                UpperRootLayout.Background = (Brush)bc.ConvertFrom("#474747");
                RootLayout.RowDefinitions[1].Height = new System.Windows.GridLength(1, GridUnitType.Star);
                ExpandImage.Visibility = Visibility.Visible;

                _additionalInfoPanelHidden = false;
            }
            else
            {
                var bc = new BrushConverter();
                UpperRootLayout.Background = (Brush)bc.ConvertFrom("Transparent");
                RootLayout.RowDefinitions[1].Height = new System.Windows.GridLength(0, GridUnitType.Pixel);
                ExpandImage.Visibility = Visibility.Hidden;

                _additionalInfoPanelHidden = true;
            }
        }

        /// <summary>
        /// Colour updates run on load, when the named labels already exist.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ColorUpdater.Update(this);
            ColorUpdater.UpdateTextBlock(MediaSourceNameLabel);
            ColorUpdater.UpdateTextBlock(LeftTimeLabel);
            ColorUpdater.UpdateTextBlock(LeftDateLabel);
            ColorUpdater.UpdateTextBlock(RightDateLabel);
            ColorUpdater.UpdateTextBlock(RightTimeLabel);
        }
    }
}
