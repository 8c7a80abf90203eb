using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.LPR
{
	public class DeviceTimeLine : AbstractTimeLine
	{
		List<ChangeEvent> _eventsProperty;

		public DeviceTimeLine(long entityID) : base(entityID)
		{
			_eventsProperty = new List<ChangeEvent>();
		}

		/// <summary>
		/// Keeps only the events for this timeline's EntityID and sorts them by TimeAsLong, so
		/// FindEvent can scan in time order. Any earlier events are dropped first.
		/// </summary>
		public override void ParseEvents(IList<ChangeEvent> events)
		{
			_eventsProperty.Clear();
			
			foreach (var changeEvent in events)
			{
				if (changeEvent.EntityID == EntityID)
				{
					_eventsProperty.Add(changeEvent);
				}
			}
			
			_eventsProperty.Sort();
		}
		
		public override string ToString()
		{
			return string.Format("{0} for {1}, {2} events", GetType().Name, EntityID, _eventsProperty.Count);
		}

		public IEnumerable<long> GetCams(long time)
		{
			var evt = FindEvent(time);
			if(evt != null)
				return evt.Cams;

			return new List<long>();
		}

		public IEnumerable<long> GetLayers(long time)
		{
			var evt = FindEvent(time);
			if (evt != null)
				return evt.Layers;
			
			return new List<long>();
		}
		/// <summary>
		/// Returns the last event at or before time, or null when there are no events or time lies
		/// before the first one. With events at 10, 20 and 30, time 25 gives the event at 20.
		/// </summary>
		ChangeEvent FindEvent(long time)
		{
			if (_eventsProperty == null || _eventsProperty.Count == 0)
				return null;

			// time is prior to first event
			if (time < _eventsProperty[0].TimeAsLong)
			{
				// we don't have any information about the requested point in time
				// so we state that there are no more cameras
				return null;
			}

			// time is at or after last event
			if (time >= _eventsProperty[_eventsProperty.Count - 1].TimeAsLong)
			{
				return _eventsProperty[_eventsProperty.Count - 1];
			}

			// we skip index 0 because we have tested that time is higher than the first event
			for (int i = 1; i < _eventsProperty.Count; i++)
			{
				// Equal timestamps are not "greater", so a time matching an event exactly selects
				// that event.
				if (_eventsProperty[i].TimeAsLong > time)
				{
					return _eventsProperty[i - 1];
				}
			}

			return null;
		}
	}
}
