/*
 * Builds a bindable list of user-action rows for one archived alarm. SetAlarm puts the alarm name
 * into the Label dependency property. SetEvents empties ItemsBinding and refills it in the input
 * order, passing each event through FormatItem. FormatItem casts the event to its concrete class
 * to read the directory user and comment, falls back to the installation's auth agent for the
 * name, and takes the action text from Resource1.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Lists the user actions on an archived alarm: who confirmed, rejected or deferred it, when,
    /// and with which comment.
    /// </summary>
    public class ArchiveUserCommentsViewModel : DependencyObject

    {

        #region Properties

        /// <summary>
        /// Registered without metadata, so Label reads null until SetAlarm or the setter assigns
        /// it; changes notify WPF bindings.
        /// </summary>
        private static readonly DependencyProperty LabelProperty =

         DependencyProperty.Register("Label", typeof(string), typeof(ArchiveUserCommentsViewModel));



        #endregion Properties



        #region Public Methods and Operators



        public string Label

        {

            get

            {

                return (string)this.GetValue(LabelProperty);

            }



            set

            {

                this.SetValue(LabelProperty, value);

            }

        }



        public string Caption

        {

            get { return Resource1.UserComments_Caption; }

        }



        /// <summary>
        /// The setter is private and only the constructor assigns it, so bindings stay attached to
        /// one collection that SetEvents changes in place.
        /// </summary>
        public ObservableCollection<ArchiveUserCommentsItemViewModel> ItemsBinding

        {

            get;

            private set;

        }





        public ArchiveUserCommentsViewModel()

        {

            this.ItemsBinding = new ObservableCollection<ArchiveUserCommentsItemViewModel>();

        }



        /// <summary>
        /// As with any DependencyObject property, this must run on the thread that created the view
        /// model.
        /// </summary>
        public void SetAlarm(string alarmName)

        {

            this.Label = alarmName;

        }



        /// <summary>
        /// Replaces all items. FormatItem returns null for other event types, and such events are
        /// not added to the collection.
        /// </summary>
        public void SetEvents(List<HeavyweightEvent> events)

        {

            // Clearing first keeps a second call from mixing rows of two alarms; a null list
            // throws in the loop only after the old rows are gone.
            this.ItemsBinding.Clear();

            foreach (HeavyweightEvent args in events)

            {

                ArchiveUserCommentsItemViewModel item = this.FormatItem(args);

                if (item != null)
                {
                    this.ItemsBinding.Add(item);
                }

            }

        }





        private ArchiveUserCommentsItemViewModel FormatItem(HeavyweightEvent args)

        {
            // Only confirm, reject and defer events carry a user and a comment.
            if (args.Type != SolneDor.Base.EventType.AlarmConfirmed && args.Type != SolneDor.Base.EventType.AlarmRejected && args.Type != SolneDor.Base.EventType.AlarmDeferred)
            {
                return null;
            }

            string name = null;
            if (args.Type == Base.EventType.AlarmConfirmed)
            {
                // Each cast relies on Type matching the event's runtime class; a mismatch throws
                // InvalidCastException.
                name = ((BusinessLogic.HeavyweightEvents.AlarmConfirmed)args).ActiveDirectoryUser;
            }
            else if (args.Type == Base.EventType.AlarmRejected)
            {
                name = ((BusinessLogic.HeavyweightEvents.AlarmRejected)args).ActiveDirectoryUser;
            }
            else if (args.Type == Base.EventType.AlarmDeferred)
            {
                name = ((BusinessLogic.HeavyweightEvents.AlarmDeferred)args).ActiveDirectoryUser;
            }

            // When no directory user name is stored, the name is looked up from the user with
            // CauseID; it stays null if that user is unknown.
            if (string.IsNullOrEmpty(name))
            {
                // This runs only when the directory name is null or empty, for example a
                // confirmation stored with an empty user name whose CauseID maps to a known user.
                var user = InstallationManager.GetInstance().GetInstallation(args.InstallationID).AuthAgent.GetUser(args.CauseID);

                if (user != null)
                {
                    name = user.Name;
                }
            }

 

            ArchiveUserCommentsItemViewModel item = new ArchiveUserCommentsItemViewModel();

            item.UserName = name;

            // The text comes from the parameterless ToString of Time, so its format is that type's
            // default.
            item.Time = args.Time.ToString();

            // The guard at the top admits only these three types, so exactly one branch sets
            // Action and Comment.
            if (args.Type == Base.EventType.AlarmConfirmed)
            {
                item.Action = Resource1.UserComment_Accepted;
                item.Comment = ((BusinessLogic.HeavyweightEvents.AlarmConfirmed)args).UserComment;
            }
            else if (args.Type == Base.EventType.AlarmDeferred)
            {
                item.Action = Resource1.UserComment_Deferred;
                item.Comment = ((BusinessLogic.HeavyweightEvents.AlarmDeferred)args).UserComment;
            }
            else if (args.Type == Base.EventType.AlarmRejected)
            {
                item.Action = Resource1.UserComment_Rejected;
                item.Comment = ((BusinessLogic.HeavyweightEvents.AlarmRejected)args).UserComment;
            }


            // UserName and Comment are passed on as stored and may be null or empty.
            return item;

        }

        #endregion
    }
}
