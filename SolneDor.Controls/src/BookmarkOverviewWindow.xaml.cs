using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.TextResources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// The window for searching bookmarks and jumping to them.
    /// </summary>
    /// <seealso cref="DefaultWindowBase" />
    public partial class BookmarkOverviewWindow : DefaultWindowBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BookmarkOverviewWindow"/> class.
        /// </summary>
        public BookmarkOverviewWindow()
        {
            // Style resources have to exist before InitializeComponent, because the XAML looks
            // them up while it loads.
            ResourceDictionaryExtensions.AddStyleResources(Resources);
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Click event of the CancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles the MouseUp event of the TextBlock control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up on the text block jumps in the same way as a double-click on a grid row.
            JumpToBookmark();
        }

        /// <summary>
        /// Jumps to the selected bookmark.
        /// </summary>
        private void JumpToBookmark()
        {
            // Without a BookmarkOverviewViewModel or a selected result the method does nothing, so
            // a click on an empty list is harmless.
            var model = DataContext as BookmarkOverviewViewModel;
            if (model == null)
            {
                return;
            }

            var searchResult = model.SelectedSearchResult;
            if (searchResult == null)
            {
                return;
            }

            // when in archive mode, set the current archive time to the bookmark
            if (ApplicationViewModel.ViewModel.CurrentDisplayMode == DisplayMode.Archive)
            {
                // The archive time is set before ShowGridLayer so that the opened layer starts at
                // the bookmark's timestamp rather than at the previous archive time.
                ApplicationViewModel.ViewModel.ArchiveController.CurrentArchiveTime = Base.TimeConversion.DateTimeToLong(searchResult.Timestamp);
            }
            else if (ApplicationViewModel.ViewModel.CurrentDisplayMode == DisplayMode.LPR)
            {
                // LPR mode keeps its own controller and its own time, so the bookmark's time is
                // set there instead.
                ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTime = Base.TimeConversion.DateTimeToLong(searchResult.Timestamp);
            }

            // start display in a grid layer item
            var searchSource = searchResult.SelectedSource;
            if (searchSource == null)
            {
                return;
            }

            // In any other display mode no time is set and the layer only shows the source;
            // a result without a selected source opens no layer.
            ApplicationViewModel.ViewModel.ShowGridLayer(searchSource.InstallationID, searchSource.ID, ApplicationViewModel.ViewModel.CurrentDisplayMode);
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Colours are applied after loading because the named elements only exist once the
            // XAML has been built.
            ColorUpdater.Update(this);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultTimestampLabelDisplay);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultTimestampDisplay);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultCameraLabel);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultCameraDisplay);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultCommentLabel);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultCommentDisplay);
            ColorUpdater.UpdateTextBlock(SelectedSearchResultNameDisplay);
            ColorUpdater.UpdateControl(BookmarkKeywordInput);
            ColorUpdater.UpdateControl(SearchResultList);
            ColorUpdater.UpdateControl(CameraList);
            ColorUpdater.UpdateControl(TimeRangeStartDateTimePicker);
            ColorUpdater.UpdateControl(TimeRangeEndDateTimePicker);
        }

        /// <summary>
        /// Handles the RowDoubleClick event of the SearchResultList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DevExpress.Xpf.Grid.RowDoubleClickEventArgs"/> instance containing the event data.</param>
        private void SearchResultList_OnRowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            JumpToBookmark();
        }
    }
}
