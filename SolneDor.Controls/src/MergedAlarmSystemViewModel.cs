/*
 * Puts an alarm or a system event behind one set of properties so both can appear in one
 * time-ordered list. Each constructor sets one of the two public fields, and every property checks
 * Alarm first, using the alarm's data when it is non-null and SystemEvent's otherwise. Fields that
 * only one kind has fall back to fixed values on the other side: empty strings, -1 for AlarmID,
 * ImageIdentifier.Empty, or null for Actions and BackgroundColor. CompareTo orders by Time, so
 * sorting a list puts the oldest entry first.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Configuration;
using SolneDor.Controls.ViewModels;
using SolneDor.ImageResources;

namespace SolneDor.Controls
{
    public class MergedAlarmSystemViewModel : AbstractViewModel, IComparable<MergedAlarmSystemViewModel>
    {
        /// <summary>
        /// Each constructor sets only one of these two; when both are non-null, Alarm takes
        /// precedence in every property.
        /// </summary>
        public AlarmViewModel Alarm;
        public SystemEventViewModel SystemEvent;

        /// <summary>
        /// Uses DateTime.ToString with the current culture's default format.
        /// </summary>
        public string TimeAsString
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.Time.ToString();
                }
                else
                {
                    return this.SystemEvent.Time.ToString();
                }
            }
        }

        public DateTime Time
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.Time;
                }
                else
                {
                    return this.SystemEvent.Time;
                }
            }
        }

        /// <summary>
        /// CauseEventType, ErrorCode and Source exist only for system events and are empty strings
        /// for alarms.
        /// </summary>
        public string CauseEventType
        {
            get
            {
                if (this.Alarm != null)
                {
                    return String.Empty;
                }
                else
                {
                    return this.SystemEvent.CauseEventType;
                }
            }
        }

        public string ErrorCode
        {
            get
            {
                if (this.Alarm != null)
                {
                    return String.Empty;
                }
                else
                {
                    return this.SystemEvent.ErrorCode;
                }
            }
        }

        public string Source
        {
            get
            {
                if (this.Alarm != null)
                {
                    return String.Empty;
                }
                else
                {
                    return this.SystemEvent.Source;
                }
            }
        }

        public long EventID
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.TriggeredAlarm.EventID;
                }
                else
                {
                    return this.SystemEvent.EventID;
                }
            }
        }

        public Guid InstallationID
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.InstallationID;
                }
                else
                {
                    return this.SystemEvent.InstallationID;
                }
            }
        }

        /// <summary>
        /// -1 marks a system event, which carries no alarm ID.
        /// </summary>
        public long AlarmID
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.TriggeredAlarm.AlarmID;
                }
                else
                {
                    return -1;
                }
            }
        }

        public ImageIdentifier ImageIdentifier
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.ImageIdentifier;
                }
                else
                {
                    return ImageIdentifier.Empty;
                }
            }
        }

        public string Priority
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.Priority;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public string Status
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.Status;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// System events have no description of their own, so for them Description returns the same
        /// text as CauseEventType.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.Description;
                }
                else
                {
                    return this.SystemEvent.CauseEventType;
                }
            }
        }

        /// <summary>
        /// Null for system events, so bindings have to tolerate a missing action list.
        /// </summary>
        public GenericListViewModel<AlarmStatusViewModel> Actions
        {
            get
            {
                if (this.Alarm != null)
                {
                    return this.Alarm.Actions;
                }
                else
                {
                    return null;
                }
            }
        }

        public Brush BackgroundColor
        {
            get
            {
                if (this.Alarm != null)
                {
                    return Alarm.BackgroundColor;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Text is copied from the wrapped item once, at construction; later changes to the item's
        /// text are not reflected here.
        /// </summary>
        public MergedAlarmSystemViewModel(AlarmViewModel alarm)
        {
            this.Alarm = alarm;
            this.Text = alarm.Text;
        }

        public MergedAlarmSystemViewModel(SystemEventViewModel systemEvent)
        {
            this.SystemEvent = systemEvent;
            this.Text = systemEvent.Text;
        }

        /// <summary>
        /// Prints the type name and Source under the label Text; for an alarm, Source is empty,
        /// giving MergedAlarmSystemViewModel, Text="".
        /// </summary>
        public override string ToString()
        {
            const string Format = "{0}, Text=\"{1}\"";
            return String.Format(Format, this.GetType().Name, this.Source);
        }


        /// <summary>
        /// Compares by Time only: an alarm at 10:00 sorts after a system event at 09:30, and equal
        /// times compare as 0 whatever their kind.
        /// </summary>
        public int CompareTo(MergedAlarmSystemViewModel other)
        {
            return this.Time.CompareTo(other.Time);
        }
    }
}
