using System.Collections.Generic;

namespace SolneDor.GatewayService
{
    /// <summary>The alarms a session confirms or refuses at once, handed to the worker thread that announces it.</summary>
    internal class AlarmsToBeConfirmedOrRefused
    {
        public AlarmsToBeConfirmedOrRefused(List<long> alarms, SessionContext session)
        {
            Alarms = alarms;
            Session = session;
        }

        public List<long> Alarms { get; }

        public SessionContext Session { get; }
    }
}
