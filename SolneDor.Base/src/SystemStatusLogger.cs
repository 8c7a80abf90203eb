/*
 * Samples processor, network and process figures through performance counters and hands them as
 * text lines to the LogSystemStatus callback. One timer drives two steps. The sleep step primes
 * the counters and waits INTERVAL_MEASURE milliseconds. The measure step reads the counters,
 * builds the lines and schedules the next sleep. StartOneTimeLog runs a single measure and then
 * disposes the instance, while StartCyclicLog repeats on times given by an
 * ITimerIntervalCalculator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SolneDor.Base
{
    internal class SystemStatusLogger : IDisposable
    {
        /// <summary>
        /// Built with only a callback, so it fires only after Change is called. Every Change here
        /// uses period -1, which makes each firing one-shot, and the callback sets the next due
        /// time itself.
        /// </summary>
        private readonly System.Threading.Timer _timer;

        private ITimerIntervalCalculator _intervalCalculator;
        private int _interval;
        /// <summary>
        /// Set by StartOneTimeLog; it makes the callback dispose the instance after its first
        /// firing.
        /// </summary>
        private bool _isSingularLog;
        /// <summary>
        /// Holds STATE_SLEEP or STATE_MEASURE and decides which step the next firing performs.
        /// </summary>
        private byte _state;

        /// <summary>
        /// Index 0 is the _Total instance, followed by one counter per processor in index order.
        /// GatherInformationAndLog depends on this layout.
        /// </summary>
        private List<PerformanceCounter> _processorCounters;
        /// <summary>
        /// Holds groups of three per interface, in the order bandwidth, received, sent. Readers
        /// step through it in threes, so counters are added and removed only by whole interface.
        /// </summary>
        private List<PerformanceCounter> _networkCounters;
        /// <summary>
        /// Interfaces whose first bandwidth read was at most 1048576. They are only counted and
        /// listed, never sampled.
        /// </summary>
        private readonly List<string> _lowBandwidthNetworkInterfaces = new List<string>();
        private ProcessCpuTime _processLoad;

        private const byte STATE_SLEEP = 0;
        private const byte STATE_MEASURE = 1;

        /// <summary>
        /// The cyclic schedule subtracts this from each due time so that priming starts early and
        /// the log lands at the calculated time.
        /// </summary>
        private const int INTERVAL_MEASURE = 1000;

        private const string PERFORMANCE_COUNTER_CATEGORY_PROCESSOR = "Processor";
        private const string PERFORMANCE_COUNTER_CATEGORY_NETWORK = "Network Interface";
        private const string PERFORMANCE_COUNTER_PROCESSOR_TIME = "% Processor Time";
        private const string PERFORMANCE_COUNTER_BANDWIDTH = "Current Bandwidth";
        private const string PERFORMANCE_COUNTER_RECEIVED = "Bytes Received/sec";
        private const string PERFORMANCE_COUNTER_SENT = "Bytes Sent/sec";

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SystemStatusLogger));

        /// <summary>
        /// Cleared by the disposal handler in SystemStatusLogging; the null check at invocation
        /// then skips output.
        /// </summary>
        internal Action<IEnumerable<string>> LogSystemStatus;

        internal event EventHandler Disposed;

        internal SystemStatusLogger()
        {
            _timer = new Timer(OnTimerCallback);
            // A failure here is only logged, so construction still succeeds. Later steps work with
            // whatever counters were created, and their exceptions are caught.
            try
            {
                InitPerformanceCounters();
            }
            catch (Exception e)
            {
                Log.Info("SystemStatusLogger", "Exception in initPerformanceCounters():" + e.Message);
            }
        }

        public void Dispose()
        {
            // The timer is disposed first so that no new callback starts while the counters are
            // released. Disposed is raised last.
            _timer?.Dispose();

            DisposePerformanceCounters();

            Disposed?.Invoke(this, EventArgs.Empty);
        }

        internal void StartOneTimeLog()
        {
            try
            {
                // Primes the counters at once, so the single measure 500 ms later reads rates over
                // that half second.
                StartMeasure();
            }
            catch (Exception ex)
            {
                Log.Info("StartOneTimeLog", "Exception in startMeasure():" + ex.Message);
            }

            _state = STATE_MEASURE;
            _isSingularLog = true;

            const int milliseconds = 500;
            _interval = -1;
            _timer.Change(milliseconds, -1);
        }

        internal void StartCyclicLog(ITimerIntervalCalculator intervalCalculator)
        {
            _intervalCalculator = intervalCalculator;
            _state = STATE_SLEEP;
            _isSingularLog = false;

            // Only Item1, the due time in milliseconds, is used, minus one measure interval.
            // Example: 60000 gives a first firing at 59000 ms and the log at about 60000 ms. A
            // value of 400 gives -600, which is clamped to 1, so the timer fires at once.
            Tuple<int, int> dueTimeAndPeriod = _intervalCalculator.GetDueTimeAndPeriod(DateTime.Now);
            _interval = dueTimeAndPeriod.Item1 - INTERVAL_MEASURE;
            if (_interval < 0)
            {
                _interval = 1;
            }
            _timer.Change(_interval, -1);
        }

        private void OnTimerCallback(Object state)
        {
            // The counters were primed about one interval earlier, so NextValue now returns rates.
            if (_state == STATE_MEASURE)
            {
                try
                {
                    GatherInformationAndLog();
                }
                catch (Exception ex)
                {
                    Log.Info("OnTimerCallback", "Exception in log():" + ex.Message);
                }

                // Stays -1 when no calculator is set, which is the one-time case, so
                // ChangeTimer(-1) stops the timer.
                _interval = -1;

                if (_intervalCalculator != null)
                {
                    Tuple<int, int> dueTimeAndPeriod = _intervalCalculator.GetDueTimeAndPeriod(DateTime.Now);
                    _interval = dueTimeAndPeriod.Item1 - INTERVAL_MEASURE;
                    if (_interval < 0)
                    {
                        _interval = 1;
                    }
                }
                ChangeTimer(_interval);
                _state = STATE_SLEEP;
            }
            else if (_state == STATE_SLEEP)
            {
                try
                {
                    StartMeasure();
                }
                catch (Exception ex)
                {
                    Log.Info("OnTimerCallback", "Exception in startMeasure():" + ex.Message);
                }

                ChangeTimer(INTERVAL_MEASURE);
                _state = STATE_MEASURE;
            }

            // Checked after either step. A one-time logger always starts in the measure step, so
            // it is disposed right after its single log.
            if (_isSingularLog)
            {
                ChangeTimer(-1);
                Dispose();
            }
        }

        private void ChangeTimer(int dueTime)
        {
            try
            {
                // Dispose can run during a callback; in that case Change throws
                // ObjectDisposedException, which is swallowed here.
                _timer.Change(dueTime, -1);
            }
            catch (ObjectDisposedException)
            {
                // The timer was disposed while the callback was running.
            }
        }

        private void DisposePerformanceCounters()
        {
            _processLoad?.Dispose();

            _processorCounters.ForEach(pc =>
            {
                pc.Dispose();
            });
            _processorCounters.Clear();
            _networkCounters.ForEach(pc =>
            {
                pc.Dispose();
            });
            _networkCounters.Clear();
        }

        private void InitPerformanceCounters()
        {
            // Both lists are created before any check, so they exist even when a category is
            // missing or a later step throws.
            _processorCounters = new List<PerformanceCounter>();
            _networkCounters = new List<PerformanceCounter>();
            if (PerformanceCounterCategory.Exists(PERFORMANCE_COUNTER_CATEGORY_PROCESSOR))
            {
                // The last argument opens the counter read-only. Instances are _Total, then "0",
                // "1" and so on up to ProcessorCount - 1.
                _processorCounters.Add(new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_PROCESSOR, PERFORMANCE_COUNTER_PROCESSOR_TIME, "_Total", true));
                for (int i = 0; i < Environment.ProcessorCount; ++i)
                {
                    _processorCounters.Add(new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_PROCESSOR, PERFORMANCE_COUNTER_PROCESSOR_TIME, i.ToString(), true));
                }
            }
            else
            {
                Log.Info("InitPerformanceCounters", "PerformanceCounterCategory does not exist:" + PERFORMANCE_COUNTER_CATEGORY_PROCESSOR);
            }

            if (PerformanceCounterCategory.Exists(PERFORMANCE_COUNTER_CATEGORY_NETWORK))
            {
                PerformanceCounterCategory perfCounterCat = new PerformanceCounterCategory(PERFORMANCE_COUNTER_CATEGORY_NETWORK);
                foreach (string s in perfCounterCat.GetInstanceNames())
                {
                    var perfCounterBandWith = new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_NETWORK, PERFORMANCE_COUNTER_BANDWIDTH, s);

                    try
                    {
                        // A single read decides the interface's class. Current Bandwidth is
                        // reported in bits per second, so the limit is 1048576 bit/s.
                        if (perfCounterBandWith.NextValue() <= 1024 * 1024) // bandwidth <= 1Mbit
                        {
                            _lowBandwidthNetworkInterfaces.Add(s);
                        }
                        else
                        {
                            _networkCounters.Add(perfCounterBandWith);
                            _networkCounters.Add(new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_NETWORK, PERFORMANCE_COUNTER_RECEIVED, s));
                            _networkCounters.Add(new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_NETWORK, PERFORMANCE_COUNTER_SENT, s));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Info("InitPerformanceCounters", "Exception for network performance counter instance " + perfCounterBandWith.InstanceName + ": " + ex.Message + ".");
                        // Removes any counters already added for this instance, so no partial
                        // group remains.
                        _networkCounters.RemoveAll(p => string.Equals(p.InstanceName, perfCounterBandWith.InstanceName, StringComparison.Ordinal));
                    }
                }
            }
            else
            {
                Log.Info("InitPerformanceCounters", "PerformanceCounterCategory does not exist:" + PERFORMANCE_COUNTER_CATEGORY_NETWORK);
            }

            // Created last, so it stays null if any earlier step threw. StartMeasure then throws,
            // and its callers catch that.
            _processLoad = new ProcessCpuTime();
        }

        private void StartMeasure()
        {
            _processLoad.StartMeasure();

            if (_processorCounters != null)
            {
                // The first NextValue of a rate counter only records a start sample. The read in
                // GatherInformationAndLog measures from this point.
                _processorCounters.ForEach(pc =>
                {
                    pc.NextValue();
                });
            }

            if (_networkCounters != null)
            {
                var instancesToRemove = new List<string>();
                foreach (var counter in _networkCounters)
                {
                    try
                    {
                        counter.NextValue();
                    }
                    catch (Exception ex)
                    {
                        Log.Info("StartMeasure", "Exception for network performance counter instance " + counter.InstanceName + ": " + ex.Message);
                        instancesToRemove.Add(counter.InstanceName);
                    }
                }

                // Failed instances are collected during the loop and removed afterwards, because
                // the list cannot change inside foreach. Removing by name takes out the whole
                // group of three.
                _networkCounters.RemoveAll(pc => instancesToRemove.Contains(pc.InstanceName));
            }
        }

        private void GatherInformationAndLog()
        {
            var lines = new List<string>();
            if (_processorCounters.Count > 0)
            {
                lines.Add(string.Format("Number of processors: {0}, average load: {1:0.0}%",
                    Environment.ProcessorCount, _processorCounters[0].NextValue()));
                // The per-core line needs _Total plus at least two instances. Example: 4
                // processors give 5 counters, labelled P00 to P03 from indexes 1 to 4.
                if (_processorCounters.Count > 2)
                {
                    var whole = new System.Text.StringBuilder();
                    whole.AppendFormat("Load per core: ");
                    whole.AppendFormat("P{0:00}:{1:00.0}%", 0, _processorCounters[1].NextValue());
                    for (int i = 2; i < _processorCounters.Count; ++i)
                    {
                        whole.AppendFormat(", P{0:00}:{1:00.0}%", i - 1, _processorCounters[i].NextValue());
                    }
                    lines.Add(whole.ToString());
                }
            }

            // get information about the worker threads in the threadpool
            ThreadPool.GetAvailableThreads(out int availableWorkerThreads, out int _);

            Process process = Process.GetCurrentProcess();

            // IntPtr.Size times 8 gives the process bitness, 32 or 64.
            lines.Add(string.Format("{0} ({1}bit), average processor time {2:0.0}%, thread count {3}, handle count {4}, available worker threads {5}, startup {6}",
                process.ProcessName, IntPtr.Size * 8, _processLoad.GetAverageProcessorTime(), process.Threads.Count, process.HandleCount, availableWorkerThreads,
                process.StartTime));

            // Integer division by 1048576 gives whole megabytes, for example 157286400 bytes
            // becomes 150MB.
            lines.Add(string.Format("Memory usage: working set {0:0}MB (peak {1:0}MB), commit size {2:0}MB, virtual {3:0}MB",
                process.WorkingSet64 / 1048576,
                process.PeakWorkingSet64 / 1048576,
                process.PrivateMemorySize64 / 1048576,
                process.VirtualMemorySize64 / 1048576));

            var instancesToRemove = new List<string>();
            lines.Add(string.Format("Number of network interfaces: {0}", _lowBandwidthNetworkInterfaces.Count + (_networkCounters.Count / 3)));
            for (int i = 0; i < _networkCounters.Count / 3; ++i)
            {
                try
                {
                    // Bandwidth is scaled by 0.000001 and the byte rates by 0.001. For example,
                    // 100000000 shows as 100 Mbit/s and 2500000 bytes/s as 2500 kbyte/s.
                    lines.Add(string.Format("{0} Bandwidth: {1:0} Mbit/s, Received: {2:0} kbyte/s, Sent {3:0} kbyte/s",
                    _networkCounters[3 * i].InstanceName,
                    (_networkCounters[3 * i].NextValue() * 0.000001),
                    (_networkCounters[(3 * i) + 1].NextValue() * 0.001),
                    (_networkCounters[(3 * i) + 2].NextValue() * 0.001)));
                }
                catch (Exception ex)
                {
                    Log.Info("GatherInformationAndLog", "Exception for network performance counter instance " + _networkCounters[3 * i].InstanceName + ": " + ex.Message);
                    instancesToRemove.Add(_networkCounters[3 * i].InstanceName);
                }
            }

            // Removing after the loop keeps the indexes stable during it and drops each failed
            // interface's whole group.
            _networkCounters.RemoveAll(pc => instancesToRemove.Contains(pc.InstanceName));

            // collect and print network interfaces with lower bandwidth
            if (_lowBandwidthNetworkInterfaces.Count > 0)
            {
                var whole = new System.Text.StringBuilder();
                whole.Append("Network interfaces with low bandwidth ( < 1 Mbit): ");
                whole.Append(_lowBandwidthNetworkInterfaces[0]);

                for (int i = 1; i < _lowBandwidthNetworkInterfaces.Count; ++i)
                {
                    whole.Append(", ");
                    whole.Append(_lowBandwidthNetworkInterfaces[i]);
                }
                lines.Add(whole.ToString());
            }

            // print graphiccard informations
            string[] graficscardinfos = EnvironmentUtils.GetGraficscardInfo();
            foreach (string gfi in graficscardinfos)
            {
                lines.Add("Graphicscard: " + gfi);
            }

            LogSystemStatus?.Invoke(lines);
        }
    }
}
