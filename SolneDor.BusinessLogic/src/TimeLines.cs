/*
 * Builds time-indexed views of which entities apply at a given moment. TimeInfo supplies a long
 * timestamp and the ordering used to sort events and cache entries. A ChangeEvent records, for one
 * entity at one time, the cameras and layers associated with it. DeviceTimeLine keeps one entity's
 * events and reports the cameras or layers current at a time, while CameraTimeLine folds every
 * entity's events into consecutive TimeRangeWithEntityIDs listing the entities that include the
 * camera. TimeInfoCache holds sorted ITimeInfo objects and finds those near a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	// base class for the TimeLines of cameras and devices
	public abstract class AbstractTimeLine
	{
		private long _entityIDProperty;

		public long EntityID
		{
			get { return _entityIDProperty; }
		}

		public AbstractTimeLine(long entityID)
		{
			this._entityIDProperty = entityID;
		}

		public abstract void ParseEvents(IList<ChangeEvent> events);
	}

	public class DeviceTimeLine : AbstractTimeLine
	{
		private List<ChangeEvent> _eventsProperty;

		public DeviceTimeLine(long entityID) : base(entityID)
		{
			this._eventsProperty = new List<ChangeEvent>();
		}

		/// <summary>
		/// Replaces any previous contents with this entity's events only, then sorts them by
		/// TimeInfo's comparison into ascending TimeAsLong, the order FindEvent's scan depends on.
		/// </summary>
		public override void ParseEvents(IList<ChangeEvent> events)
		{
			this._eventsProperty.Clear();
			foreach (ChangeEvent e in events)
			{
				if (e.EntityID == this.EntityID)
				{
					this._eventsProperty.Add(e);
				}
			}
			this._eventsProperty.Sort();
		}

		/// <summary>
		/// Returns a read-only view of the cameras of the event in force at time, or a new empty
		/// list when time precedes every event or no events were parsed.
		/// </summary>
		public IEnumerable<long> GetCams(long time)
		{
			ChangeEvent changeEvent = this.FindEvent(time);
			if (changeEvent != null)
			{
				return changeEvent.Cams;
			}
			return new List<Int64>();
		}

		public IEnumerable<long> GetLayers(long time)
		{
			ChangeEvent changeEvent = this.FindEvent(time);
			if (changeEvent != null)
			{
				return changeEvent.Layers;
			}
			return new List<Int64>();
		}

		/// <summary>
		/// Null if time precedes the first event, and the last event if time is at or after it. Otherwise
		/// returns the event before the first later one. E.g. events at 10, 20, 30: time 25 gives
		/// 20, 5 gives null, 40 gives 30.
		/// </summary>
		private ChangeEvent FindEvent(long time)
		{
			if (_eventsProperty == null || _eventsProperty.Count == 0)
			{
				return null;
			}
			else if (time < this._eventsProperty[0].TimeAsLong)
			{
				return null;
			}
			else if (time >= this._eventsProperty[this._eventsProperty.Count - 1].TimeAsLong)
			{
				return this._eventsProperty[this._eventsProperty.Count - 1];
			}
			else
			{
				// Here time lies between the first and last event times, so the loop finds the
				// first event later than time and returns its predecessor.
				for (int i = 1; i < this._eventsProperty.Count; ++i)
				{
					if (this._eventsProperty[i].TimeAsLong > time)
					{
						return this._eventsProperty[i - 1];
					}
				}
			}
			return null;
		}

		public override String ToString()
		{
			return String.Format("{0} for {1}, {2} events", base.GetType().Name, this.EntityID, this._eventsProperty.Count);
		}
	}

	public class TimeInfo : ITimeInfo
	{
		/// <summary>
		/// -1 marks a time that was never set.
		/// </summary>
		protected long TimeAsLongProperty = -1;

		public virtual long TimeAsLong
		{
			get
			{
				return this.TimeAsLongProperty;
			}
			set
			{
				this.TimeAsLongProperty = value;
			}
		}

		public virtual DateTime Time
		{
			get
			{
				return TimeConversion.LongToDateTime(this.TimeAsLong);
			}
			set
			{
				this.TimeAsLong = TimeConversion.DateTimeToLong(value);
			}
		}

		/// <summary>
		/// A null other counts as smaller, so nulls go first in an ascending sort.
		/// </summary>
		public virtual int CompareTo(ITimeInfo timeinfo)
		{
			if (timeinfo == null)
			{
				return 1;
			}
			return this.TimeAsLong.CompareTo(timeinfo.TimeAsLong);
		}

		/// <summary>
		/// An object that is not an ITimeInfo becomes null through as, so it also counts as smaller
		/// and gives 1.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			return this.CompareTo(obj as ITimeInfo);
		}
	}

	/// <summary>
	/// Keeps ITimeInfo objects in ascending time order; SetObjects replaces the whole content and
	/// sorts it, and each lookup scans the whole list.
	/// </summary>
	public class TimeInfoCache<T> where T : class, ITimeInfo
	{
		List<T> _cache;

		public TimeInfoCache()
		{
			_cache = new List<T>();
		}

		public int Count
		{
			get
			{
				if (_cache != null)
				{
					return _cache.Count;
				}
				return 0;
			}
		}

		/// <summary>
		/// On an empty cache Start is Int64.MinValue and Stop is Int64.MaxValue, so the span looks
		/// unbounded rather than empty.
		/// </summary>
		public Int64 Start
		{
			get
			{
				if (_cache == null || _cache.Count == 0)
				{
					return Int64.MinValue;
				}
				return _cache[0].TimeAsLong;
			}
		}

		public Int64 Stop
		{
			get
			{
				if (_cache == null || _cache.Count == 0)
				{
					return Int64.MaxValue;
				}
				return _cache[_cache.Count - 1].TimeAsLong;
			}
		}

		public void Clear()
		{
			_cache.Clear();
		}

		/// <summary>
		/// A null list just empties the cache.
		/// </summary>
		public void SetObjects(IEnumerable<T> list)
		{
			_cache.Clear();
			if (list != null)
			{
				_cache.AddRange(list);
				_cache.Sort();
			}
		}

		/// <summary>
		/// Both bounds are exclusive, and the result is lazy because it reads _cache only when
		/// enumerated; e.g. time 100, deltaBefore 10 and deltaAfter 20 yield items at 91 to 119 but
		/// not at 90 or 120. Changing the cache during enumeration makes the List enumerator throw.
		/// </summary>
		public IEnumerable<T> GetNearestObjects(Int64 time, Int64 deltaBefore, Int64 deltaAfter)
		{
			var range_start = time - deltaBefore;
			var range_stop = time + deltaAfter;
			foreach (var item in _cache)
			{
				var time2 = item.TimeAsLong;
				if (time2 > range_start && time2 < range_stop)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Picks the candidate with the smallest absolute distance and returns null if none lies in
		/// range. On a tie the strict comparison keeps the earlier item in sorted order; e.g. time
		/// 100 with items at 95 and 105 returns 95.
		/// </summary>
		public T GetNearestObject(Int64 time, Int64 deltaBefore, Int64 deltaAfter)
		{
			var items = this.GetNearestObjects(time, deltaBefore, deltaAfter);

			T result = null;
			var delta = Int64.MaxValue;
			foreach (var item in items)
			{
				var nDelta = Math.Abs(item.TimeAsLong - time);
				if (nDelta < delta)
				{
					result = item;
					delta = nDelta;
				}
			}

			return result;
		}

		public T GetNearestObject(Int64 time, Int64 delta)
		{
			return this.GetNearestObject(time, delta, delta);
		}

		public IEnumerable<T> GetNearestObjects(Int64 time, Int64 delta)
		{
			return this.GetNearestObjects(time, delta, delta);
		}
	}

	public class ChangeEvent : TimeInfo
	{
		/// <summary>
		/// Defaults to 1 unless the creator sets it.
		/// </summary>
		public Int64 EntityID = 1;

		private List<long> _camsProperty = new List<Int64>();
		/// <summary>
		/// Each access wraps the live list, so a returned view shows entities added later but
		/// cannot be changed through.
		/// </summary>
		public ICollection<long> Cams
		{
			get { return new ReadOnlyCollection<Int64>(this._camsProperty); }
		}

		private List<long> _layersProperty = new List<Int64>();
		public ICollection<long> Layers
		{
			get { return new ReadOnlyCollection<Int64>(this._layersProperty); }
		}

		/// <summary>
		/// Looks the ID up through the installation's entity agent. Cameras and their subtypes go
		/// to Cams and layers to Layers; unknown IDs and other types are dropped. Nothing prevents
		/// the same ID from being added twice.
		/// </summary>
		public void AddAssociatedEntity(long id, Guid installationID)
		{
			var entity = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(id);
			if (entity != null)
			{
				if (entity.IsEqualOrSubtypeOf(EntityType.Camera))
				{
					this._camsProperty.Add(id);
				}
				else if (entity.IsEqualOrSubtypeOf(EntityType.Layer))
				{
					this._layersProperty.Add(id);
				}
			}
		}

		public void AddAssociatedEntities(IEnumerable<Int64> entities, Guid installationID)
		{
			foreach (var id in entities)
			{
				this.AddAssociatedEntity(id, installationID);
			}
		}

		public override String ToString()
		{
			var result = new System.Text.StringBuilder();
			result.AppendFormat("ChangeEvent for {0} @ {1} / {2}, ", this.EntityID, this.TimeAsLong, this.Time);

			if (this._camsProperty.Count == 0)
			{
				result.Append("no cams");
			}
			else
			{
				result.AppendFormat("{0} cam{1}", this._camsProperty.Count, (this._camsProperty.Count == 1 ? "" : "s"));
				foreach (var id in this._camsProperty)
				{
					result.AppendFormat(", {0}", id);
				}
			}
			if (this._layersProperty.Count == 0)
			{
				result.Append(", no layers");
			}
			else
			{
				result.AppendFormat(", {0} layer{1}", this._layersProperty.Count, (this._layersProperty.Count == 1 ? "" : "s"));
				foreach (var id in this._layersProperty)
				{
					result.AppendFormat(", {0}", id);
				}
			}

			return result.ToString();
		}
	}

	/// <summary>
	/// Time span with both ends inclusive and -1 meaning unset, together with the entity IDs valid
	/// across it.
	/// </summary>
	public class TimeRangeWithEntityIDs
	{
		public Int64 StartAsLong = -1;
		public DateTime Start
		{
			get
			{
				return TimeConversion.LongToDateTime(StartAsLong);
			}
			set
			{
				StartAsLong = TimeConversion.DateTimeToLong(value);
			}
		}

		public Int64 StopAsLong = -1;
		public DateTime Stop
		{
			get
			{
				return TimeConversion.LongToDateTime(StopAsLong);
			}
			set
			{
				StopAsLong = TimeConversion.DateTimeToLong(value);
			}
		}

		public List<long> EntityIDs = new List<Int64>();

		/// <summary>
		/// E.g. Start 100 and Stop 199 contain 100 and 199 but not 200.
		/// </summary>
		public bool ContainsTime(long time)
		{
			return (StartAsLong <= time && time <= StopAsLong);
		}

		public override String ToString()
		{
			var result = new System.Text.StringBuilder();
			result.AppendFormat("{0} [{1}/{2}] [{3}/{4}]", this.GetType().Name, this.StartAsLong, this.StopAsLong, this.Start, this.Stop);
			if (this.EntityIDs.Count == 0)
			{
				result.Append(" no EntityIDs");
			}
			else
			{
				result.Append(" EntityIDs:");
				foreach (var id in this.EntityIDs)
				{
					result.AppendFormat(" {0}", id);
				}
			}
			return result.ToString();
		}
	}

	public class CameraTimeLine : AbstractTimeLine
	{
		private List<TimeRangeWithEntityIDs> _ranges;

		public CameraTimeLine(long entityID) : base(entityID)
		{
			this._ranges = new List<TimeRangeWithEntityIDs>();
		}

		/// <summary>
		/// Sorts a copy, so the caller's list keeps its order.
		/// </summary>
		public override void ParseEvents(IList<ChangeEvent> events)
		{
			var copy_list = new List<ChangeEvent>(events);
			copy_list.Sort();
			this.ParseSortedEvents(copy_list);
		}

		/// <summary>
		/// Expects events in ascending time order. It starts with one range from 0 to
		/// TimeConversion.MaxAsLong with no entities. Each event that adds or removes its EntityID
		/// from the set including this camera ends the last range at the event time minus 1 and
		/// opens a new range from the event time with the updated set; events that change nothing
		/// add no range. E.g. for camera 5, entity 10 adding it at 100, entity 11 adding it at 200
		/// and entity 10 dropping it at 300 give [0,99] none, [100,199] {10}, [200,299] {10,11} and
		/// [300,Max] {11}.
		/// </summary>
		public void ParseSortedEvents(IList<ChangeEvent> events)
		{
			this._ranges.Clear();

			var currentRange = new TimeRangeWithEntityIDs();
			currentRange.StartAsLong = 0;
			currentRange.StopAsLong = TimeConversion.MaxAsLong;
			this._ranges.Add(currentRange);

			var currentEntities = new List<Int64>();
			foreach (ChangeEvent e in events)
			{
				if (currentEntities.Contains(e.EntityID))
				{
					if (!e.Cams.Contains(this.EntityID))
					{
						// Two changes at the same time leave a range whose Stop is one below its
						// Start, and ContainsTime never matches such a range.
						this._ranges[this._ranges.Count - 1].StopAsLong = e.TimeAsLong - 1;
						currentEntities.Remove(e.EntityID);
						currentRange = new TimeRangeWithEntityIDs();
						currentRange.StartAsLong = e.TimeAsLong;
						currentRange.StopAsLong = TimeConversion.MaxAsLong;
						currentRange.EntityIDs.AddRange(currentEntities);
						this._ranges.Add(currentRange);
					}
				}
				else
				{
					if (e.Cams.Contains(this.EntityID))
					{
						this._ranges[this._ranges.Count - 1].StopAsLong = e.TimeAsLong - 1;
						currentEntities.Add(e.EntityID);
						currentRange = new TimeRangeWithEntityIDs();
						currentRange.StartAsLong = e.TimeAsLong;
						currentRange.StopAsLong = TimeConversion.MaxAsLong;
						currentRange.EntityIDs.AddRange(currentEntities);
						this._ranges.Add(currentRange);
					}
				}
			}
		}

		/// <summary>
		/// Copies the ranges from the one containing start up to and including the one containing
		/// stop. It then clamps the first copy's Start and the last copy's Stop to the request and
		/// drops copies with no entities. With the ranges above, 150 to 250 gives [150,199] {10}
		/// and [200,250] {10,11}. If no range contains start, e.g. for a negative start, the result
		/// is empty.
		/// </summary>
		public IList<TimeRangeWithEntityIDs> GetTimeRanges(long start, long stop)
		{
			var result = new List<TimeRangeWithEntityIDs>();

			var copy = false;
			foreach (TimeRangeWithEntityIDs tr in this._ranges)
			{
				if (tr.ContainsTime(start))
				{
					copy = true;
				}

				if (copy)
				{
					this.AddCopyToList(tr, ref result);
				}

				if (tr.ContainsTime(stop))
				{
					break;
				}
			}

			if (result.Count != 0)
			{
				result[0].StartAsLong = Math.Max(result[0].StartAsLong, start);
				result[result.Count - 1].StopAsLong = Math.Min(result[result.Count - 1].StopAsLong, stop);
				result.RemoveAll((range) => range.EntityIDs.Count == 0);
			}

			return result;
		}

		/// <summary>
		/// Copies the range so the clamping in GetTimeRanges leaves the stored ranges unchanged.
		/// </summary>
		private void AddCopyToList(TimeRangeWithEntityIDs tr, ref List<TimeRangeWithEntityIDs> list)
		{
			var copy = new TimeRangeWithEntityIDs();
			copy.EntityIDs.AddRange(tr.EntityIDs);
			copy.StartAsLong = tr.StartAsLong;
			copy.StopAsLong = tr.StopAsLong;
			list.Add(copy);
		}

		public override string ToString()
		{
			return String.Format("{0} for {1}, {2} timeranges", this.GetType().Name, this.EntityID, this._ranges.Count);
		}
	}
}
