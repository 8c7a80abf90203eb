using System.Linq;
using SolneDor.Base;
using SolneDor.DataAccess;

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

        /// <summary>
        /// Whether no other entity of the type has the name, for a name that no entity holds yet.
        /// </summary>
        public static bool CheckNameIsUniqueForEntityType(this IEntityAgent agent, string proposedNewName, EntityType type)
        {
            return agent.CheckNameIsUniqueForEntityType(proposedNewName, type, -1);
        }

        /// <summary>
        /// Creates an enabled entity of the type with the name in the branch, and returns its ID: it is put beside the
        /// entities of its type that the branch holds already, or under the branch itself when it holds none.
        /// </summary>
        public static MethodResult<long> CreateEntity(this IEntityAgent agent, long branchID, EntityType type, string name)
        {
            HeavyweightEntity entity = NewEntity(agent, type, name);
            Error error = agent.AddEntityWithoutPhysicalParent(entity, GetParentInBranch(agent, branchID, type));
            return new MethodResult<long>(error, entity.ID);
        }

        /// <summary>
        /// Creates a user with the name in the branch, as CreateEntity does, and sets the password in the name of the
        /// user logged in.
        /// </summary>
        public static MethodResult<long> CreateUser(this IEntityAgent agent, long branchID, string name, string password, string secureId)
        {
            var user = (HeavyweightEntities.User)NewEntity(agent, EntityType.User, name);
            user.SecureId = secureId;
            Error error = agent.AddEntityWithoutPhysicalParent(user, GetParentInBranch(agent, branchID, EntityType.User));
            if (error == Error.OK)
            {
                var installation = InstallationManager.GetInstance().GetInstallationFacade(agent.InstallationID);
                error = installation.AuthAgent.SetPasswordWithPlainPass(user.ID, password, string.Empty, installation.Salt);
            }
            return new MethodResult<long>(error, user.ID);
        }

        /// <summary>
        /// Creates a grid layer with the name in the branch, as CreateEntity does, with the cells, rows and columns of
        /// the template.
        /// </summary>
        public static MethodResult<long> CreateGridLayer(this IEntityAgent agent, long branchID, string name, HeavyweightEntities.GridLayerEntity template)
        {
            var cells = new System.Collections.Generic.List<HeavyweightEntities.GridElement>(template.GridElements);
            var layer = new HeavyweightEntities.GridLayerEntity(agent.NextId, name, template.MediaID, cells, EntityType.GridLayer, template.NumberRows, template.NumberColums)
            {
                Enabled = true,
                InstallationID = agent.InstallationID
            };
            Error error = agent.AddEntityWithoutPhysicalParent(layer, GetParentInBranch(agent, branchID, EntityType.GridLayer));
            return new MethodResult<long>(error, layer.ID);
        }

        /// <summary>
        /// Creates a branch with the name under the node of the branches tree, and returns its ID.
        /// </summary>
        public static MethodResult<long> CreateBranch(this IEntityAgent agent, string name, long parentID)
        {
            return CreateUnder(agent, EntityType.Branch, name, parentID);
        }

        /// <summary>
        /// Creates a branch group with the name under the node of the branches tree, and returns its ID.
        /// </summary>
        public static MethodResult<long> CreateBranchGroup(this IEntityAgent agent, string name, long parentID)
        {
            return CreateUnder(agent, EntityType.BranchGroup, name, parentID);
        }

        private static MethodResult<long> CreateUnder(IEntityAgent agent, EntityType type, string name, long parentID)
        {
            HeavyweightEntity entity = NewEntity(agent, type, name);
            Error error = agent.AddEntityWithoutPhysicalParent(entity, parentID);
            return new MethodResult<long>(error, entity.ID);
        }

        private static HeavyweightEntity NewEntity(IEntityAgent agent, EntityType type, string name)
        {
            HeavyweightEntity entity = HeavyweightEntity.FromVMSEntity(new VMSEntity { Type = (long)type, Name = name, Enabled = true }, agent.GetParentEntityType);
            entity.ID = agent.NextId;
            entity.InstallationID = agent.InstallationID;
            return entity;
        }

        private static long GetParentInBranch(IEntityAgent agent, long branchID, EntityType type)
        {
            LightweightEntity sibling = agent.GetLightweightEntitiesByType(type).FirstOrDefault(e => e.GetBranchID() == branchID);
            return sibling?.LogicalParentID ?? branchID;
        }
    }
}
