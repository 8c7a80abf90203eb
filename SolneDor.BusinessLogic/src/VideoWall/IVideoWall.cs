namespace SolneDor.BusinessLogic.VideoWall
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic.HeavyweightEntities;

    /// <summary>
    /// Defines the minimum contract for a VideoWall 
    /// </summary>
    public interface IVideoWall
    {
        /// <summary>
        /// Sends a <see cref="LayerEntity"/> to the videowall app.
        /// </summary>
        /// <param name="layerEntity">The <see cref="LayerEntity"/> to be sent</param>
        /// <returns>Returns ErrorValue.OK if successful</returns>
        ErrorCode SendLayerToVideowall(GridLayerEntity layerEntity);

        /// <summary>
        /// Sends a entity to the videowall app.
        /// </summary>
        /// <param name="installationID">Installation GUID for the entity</param>
        /// <param name="entityID">Entity ID of entity to be sent</param>
        /// <param name="localTileIndex">The local tile index "position" that will be used to show the entity</param>
        /// <returns>Returns ErrorValue.OK if successful</returns>
        ErrorCode SendEntityToVideowallLocalTile(System.Guid installationID, long entityID, int localTileIndex);
    }
}
