/*
 * Wraps an access-control plugin as a Device. HandleTrigger turns entity-model actions into door
 * commands on the plugin, and the plugin's door and zone callbacks become Trigger events announced
 * through the event agent, plus status updates through the entity agent. Plugin,
 * GenericAccessControlEntity and InstallationID are internal fields set from outside; the Register
 * methods need Plugin set first. DeletePlugin, which Dispose calls, detaches the same handlers
 * before shutting the plugin down. Dispose then marks the entity status -1 and deregisters the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using SolneDor.ACSPluginAPI;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.LightweightEntities;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
	using GenericAccessControl = SolneDor.BusinessLogic.HeavyweightEntities.GenericAccessControl;

	public class GenericAccessControlDevice : Device
	{
		private readonly IEntityAgent EntityAgent;
		private readonly IEventAgent EventAgent;
		/// <summary>
		/// Starts as the no-cache mapping built in the constructor;
		/// SetAccessControlObjectsToEntityMapping can replace it, and every door and zone lookup
		/// goes through whichever is current.
		/// </summary>
		private IAccessControlObjectsToEntityMapping AccessControlObjectsToEntityMapping;

		internal Guid InstallationID = Guid.Empty;
		internal long EntityID = -1;
		internal GenericAccessControl GenericAccessControlEntity;
		private int Port = -1;

		/// <summary>
		/// Null until assigned from outside, and set back to null by DeletePlugin; HandleTrigger,
		/// OnZoneEvents and the Register and DeRegister methods use it without a null check.
		/// </summary>
		internal ACSPluginVersion02 Plugin;

		private bool Disposed;

		private static readonly ILogger Log = LoggerFactory.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

		public GenericAccessControlDevice( IEntityAgent entityAgent, IEventAgent eventAgent, long entityID ) : base( entityID )
		{
			EntityID = entityID;
			EntityAgent = entityAgent;
			EventAgent = eventAgent;
			AccessControlObjectsToEntityMapping = new AccessControlObjectsToEntityMappingNoCache( EntityAgent );
		}

		/// <summary>
		/// Disposed is set only after all steps, so if SetStatus or DeregisterService throws, a
		/// later Dispose runs the whole sequence again.
		/// </summary>
		public override void Dispose()
		{
			if ( Disposed ) return;

			Log.Info( "Dispose", "Dispose Plugin" );
			DeletePlugin();

			EntityAgent.SetStatus( EntityID, -1 );
			EntityAgent.DeregisterService( EntityID );

			Disposed = true;
		}

		internal void SetAccessControlObjectsToEntityMapping( IAccessControlObjectsToEntityMapping mapping )
		{
			AccessControlObjectsToEntityMapping = mapping;
		}

		/// <summary>
		/// Searches access control, then its access points, then each point's actions for actionID.
		/// The first match picks the door command for its type and returns; an ID found nowhere
		/// does nothing. GenericAccessControlEntity must be set before this is called.
		/// </summary>
		public void HandleTrigger( long actionID )
		{
			LightweightEntity accessControl = EntityAgent.GetLightweightEntity( GenericAccessControlEntity.ID );
			if ( accessControl == null ) return;
			
			foreach ( LightweightEntity accessPoint in accessControl.GetPhysicalChildren() )
			{
				foreach ( LightweightEntity physicalAction in accessPoint.GetPhysicalChildren() )
				{
					if ( physicalAction.ID == actionID )
					{
						// An action type that matches no case falls through as an access, so an
						// unknown type still opens the door once.
						ACSDoorControl actionType = ACSDoorControl.ACCESS_DOOR;
						switch ( physicalAction.Type )
						{
							case EntityType.GenericAccessControlAccessDoorControl:
								actionType = ACSDoorControl.ACCESS_DOOR;
								break;
							case EntityType.GenericAccessControlLockDoorControl:
								actionType = ACSDoorControl.LOCK_DOOR;
								break;
							case EntityType.GenericAccessControlUnlockDoorControl:
								actionType = ACSDoorControl.UNLOCK_DOOR;
								break;
							case EntityType.GenericAccessControlBlockDoorControl:
								actionType = ACSDoorControl.BLOCK_DOOR;
								break;
							case EntityType.GenericAccessControlLockDownDoorControl:
								actionType = ACSDoorControl.LOCK_DOWN_DOOR;
								break;
							case EntityType.GenericAccessControlLockDownReleaseDoorControl:
								actionType = ACSDoorControl.LOCK_DOWN_RELEASE_DOOR;
								break;
							case EntityType.GenericAccessControlLockOpenDoorControl:
								actionType = ACSDoorControl.LOCK_OPEN_DOOR;
								break;
							case EntityType.GenericAccessControlLockOpenReleaseDoorControl:
								actionType = ACSDoorControl.LOCK_OPEN_RELEASE_DOOR;
								break;
							case EntityType.GenericAccessControlReleaseDoorControl:
								actionType = ACSDoorControl.RELEASE_DOOR;
								break;
							default:
								break;
						}
						// The heavyweight access point supplies the Enabled flag and the
						// ExternalID, which is the door ID passed to the plugin.
						MethodResult<GenericAccessPoint> result = EntityAgent.GetHeavyweightEntityByID<GenericAccessPoint>( accessPoint.ID );
						if ( result.Result == Error.OK && result.ReturnValue != null && result.ReturnValue.Enabled )
						{
							Plugin.ControlDoor( result.ReturnValue.ExternalID, actionType );
						}
						// Returns even when the load failed or the point is disabled, so no later
						// action with the same ID is tried.
						return;
					}
				}
			}
		}

		#region Actions

		/// <summary>
		/// With no plugin this returns OK at once. Otherwise handlers are detached first and the
		/// result is whatever Shutdown returns. If any step throws, the error so far is returned
		/// (UNKNOWN when Shutdown was not reached) and Plugin is kept, so a later call tries again.
		/// </summary>
		public ACSError DeletePlugin()
		{
			Log.Info( "DeletePlugin", "Delete Plugin with Port: " + Port );
			ACSError error = ACSError.UNKNOWN;

			try
			{
				if ( Plugin == null) return ACSError.OK;

				DeRegisterAreaEvents();
				DeRegisterZoneEvents();
				DeRegisterDoorEvents();
				DeRegisterEvents();

				error = Plugin.Shutdown();
				if ( error != ACSError.OK )
				{
					Log.Info( "OnConnectionStateChanged", "Shutdown failed with error: " + error );
				}
			}
			catch ( Exception ex )
			{
				Log.Info( "DeletePlugin", "Exception: " + ex );
				return error;
			}

			// Reached on a Shutdown error as well as on OK; only an exception keeps the reference.
			Plugin = null;
			
			return error;
		}

		#endregion

		#region Events

		private void OnLog( string text )
		{
			Log.Info( "OnLog", text );
		}

		public void SendError( Error err )
		{
			try
			{
				Log.Info( "SendError", "Sending Error: " + err );
			}
			catch ( Exception ex )
			{
				Log.Info( "OnError", "Exception: " + ex );
			}
		}

		private Error ACSErrorToError( ACSError error )
		{
			Error err;
			// Only EXPORT_FAILED, UPDATE_FAILED and NOT_SUPPORTED get specific codes. Every
			// other ACSError becomes GenericServiceError.
			if ( error == ACSError.EXPORT_FAILED )
			{
				err = new Error( ErrorCode.AccessControlUploadFailed );
			}
			else if ( error == ACSError.UPDATE_FAILED )
			{
				err = new Error( ErrorCode.AccessControlSettingsChangedFailed );
			}
			else if ( error == ACSError.NOT_SUPPORTED )
			{
				err = new Error( ErrorCode.AccessControlDeviceNotSupported );
			}
			else
			{
				err = new Error( ErrorCode.GenericServiceError );
			}
			return err;
		}

		/// <summary>
		/// Attached to Plugin.ErrorEvent by RegisterEvents.
		/// </summary>
		private void OnError( ACSError error )
		{
			SendError( ACSErrorToError( error ) );
		}

		/// <summary>
		/// An unknown door ID or a missing trigger child makes this do nothing, because
		/// GetChildOfSpecificType returns null for both.
		/// </summary>
		private void OnDoorEvents( long doorID, ACSDoorEvent eventType, string description, string person, long tokenID, long timestamp )
		{
			LightweightEntity mainAccessPoint = AccessControlObjectsToEntityMapping.GetAccessPointEntity( doorID );
			EntityType triggerType = EntityTypeHelper.GetTriggerTypeForDoorEvent( eventType );
			LightweightEntity trigger = GetChildOfSpecificType( mainAccessPoint, triggerType );
			if ( trigger != null )
			{
				Trigger triggerEvent = CreateDefaultTriggerEvent();
				triggerEvent.SourceID = trigger.ID;
				triggerEvent.TimeAsLong = timestamp;
				// For example, access point Door1, person A, token 7 and description Opened give
				// "Door1 / A / 7 / Opened".
				triggerEvent.TriggerText = String.Format( "{0} / {1} / {2} / {3}", mainAccessPoint.Name, person, tokenID, description );
				EventAgent.Announce( triggerEvent, VmsTimeout.Default );
			}
		}

		/// <summary>
		/// eventType is not used. The trigger is chosen from the zone's state read back from the
		/// plugin when the callback runs.
		/// </summary>
		private void OnZoneEvents( long zoneID, ACSZoneEvent eventType, string description, long timestamp )
		{
			ACSZoneState actState;
			Plugin.GetZoneState( zoneID, out actState );

			LightweightEntity zone = AccessControlObjectsToEntityMapping.GetZoneEntity( zoneID );
			EntityType triggerType = EntityTypeHelper.GetTriggerTypeForZoneState( actState );
			LightweightEntity trigger = GetChildOfSpecificType( zone, triggerType );
			if ( trigger != null )
			{
				Trigger triggerEvent = CreateDefaultTriggerEvent();
				triggerEvent.SourceID = trigger.ID;
				triggerEvent.TimeAsLong = timestamp;
				triggerEvent.TriggerText = description;
				EventAgent.Announce( triggerEvent, VmsTimeout.Default );
			}

			// Each known zone-state trigger gets the current state as its status, so all four
			// siblings show the same value after every event.
			SetStatusForZoneTrigger( zone, ACSZoneState.CLOSED, actState );
			SetStatusForZoneTrigger( zone, ACSZoneState.OPENED, actState );
			SetStatusForZoneTrigger( zone, ACSZoneState.ISOLATED, actState );
			SetStatusForZoneTrigger( zone, ACSZoneState.INHIBITED, actState );
		}

		private void OnAreaEvents( long areaID, ACSAreaEvent eventType, string description, long timestamp )
		{
		}

		/// <summary>
		/// SetStatus is called only when the stored status differs from the new state, cast to int,
		/// so repeated events with an unchanged state cause no writes.
		/// </summary>
		private void SetStatusForZoneTrigger( LightweightEntity zone, ACSZoneState zoneState, ACSZoneState newZoneState )
		{
			EntityType triggerType = EntityTypeHelper.GetTriggerTypeForZoneState( zoneState );
			LightweightEntity trigger = GetChildOfSpecificType( zone, triggerType );
			if ( trigger != null && trigger.Status != (int)newZoneState )
			{
				EntityAgent.SetStatus( trigger.ID, (int)newZoneState, VmsTimeout.Default );
			}
		}

		#endregion

		#region Register Events

		public void RegisterEvents()
		{
			Plugin.LogEvent += OnLog;
			Plugin.ErrorEvent += OnError;
		}

		/// <summary>
		/// Registers OnDoorEvents once per event kind each door lists, so a door with three kinds
		/// gets three registrations.
		/// </summary>
		public void RegisterDoorEvents()
		{
			foreach ( KeyValuePair<long, ACSDoor> door in Plugin.Doors )
			{
				foreach ( ACSDoorEvent doorEvent in door.Value.DoorEvents )
				{
					Plugin.RegisterForDoorEvents( door.Value.ID, doorEvent, OnDoorEvents );
				}
			}
		}
		/// <summary>
		/// Each zone gets only the ZONE_STATE_CHANGED registration; OnZoneEvents then reads the
		/// actual state.
		/// </summary>
		public void RegisterZoneEvents()
		{
			foreach ( KeyValuePair<long, ACSZone> zone in Plugin.Zones )
			{
				Plugin.RegisterForZoneEvents( zone.Value.ID, ACSZoneEvent.ZONE_STATE_CHANGED, OnZoneEvents );
			}
		}

		/// <summary>
		/// Each area gets only AREA_STATE_CHANGED, handled by OnAreaEvents.
		/// </summary>
		public void RegisterAreaEvents()
		{
			foreach ( KeyValuePair<long, ACSArea> area in Plugin.Areas )
			{
				Plugin.RegisterForAreaEvents( area.Value.ID, ACSAreaEvent.AREA_STATE_CHANGED, OnAreaEvents );
			}
		}

		#endregion

		#region DeRegister Events

		/// <summary>
		/// Removes the handlers RegisterEvents added; removing handlers that were never added
		/// leaves the events unchanged.
		/// </summary>
		public void DeRegisterEvents()
		{
			Plugin.LogEvent -= OnLog;
			Plugin.ErrorEvent -= OnError;
		}

		/// <summary>
		/// The door's event kinds are those RegisterDoorEvents took, so no handler stays attached after
		/// shutdown.
		/// </summary>
		public void DeRegisterDoorEvents()
		{
			foreach ( KeyValuePair<long, ACSDoor> door in Plugin.Doors )
			{
				foreach ( ACSDoorEvent doorEvent in door.Value.DoorEvents )
				{
					Plugin.DeregisterForDoorEvents( door.Value.ID, doorEvent, OnDoorEvents );
				}
			}
		}

		/// <summary>
		/// Uses the same zone set and event kind as RegisterZoneEvents, so the same handlers are
		/// removed.
		/// </summary>
		public void DeRegisterZoneEvents()
		{
			foreach ( KeyValuePair<long, ACSZone> zone in Plugin.Zones )
			{
				Plugin.DeregisterForZoneEvents( zone.Value.ID, ACSZoneEvent.ZONE_STATE_CHANGED, OnZoneEvents );
			}
		}

		public void DeRegisterAreaEvents()
		{
			foreach ( KeyValuePair<long, ACSArea> area in Plugin.Areas )
			{
				Plugin.DeregisterForAreaEvents( area.Value.ID, ACSAreaEvent.AREA_STATE_CHANGED, OnAreaEvents );
			}
		}

		#endregion

		#region HelperMethods
		
		/// <summary>
		/// Fetches children one at a time through the entity agent, in PhysicalChildrenIDs order,
		/// and returns the first whose type matches. Returns null when parent is null or no child
		/// matches.
		/// </summary>
		private LightweightEntity GetChildOfSpecificType( LightweightEntity parent, EntityType typeOfChild )
		{
			if ( parent != null )
			{
				foreach ( long childID in parent.PhysicalChildrenIDs )
				{
					LightweightEntity child = EntityAgent.GetLightweightEntity( childID );
					if ( child.Type == typeOfChild )
						return child;
				}
			}

			return null;
		}

		/// <summary>
		/// Each call draws a fresh EventID from EntityAgent.NextId. CauseID -1 and InstallationID
		/// are shared by door and zone triggers, which set source, time and text themselves.
		/// </summary>
		private Trigger CreateDefaultTriggerEvent()
		{
			Trigger triggerEvent = new Trigger();
			triggerEvent.InstallationID = InstallationID;
			triggerEvent.EventID = EntityAgent.NextId;
			triggerEvent.CauseID = -1;
			return triggerEvent;
		}

		#endregion
	}
}
