/*
 * Code-behind for a camera statistics panel that adds style resources before it builds its XAML.
 * Once loaded, it passes each of its 22 named text blocks, tb1 to tb22, to
 * ColorUpdater.UpdateTextBlock.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// Interaction logic for CameraStatsPanelMenu.xaml
    /// </summary>
    public partial class CameraStatsPanelMenu : UserControl
    {
        public CameraStatsPanelMenu()
        {
            Resources.AddStyleResources();

            this.InitializeComponent();

            object context = this.DataContext;
        }

        /// <summary>
        /// The text blocks are listed one by one, so a text block added to the XAML gets no
        /// ColorUpdater call unless a line for it is added here. This runs on each Loaded event,
        /// which WPF can raise again when the control is put back into the visual tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ColorUpdater.UpdateTextBlock(this.tb1);
            ColorUpdater.UpdateTextBlock(this.tb2);
            ColorUpdater.UpdateTextBlock(this.tb3);
            ColorUpdater.UpdateTextBlock(this.tb4);
            ColorUpdater.UpdateTextBlock(this.tb5);
            ColorUpdater.UpdateTextBlock(this.tb6);
            ColorUpdater.UpdateTextBlock(this.tb7);
            ColorUpdater.UpdateTextBlock(this.tb8);
            ColorUpdater.UpdateTextBlock(this.tb9);
            ColorUpdater.UpdateTextBlock(this.tb10);
            ColorUpdater.UpdateTextBlock(this.tb11);
            ColorUpdater.UpdateTextBlock(this.tb12);
            ColorUpdater.UpdateTextBlock(this.tb13);
            ColorUpdater.UpdateTextBlock(this.tb14);
            ColorUpdater.UpdateTextBlock(this.tb15);
            ColorUpdater.UpdateTextBlock(this.tb16);
            ColorUpdater.UpdateTextBlock(this.tb17);
            ColorUpdater.UpdateTextBlock(this.tb18);
            ColorUpdater.UpdateTextBlock(this.tb19);
            ColorUpdater.UpdateTextBlock(this.tb20);
            ColorUpdater.UpdateTextBlock(this.tb21);
            ColorUpdater.UpdateTextBlock(this.tb22);
        }
    }
}
