using System;
using System.ComponentModel;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Logs a logged-in installation in again with its login info: for a client that changed the login info (UseNat, once
    /// it found that it reaches the installation through NAT) after the first login, and for the client's disconnect
    /// dialog, which shows how often it tried and when.
    /// </summary>
    public sealed class ReconnectHandler : INotifyPropertyChanged
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ReconnectHandler));

        private readonly InstallationFacade _installation;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The attempts that failed since the last successful one.</summary>
        public int ReconnectCount { get; private set; }

        public DateTime LastReconnect { get; private set; }

        /// <summary>A reconnect runs when asked for, so the next one can be now.</summary>
        public DateTime NextReconnect => DateTime.Now;

        internal ReconnectHandler(InstallationFacade installation)
        {
            _installation = installation;
        }

        public void Reconnect()
        {
            var error = _installation.Reconnect();
            Log.Info("Reconnect", "Reconnect of installation " + _installation.InstallationID + ": " + error);
            LastReconnect = DateTime.Now;
            ReconnectCount = error == Error.OK ? 0 : ReconnectCount + 1;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LastReconnect)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReconnectCount)));
        }
    }
}
