/*
 * Measures the current process's CPU use through the Windows "Process" performance counter
 * category. The constructor records the process id. StartMeasure finds the counter instance for
 * that id and takes a priming sample. GetAverageProcessorTime then reads the load since that
 * sample, divides it by the core count and disposes the counter, so StartMeasure must come first.
 * If the category or instance is not found, or StartMeasure was not called, the counter is null
 * and the result is -1 divided by the core count.
 */
using System;
using System.Diagnostics;

namespace SolneDor.Base
{
    internal class ProcessCpuTime : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetCumulatedLogger(typeof(ProcessCpuTime));
        
        private const string PERFORMANCE_COUNTER_CATEGORY_PROCESS = "Process";
        private const string PERFORMANCE_COUNTER_PROCESSOR_TIME = "% Processor Time";

        private readonly int _processId;
        private PerformanceCounter _performanceCounter;

        internal ProcessCpuTime()
        {
            var process = Process.GetCurrentProcess();
            _processId = process.Id;
        }

        public void Dispose()
        {
            _performanceCounter?.Dispose();
        }

        internal void StartMeasure()
        {
            _performanceCounter = GetProcessLoadCounterForProcess();
            // A counter's first NextValue has no earlier sample to compare with, so this read only
            // sets the start of the interval.
            ReadNextValue(_performanceCounter);
        }

        internal float GetAverageProcessorTime()
        {
            var averageProcessorTime = ReadNextValue(_performanceCounter);
            _performanceCounter?.Dispose();

            // The counter adds up load over all cores, e.g. 200 on 4 cores gives 50.
            return averageProcessorTime / Environment.ProcessorCount;
        }

        private PerformanceCounter GetProcessLoadCounterForProcess()
        {
            if (!PerformanceCounterCategory.Exists(PERFORMANCE_COUNTER_CATEGORY_PROCESS))
            {
                Log.Info(nameof(GetProcessLoadCounterForProcess), $@"PerformanceCounterCategory does not exist: {PERFORMANCE_COUNTER_CATEGORY_PROCESS}");
                return null;
            }

            if (!TryGetProcessInstanceName(_processId, out var instanceName))
            {
                Log.Info(nameof(GetProcessLoadCounterForProcess), $"Could not find performance counter instance name for process id {_processId}");
                return null;
            }

            return new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_PROCESS, PERFORMANCE_COUNTER_PROCESSOR_TIME, instanceName);
        }

        private static float ReadNextValue(PerformanceCounter performanceCounter)
        {
            // -1 signals that no counter was created.
            return performanceCounter?.NextValue() ?? -1;
        }

        private static bool TryGetProcessInstanceName(int pid, out string processInstanceName)
        {
            try
            {
                processInstanceName = GetProcessInstanceName(pid);
                return true;
            }
            catch (Exception)
            {
                processInstanceName = "";
                return false;
            }
        }

        private static string GetProcessInstanceName(int pid)
        {
            var procCategory = new PerformanceCounterCategory(PERFORMANCE_COUNTER_CATEGORY_PROCESS);
            var instanceNames = procCategory.GetInstanceNames();
            foreach (var instanceName in instanceNames)
            {
                // Each instance's read-only "ID Process" counter is compared with the pid to find
                // the instance name for this process.
                using (var counter = new PerformanceCounter(PERFORMANCE_COUNTER_CATEGORY_PROCESS, "ID Process", instanceName, true))
                {
                    if ((int) counter.RawValue == pid)
                    {
                        return instanceName;
                    }
                }
            }

            // TryGetProcessInstanceName catches this and returns false.
            throw new Exception($"Could not find performance counter instance name for process id {pid}");
        }
    }
}
