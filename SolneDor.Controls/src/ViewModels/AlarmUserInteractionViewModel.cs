/*
 * Backs the alarm popup by turning a triggered alarm into a name and message, offering earlier
 * comments for autocompletion and exposing confirm, defer and reject commands. The commands do not
 * act by themselves: each one calls a public callback that the owner must assign, and if that
 * callback is null the command does nothing. Before calling its callback, a command saves a
 * non-blank comment to a history whose entries are read from and written to the configuration. The
 * window position is restored from configuration at construction and written back through the base
 * class's store hooks.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolneDor.Controls.ViewModels
{
    public class AlarmUserInteractionViewModel : WindowPositioningViewModel
    {
        #region Fields

        /// <summary>
        /// Stores the last used comments.
        /// </summary>
        private Base.History _autoCompleteHistory;

        /// <summary>
        /// The alarm entity.
        /// </summary>
        private SolneDor.BusinessLogic.HeavyweightEntities.Alarm _alarmEntity;

        /// <summary>
        /// The triggered alarm.
        /// </summary>
        private SolneDor.BusinessLogic.HeavyweightEntities.TriggeredAlarm _alarm;

        /// <summary>
        /// The callback to confirm the alarm.
        /// </summary>
        public Action ConfirmAlarmCallback;

        /// <summary>
        /// The callback to defer the alarm.
        /// </summary>
        public Action DeferAlarmCallback;

        /// <summary>
        /// The callback to reject the alarm.
        /// </summary>
        public Action RejectAlarmCallback;

        /// <summary>
        /// The alarm name.
        /// </summary>
        private string _alarmName;

        /// <summary>
        /// The alarm message.
        /// </summary>
        private string _alarmMessage;

        /// <summary>
        /// The comment for the alarm.
        /// </summary>
        private string _comment;

        /// <summary>
        /// The list for the comment autocompletion.
        /// </summary>
        private ObservableCollection<string> _autoCompleteList;

        #endregion

        #region Properties

        public string AlarmName
        {
            get
            {
                return _alarmName;
            }
            set
            {
                // The property name is passed as a string literal, so it must be kept in step with
                // the property name if the property is renamed.
                this.Set(ref _alarmName, value, false, "AlarmName");
            }
        }

        public string AlarmMessage
        {
            get
            {
                return _alarmMessage;
            }
            set
            {
                this.Set(ref _alarmMessage, value, false, "AlarmMessage");
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                this.Set(ref _comment, value, false, "Comment");
            }
        }

        public ObservableCollection<string> AutoCompleteList
        {
            get
            {
                return _autoCompleteList;
            }
            set
            {
                // Replacing the whole collection goes through Set, while items added to the
                // existing collection are announced by ObservableCollection's own change
                // notifications.
                this.Set(ref _autoCompleteList, value, false, "AutoCompleteList");
            }
        }

        /// <summary>
        /// Gets the installation ID.
        /// </summary>
        public Guid InstallationID
        {
            get
            {
                if(this._alarm == null)
                {
                    return Guid.Empty;
                }
                else
                {
                    return this._alarm.InstallationID;
                }
            }
        }

        /// <summary>
        /// The three commands are created only in the constructor and have private setters, so
        /// views bind to fixed instances.
        /// </summary>
        public RelayCommand ConfirmAlarmCommand
        {
            get;
            private set;
        }

        public RelayCommand DeferAlarmCommand
        {
            get;
            private set;
        }

        public RelayCommand RejectCommand
        {
            get;
            private set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Both alarm and alarm.Alarm are dereferenced right away, so neither may be null.
        /// </summary>
        public AlarmUserInteractionViewModel(TriggeredAlarm alarm)
        {
            _alarm = alarm;
            _alarmEntity = alarm.Alarm;
            AlarmName = alarm.Alarm.Name;
            AlarmMessage = alarm.Alarm.PopupMessage;
            // Only AlarmTriggered events extend the message; for any other event type,
            // AlarmMessage stays exactly the alarm's PopupMessage.
            if (alarm.Event is AlarmTriggered)
            {
                AlarmTriggered alarmEvent = alarm.Event as AlarmTriggered;
                if (alarmEvent != null)
                {
                    // A null L is skipped like an empty one; only a non-empty value
                    // is appended. For example, L "Gate" and trigger text "Motion" turn
                    // "Intrusion" into "Intrusion [Gate] [Motion]".
                    if (!string.IsNullOrEmpty(alarmEvent.L))
                    {
                        AlarmMessage += " [" + alarmEvent.L + "]";
                    }
                    // Unlike L, the trigger text is checked with IsNullOrWhiteSpace, so a text of
                    // "  " is skipped, while an L of "  " would still append " [  ]".
                    if (!String.IsNullOrWhiteSpace(alarmEvent.AlarmTriggerText))
                    {
                        AlarmMessage += " [" + alarmEvent.AlarmTriggerText + "]";
                    }
                }
            }

            // The callbacks are still null at this point; the owner must assign the public
            // callback fields after construction, or the commands will do nothing.
            ConfirmAlarmCommand = new RelayCommand(ConfirmAlarm);
            DeferAlarmCommand = new RelayCommand(DeferAlarm);
            RejectCommand = new RelayCommand(RejectAlarm);

            // The base class's position properties are seeded from the stored location; later
            // moves come back through StoreNewWindowPositionLeft and StoreNewWindowPositionTop.
            WindowPositionLeft = ConfigurationManager.Conf.AlarmWindowLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.AlarmWindowLocation.Top;

            // The getter is a lambda, so each history access reads
            // ConfigurationManager.Conf.AlarmCommentHistory at that moment rather than a snapshot,
            // and changes are written back through the setter lambda.
            _autoCompleteHistory = new History(ConfigurationManager.Conf.AlarmCommentHistoryMaxSize, () => { return ConfigurationManager.Conf.AlarmCommentHistory; }, entries => ConfigurationManager.Conf.AlarmCommentHistory = entries);

            // The list is filled once here; comments saved later by the commands reach the history
            // but are not added to this instance's list.
            AutoCompleteList = new ObservableCollection<string>();
            AutoCompleteList.AddRange(_autoCompleteHistory.GetAllLastUsed());
        }
        #endregion

        #region Methods

        /// <summary>
        /// Confirm the alarm.
        /// </summary>
        private void ConfirmAlarm(object state)
        {
            // With no callback assigned, the comment is not saved either, so an unhandled action
            // leaves the history unchanged.
            if (ConfirmAlarmCallback != null)
            {
                // Empty or whitespace-only comments are not recorded, so blank entries never enter
                // the autocomplete history.
                if (!string.IsNullOrWhiteSpace(Comment))
                {
                    _autoCompleteHistory.SetLastUsed(Comment, true);
                }
               // The history is updated before the callback runs, so the comment stays saved even
               // if the callback throws.
               ConfirmAlarmCallback();
            }
        }
        
        /// <summary>
        /// Defer the alarm.
        /// </summary>
        private void DeferAlarm(object state)
        {
           // Same sequence as confirming: a non-blank comment is saved only when a defer callback
           // exists, and it is saved before that callback runs.
           if (DeferAlarmCallback != null)
            {
                if (!string.IsNullOrWhiteSpace(Comment))
                {
                    _autoCompleteHistory.SetLastUsed(Comment, true);
                }
                DeferAlarmCallback();
            }  
        }
 
        /// <summary>
        /// Reject the alarm.
        /// </summary>
        private void RejectAlarm(object state)
        {
            // Same sequence again for rejecting, so all three actions record comments identically.
            if (RejectAlarmCallback != null)
            {
               if (!string.IsNullOrWhiteSpace(Comment))
                {
                    _autoCompleteHistory.SetLastUsed(Comment, true);
                }
                RejectAlarmCallback();
            }
        }


        protected override void StoreNewWindowPositionLeft()
        {
            // The explicit int cast drops any fractional part of the position; for example, a left
            // of 120.7 is stored as 120.
            ConfigurationManager.Conf.AlarmWindowLocation.Left = (int)WindowPositionLeft;
        }

        protected override void StoreNewWindowPositionTop()
        {
            // Like the left edge, the top position loses any fraction when it is stored in the
            // configuration.
            ConfigurationManager.Conf.AlarmWindowLocation.Top = (int)WindowPositionTop;
        }
        #endregion
    }
}
