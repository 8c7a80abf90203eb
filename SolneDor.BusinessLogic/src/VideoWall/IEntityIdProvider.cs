namespace SolneDor.BusinessLogic.VideoWall
{
    using SolneDor.Base;

    /// <summary>
    /// Supplies the entity shown in the active view to the video wall code.
    /// </summary>
    public interface IEntityIdProvider
    {
        /// <summary>
        /// Get the entity id from the current active view
        /// </summary>
        /// <returns>Returns ErrorValue.OK if successful</returns>
        ErrorCode GetEntityId(out long entityId);
    }
}
