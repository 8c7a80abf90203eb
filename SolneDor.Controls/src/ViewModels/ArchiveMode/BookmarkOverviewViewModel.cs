/*
 * Drives a bookmark search-and-edit view for the archive. The user checks cameras in CameraTree
 * and may set a keyword and a time range; StartSearch then queries each camera's installation for
 * bookmark events, keeps the user comments and lists them as BookmarkViewModel items in
 * SearchResults. Selecting a result stores it in _editCopy and exposes a deep copy as
 * EditableBookmark, so edits leave the listed item untouched. EditBookmark saves by deleting the
 * old event, adding a new one and swapping the list entry, while RemoveBookmark deletes the
 * selected event. Both then ask the archive controller to update its time ranges.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.Filters;
using SolneDor.TextResources;
using EventType = SolneDor.Base.EventType;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class BookmarkOverviewViewModel : ObservableObject, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The listed result currently selected, whose stored event EditBookmark and RemoveBookmark
        /// delete. The selection handler sets it, and it is cleared after a remove or just before
        /// the reselection in an edit.
        /// </summary>
        private BookmarkViewModel _editCopy;
        private readonly IArchiveController _archiveController;
        private readonly IInstallationRepository _installationRepository;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Read from the global configuration on every get, and this class raises no change
        /// notification for it.
        /// </summary>
        public bool ShowFilteredSearchResultsOnly
        {
            get { return SolneDor.Base.Configuration.ConfigurationManager.Conf.ShowFilteredSearchResultsOnly; }
        }

        public FilterableEntityTreeViewModel CameraTree { get; }

        private BookmarkViewModel _selectedSearchResult;

        public BookmarkViewModel SelectedSearchResult
        {
            get { return _selectedSearchResult; }
            set
            {
                // Set returns true only when the value actually changed, so selecting the same
                // item again does not rebuild the editable copy.
                if (Set(nameof(SelectedSearchResult), ref _selectedSearchResult, value))
                {
                    SelectedSearchResultChanged();
                }
            }
        }

        /// <summary>
        /// Builds EditableBookmark from a deep copy of the selected bookmark with the same source
        /// list and source. Changes made in the editor therefore do not reach the item shown in
        /// SearchResults.
        /// </summary>
        private void SelectedSearchResultChanged()
        {
            if (SelectedSearchResult == null)
            {
                EditableBookmark = null;
            }
            else
            {
                _editCopy = SelectedSearchResult;
                BookmarkViewModel editableBookmark = new BookmarkViewModel(SelectedSearchResult.Bookmark.DeepCopy(),
                    SelectedSearchResult.AvailableSources, SelectedSearchResult.SelectedSource);
                EditableBookmark = editableBookmark;
            }
        }

        public ObservableCollection<BookmarkViewModel> SearchResults { get; private set; }

        private string _searchKeyword;

        public string SearchKeyword
        {
            get { return _searchKeyword; }
            set { Set(nameof(SearchKeyword), ref _searchKeyword, value); }
        }

        private BookmarkViewModel _editableBookmark;

        public BookmarkViewModel EditableBookmark
        {
            get { return _editableBookmark; }
            set { Set(nameof(EditableBookmark), ref _editableBookmark, value); }
        }

        private DateTime _filterFrom;

        public DateTime FilterFrom
        {
            get { return _filterFrom; }
            set { Set(nameof(FilterFrom), ref _filterFrom, value); }
        }

        private DateTime _filterTill;

        public DateTime FilterTill
        {
            get { return _filterTill; }
            set { Set(nameof(FilterTill), ref _filterTill, value); }
        }

        private bool _useTimerangeSearch;

        public bool UseTimerangeSearch
        {
            get { return _useTimerangeSearch; }
            set { Set(nameof(UseTimerangeSearch), ref _useTimerangeSearch, value); }
        }

        #region Commands

        public ICommand RemoveFilterCommand { get; private set; }
        public ICommand StartSearchCommand { get; private set; }
        public ICommand RemoveBookmarkCommand { get; private set; }
        public ICommand EditBookmarkCommand { get; private set; }

        #endregion

        public BookmarkOverviewViewModel(IArchiveController archiveController,
            IInstallationRepository installationRepository, IDialogService dialogService)
        {
            _archiveController = archiveController;
            _installationRepository = installationRepository;
            _dialogService = dialogService;

            // The default time range is the 24 hours up to construction, and RemoveFilter resets
            // to the same window.
            FilterFrom = DateTime.Now - TimeSpan.FromDays(1);
            FilterTill = DateTime.Now;
            RemoveFilterCommand = new RelayCommand(param => RemoveFilter());
            StartSearchCommand = new RelayCommand(param => StartSearch());
            RemoveBookmarkCommand = new RelayCommand(param => RemoveBookmark());
            EditBookmarkCommand = new RelayCommand(param => EditBookmark());

            SearchResults = new ObservableCollection<BookmarkViewModel>();

            // The tree shows only entities that pass both filters: they must be of a camera type
            // and the user must hold the view right on them.
            var filter = new FilterProviderAndComposite(new List<IFilterProvider>
            {
                new EntityTypeFilterProvider(SolneDor.Base.EntityType.ALL_CAMERAS), new RightsFilterProvider(RightType.VIEW),
            });

            // The roots come from GetRootEntities, one per installation, and are shown as a
            // checkable tree with single selection.
            CameraTree = new FilterableEntityTreeViewModel(GetRootEntities(), checkable: true, isMultipleSelection: false,
                isCheckableProvider: new AllIsCheckableProvider(),
                filterProvider: filter, showListenerSection: true);
        }

        /// <summary>
        /// For every installation ID the repository lists, looks up the current user and returns
        /// the entity of that user's branch. Each installation therefore contributes one root, in
        /// the order of the ID list.
        /// </summary>
        protected List<ILightweightEntity> GetRootEntities()
        {
            return _installationRepository
                .GetInstallationIDs()
                .ConvertAll(installationID =>
                {
                    var installation = _installationRepository.GetInstallation(installationID);
                    var user = installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID);
                    return installation.EntityAgent.GetLightweightEntity(user.GetBranchID());
                }).ToList<ILightweightEntity>();
        }

        /// <summary>
        /// Opens the bookmark dialog on a fresh deep copy of the selection. On OK the old event is
        /// deleted, the copy is stored as a new event, and it takes the old item's place in
        /// SearchResults and becomes the selection. Any exception is logged and swallowed.
        /// </summary>
        public void EditBookmark()
        {
            try
            {
                var window = new AddBookmarkView();
                // Without a selection, no dialog is shown.
                if (SelectedSearchResult == null)
                {
                    return;
                }
                BookmarkViewModel editableBookmark = new BookmarkViewModel(SelectedSearchResult.Bookmark.DeepCopy(),
                    SelectedSearchResult.AvailableSources, SelectedSearchResult.SelectedSource);
                EditableBookmark = editableBookmark;
                // The OK button reads as save instead of the add text that BookmarkViewModel sets
                // by default.
                EditableBookmark.TextOkButton = Resource1.QuerysViewModel_SaveButton;

                window.DataContext = EditableBookmark;

                // A cancelled or closed dialog returns here, before any database change.
                if (VmsDialogs.ShowDialog(window) != true)
                {
                    return;
                }

                // Deleting first and then adding stores the edit as a new event with a new ID. The
                // old list item is then found by the old ID still held in _editCopy.
                _editCopy.DeleteFromDatabase();
                EditableBookmark.AddToDatabase();

                var newBookmarkViewModel = EditableBookmark;
                var oldBookmarkViewModel =
                    SearchResults.Find(e => e.Bookmark.EventID == _editCopy.Bookmark.EventID);
                var index = SearchResults.IndexOf(oldBookmarkViewModel);

                SearchResults.Remove(oldBookmarkViewModel);

                // Puts the new item where the old one was. Example: with three results and the
                // edited one at index 2, Count drops to 2 after Remove, so index 2 is not below
                // Count and Add appends the item at position 2 again; an item at index 0 is
                // inserted back at 0.
                if (index < SearchResults.Count)
                {
                    SearchResults.Insert(index, newBookmarkViewModel);
                }
                else
                {
                    SearchResults.Add(newBookmarkViewModel);
                }

                // Cleared before the selection, whose handler points _editCopy at the saved bookmark,
                // so a following remove deletes it.
                _editCopy = null;
                SelectedSearchResult = newBookmarkViewModel;

                // Called only after the stored events and the list have both changed.
                _archiveController.UpdateTimeranges();
            }
            catch (Exception e)
            {
                Log.Error(nameof(EditBookmark), "Exception while editing bookmark: " + e);
            }
        }

        /// <summary>
        /// Deletes the event of the selected result and drops its item from the list. It relies on
        /// _editCopy, so it does nothing when that is null.
        /// </summary>
        private void RemoveBookmark()
        {
            try
            {
                if (_editCopy == null || SearchResults == null)
                {
                    return;
                }
                _editCopy.DeleteFromDatabase();

                var bookmarkViewModel = SearchResults.Find(e => e.Bookmark.EventID == _editCopy.Bookmark.EventID);
                SearchResults.Remove(bookmarkViewModel);

                // Selecting null empties the editor through the handler, and the explicit resets
                // make sure both the editor and _editCopy end up cleared.
                SelectedSearchResult = null;
                EditableBookmark = null;
                _editCopy = null;

                _archiveController.UpdateTimeranges();
            }
            catch (Exception e)
            {
                Log.Error(nameof(RemoveBookmark), "Exception while remove bookmark: " + e);
            }
        }

        /// <summary>
        /// Replaces the results with a fresh query. Each bookmark gets a view model whose list of
        /// offered sources holds only its own entity, which is also the selected source.
        /// </summary>
        private void StartSearch()
        {
            SearchResults.Clear();

            foreach (var bookmark in FilterBookmarks(GetAllBookmarksForSelectedCameras()))
            {
                SearchResults.Add(new BookmarkViewModel(bookmark, new List<LightweightEntity> {bookmark.Entity},
                    bookmark.Entity));
            }
        }

        /// <summary>
        /// Makes one GetSingleEvents call per distinct installation among the checked cameras,
        /// passing that installation's camera IDs. Failing installations are collected and reported
        /// together in one warning after all installations are queried, so the bookmarks from the
        /// others are still returned.
        /// </summary>
        private IEnumerable<Bookmark> GetAllBookmarksForSelectedCameras()
        {
            var eventTypes = new EventType[]
            {
                EventType.BOOKMARK
            };

            var selectedCameras = GetSelectedCameras().ToList();

            var installationIds = selectedCameras.Select(c => c.InstallationID).Distinct();

            // Times are converted only when UseTimerangeSearch is on; otherwise -1 is passed for
            // both bounds.
            long eventTimeFrom = UseTimerangeSearch ? TimeConversion.DateTimeToLong(FilterFrom) : -1;
            long eventTimeTill = UseTimerangeSearch ? TimeConversion.DateTimeToLong(FilterTill) : -1;

            var bookmarks = new List<Bookmark>();
            var errors = new List<Tuple<Guid, Error>>();
            foreach (var installationId in installationIds)
            {
                var cameraIDs = selectedCameras
                    .Where(c => c.InstallationID.Equals(installationId))
                    .Select(c => c.ID).ToArray();

                var resultOfGetSingleEvents = _installationRepository.GetInstallationFacade(installationId)
                    .EventAgent.GetSingleEvents(new long[0], eventTypes, cameraIDs, new long[0], null, eventTimeFrom, eventTimeTill,
                    -1);

                // Only a result of Error.OK adds bookmarks. Any other code is recorded with its
                // installation for ShowErrors.
                if (resultOfGetSingleEvents.Result == Error.OK)
                {
                    bookmarks.AddRange(ConvertEventsToBookmarks(resultOfGetSingleEvents, installationId));
                }
                else
                {
                    errors.Add(new Tuple<Guid, Error>(installationId, resultOfGetSingleEvents.Result));
                }
            }

            if (errors.Any())
            {
                ShowErrors(errors);
            }

            return bookmarks;
        }

        /// <summary>
        /// Builds one line per failed installation, made of the installation's long name, a colon
        /// and the error code.
        /// </summary>
        private void ShowErrors(List<Tuple<Guid, Error>> errors)
        {
            var messages = errors.Select(t => $"{GetInstallationName(t.Item1)}: {t.Item2}").ToArray();
            var joinedErrorMessages = string.Join(Environment.NewLine, messages);
            _dialogService.ShowWarning(Resource1.ErrorMessage_Default, joinedErrorMessages, null);
        }

        private string GetInstallationName(Guid installationId)
        {
            return InstallationManager.GetLongInstallationName(installationId);
        }

        /// <summary>
        /// Keeps only UserComment events from the result and drops every other event type. Each
        /// comment is wrapped in a CommentBookmark together with the entity looked up by the
        /// comment's SourceID in the same installation.
        /// </summary>
        private IEnumerable<Bookmark> ConvertEventsToBookmarks(MethodResult<List<HeavyweightEvent>> resultOfGetSingleEvents, Guid installationId)
        {
            var bookmarks = new List<Bookmark>();
            var commentList = resultOfGetSingleEvents.ReturnValue.FindAll(e => e is UserComment)
                .Cast<UserComment>().Where(c => c != null);

            var entityRepo = _installationRepository.GetInstallationFacade(installationId).EntityAgent;

            foreach (var comment in commentList)
            {
                var intallation = entityRepo.GetLightweightEntity(comment.SourceID);
                bookmarks.Add(new CommentBookmark(comment, intallation));
            }

            return bookmarks;
        }

        /// <summary>
        /// With a null or empty keyword, every bookmark passes. Otherwise only those accepted by
        /// BookmarkContainsKeyword pass, evaluated once into a list.
        /// </summary>
        private IEnumerable<Bookmark> FilterBookmarks(IEnumerable<Bookmark> bookmarks)
        {
            if (!string.IsNullOrEmpty(SearchKeyword))
            {
                var filteredBookmarks = bookmarks
                    .Where(BookmarkContainsKeyword)
                    .ToList();
                return filteredBookmarks;
            }
            return bookmarks;
        }

        /// <summary>
        /// Keeps only checked tree entries that are LightweightEntity instances of a camera type or
        /// one of its subtypes.
        /// </summary>
        private IEnumerable<LightweightEntity> GetSelectedCameras()
        {
            return CameraTree.GetCheckedEntities().ConvertAll(e => e.Item1 as LightweightEntity).Where(e => e != null && e.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.ALL_CAMERAS));
        }

        /// <summary>
        /// Splits the keyword at line breaks, spaces, colons and semicolons, and matches if any
        /// part occurs, ignoring case, in the name or the text. Example: "door; Gate" gives "door"
        /// and "Gate", so a bookmark named "Back gate" matches. A keyword made only of separators
        /// gives no parts and matches nothing.
        /// </summary>
        private bool BookmarkContainsKeyword(Bookmark bookmark)
        {
            var separators = new[]
            {
                '\r', '\n', ' ', ':',  ';'
            };
            var keywords = SearchKeyword.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            foreach (var keyword in keywords)
            {
                if (!string.IsNullOrEmpty(bookmark.Name) && bookmark.Name.ToLowerInvariant().Contains(keyword.ToLowerInvariant()))
                    return true;
                if (!string.IsNullOrEmpty(bookmark.Text) && bookmark.Text.ToLowerInvariant().Contains(keyword.ToLowerInvariant()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the keyword, turns off the time range and resets the range to the last 24 hours.
        /// Results already listed stay until the next search.
        /// </summary>
        private void RemoveFilter()
        {
            SearchKeyword = "";
            UseTimerangeSearch = false;

            FilterFrom = DateTime.Now - TimeSpan.FromDays(1);
            FilterTill = DateTime.Now;
        }

        /// <summary>
        /// Disposes the camera tree created in the constructor.
        /// </summary>
        public void Dispose()
        {
            CameraTree?.Dispose();
        }
    }
}
