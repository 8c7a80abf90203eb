using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Calls on an installation's entity agent that the client makes in the name of the user logged in there.
    /// </summary>
    public static class EntityAgentExtensions
    {
        /// <summary>
        /// Triggers the action with the token of the user logged in at the agent's installation.
        /// </summary>
        public static Error TriggerAction(this IEntityAgent agent, long actionID)
        {
            var installation = InstallationManager.GetInstance().GetInstallationFacade(agent.InstallationID);
            return agent.TriggerAction(actionID, (installation?.TokenAgent as ITokenProvider)?.Token);
        }
    }
}
