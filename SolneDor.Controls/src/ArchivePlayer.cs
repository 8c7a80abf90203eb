/*
 * Code-behind for an archive playback control that loads style resources, forwards mouse-wheel
 * input to the timeline of the selected media source, and updates two text blocks once loaded. The
 * two wheel handlers look for the selected source in different places: one in the items of a
 * ScrollViewer's ItemsControl content, the other in the view model's visible sources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.ArchiveMode;

namespace SolneDor.Controls
{
    /// <summary>
    ///     Interaktionslogik für ArchivePlayer.xaml
    /// </summary>
    public partial class ArchivePlayer : UserControl
    {
        public ArchivePlayer()
        {
            // Style resources are added before InitializeComponent, so they are already in the
            // dictionary when the XAML is loaded.
            this.Resources.AddStyleResources();

            InitializeComponent();
        }

        private void ScrollViewer_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            if ( sender is ScrollViewer )
            {
                ScrollViewer mediaViewerMultiple = sender as ScrollViewer;

                // If the content is not an ItemsControl, nothing is forwarded and the event stays
                // unhandled.
                if ( ( mediaViewerMultiple.Content as ItemsControl ) != null )
                {
                    foreach ( object o in ( mediaViewerMultiple.Content as ItemsControl ).Items.SourceCollection )
                    {
                        var mediaSource = o as ArchiveMediaSourceViewModelImpl;
                        // Only the first selected source gets the event; marking it handled stops
                        // further routing.
                        if ( mediaSource != null && mediaSource.Selected )
                        {
                            mediaSource.TimelineWPF_MouseWheel( sender, e );
                            e.Handled = true;
                            break;
                        }
                    }
                }
            }
        }
        private void Border_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            // Acts only when a DockPanel raised the event.
            if ( sender is DockPanel )
            {
                var acplp = DataContext as ArchivePlayerViewModelImpl;
                if ( acplp != null )
                {
                    foreach ( ArchiveMediaSourceViewModelImpl Amsvmil in acplp.VisibleMediaSources )
                    {
                        // Null entries are skipped, and the search stops at the first selected
                        // source.
                        if ( Amsvmil != null && Amsvmil.Selected )
                        {
                            Amsvmil.TimelineWPF_MouseWheel( sender, e );
                            e.Handled = true;
                            break;
                        }
                    }
                }
            }
        }

        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {
            // This runs in Loaded, after the named elements exist.
            ColorUpdater.UpdateTextBlock( archivet03 );
            ColorUpdater.UpdateTextBlock( archivet6 );
        }

        private void SelectedBandwidthOptimization_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {

        }

        private void jogdial_Loaded( object sender, RoutedEventArgs e )
        {

        }
    }
}
