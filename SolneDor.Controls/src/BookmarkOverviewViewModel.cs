/*
 * Lets the user search the bookmarks of the archive's visible media sources, then edit or remove
 * one of them. The constructor builds a camera checklist from the sources that have an entity.
 * StartSearch walks those sources again and fills SearchResults with bookmarks whose camera is
 * checked and which pass the optional keyword and time filters. Selecting a result stores the
 * original in _editCopy and exposes a deep-copied BookmarkViewModel as EditableBookmark, so edits
 * stay off the original until saved. EditBookmark and RemoveBookmark work on _editCopy, change the
 * database through BookmarkViewModel, patch SearchResults and then ask the archive controller to
 * refresh its time ranges.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.StateMachines.System;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Media;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Reflection;
using SolneDor.Controls.Archive;

namespace SolneDor.Controls
{
    public class BookmarkOverviewViewModel : DependencyObject
    {
         private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Dependency Properties

        public BookmarkViewModel SelectedSearchResult
        {
            get { return (BookmarkViewModel)GetValue(SelectedSearchResultProperty); }
            set { SetValue(SelectedSearchResultProperty, value); }
        }

        public static readonly DependencyProperty SelectedSearchResultProperty = DependencyProperty.Register(
            "SelectedSearchResult",
            typeof(BookmarkViewModel),
            typeof(BookmarkOverviewViewModel),
            new UIPropertyMetadata(SelectedSearchResultChanged));

        /// <summary>
        /// Runs on each change of SelectedSearchResult. A null selection clears EditableBookmark
        /// and returns early, leaving _editCopy as it was. Otherwise the selected item itself
        /// becomes _editCopy, the reference that delete and replace later use. EditableBookmark
        /// gets a new view model over Bookmark.DeepCopy() with the same sources, so text typed into
        /// the editor does not reach the listed bookmark.
        /// </summary>
        public static void SelectedSearchResultChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            BookmarkOverviewViewModel bookmarks = (BookmarkOverviewViewModel)source;

            if(bookmarks.SelectedSearchResult == null)
            {
                bookmarks.EditableBookmark = null;
                return;
            }

            bookmarks._editCopy = bookmarks.SelectedSearchResult;

            BookmarkViewModel bvm = new BookmarkViewModel(bookmarks.SelectedSearchResult.Bookmark.DeepCopy(), bookmarks.SelectedSearchResult.AvailibleSources, bookmarks.SelectedSearchResult.SelectedSource);

            bookmarks.EditableBookmark = bvm;
        }

        /// <summary>
        /// Checklist of cameras for the search, one entry per media source with a non-null entity;
        /// StartSearch only returns bookmarks of entries whose IsSelected is true.
        /// </summary>
        public ObservableCollection<EntitySelectionViewModel> Cameras { get; private set; }

        /// <summary>
        /// Cleared and refilled by StartSearch; EditBookmark and RemoveBookmark replace or drop
        /// single items, matched by EventID.
        /// </summary>
        public ObservableCollection<BookmarkViewModel> SearchResults { get; private set; }

        public string SearchKeyword
        {
            get { return (string)GetValue(SearchKeywordProperty); }
            set { SetValue(SearchKeywordProperty, value); }
        }

        public BookmarkViewModel EditableBookmark
        {
            get { return (BookmarkViewModel)GetValue(EditableBookmarkProperty); }
            set { SetValue(EditableBookmarkProperty, value); }
        }

        public DateTime FilterFrom
        {
            get { return (DateTime)GetValue(FilterFromProperty); }
            set { SetValue(FilterFromProperty, value); }
        }

        public DateTime FilterTill
        {
            get { return (DateTime)GetValue(FilterTillProperty); }
            set { SetValue(FilterTillProperty, value); }
        }

        /// <summary>
        /// When false, StartSearch ignores FilterFrom and FilterTill entirely.
        /// </summary>
        public bool UseTimerangeSearch
        {
            get { return (bool)GetValue(UseTimerangeSearchProperty); }
            set { SetValue(UseTimerangeSearchProperty, value); }
        }

        #endregion Dependency Properties

        #region Commands

        public ICommand RemoveFilterCommand { get; private set; }
        public ICommand StartSearchCommand { get; private set; }
        public ICommand RemoveBookmarkCommand { get; private set; }
        public ICommand EditBookmarkCommand { get; private set; }

        public ICommand SelectAllCommand { get; private set; }
        public ICommand DeselectAllCommand { get; private set; }

        #endregion Commands


        #region Dependency Property Registration


        public static readonly DependencyProperty FilterFromProperty = DependencyProperty.Register(
            "FilterFrom",
            typeof(DateTime),
            typeof(BookmarkOverviewViewModel));

        public static readonly DependencyProperty FilterTillProperty = DependencyProperty.Register(
            "FilterTill",
            typeof(DateTime),
            typeof(BookmarkOverviewViewModel));

        public static readonly DependencyProperty SearchKeywordProperty = DependencyProperty.Register(
            "SearchKeyword",
            typeof(string),
            typeof(BookmarkOverviewViewModel));

        public static readonly DependencyProperty UseTimerangeSearchProperty = DependencyProperty.Register(
            "UseTimerangeSearch",
            typeof(bool),
            typeof(BookmarkOverviewViewModel));

        public static readonly DependencyProperty EditableBookmarkProperty = DependencyProperty.Register(
            "EditableBookmark",
            typeof(BookmarkViewModel),
            typeof(BookmarkOverviewViewModel));

        #endregion Dependency Property Registration

        /// <summary>
        /// The listed item that is currently selected, as opposed to its editable copy; its EventID
        /// identifies both the database record and the SearchResults entry to replace or delete. It
        /// is null before the first selection and after a remove.
        /// </summary>
        private BookmarkViewModel _editCopy;

        private IArchiveController _archiveController;

        /// <summary>
        /// All media sources passed in, including ones without an entity; StartSearch reads
        /// bookmarks from them and hands the whole list to each result as its available sources.
        /// </summary>
        private List<IArchiveMediaSourceViewModel> _mediaSources;

        #region Constructor
        public BookmarkOverviewViewModel(List<IArchiveMediaSourceViewModel> visibleMediaSources, IArchiveController archiveController)
        {
            _archiveController = archiveController;

            // Default filter window is the 24 hours before construction, e.g. built at 12:00 it
            // runs from 12:00 the previous day to 12:00; RemoveFilter restores the same window.
            FilterFrom = DateTime.Now - TimeSpan.FromDays(1);
            FilterTill = DateTime.Now;

            RemoveFilterCommand = new RelayCommand(param => RemoveFilter());
            StartSearchCommand = new RelayCommand(param => StartSearch());
            RemoveBookmarkCommand = new RelayCommand(param => RemoveBookmark());
            EditBookmarkCommand = new RelayCommand(param => EditBookmark());

            SelectAllCommand = new RelayCommand(param => SelectAll());
            DeselectAllCommand = new RelayCommand(param => DeselectAll());

            Cameras = new ObservableCollection<EntitySelectionViewModel>();
            SearchResults = new ObservableCollection<BookmarkViewModel>();
            foreach (var mediasource in visibleMediaSources)
            {
                if (mediasource.Entity != null)
                {
                    // Each checkbox starts with the source's own Selected state.
                    this.Cameras.Add(new EntitySelectionViewModel(mediasource.Entity, mediasource.Selected, true, false, null));
                }
            }

            _mediaSources = visibleMediaSources;
        }
        #endregion Constructor

        #region methods
        public void DeselectAll()
        {
            foreach (var camera in this.Cameras)
            {
                camera.IsSelected = false;
            }
        }

        public void SelectAll()
        {
            foreach (var camera in this.Cameras)
            {
                camera.IsSelected = true;
            }
        }

        /// <summary>
        /// Shows the bookmark dialog over a fresh deep copy of the selected result, with the button
        /// text switched to save. Only a true dialog result continues; cancel or close (false or
        /// null) returns with nothing changed. On save, the original record is deleted first and
        /// the edited copy is added as a new event. The list entry is found by the old EventID of
        /// _editCopy and replaced at its position. Any exception is logged and swallowed, leaving
        /// the list in whatever state it had reached.
        /// </summary>
        public void EditBookmark()
        {
            try
            {
                AddBookmarkView bookmarkView = new AddBookmarkView();

                if (this.SelectedSearchResult == null ||
                    bookmarkView == null)
                {
                    return;
                }

                BookmarkViewModel bvm = new BookmarkViewModel(SelectedSearchResult.Bookmark.DeepCopy(), SelectedSearchResult.AvailibleSources, SelectedSearchResult.SelectedSource);

                this.EditableBookmark = bvm;

                this.EditableBookmark.TextOkButton = Resource1.QuerysViewModel_SaveButton;
                bookmarkView.DataContext = this.EditableBookmark;

                BookmarkViewModel model;
                if (VmsDialogs.ShowDialog(bookmarkView) != true)
                {
                    return;
                }

                // Delete comes before add because AddToDatabase gives the edited copy a new
                // Bookmark; the old record is removed by the ID still held in _editCopy.
                _editCopy.DeleteFromDatabase();
                this.EditableBookmark.AddToDatabase();

                model = EditableBookmark;
                BookmarkViewModel item = SearchResults.Find(e => e.Bookmark.EventID == _editCopy.Bookmark.EventID);
                int index = SearchResults.IndexOf(item);
                this.SearchResults.Remove(item);

                // Keeps the item at its old position: with three results, editing index 0 inserts
                // at 0, while editing index 2 leaves Count at 2 after the remove, so the model is
                // appended, which is the same slot.
                if (index < SearchResults.Count)
                {
                    SearchResults.Insert(index, model);
                }
                else
                {
                    SearchResults.Add(model);
                }

                // Cleared before the selection, whose handler points _editCopy at the saved bookmark,
                // so a following remove deletes it.
                _editCopy = null;
                SelectedSearchResult = model;

                // Called after both a saved edit and a remove, so the archive controller can
                // refresh its time ranges.
                _archiveController.UpdateTimeranges();
            }
            catch (Exception ex)
            {
                Log.Error(nameof(EditBookmark), "Exception while editing bookmark: " + ex);
            }
        }

        /// <summary>
        /// Deletes the bookmark held in _editCopy (the selected original, not the editable copy),
        /// removes the matching entry from SearchResults by EventID, and clears selection and edit
        /// state. It does nothing while _editCopy is null, that is before any selection and right
        /// after a remove.
        /// </summary>
        private void RemoveBookmark()
        {
            try
            {
                if (_editCopy == null ||
                SearchResults == null)
                {
                    return;
                }

                _editCopy.DeleteFromDatabase();

                BookmarkViewModel temp = SearchResults.Find(e => e.Bookmark.EventID == _editCopy.Bookmark.EventID);

                this.SearchResults.Remove(temp);
                // The selection handler's null branch also clears EditableBookmark but does not
                // touch _editCopy, hence the explicit resets below.
                this.SelectedSearchResult = null;
                this.EditableBookmark = null;
                _editCopy = null;

                _archiveController.UpdateTimeranges();
            }
            catch(Exception ex)
            {
                Log.Error(nameof(RemoveBookmark), "Exception while remove bookmark: " + ex);
            }
        }

        /// <summary>
        /// Rebuilds SearchResults from scratch on each call. Each entity, keyed by installation ID
        /// and entity ID, is handled once, at the first media source that carries it, so a camera
        /// visible in two sources does not list its bookmarks twice. A bookmark is kept only if its
        /// camera is checked, it matches the keyword when one is set, and its timestamp lies in the
        /// filter range when that filter is enabled.
        /// </summary>
        public void StartSearch()
        {
            SearchResults.Clear();

            List<EntityIdentifier> checkedEntites = new List<EntityIdentifier>();

            foreach (var source in this._mediaSources)
            {
                if (source.Entity == null ||
                    checkedEntites.Find(e => e.Equals(new EntityIdentifier(source.Entity.InstallationID, source.Entity.ID))) != null)
                {
                    continue;
                }

                // Recorded before the selection test, so an unchecked camera is also skipped at
                // any later source with the same entity.
                checkedEntites.Add(new EntityIdentifier(source.Entity.InstallationID, source.Entity.ID));

                if (this.Cameras.Find(e => e.ID == source.Entity.ID && e.InstallationID == source.Entity.InstallationID && e.IsSelected) == null)
                {
                    continue;
                }

                foreach (var bookmark in source.Bookmarks)
                {
                    //// if false dont show in search results
                    if (SearchKeyword != null &&
                        SearchKeyword.Length > 0 &&
                        CheckIfBookmarkContainsKeyword(bookmark) == false)
                    {
                        continue;
                    }

                    if (UseTimerangeSearch &&
                        IsDateTimeInsideRange(bookmark.Timestamp, FilterFrom, FilterTill) == false)
                    {
                        continue;
                    }

                    // The result keeps the source it was found in as its own source, and all media
                    // sources as alternatives.
                    BookmarkViewModel bookmarkViewModel = new BookmarkViewModel(bookmark, _mediaSources, source);

                    this.SearchResults.Add(bookmarkViewModel);
                }                
            }
        }

        /// <summary>
        /// Splits SearchKeyword at CR, LF, space, colon and semicolon, and returns true as soon as
        /// any token occurs in the bookmark's Name or Text, either exactly or ignoring case.
        /// Example: "door;Exit" yields "door" and "Exit", and a bookmark named "Front Door" matches
        /// on the lower-cased compare. A keyword made only of separators, such as " ; ", yields no
        /// tokens and returns false, so every bookmark is filtered out.
        /// </summary>
        private bool CheckIfBookmarkContainsKeyword(Bookmark bookmark)
        {
            char[] splitChars = {'\r', '\n', ' ', ':', ';'};
            string[] splitedSearchKeywords = this.SearchKeyword.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);

            var result = false;

            foreach (var searchKeyword in splitedSearchKeywords)
            {
                if (string.IsNullOrEmpty(bookmark.Name) == false)
                {
                    // The first test is case-sensitive; the second lower-cases both sides with the
                    // invariant culture, and either one passing counts as a match.
                    if (bookmark.Name.Contains(searchKeyword) ||
                    bookmark.Name.ToLowerInvariant().Contains(searchKeyword.ToLowerInvariant()))
                    {
                        result = true;
                        break;
                    }
                }


                if (string.IsNullOrEmpty(bookmark.Text) == false)
                {
                    if (bookmark.Text.Contains(searchKeyword) ||
                        bookmark.Text.ToLowerInvariant().Contains(searchKeyword.ToLowerInvariant()))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inclusive at both ends: a time equal to lowerBound or higherBound counts as inside. If
        /// lowerBound is later than higherBound, no time passes.
        /// </summary>
        private bool IsDateTimeInsideRange(DateTime time, DateTime lowerBound, DateTime higherBound)
        {
            if (time < lowerBound )
            {
                return false;
            }

            if (time > higherBound)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the filters to their constructor defaults (empty keyword, time filter off, last
        /// 24 hours) but does not run StartSearch, so SearchResults keeps its current contents.
        /// </summary>
        public void RemoveFilter()
        {
            SearchKeyword = "";
            UseTimerangeSearch = false;

            FilterFrom = DateTime.Now - TimeSpan.FromDays(1);
            FilterTill = DateTime.Now;
        }
        #endregion methods

    }
}
