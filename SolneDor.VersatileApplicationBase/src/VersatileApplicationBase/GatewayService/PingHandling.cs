/*
 * Answers a session's ping by returning an OK result in the session's culture and logging the
 * session ID.
 */
using System;
using SolneDor.GatewayService;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    internal class PingHandling
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(PingHandling));

        public ErrorObject Ping(SessionContext context)
        {
            ErrorObject errorObject = new ErrorObject();
            try
            {
                errorObject.SetError(ErrorCode.OK, context.Culture);
                _log.Info("Ping", " Session with session ID: " + context.SessionID + " is pinging.");
            }
            catch (Exception e)
            {
                // The full exception is logged, and errorObject is returned with whatever state it
                // had when the exception occurred.
                _log.Error("Ping", $" Exception occured: {e}");
            }
            return errorObject;
        }
    }
}
