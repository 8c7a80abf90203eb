using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Logs a logged-in installation in again with its login info, for a client that changed the login info (UseNat, once
    /// it found that it reaches the installation through NAT) after the first login.
    /// </summary>
    public sealed class ReconnectHandler
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ReconnectHandler));

        private readonly InstallationFacade _installation;

        internal ReconnectHandler(InstallationFacade installation)
        {
            _installation = installation;
        }

        public void Reconnect()
        {
            var error = _installation.Reconnect();
            Log.Info("Reconnect", "Reconnect of installation " + _installation.InstallationID + ": " + error);
        }
    }
}
