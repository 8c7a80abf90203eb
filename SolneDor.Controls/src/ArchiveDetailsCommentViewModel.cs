/*
 * Holds one user comment on an archive entry as WPF dependency properties, so views can bind to
 * the author, time, name, text and action. The constructor fills every property from its
 * arguments. Setting Action runs a static change callback that forwards to the instance, which
 * then writes a localized label for the action into ActionAsString. The label is kept as its own
 * bound property and is never worked out inside a getter.
 */
using System.Windows;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ArchiveDetailsCommentViewModel : DependencyObject
    {
        #region DependencyProperties

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public long Time
        {
            get { return (long)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public string CommentName
        {
            get { return (string)GetValue(CommentNameProperty); }
            set { SetValue(CommentNameProperty, value); }
        }

        public string CommentText
        {
            get { return (string)GetValue(CommentTextProperty); }
            set { SetValue(CommentTextProperty, value); }
        }

        /// <summary>
        /// The enum value the comment records. Views that need readable text bind to
        /// ActionAsString, which follows any change of this value.
        /// </summary>
        public ArchiveDetailsCommentActionType Action
        {
            get { return (ArchiveDetailsCommentActionType)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        /// <summary>
        /// WPF calls this static callback for any instance whose Action changes. The cast checks
        /// that the sender really is this view model before the instance handler runs.
        /// </summary>
        private static void OnActionChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var arc = source as ArchiveDetailsCommentViewModel;
            if (arc != null)
                arc.OnActionChange();
        }

        /// <summary>
        /// Maps the current Action to a text from Resource1 and stores it in ActionAsString. An
        /// enum value that no case covers leaves the previous text in place.
        /// </summary>
        private void OnActionChange()
        {
            switch (Action)
            {
                case ArchiveDetailsCommentActionType.None:
                    // None maps to an empty label, which matches the property's registered
                    // default.
                    ActionAsString = string.Empty;
                    break;
                case ArchiveDetailsCommentActionType.ManualRecording:
                    ActionAsString = Resource1.Alarm_NameManualRecording;
                    break;
                case ArchiveDetailsCommentActionType.Confirmed:
                    ActionAsString = Resource1.UserComment_Accepted;
                    break;
                case ArchiveDetailsCommentActionType.Rejected:
                    ActionAsString = Resource1.UserComment_Rejected;
                    break;
                case ArchiveDetailsCommentActionType.Deferred:
                    ActionAsString = Resource1.UserComment_Deferred;
                    break;
            }
        }

        /// <summary>
        /// Written only by OnActionChange in the code shown. Bind to it for display and set Action
        /// to change it.
        /// </summary>
        public string ActionAsString
        {
            get { return (string)GetValue(ActionAsStringProperty); }
            set { SetValue(ActionAsStringProperty, value); }
        }
        #endregion DependencyProperties

        #region DependencyProperty Declarations

        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(ArchiveDetailsCommentViewModel), new UIPropertyMetadata(string.Empty));
        private static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(long), typeof(ArchiveDetailsCommentViewModel), new UIPropertyMetadata((long)0));
        public static readonly DependencyProperty CommentNameProperty = DependencyProperty.Register("CommentName", typeof(string), typeof(ArchiveDetailsCommentViewModel), new UIPropertyMetadata(string.Empty));
        private static readonly DependencyProperty CommentTextProperty = DependencyProperty.Register("CommentText", typeof(string), typeof(ArchiveDetailsCommentViewModel), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// The default is None, and WPF fires OnActionChange only when the value really changes. So
        /// a constructor call with None skips the callback, and ActionAsString keeps its empty
        /// default. That is the same result the None case would give.
        /// </summary>
        public static readonly DependencyProperty ActionProperty = DependencyProperty.Register("Action", typeof(ArchiveDetailsCommentActionType), typeof(ArchiveDetailsCommentViewModel), new UIPropertyMetadata(ArchiveDetailsCommentActionType.None, OnActionChange));
        public static readonly DependencyProperty ActionAsStringProperty = DependencyProperty.Register("ActionAsString", typeof(string), typeof(ArchiveDetailsCommentViewModel), new UIPropertyMetadata(string.Empty));

        #endregion DependencyProperty Declarations

        public ArchiveDetailsCommentViewModel(string userName, long time, string commentName, string commentText, ArchiveDetailsCommentActionType action)
        {
            this.UserName = userName;
            this.Time = time;
            this.CommentName = commentName;
            this.CommentText = commentText;
            // Action is assigned last, and that assignment is what fills ActionAsString through
            // the change callback.
            this.Action = action;
        }
    }
}
