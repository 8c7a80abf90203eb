/*
 * Runs a three-stage collapse cycle for a two-row grid and keeps the current stage in the shared
 * configuration value LPRModeControlContentState. The constructor reads that stage and applies its
 * layout. Each left click on the minimize icon advances the stage 0 → 1 → 2 → 0 and writes it
 * back. The next instance created therefore opens in the layout the user last chose. The
 * constructor looks up arrow images only after InitializeComponent and the resource registration,
 * so that the rows, the image and the resources exist.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AccessControlModeControlContent.xaml
    /// </summary>
    public partial class AccessControlModeControlContent : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 0 shows both rows, 1 hides the first row, and 2 hides both rows. Any other value leaves
        /// the XAML layout untouched, and clicks do not change it.
        /// </summary>
        private int minimizeStage;
 public AccessControlModeControlContent()
        {
            InitializeComponent();
            // The arrow images come from the client's image resources.
            Resources.AddStyleResources();
            // Restores the stage last saved by MinimizeIcon_MouseLeftButtonDown.
            this.minimizeStage = SolneDor.Base.Configuration.ConfigurationManager.Conf.LPRModeControlContentState;

            if (minimizeStage == 0)
            {
                // Stage 0 also sets the arrow image, because the XAML declares none; stage 1
                // sets the same down arrow image.
                this.ExpandImage.Source = (BitmapImage)this.FindResource("ArrowDownImage");
                // Giving both rows a star height of 1 splits the free space evenly between them,
                // and each row keeps at least 100 units.
                this.FirstRow.MinHeight = 100;
                this.FirstRow.Height = new GridLength(1, GridUnitType.Star);
                this.SecondRow.MinHeight = 100;
                this.SecondRow.Height = new GridLength(1, GridUnitType.Star);
            }
            else if (minimizeStage == 1)
            {
                this.ExpandImage.Source = (BitmapImage)this.FindResource("ArrowDownImage");
                // MinHeight has to drop to 0 as well, because in WPF MinHeight wins over Height; a
                // leftover minimum of 100 would keep the row visible.
                this.FirstRow.MinHeight = 0;
                this.FirstRow.Height = new GridLength(0);
            }
            else if (minimizeStage == 2)
            {
                this.FirstRow.MinHeight = 0;
                this.FirstRow.Height = new GridLength(0);
                this.ExpandImage.Source = (BitmapImage)this.FindResource("ArrowUpImage");
                this.SecondRow.MinHeight = 0;
                this.SecondRow.Height = new GridLength(0);
            }
        }

        private void CameraListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        { }


        /// <summary>
        /// Each click applies the next stage's layout. For example, stage 1 hides the second row,
        /// switches to the up arrow and becomes stage 2. The click after that restores both rows
        /// and becomes stage 0.
        /// </summary>
        private void MinimizeIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.minimizeStage == 0)
            {
                this.FirstRow.MinHeight = 0;
                this.FirstRow.Height = new GridLength(0);
                this.minimizeStage = 1;
            }
            else if (this.minimizeStage == 1)
            {
                this.ExpandImage.Source = (BitmapImage)this.FindResource("ArrowUpImage");
                this.SecondRow.MinHeight = 0;
                this.SecondRow.Height = new GridLength(0);
                this.minimizeStage = 2;
            }
            else if (this.minimizeStage == 2)
            {
                this.ExpandImage.Source = (BitmapImage)this.FindResource("ArrowDownImage");
                this.FirstRow.MinHeight = 100;
                this.FirstRow.Height = new GridLength(1, GridUnitType.Star);
                this.SecondRow.MinHeight = 100;
                this.SecondRow.Height = new GridLength(1, GridUnitType.Star);
                this.minimizeStage = 0;
            }
            // The stage is saved after every click, even when it is out of range and was left
            // unchanged.
            SolneDor.Base.Configuration.ConfigurationManager.Conf.LPRModeControlContentState = this.minimizeStage;
        }

    }
}
