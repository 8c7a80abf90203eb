using System.Windows;

namespace SolneDor.Controls
{
	/// <summary>
	/// View model for one system event entry; instances order by event time so lists of them can be
	/// sorted chronologically.
	/// </summary>
	public class SystemEventViewModel : ViewModels.AbstractViewModel, System.IComparable<SystemEventViewModel>
	{
		private readonly BusinessLogic.HeavyweightEvents.Logging _event;
		private readonly System.DateTime _timeProperty;
		private readonly int _errorCodeProperty;

		public string TimeAsString { get { return _timeProperty.ToString(); } }
		public System.DateTime Time { get { return _timeProperty; } }
		public string CauseEventType { get; private set; }

		public string ErrorCode { get; private set; }

		public long EventID;

		/// <summary>
		/// We need to store the Guid to be able to update the camera name when the camera name changed.
		/// </summary>
		public System.Guid InstallationID;

		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="Source"/>.
		/// </summary>
		public static readonly System.Windows.DependencyProperty SourceProperty = System.Windows.DependencyProperty.Register("Source", typeof(string), typeof(SystemEventViewModel), new System.Windows.UIPropertyMetadata(string.Empty));

		/// <summary>
		/// The source of the event; camera, installation or server.
		/// </summary>
		public string Source
		{
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public SystemEventViewModel(BusinessLogic.HeavyweightEvents.Logging evt)
		{
			_event = evt;
			EventID = evt.EventID;
			_timeProperty = evt.Time;
			_errorCodeProperty = evt.ErrorNumber;
			Text = evt.EmailBody;
			InstallationID = evt.InstallationID;
			// Source is derived from the event rather than stored, so UpdateSourceDescription can
			// recompute it later from the same event.
			Source = ViewModels.SystemEventListViewModel.GetEventSourceName(_event);
			// The cause text is looked up by prefix plus the event's cause type; the out value is
			// used whether or not the lookup succeeds.
			TextResources.TextResourceHelper.TryGetValueForPrefixWithNumber("SystemNotification_EventType_", _event.CauseEventType, out string causeEventType);
			// A resolved-problem event shows both its cause and its error code wrapped in the
			// "resolved" formats, and the error code also carries the time stamp of the original
			// event.
			if (evt is BusinessLogic.HeavyweightEvents.ProblemResolved)
			{
				CauseEventType = string.Format(TextResources.Resource1.SystemEventResolved_CauseEvent, causeEventType);
				var evtResolved = (BusinessLogic.HeavyweightEvents.ProblemResolved)evt;
				ErrorCode = string.Format(TextResources.Resource1.SystemEventResolved_ErrorCode,
					_errorCodeProperty, evtResolved.TimeStampOfOriginalEvent);
			}
			else
			{
				CauseEventType = causeEventType;
				ErrorCode = _errorCodeProperty.ToString();
			}
		}

		/// <summary>
		/// We need to update the SourceDescription because the name of the camera will not be updated if the camera list in the server is changed.
		/// </summary>
		internal void UpdateSourceDescription()
		{
			Source = ViewModels.SystemEventListViewModel.GetEventSourceName(_event);
		}

		public override string ToString()
		{
			return string.Format("{0}, Text=\"{1}\"", GetType().Name, Source);
		}

		/// <summary>
		/// Ordering is by Time only, so two events with the same time compare as equal regardless
		/// of source or text.
		/// </summary>
		public int CompareTo(SystemEventViewModel other)
		{
			return Time.CompareTo(other.Time);
		}
	}
}
