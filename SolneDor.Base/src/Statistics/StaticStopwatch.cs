/*
 * Process-wide named timings. Each stopwatch is keyed by category and name and is created on first
 * use by Start, Pause, Resume or Stop. The shared list is locked only while a wrapper is found or
 * added, or while a category is removed or copied. Print logs one line per stopwatch of a
 * category, ordered by the time each was stopped.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;

namespace SolneDor.Base.Statistics
{
	/// <summary>
	/// So kann man auch komplexe Laufzeiten wie MVVM/WPF Startup anschauen.
	/// Innerhalb einer AppDomain kann es mehrere Stopwatches geben, die von
	/// mehreren Threads verwendet werden.
	/// </summary>
    public static class StaticStopwatch
    {
        private static ILogger Log = LoggerFactory.GetLogger(typeof(StaticStopwatch));

        public static long Instance { get; set;}

        /// <summary>
        /// Tracks started and stopped states alongside the stopwatch. Pause and Resume change
        /// neither flag, so a Resume without a Start measures time but still reports "not started".
        /// </summary>
        private class StopwatchWrapper
        {
            internal readonly string Category;
            internal readonly string Name;

            private readonly Stopwatch _watch;
            internal bool IsStarted;
            internal bool IsStopped;
            internal DateTime StoppedTime;

            internal StopwatchWrapper(string category, string name)
            {
                Category = category;
                Name = name;
                _watch = new Stopwatch();
                IsStarted = false;
                IsStopped = false;
            }

            /// <summary>
            /// Restart zeroes the elapsed time, so starting again discards earlier timing.
            /// </summary>
            internal void Start()
            {
                IsStarted = true;
                _watch.Restart();
            }

            internal void Pause()
            {
                _watch.Stop();
            }

            internal void Resume()
            {
                _watch.Start();
            }

            internal void Stop()
            {
                _watch.Stop();
                IsStopped = true;
                // Wall-clock time used by Print for ordering; it stays at the default minimum for
                // watches never stopped.
                StoppedTime = DateTime.Now;
            }

            public override String ToString()
            {
				String s;
				if (!IsStarted)
				{
					s = "not started";
				}
				else if (!IsStopped)
				{
					s = "still running";
				}
                else
				{
					s = String.Format("duration: {0}ms", _watch.ElapsedMilliseconds);
				}
				return "Stopwatch for " + Category + "/" + Name + ", " + s;
            }

            public override bool Equals(Object obj)
            {
                StopwatchWrapper o = obj as StopwatchWrapper;
                if (o == null)
                {
                    return false;
                }
                return Category.Equals(o.Category) && Name.Equals(o.Name);
            }

            public override int GetHashCode()
            {
                // Concatenation lets pairs such as "ab"/"c" and "a"/"bc" share a hash, but Equals
                // still tells them apart.
                return (Category + Name).GetHashCode();
            }
        }

        private static List<StopwatchWrapper> Stopwatches = new List<StopwatchWrapper>();

        public static string CategoryStartup = "Startup";

        private static StopwatchWrapper GetStopwatchWrapper(string category, string name)
        {
            lock (Stopwatches)
            {
                // Strings are compared exactly, so a typo in the category or name silently creates
                // a separate stopwatch.
                var watchWrapper = Stopwatches.Find(watch => watch.Category.Equals(category) && watch.Name.Equals(name));
                if (watchWrapper == null)
                {
                    watchWrapper = new StopwatchWrapper(category, name);
                    Stopwatches.Add(watchWrapper);
                }
                return watchWrapper;
            }
        }

        public static void Start(string category, string name)
        {
            GetStopwatchWrapper(category, name).Start();
        }

        public static void Pause(string category, string name)
        {
            GetStopwatchWrapper(category, name).Pause();
        }

        public static void Resume(string category, string name)
        {
            GetStopwatchWrapper(category, name).Resume();
        }

        public static void Stop(string category, string name)
        {
            GetStopwatchWrapper(category, name).Stop();
        }

        /// <summary>
        /// Each watch of the category is stopped before it is dropped, so a later call with the
        /// same names gets a fresh wrapper.
        /// </summary>
        public static void Clear(string category)
        {
            lock (Stopwatches)
            {
                // FindAll returns a separate list, so removing from Stopwatches inside this loop
                // is allowed.
                foreach (var watch in Stopwatches.FindAll(watch => watch.Category.Equals(category)))
                {
                    watch.Stop();
                    Stopwatches.Remove(watch);
                }
            }
        }

        public static void Print(string category)
        {
            List<StopwatchWrapper> watches;
            lock (Stopwatches)
            {
                watches = Stopwatches.FindAll(watch => watch.Category.Equals(category));
            }
            // Sorting runs on the copy outside the lock. Unstopped watches carry the minimum time,
            // so they are printed first.
            watches.Sort((w1, w2) => w1.StoppedTime.CompareTo(w2.StoppedTime));
            foreach (var watch in watches)
            {
                Log.Info("Print", watch.ToString());
            }
        }
    }
}
