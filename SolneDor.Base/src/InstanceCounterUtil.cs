/*
 * Tracks how many live instances each class name has and hands out unique IDs.
 * IncreaseInstanceCounter bumps the count for a name and returns a fresh ID it records;
 * DecreaseInstanceCounter takes that ID back and decrements only while the ID is still recorded,
 * so repeated or unknown IDs change nothing. Counters and IDs live in static collections, each
 * guarded by its own lock.
 */
using System.Collections.Generic;
using System.Threading;

namespace SolneDor.Base
{
    public sealed class InstanceCounterUtil
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(InstanceCounterUtil));

        private static long IdGenerator;

        private static readonly List<long> IdList = new List<long>();

        private static readonly Dictionary<string, int> InstanceCounters = new Dictionary<string, int>();

        /// <summary>
        /// Interlocked keeps IDs unique across threads; the first ID is 1.
        /// </summary>
        public static long GenerateID()
        {
            return Interlocked.Increment(ref IdGenerator);
        }

        /// <summary>
        /// The printer, if given, is called outside the lock with the new count, so the first call
        /// for a name prints 1.
        /// </summary>
        public static long IncreaseInstanceCounter(string className, System.Action<object> printer)
        {
            int counterValue = 0;

            lock (InstanceCounters)
            {
                int value;
                if (InstanceCounters.TryGetValue(className, out value))
                {
                    counterValue = value;
                }
                counterValue++;
                
                InstanceCounters[className] = counterValue;
            }

            if (printer != null)
            {
                printer("[InstanceCounterUtil.IncreaseInstanceCounter] instance count for " + className + ": " +
                        counterValue);
            }

            long id = GenerateID();
            lock (IdList)
            {
                IdList.Add(id);
            }

            return id;
        }

        /// <summary>
        /// The ID is removed before the count changes, so a second call with the same ID returns
        /// early. The ID isn't tied to className, so whichever name is passed gets decremented. An
        /// unknown name only logs a warning and prints 0.
        /// </summary>
        public static void DecreaseInstanceCounter(long instanceID, string className, System.Action<object> printer)
        {
            lock (IdList)
            {
                if (IdList.Contains(instanceID))
                {
                    IdList.Remove(instanceID);
                }
                else
                {
                    return;
                }
            }

            int counterValue = 0;

            lock (InstanceCounters)
            {
                if (!InstanceCounters.ContainsKey(className))
                {
                    Log.Warn("[InstanceCounterUtil.DecreaseInstanceCounter]", " Try to decrease non-existent counter : " + className);
                }
                else
                {
                    int value;
                    if (InstanceCounters.TryGetValue(className, out value))
                    {
                        counterValue = value;
                    }

                    counterValue--;
                    InstanceCounters[className] = counterValue;
                }
            }

            if (printer != null)
            {
                printer("[InstanceCounterUtil.DecreaseInstanceCounter] instance count for " + className + ": " +
                        counterValue);
            }

        }

        /// <summary>
        /// -1 means the name was never counted; a counter that dropped to 0 still returns 0.
        /// </summary>
        public static int GetInstanceCount(string className)
        {
            int count;
            if (!InstanceCounters.TryGetValue(className, out count))
            {
                count = -1;
            }

            return count;
        }

        public static void PrintInstanceCounter(string className, System.Action<object> printer)
        {
            int count = GetInstanceCount(className);

            if (count < 0)
            {
                printer("[InstanceCounterUtil.PrintInstanceCounter] No instance count for " + className);
                return;
            }

            printer("[InstanceCounterUtil.PrintInstanceCounter] Instance count for " + className + ": " + count);
        }

        /// <summary>
        /// Holds the counter lock while printing, so counts can't change midway through the list; a
        /// null printer throws in PrintInstanceCounter.
        /// </summary>
        public static void PrintAllInstanceCounters(System.Action<object> printer)
        {
            lock (InstanceCounters)
            {
                foreach (string className in InstanceCounters.Keys)
                {
                    PrintInstanceCounter(className, printer);
                }
            }
        }
    }
}
