namespace SolneDor.BusinessLogic
{
  using System;
  using System.Collections.Generic;
  using SolneDor.Base;
  using SolneDor.BusinessLogic.HeavyweightEntities;

  /// <summary>
  /// Gives access to several event agents, each keyed by its installation ID, and forwards their
  /// events through one callback. GetEvents, GetEventManagerEntity and GetCurrentUserProfile each
  /// pick the agent by installation ID, so that ID should be one of AllInstallationIDs. The start
  /// time is included in the event range and the stop time is excluded.
  /// </summary>
  public interface SystemEventHandlerInformationProvider : IDisposable
  {
    /// <summary>
    /// Gets or sets the events callback function.
    /// </summary>
    Action<HeavyweightEvent> HeavyweightEventReceived { get; set; }

    /// <summary>
    /// Gets all installationIDs. This installationIDs are subscribed to receive the related events.
    /// </summary>
    IEnumerable<Guid> AllInstallationIDs { get; }
    
    /// <summary>
    /// Get events from the specified events agent. (e. g. with the specified installation id)
    /// </summary>
    /// <param name="installationID">The id of the specific agent.</param>
    /// <param name="eventIDs">array containing the unique IDs of the events to be found (maximum of NETBUFLEN (default: 4096)).</param>
    /// <param name="eventTypes">mask types to be found.</param>
    /// <param name="start">timestamp in TMD (in msec) specifying the first time to check for events (included in result).</param>
    /// <param name="stop">timestamp in TMD (in msec) specifying the last time to check for events (excluded from result).</param>
    /// <returns>Error list containing all received events, sorted in time-descending order (first event oldest, last event newest).</returns>
    MethodResult<List<HeavyweightEvent>> GetEvents(Guid installationID, long[] eventIDs, EventType[] eventTypes, long start, long stop);

    /// <summary>
    /// Gets the event manager entity.
    /// </summary>
    /// <param name="installationID">The event agent could only have one entity with its installationsid.</param>
    /// <returns>The result containing the event manager entity.</returns>
    MethodResult<EventManager> GetEventManagerEntity(Guid installationID);

    /// <summary>
    /// Gets the current user profile.
    /// </summary>
    /// <param name="installationID">The installation identifier to specify which event agent should send the profile back.</param>
    /// <returns>The profile</returns>
    Profile GetCurrentUserProfile(Guid installationID);
  }
}
