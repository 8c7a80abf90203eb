/*
 * Sends a SendTestTrap request with no parameters over the plain send delegate, logs a fixed
 * message if the result is not Error.OK, and returns that result unchanged.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class SendTestSNMP
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (SendTestSNMP));

        public Error Handle(SendDelegate send, VmsTimeout timeout)
        {
            var request = GObject.Object2GObject("SendTestTrap");
            var invokeResult = send(request, false /* hasToSend */, false /* useSpecialTokenPurpose */, timeout);
            var error = invokeResult.Result;
            if (error != Error.OK)
            {
                Log.Error(nameof(Handle), "Sending Test-SNMP failed.");
            }
            return error;
        }
    }
}
