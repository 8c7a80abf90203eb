using System.Timers;

namespace SolneDor.GatewayService {

    /// <summary>
    /// Timer with identifier.
    /// </summary>
    public class TimerWithID : Timer {

        /// <summary>
        /// Lets a shared Elapsed handler tell which timer fired.
        /// </summary>
        public string ID;

    }

}
