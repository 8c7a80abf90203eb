/*
 * Wraps one Bookmark for display and editing: Name, Timestamp, Comment and SelectedSource are
 * dependency properties loaded from the bookmark, and edits change only them. AddToDatabase
 * announces a new user comment built from these values and replaces Bookmark with it.
 * DeleteFromDatabase removes the event under the current Bookmark's EventID from the installation
 * of the source given at construction. The overview therefore replaces an edited bookmark by
 * deleting through the original view model and adding through its copy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class BookmarkViewModel : DependencyObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name",
            typeof(string),
            typeof(BookmarkViewModel));

        private static readonly DependencyProperty TimestampProperty = DependencyProperty.Register(
            "Timestamp",
            typeof(DateTime),
            typeof(BookmarkViewModel));

        private static readonly DependencyProperty CommentProperty = DependencyProperty.Register(
            "Comment",
            typeof(string),
            typeof(BookmarkViewModel));

        private static readonly DependencyProperty SelectedSourceProperty = DependencyProperty.Register(
            "SelectedSource",
            typeof(IArchiveMediaSourceViewModel),
            typeof(BookmarkViewModel));

        private static readonly DependencyProperty TextObButtonProperty = DependencyProperty.Register(
            "TextOkButton",
            typeof(string),
            typeof(BookmarkOverviewViewModel));

        /// <summary>
        /// Sources offered as choices for SelectedSource; the overview passes the same list on when
        /// it copies a result.
        /// </summary>
        public List<IArchiveMediaSourceViewModel> AvailibleSources
        {
            get;
            set;
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public DateTime Timestamp
        {
            get { return (DateTime)GetValue(TimestampProperty); }
            set { SetValue(TimestampProperty, value); }
        }

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public string TextOkButton
        {
            get { return (string)GetValue(TextObButtonProperty); }
            set { SetValue(TextObButtonProperty, value); }
        }

        public IArchiveMediaSourceViewModel SelectedSource
        {
            get { return (IArchiveMediaSourceViewModel)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }

        public Bookmark Bookmark
        {
            get;
            private set;
        }

        /// <summary>
        /// The source passed to the constructor, kept apart from SelectedSource, so
        /// DeleteFromDatabase targets the installation the bookmark came from even after the user
        /// picks another source.
        /// </summary>
        private readonly IArchiveMediaSourceViewModel bookmarkSource;

        public BookmarkViewModel(Bookmark commentBookmark, List<IArchiveMediaSourceViewModel> availibleSources, IArchiveMediaSourceViewModel selectedSource)
        {
            this.AvailibleSources = availibleSources;
            this.SelectedSource = selectedSource;
            this.bookmarkSource = selectedSource;

            this.Bookmark = commentBookmark;
            this.Name = commentBookmark.Name;
            this.Timestamp = commentBookmark.Timestamp;
            this.Comment = commentBookmark.Text;

            this.TextOkButton = Resource1.ArchivePlayer_ToolTip_AddBookmark;
        }

        #region methods

        /// <summary>
        /// Discards unsaved edits by copying the values back from Bookmark; SelectedSource is not
        /// reset.
        /// </summary>
        public void ReloadFromBookmark()
        {
            this.Name = this.Bookmark.Name;
            this.Timestamp = this.Bookmark.Timestamp;
            this.Comment = this.Bookmark.Text;
        }

        /// <summary>
        /// Announces a new user comment built from the edited values, which Bookmark then holds;
        /// with no selected source entity nothing is sent and the call returns silently.
        /// </summary>
        public void AddToDatabase()
        {
            UserComment userComment = new UserComment();
            userComment.Name = Name;
            userComment.Time = Timestamp;
            userComment.Comment = Comment;

            if (this.SelectedSource != null && this.SelectedSource.Entity != null)
            {
                IInstallationFacade installation = InstallationManager.GetInstance().GetInstallation(SelectedSource.Entity.InstallationID);
                // The new comment takes the installation's next entity ID as EventID rather than
                // reusing the Bookmark's EventID.
                userComment.EventID = installation.EntityAgent.NextId;
                userComment.SourceID = this.SelectedSource.Entity.ID;
                userComment.CauseID = installation.AuthAgent.CurrentUserID;
                userComment.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;

                installation.Announce(userComment);
                // From here on, Bookmark describes the announced comment, not the bookmark this
                // view model was built from.
                this.Bookmark = new CommentBookmark(userComment, this.SelectedSource.Entity);
            }
        }

        /// <summary>
        /// Deletes the event with Bookmark.EventID through the event agent of bookmarkSource's
        /// installation. Zero or negative IDs and a missing source are logged and skipped. A failed
        /// delete is also only logged, so callers get no signal and carry on; for example,
        /// EditBookmark still adds the edited copy.
        /// </summary>
        public void DeleteFromDatabase()
        {
            if (this.Bookmark.EventID <= 0)
            {
                Log.Error(nameof(DeleteFromDatabase), "The EventID is not valid.");
                return;
            }

            if (this.bookmarkSource == null || this.bookmarkSource.Entity == null)
            {
                Log.Error(nameof(DeleteFromDatabase), "The bookmark has no source.");
                return;
            }

            var result = InstallationManager.GetInstance().GetInstallation(this.bookmarkSource.Entity.InstallationID).EventAgent.DeleteSingleEvent(this.Bookmark.EventID, VmsTimeout.Default);
            if (result != Error.OK)
            {
                Log.Error("EditBookmark", "Error deleting Event: " + result.ToString());
            }
        }

        #endregion methods
    }
}
