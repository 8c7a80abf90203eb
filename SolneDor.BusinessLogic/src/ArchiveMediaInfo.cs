using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// interface for archive information of StreamReceives
    /// </summary>
    public interface ArchiveMediaInfo
    {
        /// <summary>
        /// Gets the the stream receivers installation id
        /// </summary>
        Guid InstallationID { get;}

        /// <summary>
        /// Gets the stream receivers entity id
        /// </summary>
        long EntityID { get;}

        /// <summary>
        /// Gets the stream receivers entity name
        /// </summary>
        string EntityName { get;}

        /// <summary>
        /// Returns a list containing the ids of all scenarios available for the stream receiver
        /// </summary>
        List<long> GetAvailableScenarios();

        /// <summary>
        /// Returns a list of alarm ranges available for the stream receiver
        /// </summary>
        List<Range> GetAlarmRanges();

        /// <summary>
        /// Returns a list of alarm ranges available for the stream receiver and restricted by a list of restrictions
        /// </summary>
        /// <param name="restrictions">restrictions that apply for the returned ranges</param>
        List<Range> GetAlarmRanges(IEnumerable<ArchiveRestriction> restrictions);

        /// <summary>
        /// Returns a list of normal ranges available for the stream receiver
        /// </summary>
        List<Range> GetNormalRanges();

        /// <summary>
        /// Returns a list of normal ranges available for the stream receiver and restricted by a list of restrictions
        /// </summary>
        /// <param name="restrictions">restrictions that apply for the returned ranges</param>
        List<Range> GetNormalRanges(IEnumerable<ArchiveRestriction> restrictions);

        /// <summary>
        /// Returns a list of cumulated ranges available for the stream receiver
        /// </summary>
        List<Range> GetCumulatedRanges();

        /// <summary>
        /// Returns a list of cumulated ranges available for the stream receiver and restricted by a list of restrictions
        /// </summary>
        /// <param name="restrictions">restrictions that apply for the returned ranges</param>
        List<Range> GetCumulatedRanges(IEnumerable<ArchiveRestriction> restrictions);

        /// <summary>
        /// Returns a list that consists of all comments of the stream receiver
        /// </summary>
        List<UserComment> Comments { get; }
        
        /// <summary>
        /// Is triggered if the ranges in archive have changed.
        /// </summary>
        event Action<ArchiveMediaInfo> OnRangesUpdated;
        
        /// <summary>
        /// Updates synchroniously the archiveranges private of the stream receiver in archive without update or receiving an error of the archive.
        /// To ensure the update use asynchronous BeginUpdateRanges. Synchronous method is quite slow and should download on his own thread.
        /// </summary>
        void BeginUpdateRanges();

        /// <summary>
        /// Updates synchroniously the archiveranges private of the stream receiver in archive. 
        /// </summary>
        /// <returns>Error if not updated private (because of offline, etc.); otherwise OK</returns>
        Error UpdateRanges();

		/// <summary>
		/// Gets the origin alarm range of a given time.
		/// </summary>
		/// <param name="time">the given time</param>
		/// <param name="timeout">the amount of time before we stop waiting for a response from the machine</param>
		/// <returns>The range if an alarm range exist for the given time; otherwise null</returns>
		MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout);

		/// <summary>
		/// Sets the write protection on an archive interval
		/// </summary>
		/// <param name="startTimestamp">The timestamp of the start point of the write protection interval.</param>
		/// <param name="stopTimestamp">The timestamp of the end point of the write protection interval.</param>
		/// <param name="timeout">Information about the maximum amount of time to wait for a response before timing out.</param>
		/// <returns>The result of setting the write protection</returns>
		MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout);

		/// <summary>
		/// Removes the write protection from a certain archive interval
		/// </summary>
		/// <param name="startTimestamp">The timestamp of the start point of the write protection interval.</param>
		/// <param name="stopTimestamp">The timestamp of the end point of the write protection interval.</param>
		/// <param name="timeout">Information about the maximum amount of time to wait for a response before timing out.</param>
		/// <returns>OK if the write protection was successfully removed; otherwise an error</returns>
		Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, VmsTimeout timeout);

		/// <summary>
		/// Gets all existing write protections.
		/// </summary>
		/// <param name="timeout">Information about the maximum amount of time to wait for a response before timing out.</param>
		/// <returns>A list of all write protections for the current camera.</returns>
		MethodResult<List<Range>> GetWriteProtections(VmsTimeout timeout);

		/// <summary>
		/// Creates a write protection from start to end time and resets the write protection back to 
		/// the recording end time on cameras which have SmartCord activated.
		/// </summary>
		/// <param name="startTime">The timestamp of the start point of the write protection interval.</param>
		/// <param name="endTime">The timestamp of the end point of the write protection interval.</param>
		void SynchronizeEdgeStorage(long startTime, long endTime);
	}
}
