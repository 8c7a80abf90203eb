/*
 * Sends a TestScenario request holding only the alarm ID, logs a fixed failure message when the
 * result is not Error.OK, and returns the result.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class TestAlarm
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (TestAlarm));

        public Error Handle(SendDelegate send, long alarmID, VmsTimeout timeout)
        {
            var request = GObject.Object2GObject("TestScenario", alarmID);
            var invokeResult = send(request, false /* hasToSend */, false /* useSpecialTokenPurpose */, timeout);
            Error error = invokeResult.Result;
            if (error != Error.OK)
            {
                Log.Error(nameof(Handle), "Sending TestAlarm failed.");
            }
            return error;
        }
    }
}
