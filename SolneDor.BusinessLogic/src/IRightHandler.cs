using SolneDor.Base;
#pragma warning disable 1591
namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A right handler handles which rights reside with an agent, i.e.
    /// which tasks an agent user is authorized to do. The right are dependent on the current agent.
    /// There is an instance of a right handler in each lightweight entity.
    /// </summary>
    public interface IRightHandler
    {
        /// <summary>
        /// Gets the number of rights the agent has. I.e. how many rights are stored in the handler.
        /// </summary>
        int Count { get;  }

        /// <summary>
        /// Adds the rights from another right handler to this right handler.
        /// </summary>
        /// <param name="other">The right handler that shall be owned, too.</param>
        void Combine(IRightHandler other);

        /// <summary>
        /// Sets all rights based on the source right handler. The new set of rights are a copy of the rights
        /// in the source handler.
        /// </summary>
        /// <param name="other">The other</param>
        /// <param name="authorizationChanged">Flag whether the given type of right has changed its grant state.</param>
        void SetAll(IRightHandler other, out bool authorizationChanged);

        /// <summary>
        /// Grants the agent a specific right.
        /// </summary>
        /// <param name="type">The type.</param>
        void Grant(RightType type);

        /// <summary>
        /// Grants the agent a specific right.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="authorizationChanged">Flag whether the given type of right has changed its grant state.</param>
        void Grant(RightType type, out bool authorizationChanged);

        /// <summary>
        /// Prohibits the agent a specific right.
        /// </summary>
        /// <param name="type">The type.</param>
        void Prohibit(RightType type);

        /// <summary>
        /// Prohibits the agent a specific right.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="authorizationChanged">Flag whether the given type of right has changed its grant state.</param>
        void Prohibit(RightType type, out bool authorizationChanged);

        /// <summary>Queries if the agent has the specific right about the current entity.</summary>
        /// <param name="rightType">Type of the right.</param>
        /// <returns><c>true</c> if the agent is granted this right, <c>false</c> otherwise.</returns>
        bool HasRight(RightType rightType);
    }
}
