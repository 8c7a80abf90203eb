/*
 * Wraps one Logging event for display. It copies the ID, time, description, installation and error
 * number once, resolves the source name through SystemEventListViewModel and looks up the event
 * type text from resources by number. CompareTo orders by Time ascending, which the list negates
 * to show the newest first.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.SurveillanceMode
{
	public class SystemEventViewModel : AbstractViewModel, IComparable<SystemEventViewModel>
	{
		public long EventID;
		public Guid InstallationID;
		Logging _event;

		public DateTime Time { get; }
		public string Description { get; private set; }
		public string ErrorCode { get; private set; }
		private string _source;
		public string Source
		{
			get => _source;
			set => this.Set(ref _source, value, nameof(Source));
		}

		/// <summary>
		/// Read from the stored event on each access.
		/// </summary>
		public long SourceID => _event.GetDownwardCompatibleSourceID();

		public EventType EventType => (EventType)_event.CauseEventType;

		public SystemEventViewModel(Logging evt)
		{
			_event = evt;
			EventID = evt.EventID;
			Time = evt.Time;
			Description = evt.EmailBody;
			InstallationID = evt.InstallationID;
			Source = SystemEventListViewModel.GetEventSourceName(_event);
			TextResourceHelper.TryGetValueForPrefixWithNumber("SystemNotification_EventType_", _event.CauseEventType, out string resvalu);
			this.Text = resvalu;
			ErrorCode = evt.ErrorNumber.ToString();
		}

		/// <summary>
		/// Recomputes Source from the stored event, so its installation-qualified name can change
		/// after other installations connect.
		/// </summary>
		internal void UpdateSourceDescription()
		{
			Source = SystemEventListViewModel.GetEventSourceName(_event);
		}

		public override string ToString()
		{
			return GetType().Name + ", Text=\"" + Source + "\"";
		}

		public int CompareTo(SystemEventViewModel other)
		{
			return Time.CompareTo(other.Time);
		}
	}
}
