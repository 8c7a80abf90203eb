/*
 * Code-behind for a video wall map page. It forwards left mouse button presses and releases to the
 * map tree's view model and stops double-clicks.
 */
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    ///     Interaction logic for VideowallMapGeneralConfigPageView.xaml
    /// </summary>
    public partial class VideowallMapGeneralConfigPageView : UserControl
    {
        public VideowallMapGeneralConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the release to MapTreeViewModel of the page view model; with any other
        /// DataContext the event is ignored.
        /// </summary>
        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is VideowallMapGeneralConfigPageViewModel)
            {
                ((VideowallMapGeneralConfigPageViewModel) DataContext).MapTreeViewModel.OnMouseUp(sender, e);
            }
        }

        /// <summary>
        /// Forwards presses the same way, so the map tree receives both halves of a click.
        /// </summary>
        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is VideowallMapGeneralConfigPageViewModel)
            {
                ((VideowallMapGeneralConfigPageViewModel) DataContext).MapTreeViewModel.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        /// Marking the tunnelling preview event handled stops the bubbling double-click from
        /// reaching ordinary handlers.
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ignore double clicking on entities
            e.Handled = true;
        }
    }
}
