using System.Web;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Trigger modes, numbered from 1; only the triggered mode is defined.
    /// </summary>
    public enum CCRMode
    {
        /// <summary>
        /// Triggered by third party events (i.e. triggering a camera in a conveyor belt)
        /// </summary>
        Triggered = 1
    }
}
