namespace SolneDor.BusinessLogic.VideoWall
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    
    /// <summary>
    /// Defines the main contract used by classes that interact with a video wall.
    /// </summary>
    public interface IVideoWallInterface
    {
        /// <summary>
        /// Gets the id of the video sink module.
        /// Module entities that are not video sinks should either return -1 or throw an exception.
        /// </summary>
        long ScreenModuleEnitityID { get; }

        /// <summary>
        /// Sends a command to the video sink module to display a video.
        /// </summary>
        /// <param name="installationID">GUID of the installation of the entity</param>
        /// <param name="entityID">ID of the entity that shall be displayed</param>
        /// <returns>Returns ErrorValue.OK if successful</returns>
        ErrorCode SendEntityToVideowall(System.Guid installationID, long entityID);

        /// <summary>
        /// Sends a command to the video sink module to display a video.
        /// <param name="installationID">GUID of the installation of the entity</param>
        /// <param name="entityID">id of the entity that shall be displayed</param>
        /// <param name="tileNumber"> number of the tile on wich the videowall displays the entity</param>
        /// <param name="color">color of the label in the sent image</param>
        /// <returns>Returns ErrorValue.OK if successful</returns>
        /// </summary>
        ErrorCode SendEntityToVideowall(System.Guid installationID, long entityId, int tileNumber, string color);

        /// <summary>
        /// Sends a command to the viedo sink module to display a entity on a specific videowall-tile.
        /// </summary>
        /// <param name="installationID">GUID of the installation of the entity</param>
        /// <param name="entityID">ID of the entity that shall be displayed</param>
        /// <param name="localTileIndex"> number of the tile on which the videowall displays the entity</param>
        /// <param name="color">color of the label in the sent image</param>
        /// <returns>Returns ErrorValue.OK if successful</returns>
        ErrorCode SendEntityToVideowallLocalTile(System.Guid installationID, long entityID, int localTileIndex, string color);
    }
}
