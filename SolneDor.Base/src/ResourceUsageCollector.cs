/*
 * Samples counters of the current process on a thread-pool timer. Each tick builds a
 * ResourceUsageEntry, appends it to Entries and raises EntryAdded. The timer is created idle, so
 * nothing is collected until Start. Stop pauses sampling and keeps the entries, while Dispose ends
 * the timer and clears the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SolneDor.Base
{
    public class ResourceUsageEntry
    {
        public DateTime Time;
        public int Threads;
        public int Handles;
        public TimeSpan ProcessorTime;
        public long WorkingSet;
        public long CommitSize;
        public long VirtualMemory;

        public override string ToString()
        {
            // Only the time, thread count and virtual memory are printed; the other counters are
            // kept but not shown.
            return $"ResourceUsage [{Time:G}]: Threads {Threads}, VirtualMemory {VirtualMemory}";
        }
    }

    public class ResourceUsageCollector : IDisposable
    {
        private System.Threading.Timer _timer;

        public List<ResourceUsageEntry> Entries;

        public event Action EntryAdded;

        public ResourceUsageCollector()
        {
            Entries = new List<ResourceUsageEntry>();
            _timer = new Timer(TimerCallback);
        }

        public void Dispose()
        {
            _timer.Dispose();
            Entries.Clear();
        }

        public void Start(TimeSpan duePeriod, TimeSpan interval)
        {
            // Both spans are cast to whole milliseconds, e.g. a 1.5 s due time and a 10 s interval
            // become 1500 and 10000.
            _timer.Change((int)duePeriod.TotalMilliseconds, (int)interval.TotalMilliseconds);
        }

        public void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void TimerCallback(object state)
        {
            var usage = GatherData();
            Entries.Add(usage);
            RaiseEntryAdded();
        }

        private ResourceUsageEntry GatherData()
        {
            var usage = new ResourceUsageEntry
            {
                Time = DateTime.Now
            };

            // A fresh Process object is fetched on every tick, so each entry holds that moment's
            // values.
            var process = Process.GetCurrentProcess();
            usage.Threads = process.Threads.Count;
            usage.Handles = process.HandleCount;
            usage.ProcessorTime = process.TotalProcessorTime;
            usage.WorkingSet = process.WorkingSet64;
            usage.CommitSize = process.PrivateMemorySize64;
            usage.VirtualMemory = process.VirtualMemorySize64;

            return usage;
        }

        private void RaiseEntryAdded()
        {
            if (EntryAdded != null)
            {
                EntryAdded();
            }
        }
    }
}
