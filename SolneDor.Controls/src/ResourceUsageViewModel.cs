/*
 * Turns a resource collector's samples into chart series and summary figures for binding. Each
 * time the collector reports an entry, the handler moves onto the UI thread and reads the newest
 * entry. It converts the three memory figures to whole MB, keeps thread and handle counts raw, and
 * appends all five values under one timestamp. It then updates the running min, max and mean
 * properties and compacts every series so that older points collapse into per-hour and per-minute
 * means. Start and Stop switch the collector on and off, and Dispose stops it.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Linq;

namespace SolneDor.Controls
{
	/// <summary>
	/// Samples process resources from a collector and keeps series in MB for memory and raw counts
	/// for threads and handles, plus running min, max and mean.
	/// </summary>
	public class ResourceUsageViewModel : DependencyObject, IDisposable
	{
		/// <summary>
		/// Minimums start at int.MaxValue and maximums at 0 so the first sample sets both.
		/// </summary>
		public static readonly DependencyProperty MinimumVirtualMemoryProperty = DependencyProperty.Register(nameof(MinimumVirtualMemory), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(int.MaxValue));
		public static readonly DependencyProperty MaximumVirtualMemoryProperty = DependencyProperty.Register(nameof(MaximumVirtualMemory), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0));
		/// <summary>
		/// Means start at 0.0 and are replaced by the first sample's value, since that sample's
		/// mean is the value itself.
		/// </summary>
		public static readonly DependencyProperty AverageVirtualEntriesProperty = DependencyProperty.Register(nameof(AverageVirtualEntries), typeof(double), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0.0));

		public static readonly DependencyProperty MinimumWorkingSetProperty = DependencyProperty.Register(nameof(MinimumWorkingSet), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(int.MaxValue));
		public static readonly DependencyProperty MaximumWorkingSetProperty = DependencyProperty.Register(nameof(MaximumWorkingSet), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0));
		public static readonly DependencyProperty DurchschnittWorkingSetProperty = DependencyProperty.Register(nameof(DurchschnittWorkingSet), typeof(double), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0.0));

		public static readonly DependencyProperty MinimumCommitSizeProperty = DependencyProperty.Register(nameof(MinimumCommitSize), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(int.MaxValue));
		public static readonly DependencyProperty MaximumCommitSizeProperty = DependencyProperty.Register(nameof(MaximumCommitSize), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0));
		public static readonly DependencyProperty AverageCommitSizeProperty = DependencyProperty.Register(nameof(AverageCommitSize), typeof(double), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0.0));

		public static readonly DependencyProperty MinimumThreadsProperty = DependencyProperty.Register(nameof(MinimumThreads), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(int.MaxValue));
		public static readonly DependencyProperty MaximumThreadsProperty = DependencyProperty.Register(nameof(MaximumThreads), typeof(int), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0));
		public static readonly DependencyProperty AverageThreadsProperty = DependencyProperty.Register(nameof(AverageThreads), typeof(double), typeof(ResourceUsageViewModel), new UIPropertyMetadata(0.0));

		/// <summary>
		/// Created and subscribed in the constructor; each event handler call reads only the last
		/// item of its Entries list.
		/// </summary>
		private SolneDor.Base.ResourceUsageCollector _collector;

		// Running totals over every raw sample, so merged points do not change the means.
		private long _sampleCount;
		/// <summary>
		/// Memory sums are kept in MB, the thread sum as a raw count; handles have no sum because
		/// no mean is kept for them.
		/// </summary>
		private double _virtualMemorySum;
		private double _commitSizeSum;
		private double _workingSetSum;
		private double _threadsSum;

		/// <summary>
		/// Each point pairs local sample time with a value; memory series hold whole MB, Threads
		/// and Handles raw counts. Older points are later replaced by merged points, so a series is
		/// not one point per sample.
		/// </summary>
		public ObservableCollection<Tuple<DateTime, long>> VirtualMemoryEntries { get; protected set; }
		public ObservableCollection<Tuple<DateTime, long>> CommitSize { get; protected set; }
		public ObservableCollection<Tuple<DateTime, long>> WorkingSet { get; protected set; }
		public ObservableCollection<Tuple<DateTime, long>> Threads { get; protected set; }
		public ObservableCollection<Tuple<DateTime, long>> Handles { get; protected set; }

		/// <summary>
		/// Stored as int, while samples are long; the handler casts when it sets a new extreme.
		/// </summary>
		public int MinimumVirtualMemory
		{
			get { return (int)GetValue(MinimumVirtualMemoryProperty); }
			set { this.SetValue(MinimumVirtualMemoryProperty, value); }
		}

		public int MaximumVirtualMemory
		{
			get { return (int)GetValue(MaximumVirtualMemoryProperty); }
			set { this.SetValue(MaximumVirtualMemoryProperty, value); }
		}

		public double AverageVirtualEntries
		{
			get { return (double)GetValue(AverageVirtualEntriesProperty); }
			set { this.SetValue(AverageVirtualEntriesProperty, value); }
		}

		public int MinimumWorkingSet
		{
			get { return (int)GetValue(MinimumWorkingSetProperty); }
			set { this.SetValue(MinimumWorkingSetProperty, value); }
		}

		public int MaximumWorkingSet
		{
			get { return (int)GetValue(MaximumWorkingSetProperty); }
			set { this.SetValue(MaximumWorkingSetProperty, value); }
		}

		public double DurchschnittWorkingSet
		{
			get { return (double)GetValue(DurchschnittWorkingSetProperty); }
			set { this.SetValue(DurchschnittWorkingSetProperty, value); }
		}

		public int MinimumCommitSize
		{
			get { return (int)GetValue(MinimumCommitSizeProperty); }
			set { this.SetValue(MinimumCommitSizeProperty, value); }
		}

		public int MaximumCommitSize
		{
			get { return (int)GetValue(MaximumCommitSizeProperty); }
			set { this.SetValue(MaximumCommitSizeProperty, value); }
		}

		public double AverageCommitSize
		{
			get { return (double)GetValue(AverageCommitSizeProperty); }
			set { this.SetValue(AverageCommitSizeProperty, value); }
		}

		public int MinimumThreads
		{
			get { return (int)GetValue(MinimumThreadsProperty); }
			set { this.SetValue(MinimumThreadsProperty, value); }
		}

		public int MaximumThreads
		{
			get { return (int)GetValue(MaximumThreadsProperty); }
			set { this.SetValue(MaximumThreadsProperty, value); }
		}

		public double AverageThreads
		{
			get { return (double)GetValue(AverageThreadsProperty); }
			set { this.SetValue(AverageThreadsProperty, value); }
		}

		/// <summary>
		/// Reflects only the last call to Start, Stop or Dispose, not the collector's own state.
		/// </summary>
		public bool Started { get; private set; }

		public ResourceUsageViewModel()
		{
			this.VirtualMemoryEntries = new ObservableCollection<Tuple<DateTime, Int64>>();
			this.CommitSize = new ObservableCollection<Tuple<DateTime, Int64>>();
			this.WorkingSet = new ObservableCollection<Tuple<DateTime, Int64>>();
			this.Threads = new ObservableCollection<Tuple<DateTime, Int64>>();
			this.Handles = new ObservableCollection<Tuple<DateTime, Int64>>();
			_collector = new SolneDor.Base.ResourceUsageCollector();
			// After this, the handler runs for every entry the collector raises until the
			// collector is disposed.
			_collector.EntryAdded += OnCollectorEntryAdded;

			this.Started = false;
		}

		public void Dispose()
		{
			// Started is cleared first, so it reads false even if disposing the collector throws.
			this.Started = false;
			_collector.Dispose();
			this.VirtualMemoryEntries.Clear();
		}

		public void Start(TimeSpan timespan)
		{
			// Set before the collector starts, so it reads true even if the collector's Start
			// throws.
			this.Started = true;
			_collector.Start(TimeSpan.FromSeconds(0), timespan);
		}

		public void Stop()
		{
			this.Started = false;
			_collector.Stop();
		}

		/// <summary>
		/// The collector raises its event off the UI thread; dependency properties and the bound
		/// collections must be updated on the dispatcher.
		/// </summary>
		private void OnCollectorEntryAdded()
		{
			// Invoke is synchronous: the collector's thread waits while the handler runs again on
			// the UI thread, where CheckAccess passes.
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(OnCollectorEntryAdded);
				return;
			}

			// Guards the index below; with an empty list nothing is added or counted.
			if (_collector.Entries.Count > 0)
			{
				// One timestamp is shared by all five series so their points line up on a common
				// time axis.
				DateTime now = DateTime.Now;
				// Counted before any mean is computed, so the divisions below never divide by
				// zero.
				_sampleCount++;
				Int64 value = _collector.Entries[_collector.Entries.Count - 1].VirtualMemory;
				// Bytes to whole MB by integer division, e.g. 3,221,225,472 bytes gives 3072.
				Int64 MBValue = value / 1048576;
				this.VirtualMemoryEntries.Add(new Tuple<DateTime, Int64>(now, MBValue));
				// The first sample is always below the int.MaxValue start and above the 0 start,
				// so it sets both, e.g. 3072 becomes min and max.
				if (this.MinimumVirtualMemory > MBValue)
				{
					this.MinimumVirtualMemory = (int)MBValue;
				}
				if (this.MaximumVirtualMemory < MBValue)
				{
					this.MaximumVirtualMemory = (int)MBValue;
				}
				// Average:
				_virtualMemorySum += MBValue;
				// Example: samples of 3072 and 3074 MB give 6146 / 2 = 3073.0.
				this.AverageVirtualEntries = _virtualMemorySum / _sampleCount;

				// Commit size follows the same MB, extreme and mean steps as virtual memory.
				value = _collector.Entries[_collector.Entries.Count - 1].CommitSize;
				MBValue = value / 1048576;
				this.CommitSize.Add(new Tuple<DateTime, Int64>(now, MBValue));
				if (this.MinimumCommitSize > MBValue)
				{
					this.MinimumCommitSize = (int)MBValue;
				}
				if (this.MaximumCommitSize < MBValue)
				{
					this.MaximumCommitSize = (int)MBValue;
				}
				// Average:
				_commitSizeSum += MBValue;
				this.AverageCommitSize = _commitSizeSum / _sampleCount;

				value = _collector.Entries[_collector.Entries.Count - 1].WorkingSet;
				MBValue = value / 1048576;
				this.WorkingSet.Add(new Tuple<DateTime, Int64>(now, MBValue));
				if (this.MinimumWorkingSet > MBValue)
				{
					this.MinimumWorkingSet = (int)MBValue;
				}
				if (this.MaximumWorkingSet < MBValue)
				{
					this.MaximumWorkingSet = (int)MBValue;
				}
				// Average:
				_workingSetSum += MBValue;
				this.DurchschnittWorkingSet = _workingSetSum / _sampleCount;

				// Threads are a count, so no MB conversion is done.
				value = _collector.Entries[_collector.Entries.Count - 1].Threads;
				this.Threads.Add(new Tuple<DateTime, Int64>(now, value));
				if (this.MinimumThreads > value)
				{
					this.MinimumThreads = (int)value;
				}
				if (this.MaximumThreads < value)
				{
					this.MaximumThreads = (int)value;
				}
				// Average:
				_threadsSum += value;
				this.AverageThreads = _threadsSum / _sampleCount;

				// Handles are only charted; no min, max or mean is tracked for them.
				this.Handles.Add(new Tuple<DateTime, Int64>(now, _collector.Entries[_collector.Entries.Count - 1].Handles));
				// combine datapoints:
				CombineDataPoints();
			}
		}

		private void CombineDataPoints()
		{
			// Each series is compacted on its own with the same cut-offs, measured from that
			// call's clock reading.
			CombineDataPoints(this.CommitSize);
			CombineDataPoints(this.WorkingSet);
			CombineDataPoints(this.VirtualMemoryEntries);
			CombineDataPoints(this.Handles);
			CombineDataPoints(this.Threads);
		}

		/// <summary>
		/// Merges points older than the last full hour into hourly means and points older than
		/// about two minutes into per-minute means; the newest points stay raw.
		/// </summary>
		private void CombineDataPoints(ObservableCollection<Tuple<DateTime, Int64>> measurements)
		{
			DateTime now = DateTime.Now;
			// At 10:37:25 this gives 10:35:00, and the hour cut-off below gives 10:00:00.
			DateTime startOfLastMinute = now.AddSeconds(-1 * now.Second).AddMinutes(-2);
			DateTime startOfLasthour = startOfLastMinute.AddMinutes(-1 * startOfLastMinute.Minute);

			// Find all not Item1 of time interval
			DateTime time = measurements[0].Item1;
			DateTime startInterval, endInterval;
			// Each pass either merges one whole hour, merges one whole minute, or ends the scan.
			while (time < now)
			{
				GetHourInterval(time, out startInterval, out endInterval);
				// The hour must end strictly before the cut-off. With a 10:00 cut-off, a point at
				// 09:12 gives 09:00 to 10:00, which is not merged hourly and falls through to the
				// minute check.
				if (endInterval < startOfLasthour)
				{
					CombineDataPoints(measurements, startInterval, endInterval);
					// The interval end is exclusive, so one second past it lands inside the next
					// interval, e.g. 10:00:01.
					time = endInterval.AddSeconds(1);
					continue;
				}
				GetMinuteInterval(time, out startInterval, out endInterval);
				// With a 10:35 cut-off, 10:33:40 gives 10:33 to 10:34 and is merged; 10:34:10
				// gives 10:34 to 10:35, fails the test and ends the scan.
				if (endInterval < startOfLastMinute)
				{
					CombineDataPoints(measurements, startInterval, endInterval);
					time = endInterval.AddSeconds(1);
					continue;
				}
				// Remaining data is too recent to merge, so the scan ends.
				time = now;
			}
		}

		private void GetHourInterval(DateTime date, out DateTime startInterval, out DateTime stopInterval)
		{
			// Drops minutes, seconds and fractions, e.g. 09:12:45 gives 09:00:00 to 10:00:00.
			startInterval = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
			stopInterval = startInterval.AddHours(1);
		}

		private void GetMinuteInterval(DateTime date, out DateTime startInterval, out DateTime stopInterval)
		{
			// Drops seconds and fractions, e.g. 10:33:40 gives 10:33:00 to 10:34:00.
			startInterval = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
			stopInterval = startInterval.AddMinutes(1);
		}


		private void CombineDataPoints(ObservableCollection<Tuple<DateTime, Int64>> measurements, DateTime startOfInterval, DateTime endOfInterval)
		{
			// combine data points:
			Predicate<Tuple<DateTime, Int64>> inTime = (m) =>
			{
				// Half-open, so a point exactly on a boundary belongs to the later interval.
				return m.Item1 >= startOfInterval && m.Item1 < endOfInterval;
			};
			// A separate list is made so the removals below do not alter the set being iterated.
			var valuesof1h = new List<Tuple<DateTime, Int64>>(measurements.FindAll(inTime));
			// An interval with fewer than two points is left as it is, which also keeps an already
			// merged point from being merged again.
			if (valuesof1h.Count < 2)
				return;
			// Points are kept in time order, so the first match is the earliest and its index is
			// where the merged point belongs.
			int insertIndex = measurements.IndexOf(valuesof1h[0]);
			long sum = 0;
			// The sum is kept in long, so many large MB values add without int overflow.
			valuesof1h.ForEach((t) => { sum += t.Item2; });
			// The merged point sits at the interval's midpoint, e.g. 10:05:30 for the minute
			// starting 10:05.
			DateTime datetime = startOfInterval.AddSeconds((endOfInterval - startOfInterval).TotalSeconds / 2);
			// Integer division truncates the mean, e.g. 3072, 3073 and 3073 give 9218 / 3 = 3072.
			var newDataPoint = new Tuple<DateTime, Int64>(datetime, sum / valuesof1h.Count);
			foreach (var m in valuesof1h)
			{
				// Each removal raises its own collection change, so bound views update once per
				// removed point.
				measurements.Remove(m);
			}
			// Inserting at the first removed point's index keeps the series in time order.
			measurements.Insert(insertIndex, newDataPoint);
		}
	}
}
