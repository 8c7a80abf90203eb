using System.Collections.Generic;

namespace SolneDor.BusinessLogic.RightsManagement
{
    /// <summary>
    /// Defines a lightweight entity that can be have rights attached.
    /// </summary>
    internal interface IAuthorizationLightweightEntity
    {
        /// <summary>
        /// Gets the ID of the entity.
        /// </summary>
        long ID { get; }

        /// <summary>
        /// Returns the logically checked parent of the entity if one exists, otherwise null.
        /// </summary>
        /// <returns>parent entity to use in logical right checks</returns>
        IAuthorizationLightweightEntity GetLogicalParentInterface();

        /// <summary>
        /// Returns the logically checked child entities.
        /// </summary>
        IEnumerable<IAuthorizationLightweightEntity> GetLogicalChildrenInterfaces();

        /// <summary>
        /// Returns the physically checked parent of the entity if one exists, otherwise null.
        /// </summary>
        /// <returns>parent entity to use in physical right checks</returns>
        IAuthorizationLightweightEntity GetPhysicalParentInterface();

        /// <summary>
        /// Returns the physically checked child entities.
        /// </summary>
        IEnumerable<IAuthorizationLightweightEntity> GetPhysicalChildrenInterfaces();

        /// <summary>
        /// Gets and sets the right of the current user.
        /// </summary>
        IRightHandler RightsOfCurrentUser { get; set; }

        /// <summary>
        /// Called if changes of the entity right have been made.
        /// Performs a re-evaluation of the rights and calls the event RightChanged.
        /// This method is only called if the current users' right changed.
        /// </summary>
        void RaiseRightChanged();
    }
}
