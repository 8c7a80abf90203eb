using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

#pragma warning disable 1591
namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A system event handler provider is used to handle events that belong to more than one
    /// installation. Since client-services rely on information from multiple installation, they has to be built
    /// this way. The main difference between an installationt handler and this provider is the return param of the
    /// provided event that is used to identify the corresponding installation.
    /// </summary>
    public interface ISystemEventHandlerInformationProvider : IDisposable
    {
        #region Properties

        /// <summary>
        /// The event handler called when an event from the server is encountered.
        /// </summary>
        Action<HeavyweightEvent> HeavyweightEventReceived { get; set; }

        /// <summary>
        /// Returns the id's of all installation by which this instance is supplied.
        /// </summary>
        IEnumerable<Guid> AllInstallationIDs { get; }

        #endregion

        #region Methods

        /// <summary>
        /// This method returns the event received by the server, with the given eventID
        /// independant from event type. Furthermore, the range is set by timestamps to fasten up search.
        /// </summary>
        /// <param name="installationID">The installation id in which to lookup events.</param>
        /// <param name="eventIDs">Array of event ids (eventId,eventID,...).</param>
        /// <param name="eventTypes">Array of event types (eventType,eventType,...).</param>
        /// <param name="start">Timestamp as integer.</param>
        /// <param name="stop">Timestamp as integer.</param>
        /// <returns>List of heavyweight events. Count matching the number of eventIDs.</returns>
        MethodResult<List<HeavyweightEvent>> GetEvents(
            Guid installationID,
            long[] eventIDs,
            EventType[] eventTypes,
            long start,
            long stop);

        /// <summary>
        /// Gets the event-manager entity.
        /// </summary>
        /// <param name="installationID">The installation id in which to look for the event-manager.</param>
        /// <returns>MethodResult containing the EventManager entity, or the error.</returns>
        MethodResult<EventManager> GetEventManagerEntity(Guid installationID);

        /// <summary>
        /// Gets the profile of the currently logged in user.
        /// </summary>
        /// <param name="installationID">The installation id in which to look for the profile.</param>
        /// <returns>The profile. It returns null in case of errors.</returns>
        Profile GetCurrentUserProfile(Guid installationID);
        #endregion
    }
}
