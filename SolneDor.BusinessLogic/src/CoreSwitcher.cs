/*
 * Moves service agents onto a new core proxy one by one, in the order given. At the first agent
 * that returns an error, the new proxy is disposed, the agent's label (Item2) is logged with the
 * error, and that error is returned. Agents switched before it are not moved back. An empty list
 * returns OK.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    class CoreSwitcher
    {
        internal Error SwitchAgentsToNewCore(ICoreServiceProxy newCoreServiceProxy, params Tuple<IServiceAgent, string>[] agentInformation)
        {
            foreach (var info in agentInformation)
            {
                var agent = info.Item1;
                var error = agent.SwitchToNewProxy(newCoreServiceProxy);
                if (error != Error.OK)
                {
                    newCoreServiceProxy.Dispose();
                    Log.Info("SwitchAgentsToNewCore", String.Format("{0} returns error {1}", info.Item2, error));
                    return error;
                }
            }
            return Error.OK;
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CoreSwitcher));
    }
}
