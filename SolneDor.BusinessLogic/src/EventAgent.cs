namespace SolneDor.BusinessLogic
{
  using System;
  using System.Collections.Generic;
  using SolneDor.Base;
  using SolneDor.BusinessLogic.HeavyweightEntities;
  using SolneDor.DataAccess;
  using SolneDor.DataAccess.Srpc;

  /// <summary>
  /// This agent is responsible for sending and receiving events.
  /// </summary>
  public interface EventAgent : IDisposable, IServiceAgent
  {
    /// <summary>
    /// Gets the unique installation id, which is created on the server once
    /// </summary>
    Guid InstallationID { get; }

    /// <summary>
    /// When an event was received, this event will be raised
    /// </summary>
    event Action<HeavyweightEvent> HeavyweightEventReceived;

    /// <summary>
    /// When the profile was changed, this event will be raised.
    /// </summary>
    event Action<Profile, Profile> ProfileChanged;

    /// <summary>
    /// Sets the core proxy and the entity agent
    /// </summary>
    /// <param name="proxy">The global core proxy</param>
    /// <param name="agent">The entity agent</param>
    /// <returns>If something went wrong, SolneDor.Base.Error, else Error.NoError</returns>
    Error Init(CoreServiceProxy proxy, IEntityAgent agent);

    /// <summary>
    /// Sets a new service. All additional information (server name, proxy id, entity id) will be set automatically
    /// </summary>
    /// <param name="dispatcher">The dispatcher to send and receive calls</param>
    /// <param name="serviceID">The service entity id</param>
    /// <param name="changeSubscribedEventTypes">The event agent is subscribing the entity changes. So the event agent will be informed with the new 
    /// changed subscribed additionalbranchIDs.</param>
    /// <returns>If something went wrong, SolneDor.Base.Error, else Error.NoError</returns>
    Error SetService(SrpcDispatcher dispatcher, long serviceID, Action<List<long>> changeSubscribedEventTypes);

    /// <summary>
    /// Sets the current profile.
    /// </summary>
    /// <param name="p">The profile</param>
    /// <returns>If anything went wrong, Error.Error, else Error.NoError</returns>
    Error SetCurrentProfile(Profile p, UserLoginDetails details);

    /// <summary>
    /// Gets the current profile, if not set, it will be null.
    /// </summary>
    /// <returns>If null, an error occurred. Use GetError to get the error.</returns>
    Profile GetCurrentUserProfile();

    /// <summary>
    /// Puts the event into a queue. The queue will be processed by a thread automatically.
    /// </summary>
    /// <param name="heavyEvent">The event class</param>
    void EnqueueEvent(HeavyweightEvent heavyEvent);

    /// <summary>
    /// Sends a synchronous event.
    /// </summary>
    /// <param name="evt">The event class</param>
    /// <param name="timeout">The timeout</param>
    void Announce(HeavyweightEvent evt, VmsTimeout timeout);

    /// <summary>
    /// Sends an asynchronous event.
    /// </summary>
    /// <param name="evt">The event class</param>
    void Announce(HeavyweightEvent evt);

    /// <summary>
    /// Gets events in a server-sided filtered way. For parameter, see <seealso cref="EventFilter"/>.
    /// </summary>
    /// <returns>If an error occurred, MethodResult.Error not null; Error list containing all received events, sorted in time-descending order (first event oldest, last event newest)</returns>
    MethodResult<List<HeavyweightEvent>> GetEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout);

    /// <summary>
    /// Gets events in a server-sided filtered way. All SingleEvents and only the first element all MultiEvents matching the specified filter.  For parameter, see <seealso cref="EventFilter"/>.
    /// </summary>
    /// <returns>If an error occurred, MethodResult.Error not null; Error list containing all received events, sorted in time-descending order (first event oldest, last event newest)</returns>
    MethodResult<List<HeavyweightEvent>> GetSingleEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout);

    /// <summary>
    /// Gets events in a server-sided filtered way. For parameter, see <seealso cref="EventFilter"/>.
    /// </summary>
    MethodResult<List<HeavyweightEvent>> GetSingleEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout);

    /// <summary>
    /// Deletes events on the server
    /// </summary>
    /// <param name="types">The options param is an array with all event types which should be deleted (you can use EventType.AllMasks to encode all of the mask types) plus the AnalysisObject bit if only the analysisobject events should be deleted</param>
    /// <param name="delta">The delta is a time period. All of the events older than "now" minus this time period are deleted</param>
    /// <returns>If an error occurred, Error not null</returns>
    Error DeleteEvents(List<EventType> types, long delta, VmsTimeout timeout);

    /// <summary>
    /// Deletes a single event and all related eentities an the server
    /// </summary>
    /// <param name="eventID">The event ID of the event to delete</param>
    /// <returns>If an error occurred, Error not null</returns>
    Error DeleteSingleEvent(long eventID, VmsTimeout timeout);

    /// <summary>
    /// Updates the subscribed additionalbranchIDs. The eventagent is informed by callback to update.
    /// </summary>
    void UpdateSubscribedAdditionalBranchIDs(List<long> newBranchIDs);
  }
}
