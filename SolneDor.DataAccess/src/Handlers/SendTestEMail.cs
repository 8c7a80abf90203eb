/*
 * Sends a SendTestMail request built from the mail server's host and port, the encryption setting,
 * the credentials and the sender. It logs a fixed message when the result is not OK and returns
 * the error either way.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess.Handlers
{
    internal class SendTestEMail
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (SendTestEMail));

        public Error Handle(SendDelegate send, ServerAddress serverAddress,
                           int encryption,
                           string user, string pass,
                           string sender,
                           VmsTimeout timeout)
        {
            // Object2GObject receives the request name and then the arguments in this order, with
            // the server address split into host and port.
            var request = GObject.Object2GObject("SendTestMail", serverAddress.Host, serverAddress.Port,
                                                 encryption, user, pass, sender);
            var invokeResult = send(request, false /* hasToSend */, false /* useSpecialTokenPurpose */, timeout);
            Error error = invokeResult.Result;
            if (error != Error.OK)
            {
                Log.Error(nameof(Handle), "Sending Test-EMail failed.");
            }
            return error;
        }
    }
}
