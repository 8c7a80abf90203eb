namespace SolneDor.BusinessLogic.RightsManagement
{
    /// <summary>
    /// Per-user lookup of entity rights, keyed by entity ID.
    /// </summary>
    internal interface IEntityRightDictionary
    {
        /// <summary>
        /// Returns whether all rights of the user have no constraints and therefore
        /// 'CheckRight' will always return Ok without effecting resourceState.
        /// The return value does not consider DNF clauses, because a right is evaluated
        /// before it is added to the dictionary.
        /// </summary>
        bool HasAllRights { get; }

        /// <summary>
        /// Retrieves the rights of an entity and changes the entity to
        /// physically accessible.
        /// This enables the client to search directly for images in the
        /// specified entity, if the right is Ok.
        /// </summary>
        /// <param name="entityId">the entity to re-enable</param>
        /// <returns>
        /// an authorization result that does contain
        /// the result of the check for the entity with
        /// right to access images and the original specified not changed
        /// right returned by the server.
        /// </returns>
        IRightHandler Get(long entityId);
    }
}
