/*
 * Times transactions by ID using one shared stopwatch that starts when the single instance is
 * created. AddTransaction records the current reading as the start time for an ID.
 * MeasureTransaction logs the elapsed time since then and removes the entry, so each ID must be
 * added before it is measured.
 */
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Singleton class for benmarking asynchrone transactions
    /// </summary>
    public class DMBenchmarker
    {
        private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private static DMBenchmarker Instance = null;

        private Stopwatch StopWatch;
        /// <summary>
        /// Maps each transaction ID to its start time, in milliseconds since the stopwatch started.
        /// </summary>
        private Dictionary<ushort, long> TransactionDictionary = new Dictionary<ushort, long>();

        private DMBenchmarker()
        {
            StopWatch = Stopwatch.StartNew();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static DMBenchmarker GetInstance()
        {
            if (Instance == null)
            {
                Instance = new DMBenchmarker();
            }
            return Instance;
        }

        /// <summary>
        /// Store Time
        /// </summary>
        public void AddTransaction(ushort transactionID)
        {
            long time = StopWatch.ElapsedMilliseconds;
            long retTime;
            // A duplicate ID keeps its first start time, and the later call is only logged.
            if (TransactionDictionary.TryGetValue(transactionID, out retTime))
            {
                Log.Info("AddTransaction", "WARNING: TransactionID is already in the Hashtable.");
                return;
            }

            TransactionDictionary.Add(transactionID, time);
        }

        /// <summary>
        /// Measure
        /// </summary>
        public void MeasureTransaction(ushort transactionID)
        {
            long startTime;
            // IDs that were never added or were already measured are ignored without logging.
            // Example: an ID added at 1200 ms and measured at 1450 ms logs 250 ms.
            if (TransactionDictionary.TryGetValue(transactionID, out startTime))
            {
                long stopTime = StopWatch.ElapsedMilliseconds;
                Log.Info("DMBenchmarker", "Transaction " + transactionID + " : " + (stopTime - startTime) + " ms");
                // Removing the entry lets the same ID be added again for a new measurement.
                TransactionDictionary.Remove(transactionID);
            }
        }
    }
}
