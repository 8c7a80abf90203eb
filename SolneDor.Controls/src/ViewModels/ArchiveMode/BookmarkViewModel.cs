/*
 * Wraps one bookmark for editing. Name, Timestamp and Comment are copied from the Bookmark at
 * construction for the dialog to edit, while SelectedSource picks the entity and, through it, the
 * installation used for storage. AddToDatabase announces the edited values as a new UserComment
 * and replaces Bookmark with it; DeleteFromDatabase removes the event that Bookmark currently
 * refers to. _installation is resolved from SelectedSource, so both calls depend on a source
 * having been set.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class BookmarkViewModel : ObservableObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public List<LightweightEntity> AvailableSources { get; set; }

        public Bookmark Bookmark { get; private set; }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { Set(nameof(Name), ref _name, value); }
        }

        private DateTime _timestamp;

        public DateTime Timestamp
        {
            get { return _timestamp; }
            set { Set(nameof(Timestamp), ref _timestamp, value); }
        }


        private string _comment;

        public string Comment
        {
            get { return _comment; }
            set { Set(nameof(Comment), ref _comment, value); }
        }

        private string _textOkButton;
        public string TextOkButton
        {
            get { return _textOkButton; }
            set { Set(nameof(TextOkButton), ref _textOkButton, value); }
        }

        private LightweightEntity _selectedSource;
        /// <summary>
        /// Facade of the selected source's installation, cached by OnSelectedSourceChanged and used
        /// for new IDs, the current user and event storage.
        /// </summary>
        private InstallationFacade _installation;

        public LightweightEntity SelectedSource
        {
            get { return _selectedSource; }
            set { if (Set(nameof(SelectedSource), ref _selectedSource, value)) OnSelectedSourceChanged();}
        }

        public BookmarkViewModel(Bookmark commentBookmark, List<LightweightEntity> availableSources, LightweightEntity selectedSource)
        {
            AvailableSources = availableSources;
            // Set first so that the installation gets resolved; passing null leaves _installation
            // unset.
            SelectedSource = selectedSource;

            Bookmark = commentBookmark;
            Name = commentBookmark.Name;
            Timestamp = commentBookmark.Timestamp;
            Comment = commentBookmark.Text;
            // The default OK button text is the add-bookmark text, which a caller editing an
            // existing bookmark overwrites.
            TextOkButton = Resource1.ArchivePlayer_ToolTip_AddBookmark;
        }

        /// <summary>
        /// Creates a new event with a fresh ID from the source's installation, which Bookmark then
        /// holds; with no source selected nothing is announced.
        /// </summary>
        public void AddToDatabase()
        {
            var bookmark = new UserComment()
            {
                Name = Name,
                Time = Timestamp,
                Comment = Comment
            };

            if(SelectedSource != null)
            { 
                bookmark.EventID = _installation.EntityAgent.NextId;
                bookmark.SourceID = SelectedSource.ID;
                bookmark.CauseID = _installation.AuthAgent.CurrentUserID;
                bookmark.ActiveDirectoryUser = _installation.AuthAgent.CurrentUserActiveDirectoryName;

                _installation.Announce(bookmark);
                // Replacing Bookmark makes a later DeleteFromDatabase target this new event.
                Bookmark = new CommentBookmark(bookmark, SelectedSource);
            }
        }

        /// <summary>
        /// Deletes by the EventID of the current Bookmark. Failures are only logged, so the caller
        /// carries on as if the delete succeeded.
        /// </summary>
        public void DeleteFromDatabase()
        {
            // An ID of zero or below is rejected without any call.
            if (Bookmark.EventID <= 0)
            {
                Log.Error(nameof(DeleteFromDatabase), "The EventID is not valid.");
                return;
            }
            
            var result = _installation.EventAgent.DeleteSingleEvent(Bookmark.EventID, VmsTimeout.Default);
            if (result != Error.OK)
            {
                Log.Error("EditBookmark", $"Error deleting Event: {result}");
            }
        }

        private void OnSelectedSourceChanged()
        {
            // Fetches the facade again only when the new source belongs to another installation.
            // For example, switching between two cameras of one installation keeps the cached
            // facade, and clearing the source also keeps the old one.
            if(SelectedSource != null && (_installation?.InstallationID != SelectedSource.InstallationID))
            {
                _installation = InstallationManager.GetInstance().GetInstallation(SelectedSource.InstallationID);
            }
        }
    }
}
