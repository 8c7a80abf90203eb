using System;
using System.Collections.Generic;

namespace SolneDor.UpdateServer
{
    /// <summary>
    /// The interface for gui access to the console update server
    /// </summary>
    public interface ISolneDorUpdateServerGui
    {
        /// <summary>
        /// Get all clients that have been connected to this update server since
        /// this update server has been started.
        /// </summary>
        /// <returns>A array with all clients and information about them. If no client has been connected so far. An empty arry will be returned. Never null.</returns>
        ClientInformation[] GetAllClients();

        /// <summary>
        /// Delete following clients from the list of clients which are currently shown
        /// in the server
        /// </summary>
        /// <param name="clientsToDelete">A list of all clients that should be deleted. (The StartParameter names are used to identify clients)</param>
        /// <returns><b>True</b> if succesful.</returns>
        bool DeleteFollowingClients(List<String> clientsToDelete);

        /// <summary>
        /// Get all groups with their assigned clients
        /// </summary>
        /// <returns>The overall Groups object</returns>
        Groups GetAllGroupsWithClients();

        /// <summary>
        /// Add a new group or update an existing one
        /// </summary>
        /// <param name="updatedOrNewGroup">The group</param>
        /// <returns>True if successful</returns>
        bool AddOrUpdateGroup(Group updatedOrNewGroup);

        /// <summary>
        /// Delete a group
        /// </summary>
        /// <param name="groupName">The name of the group</param>
        /// <returns>True if successful</returns>
        bool DeleteGroup(string groupName);

        /// <summary>
        /// Rename a group.
        /// </summary>
        /// <param name="oldName">The old name</param>
        /// <param name="newName">The new name</param>
        /// <returns>True if successful</returns>
        bool RenameGroup(string oldName, string newName);

        /// <summary>
        /// Check if a group exists
        /// </summary>
        /// <param name="groupName">The group name</param>
        /// <returns>True if group exists</returns>
        bool GroupExists(string groupName);

        /// <summary>
        /// Clear the list of all currently stored clients. 
        /// </summary>
        void ClearClientList();

        /// <summary>
        /// Set the current update information
        /// </summary>
        /// <param name="updateInformation">The update information</param>
        /// <param name="updateInformation64">The update information for 64 bit platforms</param>
        /// <param name="patchInformation">The patch information</param>
        void SetUpdateInformation(UpdateInformation updateInformation, UpdateInformation updateInformation64, PatchInformation patchInformation);

        /// <summary>
        /// Get the currently update information
        /// </summary>
        /// <returns>The update information</returns>
        UpdateInformation GetUpdateInformation();

        /// <summary>
        /// Get the currently update information for 64 bit platforms
        /// </summary>
        /// <returns>The update information</returns>
        UpdateInformation GetUpdateInformation64();

        /// <summary>
        /// Get the currently patch information
        /// </summary>
        /// <returns>The patch information</returns>
        PatchInformation GetPatchInformation();

        /// <summary>
        /// Start check update
        /// </summary>
        /// <returns>True if successfull</returns>
        bool CheckForUpdatesOnline();

        /// <summary>
        /// Start check patch
        /// </summary>
        /// <returns>True if successfull</returns>
        bool CheckForPatchesOnline();

        /// <summary>
        /// Get the current progress for the patch download
        /// </summary>
        /// <returns>The progress</returns>
        DownloadProgress GetPatchDownloadProgress();

        /// <summary>
        /// Get the current progress for the update download
        /// </summary>
        /// <returns>The progress</returns>
        DownloadProgress GetUpdateDownloadProgress();

        /// <summary>
        /// After the Download of all new Files for this update server is finished. Call this method to start the distributing of them.
        /// </summary>
        /// <returns>True if successful</returns>
        bool StartDistributingPatchesAndUpdate();

        /// <summary>
        /// Start all necessary downloads
        /// </summary>
        void StartDownloadOfUpdatesOrPatches();

        /// <summary>
        /// Returns true if all requested patches or updates have been fully downloaded
        /// </summary>
        /// <returns>True if update or patch data are ready for distribution</returns>
        bool UpdateOrPatchesReadyForDistribution();

        /// <summary>
        /// Get the last time there was a successfull download of some sort
        /// </summary>
        /// <returns>The time of the last successful download</returns>
        DateTime GetLastSuccessfulDownloadTime();

        /// <summary>
        /// Get the last time there was a successfull connection
        /// </summary>
        /// <returns>The time of the last successful connection</returns>
        DateTime GetLastSuccessfulConnectTime();
    }
}
