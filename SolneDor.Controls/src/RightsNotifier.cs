/*
 * Collects changes to user rights and shows them as one information dialog. Each new distinct
 * change restarts a one-shot 100 ms timer, so a burst of changes produces a single notification.
 * When the timer fires, the notification is built on the Dispatcher's thread, with granted and
 * prohibited rights listed under separate headings. The pending list is then cleared. The
 * Dispatcher field must be assigned from outside, or no dialog is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class RightsNotifier
    {
        public static Dispatcher Dispatcher;
        /// <summary>
        /// Pending changes, kept sorted by the right type's Index and free of duplicate
        /// type-and-mode pairs.
        /// </summary>
        static ObservableCollection<Tuple<RightType, RightsNotifierMode>> ChangedRights = new ObservableCollection<Tuple<RightType, RightsNotifierMode>>();
        static Timer Timer;
        public static void ChangedRight(RightType type, RightsNotifierMode mode)
        {
            ChangedRight(new Tuple<RightType, RightsNotifierMode>(type, mode));
        }
        /// <summary>
        /// A change already pending with the same type and mode is ignored and does not restart the
        /// timer. A due time of 100 with period -1 fires once. Example: distinct changes at 0 ms
        /// and 60 ms fire together at about 160 ms.
        /// </summary>
        public static void ChangedRight(Tuple<RightType, RightsNotifierMode> changedRight)
        {
            var find = ChangedRights.Find(e => e.Item1 == changedRight.Item1 && e.Item2 == changedRight.Item2);
            if (find == null)
            {
                ChangedRights.Add(changedRight);
                ChangedRights.Sort((e1, e2) => e1.Item1.Index() - e2.Item1.Index());
                int interval = 100;
                if (Timer == null)
                {
                    Timer = new Timer(OnTimerExecution, null, interval, -1);
                }
                else
                {
                    Timer.Change(interval, -1);
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread. Disposing and nulling the timer makes the next change create a
        /// fresh one.
        /// </summary>
        private static void OnTimerExecution(object arg)
        {
            Timer.Dispose();
            Timer = null;
            NotifyAboutRightChanges();
        }
        /// <summary>
        /// Off the dispatcher thread, the call re-enters itself through a synchronous Invoke and
        /// returns, so the list is built and cleared on that thread. Grant entries are listed under
        /// the granted-rights heading and Prohibit entries under the prohibited-rights heading.
        /// Each section appears only if it has entries, and the dialog only if any text exists.
        /// </summary>
        private static void NotifyAboutRightChanges()
        {
            if ((Dispatcher != null) && (!Dispatcher.CheckAccess()))
            {
                Dispatcher.Invoke(new Action(NotifyAboutRightChanges));
                return;
            }
            if ((Dispatcher != null) && (Dispatcher.CheckAccess()))
            {
                StringBuilder prohibitedRights = new StringBuilder();
                StringBuilder changedRights = new StringBuilder();
                foreach (Tuple<RightType, RightsNotifierMode> changedRight in ChangedRights)
                {
                    if (changedRight.Item2 == RightsNotifierMode.Grant)
                    {
                        prohibitedRights.AppendLine(changedRight.Item1.String());
                    }
                    if (changedRight.Item2 == RightsNotifierMode.Prohibit)
                    {
                        changedRights.AppendLine(changedRight.Item1.String());
                    }
                }
                string prohibitedRightsString = prohibitedRights.ToString();
                string changedRightsString = changedRights.ToString();
                StringBuilder notificationStringBuilder = new StringBuilder();
                if (prohibitedRightsString != null && !prohibitedRightsString.Equals(string.Empty))
                {
                    notificationStringBuilder.AppendLine(Resource1.RightsNotification_GrantedRights);
                    notificationStringBuilder.AppendLine(prohibitedRightsString);
                }
                if (changedRightsString != null && !changedRightsString.Equals(string.Empty))
                {
                    notificationStringBuilder.AppendLine(Resource1.RightsNotification_ProhibitedRights);
                    notificationStringBuilder.AppendLine(changedRightsString);
                }
                string infoMessage = notificationStringBuilder.ToString();
                if (infoMessage != null && !infoMessage.Equals(string.Empty))
                {
                    VmsDialogs.ShowInfo(Resource1.RightsNotification_Message, infoMessage);
                }
            }
            // Runs even when Dispatcher is null, so changes pending at that moment are discarded
            // without a dialog.
            ChangedRights.Clear();
        }
    }

    public enum RightsNotifierMode
    {
        Grant = 0,
        Prohibit = 1
    }
}
