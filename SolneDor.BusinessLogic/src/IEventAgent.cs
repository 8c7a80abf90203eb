/*
 * Event side of one installation. Init takes a core service proxy and an entity agent, and the
 * agent raises HeavyweightEventReceived for incoming events. It announces events with or without a
 * timeout, queues events, and queries or deletes stored ones. It also keeps the current user's
 * profile and raises ProfileChanged with two profiles. SetService attaches an SRPC dispatcher and
 * a callback that receives a list of subscribed event type ids.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic
{
	public interface IEventAgent : IDisposable, IServiceAgent
	{
		Guid InstallationID { get; }
		event Action<HeavyweightEvent> HeavyweightEventReceived;
		event Action<Profile, Profile> ProfileChanged;

		Error Init(ICoreServiceProxy proxy, IEntityAgent agent);
		Error SetService(DataAccess.Srpc.ISrpcDispatcher dispatcher, long serviceID, Action<List<long>> changeSubscribedEventTypes);
		Error SetCurrentProfile(Profile p, UserLoginDetails details);
		Profile GetCurrentUserProfile();
		void EnqueueEvent(HeavyweightEvent heavyEvent);
		void Announce(HeavyweightEvent evt, VmsTimeout timeout);
		void Announce(HeavyweightEvent evt);
		/// <summary>
		/// Filters by event ids, types, entities, causes and categories, a search string, a start
		/// and stop time and a maximum count.
		/// </summary>
		MethodResult<List<HeavyweightEvent>> GetEvents(Int64[] eventIDs, EventType[] eventTypes, Int64[] entityIDs, Int64[] causeIDs, Int64[] categoryIDs, String searchString, Int64 start, Int64 stop, Int32 maxEventCount, VmsTimeout timeout);
		MethodResult<List<HeavyweightEvent>> GetSingleEvents(Int64[] eventIDs, EventType[] eventTypes, Int64[] entityIDs, Int64[] causeIDs, Int64[] categoryIDs, String searchString, Int64 start, Int64 stop, Int32 maxEventCount, VmsTimeout timeout);
		/// <summary>
		/// Same filters as the overload above, without category ids.
		/// </summary>
		MethodResult<List<HeavyweightEvent>> GetSingleEvents(Int64[] eventIDs, EventType[] eventTypes, Int64[] entityIDs, Int64[] causeIDs, String searchString, Int64 start, Int64 stop, Int32 maxEventCount, VmsTimeout timeout);
		/// <summary>
		/// Takes a list of event types and a long delta.
		/// </summary>
		Error DeleteEvents(List<EventType> types, Int64 delta, SolneDor.Base.VmsTimeout timeout);
		Error DeleteSingleEvent(Int64 eventID, SolneDor.Base.VmsTimeout timeout);
		void UpdateSubscribedAdditionalBranchIDs(List<Int64> newBranchIDs);
	}
}
