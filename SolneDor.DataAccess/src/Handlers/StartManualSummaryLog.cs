/*
 * Sends a StartManualSummaryLog request with the start timestamp, end timestamp and file name, in
 * that order, with no check that start comes before end. On failure it logs the error value
 * itself, then returns it.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class StartManualSummaryLog
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (StartManualSummaryLog));

        public Error Handle(SendDelegate send, long startTimestamp, long endTimestamp, string filename, VmsTimeout timeout)
        {
            var request = GObject.Object2GObject("StartManualSummaryLog", startTimestamp, endTimestamp, filename);
            var invokeResult = send(request, false /* hasToSend */, false /* useSpecialTokenPurpose */, timeout);
            var error = invokeResult.Result;
            if (error != Error.OK)
            {
                Log.Error(nameof(Handle), $"{error}");
            }
            return error;
        }
    }
}
