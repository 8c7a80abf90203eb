namespace SolneDor.UpdateServer
{
    /// <summary>
    /// The main update server interface
    /// </summary>
    public interface SolneDorUpdateServer
    {
        /// <summary>
        /// Returns a list with all updates (=new files which will replace outdated files) that are currently available at this update server.
        /// </summary>
        /// <returns> <b>null</b> if no update is available.</returns>
        UpdateInformation UpdatesAvailable(ClientInformation clientInformation);

        /// <summary>
        /// Returns a list with all updates (=new files which will replace outdated files) that are currently available at this update server.
        /// </summary>
        /// <returns> <b>null</b> if no update is available.</returns>
        UpdateInformation UpdatesAvailable64(ClientInformation clientInformation);

        /// <summary>
        /// Returns a list with all patches (=single files which only contain the new code/content, not everything) that are currently available at this update server.
        /// </summary>
        /// <returns><b>null</b> if no patch is available.</returns>
        PatchInformation PatchesAvailable(ClientInformation clientInformation);

        /// <summary>
        /// Returns true if a Restart is necessary to complete the update. This is automatically the case if client files like FSClient are updated.
        /// </summary>
        /// <returns><b>True</b> true if a Restart will be necessary at the end of the update</returns>
        bool RestartNecessary(ClientInformation clientInformation);

        /// <summary>
        /// Sends additional user defined information to the update server. Currently used for IpAddress/Promary Network Connection Port only.
        /// </summary>
        /// <param name="clientInformation">The client Information</param>
        void SendInformation(ClientInformation clientInformation);
    }
}
