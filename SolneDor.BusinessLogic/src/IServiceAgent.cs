using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Common interface for agents that interface the CoreService, providing a common method
    /// to switch the current proxy instance for an agent to a new instance.
    /// </summary>
    public interface IServiceAgent
    {
        /// <summary>
        /// Lets an agent keep running across reconnects by moving it to the new proxy.
        /// </summary>
        Error SwitchToNewProxy(ICoreServiceProxy proxy);
    }
}
